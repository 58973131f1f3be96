using UnityEngine;
using DG.Tweening;

namespace TMS
{
	/// <summary>
	/// Tweens of a picture: a move by m_MoveOffset from its start position and back, and a turn by
	/// m_RotAngle and back. The moves call the given callback when they end.
	/// </summary>
	public class PicEffect : MonoBehaviour
	{
		public Vector3 m_MoveOffset;
		public Vector3 m_RotAngle = new Vector3(0f, 0f, 180f);
		public float m_duration = 0.3f;

		Vector3 m_oriPos;
		Vector3 m_oriRot;

		void Start()
		{
			m_oriPos = transform.localPosition;
			m_oriRot = transform.localEulerAngles;
		}

		public void DoMove(bool _snapping, TweenCallback _onComplete)
		{
			transform.DOLocalMove(m_oriPos + m_MoveOffset, m_duration, _snapping).OnComplete(_onComplete);
		}

		public void DoMoveFrom(bool _snapping, TweenCallback _onComplete)
		{
			transform.DOLocalMove(m_oriPos, m_duration, _snapping).OnComplete(_onComplete);
		}

		public void DoRot()
		{
			transform.DOLocalRotate(m_oriRot + m_RotAngle, m_duration, RotateMode.Fast);
		}

		public void DoRotBack()
		{
			transform.DOLocalRotate(m_oriRot, m_duration, RotateMode.Fast);
		}
	}
}

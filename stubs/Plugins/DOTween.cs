// Stand-in for the DOTween tweening plug-in: the DO* shortcuts, DOTween.To, DOKill and the chain
// (SetEase, OnComplete, SetDelay, SetLoops, From) that the scripts call. Tweens are real: each is
// registered in a list and advanced once a frame from UnityEngine.Engine.Tick by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease { OutQuad, OutQuint }

	public enum LoopType { Restart, Yoyo }

	public enum RotateMode { Fast }

	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);

	/// <summary>One running tween. The start value is read on its first update after the delay.</summary>
	public abstract class Tween
	{
		internal object target;
		internal bool killed;
		float m_duration, m_delay, m_elapsed;
		int m_loops = 1, m_loopsDone;
		LoopType m_loopType;
		Ease m_ease = Ease.OutQuad;
		TweenCallback m_onComplete;
		bool m_started;

		protected Tween(object target, float duration)
		{
			this.target = target;
			m_duration = duration;
			DOTween.Add(this);
		}

		protected abstract void Begin();
		protected abstract void Apply(float k);
		protected abstract void SwapForFrom();

		public Tween SetEase(Ease ease) { m_ease = ease; return this; }
		public Tween OnComplete(TweenCallback action) { m_onComplete = action; return this; }
		public Tween SetDelay(float delay) { m_delay = delay; return this; }
		/// <summary>-1 loops forever. The delay runs once, before the first loop.</summary>
		public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart) { m_loops = loops == 0 ? 1 : loops; m_loopType = loopType; return this; }
		/// <summary>Plays from the given value back to the current one: jumps to the given value now.</summary>
		public Tween From() { SwapForFrom(); return this; }

		/// <summary>Advances by dt; true when the tween is over (completed, killed or its target destroyed).</summary>
		internal bool Step(float dt)
		{
			if (killed) return true;
			if (target is UnityEngine.Object o && o == null) return true;
			if (m_delay > 0f)
			{
				m_delay -= dt;
				if (m_delay > 0f) return false;
				dt = -m_delay;
				m_delay = 0f;
			}
			if (!m_started) { m_started = true; Begin(); }
			if (m_duration <= 0f)
			{
				Apply(1f);
				if (m_loops < 0) return false;
				Complete(1f);
				return true;
			}
			m_elapsed += dt;
			while (m_elapsed >= m_duration)
			{
				m_loopsDone++;
				bool backward = m_loopType == LoopType.Yoyo && m_loopsDone % 2 == 0;
				if (m_loops > 0 && m_loopsDone >= m_loops)
				{
					Complete(backward ? 0f : 1f);
					return true;
				}
				m_elapsed -= m_duration;
			}
			float k = Evaluate(m_ease, m_elapsed / m_duration);
			Apply(m_loopType == LoopType.Yoyo && m_loopsDone % 2 == 1 ? 1f - k : k);
			return false;
		}

		void Complete(float k)
		{
			Apply(k);
			killed = true;
			if (m_onComplete != null) m_onComplete();
		}

		// The out-curves: 1 - (1 - t)^5 for OutQuint, ^2 (OutQuad, the default) otherwise.
		static float Evaluate(Ease ease, float t)
		{
			return 1f - (float)Math.Pow(1f - t, ease == Ease.OutQuint ? 5 : 2);
		}
	}

	/// <summary>A tween of one value of type T between a start and an end.</summary>
	class Tweener<T> : Tween
	{
		readonly Func<T> m_get;
		readonly Action<T> m_set;
		readonly Func<T, T, float, T> m_lerp;
		T m_from, m_to;
		bool m_fromSet;

		public Tweener(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp)
			: base(target, duration)
		{
			m_get = get; m_set = set; m_to = end; m_lerp = lerp;
		}

		protected override void Begin() { if (!m_fromSet) m_from = m_get(); }
		protected override void Apply(float k) { m_set(m_lerp(m_from, m_to, k)); }
		protected override void SwapForFrom()
		{
			m_from = m_to;
			m_to = m_get();
			m_fromSet = true;
			m_set(m_from);
		}
	}

	public static class DOTween
	{
		static readonly List<Tween> s_tweens = new List<Tween>();
		static bool s_hooked;

		internal static void Add(Tween t)
		{
			if (!s_hooked)
			{
				s_hooked = true;
				Engine.Tick += Update;
				Engine.OnReset += Clear;
			}
			s_tweens.Add(t);
		}

		static void Update()
		{
			float dt = Time.deltaTime;
			foreach (Tween t in s_tweens.ToArray())
			{
				bool over;
				try { over = t.Step(dt); }
				catch (Exception e) { Debug.Log("[DOTween] tween callback failed: " + e); over = true; }
				if (over) { t.killed = true; s_tweens.Remove(t); }
			}
		}

		static void Clear()
		{
			s_tweens.Clear();
			Engine.Tick -= Update;
			Engine.OnReset -= Clear;
			s_hooked = false;
		}

		internal static int Kill(object target)
		{
			int n = 0;
			foreach (Tween t in s_tweens)
				if (!t.killed && ReferenceEquals(t.target, target)) { t.killed = true; n++; }
			s_tweens.RemoveAll(t => t.killed);
			return n;
		}

		/// <summary>Tweens a value through a getter and setter; the getter is read once, at the start.</summary>
		public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return new Tweener<float>(null, () => getter(), v => setter(v), endValue, duration, LerpF);
		}

		internal static float LerpF(float a, float b, float k) { return a + (b - a) * k; }
		internal static Vector3 LerpV(Vector3 a, Vector3 b, float k)
		{
			return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
		}
	}

	public static class ShortcutExtensions
	{
		public static Tween DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return new Tweener<float>(target, () => target.alpha, v => target.alpha = v, endValue, duration, DOTween.LerpF);
		}

		/// <summary>Image and Text: fades the alpha of the graphic's colour.</summary>
		public static Tween DOFade(this Graphic target, float endValue, float duration)
		{
			return new Tweener<float>(target, () => target.color.a,
				v => { Color c = target.color; target.color = new Color(c.r, c.g, c.b, v); },
				endValue, duration, DOTween.LerpF);
		}

		public static Tween DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new Tweener<Vector3>(target, () => target.position, v => target.position = v, endValue, duration, DOTween.LerpV);
		}

		public static Tween DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return new Tweener<Vector3>(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, DOTween.LerpV);
		}

		public static Tween DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return new Tweener<float>(target, () => target.localPosition.y,
				v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; },
				endValue, duration, DOTween.LerpF);
		}

		/// <summary>RotateMode.Fast: the shortest way to the end rotation.</summary>
		public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new Tweener<Quaternion>(target, () => target.rotation, v => target.rotation = v,
				Quaternion.Euler(endValue.x, endValue.y, endValue.z), duration, Quaternion.Slerp);
		}

		public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new Tweener<Quaternion>(target,
				() => { Vector3 e = target.localEulerAngles; return Quaternion.Euler(e.x, e.y, e.z); },
				v => target.localRotation = v,
				Quaternion.Euler(endValue.x, endValue.y, endValue.z), duration, Quaternion.Slerp);
		}

		public static Tween DOScale(this Transform target, float endValue, float duration)
		{
			return new Tweener<Vector3>(target, () => target.localScale, v => target.localScale = v,
				new Vector3(endValue, endValue, endValue), duration, DOTween.LerpV);
		}

		public static Tween DOScaleX(this Transform target, float endValue, float duration)
		{
			return new Tweener<float>(target, () => target.localScale.x,
				v => { Vector3 s = target.localScale; s.x = v; target.localScale = s; },
				endValue, duration, DOTween.LerpF);
		}

		public static Tween DOScaleY(this Transform target, float endValue, float duration)
		{
			return new Tweener<float>(target, () => target.localScale.y,
				v => { Vector3 s = target.localScale; s.y = v; target.localScale = s; },
				endValue, duration, DOTween.LerpF);
		}

		public static Tween DOFieldOfView(this Camera target, float endValue, float duration)
		{
			return new Tweener<float>(target, () => target.fieldOfView, v => target.fieldOfView = v, endValue, duration, DOTween.LerpF);
		}

		/// <summary>Kills the tweens whose target is this component (not those of its other components).</summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target);
		}
	}
}

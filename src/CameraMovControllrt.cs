using UnityEngine;
using HedgehogTeam.EasyTouch;

public class CameraMovControllrt : MonoBehaviour {

	public Texture2D textureAssign;
	private Color col;

	// Use this for initialization
	void Start () {

		// iTween calls ShakeComplete on this object by name, so renaming the method stops the
		// callback.
		iTween.ShakePosition(gameObject,iTween.Hash("x",+1,"onComplete","ShakeComplete","onCompleteTarget",gameObject));
		col=Color.black;
    }

    // Update is called once per frame
    void Update ()
    {

    }

    void OnFinishFadeIn(){
		Debug.Log(" Finish Fade in");
	}
	void ShakeComplete(){
		Debug.Log(" ShakeComplete");
	}
}

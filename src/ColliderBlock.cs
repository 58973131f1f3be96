using UnityEngine;

public class ColliderBlock : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Unity calls this only when the object has a Collider and is clicked.
	/// </summary>
	void OnMouseDown()
	{
		Debug.Log ("哈哈哈~ 點到我了");
	}


}

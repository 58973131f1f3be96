using UnityEngine;

/// <summary>
/// Base for panels that can be hidden by deactivating their GameObject.
/// </summary>
public class UI_Base : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    	
	}

    /// <summary>
    /// Deactivating stops this object's Update and coroutines too.
    /// </summary>
    public void ClosePanel()
    {
        Debug.Log("Close UI: " + this.gameObject.name);
        this.gameObject.SetActive(false);
    }
}

/*
 * Plays a staged loading animation on Start: Line_1, Line_2 and Line_3 start half a second apart,
 * and after another half second the three b lines start together, about 1.5 s in.
 */
using UnityEngine;
using System.Collections;

public class ScanViewLoadingEffect : MonoBehaviour {
	public Paths Line_1;
	public Paths Line_1b;
	public Paths Line_2;
	public Paths Line_2b;
	public Paths Line_3;
	public Paths Line_3b;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (SetupLines ());
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator SetupLines()
	{
		Line_1.PlayEffect ();
		yield return new WaitForSeconds (0.5f);
		Line_2.PlayEffect ();
		yield return new WaitForSeconds (0.5f);
		Line_3.PlayEffect ();
		yield return new WaitForSeconds (0.5f);
		Line_1b.PlayEffect ();
		Line_2b.PlayEffect ();
		Line_3b.PlayEffect ();
	}
}

/*
 * Exposes the reference avatar whose Animator sets the timing for other models. It can pause or
 * resume that Animator and start a second avatar or a garment on a clip at the same loop phase.
 */
using UnityEngine;

public class ModelManager : SingletonMonoBehaviour<ModelManager> {

    public GameObject Avatar;
    public GameObject Avatar2;
    public GameObject UpClothes;
    public GameObject DownClothes;
    public float smooth = 2.0f;
    public float tiltAngle = 30.0f;
    // Use this for initialization

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void StopModelAnimation()
    {
        // Putting the Animator into playback mode halts its normal state updates; StopPlayback in
        // RestartAnimation returns it to live evaluation.
        Avatar.GetComponent<Animator>().StartPlayback();
    }

    public void RestartAnimation()
    {
        Avatar.GetComponent<Animator>().StopPlayback();
    }

    public void RePlayAnimation()
    {
    }

    public void AddNewModel()
    {
        Avatar2.gameObject.SetActive(true);
       // The modulo keeps only the phase within the current loop. For example, 3.25 becomes 0.25,
       // so Avatar2 starts swingLeg a quarter of the way in.
       float _ratio = Avatar.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
        Avatar2.GetComponent<Animator>().Play("swingLeg", 0, _ratio);
    }

    public void SyncAnime(GameObject _Cloth, string _animeName)
    {
        float _ratio = Avatar.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
        _Cloth.GetComponentInChildren<Animator>().Play(_animeName, 0, _ratio);
    }
}

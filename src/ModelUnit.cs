/*
 * Wraps one garment model. At start it registers its Cloth component, if present, with
 * PhysicsControl, and it can restart its Animator so it plays in step with a reference model's
 * current phase.
 */
using UnityEngine;

public class ModelUnit : MonoBehaviour
{
    public CLOTHES_TYPE m_PhysicType;
    public Cloth m_PhysicPart;
    public Animator m_Anime;
    public GameObject m_clothes;
    public GameObject m_pants;
    // Use this for initialization
    void Start()
    {
        m_PhysicPart = GetComponent<Cloth>();

        if (m_PhysicPart != null)
        {
            SettingItSelf();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SettingItSelf()
    {
        PhysicsControl.Instance.SetupCloth(m_PhysicType, m_PhysicPart);
    }

    public void SyncAnime(string _animeName)
    {
        // Phase is the fractional part of the avatar's layer-0 normalized time, for example 2.4
        // gives 0.4, and the named state starts at that point.
        float _ratio = ModelManager.Instance.Avatar.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
        m_Anime.Play(_animeName, 0, _ratio);

    }

    public void SyncAnime()
    {
        // This overload copies both the user's model's current state (by hash) and its phase, so
        // no clip name is needed.
        float _ratio = UserManager.Instance.m_user.m_Model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime % 1;
        int _hash = UserManager.Instance.m_user.m_Model.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).shortNameHash;
        m_Anime.Play(_hash, 0, _ratio);

    }

    public void OpenUpClothes(bool _open)
    {
        m_clothes.SetActive(_open);
    }

    public void OpenPants(bool _open)
    {
        m_pants.SetActive(_open);
    }
}

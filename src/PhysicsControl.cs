/*
 * Holds the cloth simulations for hair, upper and lower garments, filled in as models register
 * them. It switches all of them on or off together, keeping a flag and an optional label in step.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhysicsControl : SingletonMonoBehaviour<PhysicsControl> {

    public Cloth m_hair;
    public Cloth m_upCloth;
    public Cloth m_downCloth;
    public bool m_PhysicsOn;
    public Text m_switchText;
    // Use this for initialization
    void Start()
    {
        // Start only sets the label from the serialized flag; it does not enable or disable any
        // cloth.
        if (m_PhysicsOn)
        {
            if (m_switchText != null)
            {
                m_switchText.text = "Physics On";
            }
        }
        else
        {
            if (m_switchText != null)
            {
                m_switchText.text = "Physics Off";
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetupCloth(CLOTHES_TYPE _type, Cloth _cloth)
    {
        // A later registration of the same type replaces the earlier one. Types other than these
        // three, such as a one-piece dress, are not stored.
        if (_type == CLOTHES_TYPE.UP_CLOTHES)
        {
            m_upCloth = _cloth;
        }
        if (_type == CLOTHES_TYPE.DOWN_CLOTHES)
        {
            m_downCloth = _cloth;
        }
        if (_type == CLOTHES_TYPE.HAIR)
        {
            m_hair = _cloth;
        }
    }

    public void SwitchPhysics()
    {
        // The flag chooses the direction, and Open/ClosePhysics update it, so repeated calls
        // alternate on and off.
        if (m_PhysicsOn)
        {
            ClosePhysics();
            if (m_switchText != null)
            {
                m_switchText.text = "Physics Off";
            }
        }
        else
        {
            OpenPhysics();
            if (m_switchText != null)
            {
                m_switchText.text = "Physics On";
            }
        }
    }

    public void OpenPhysics()
    {
        // Each slot is null-checked because a type may never have registered a cloth.
        if (m_upCloth != null)
        {
            m_upCloth.enabled = true;
        }
        if (m_downCloth != null)
        {
            m_downCloth.enabled = true;
        }
        if (m_hair != null)
        {
            m_hair.enabled = true;
        }
        m_PhysicsOn = true;
    }

    public void ClosePhysics()
    {
        if (m_upCloth != null)
        {
            m_upCloth.enabled = false;
        }
        if (m_downCloth != null)
        {
            m_downCloth.enabled = false;
        }
        if (m_hair != null)
        {
            m_hair.enabled = false;
        }
        m_PhysicsOn = false;
    }
}

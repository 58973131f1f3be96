/*
 * When test is called, opens the OBJ file named by m_objFileName from the obj folder under
 * persistentDataPath through ObjLoader.
 */
using UnityEngine;

public class outerHaven : MonoBehaviour
{
    public string m_Domain = "https://rails-env.example/\u202F";
    public string m_objFileName = "jac_AP20k.obj";

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void test()
    {
        ObjLoader.Instance.OpenConverObj(Application.persistentDataPath + "/obj/" + m_objFileName);
    }
}

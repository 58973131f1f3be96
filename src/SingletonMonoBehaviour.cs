using UnityEngine;



/// <summary>
/// Singleton that returns the instance in the scene, or creates a GameObject to hold one if none
/// exists.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            // Unity's overloaded == treats a destroyed object as null, so the lookup runs again
            // after the instance is destroyed.
            if (SingletonMonoBehaviour<T>.instance == null)
            {
                // Check the exsitence of instance from the current scene.
                T t = FindObjectOfType(typeof(T)) as T;
                if (t != null)
                {
                    SingletonMonoBehaviour<T>.instance = t;

                }
                else
                {
                    // If there is no instance, create new instance.
                    GameObject gameObject = new GameObject(string.Format("Singleton [{0}]", typeof(T).Name));
                    SingletonMonoBehaviour<T>.instance = gameObject.AddComponent<T>();
                }
            }
            return SingletonMonoBehaviour<T>.instance;
        }
    }


    /// <summary>
    /// A later duplicate destroys its whole GameObject, including any other components on it.
    /// </summary>
    protected virtual void Awake()
    {
        // Check the existence of instance when the game starts
        // make instance alone
        if (SingletonMonoBehaviour<T>.instance != null)
        {
            // If there is the instance which is not this one
            // destroy this object.
            if (SingletonMonoBehaviour<T>.instance != this)
                Destroy(this.gameObject);

        }
        else
        {
            // If it is the first instance, assign to _instance.
            SingletonMonoBehaviour<T>.instance = this as T;
            
        }
    }

    /// <summary>
    /// Any instance destroyed clears the static reference, a duplicate included; the next Instance
    /// call then searches the scene again.
    /// </summary>
    protected virtual void OnDestroy()
    {
        SingletonMonoBehaviour<T>.instance = null;
    }

    /// <summary>
    /// Clearing on quit leaves no reference to the old object for the next play session.
    /// </summary>
    protected virtual void OnApplicationQuit()
    {
        SingletonMonoBehaviour<T>.instance = null;
    }

}

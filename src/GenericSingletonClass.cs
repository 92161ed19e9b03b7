/*
 * Base for components that need one persistent instance of T. Instance finds an existing T or
 * creates a GameObject named after T to hold one; Awake keeps the first instance across scene
 * loads and destroys the whole GameObject of any later duplicate.
 */
using UnityEngine;

public class GenericSingletonClass<T> : MonoBehaviour where T : Component  {

    static T instance;

    public static T Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<T> ();
                if (instance == null) {
                    GameObject obj = new GameObject ();
                    obj.name = typeof(T).Name ;
                    instance = obj.AddComponent<T> ();
                }
            }
            return instance;
        }
    }

    public virtual void Awake()
    {
        if (instance == null || instance == this) {
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(this.gameObject);
        }
    }

}

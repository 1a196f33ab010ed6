// Replacement for the outside library MonoSingleton<T>: small working stand-in (generic MonoBehaviour singleton).
using UnityEngine;

/// <summary>
/// Instance is the registered component, else the first live one in the scene, else a new
/// GameObject carrying the component. Awake registers the first instance.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Object.FindObjectOfType<T>();
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = (T)this;
        }
    }
}

/*
 * Generic Unity singleton: Instance finds an existing component or creates one, and Awake records
 * the first instance and calls Init.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
{
    private static T instance;

    public static T Instance
    {
        get {
            if(instance == null)
            {
                instance = FindObjectOfType<T>();
                // If no instance exists, AddComponent runs Awake, which sets instance.
                if ( instance == null )
                    new GameObject("Singleton of " + typeof( T ) ).AddComponent<T>();
                else
                    instance.Init();
            }

            return instance; 
        }
    }

    protected void Awake()
    {
        if (instance == null)
        {
            instance = this as T;
            Init();
        }
    }

    public virtual void Init() { }
}

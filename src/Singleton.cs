using UnityEngine;

/// <summary>
/// Be aware this will not prevent a non singleton constructor
///   such as `T myT = new T();`
/// To prevent that, add `protected T () {}` to your singleton class.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static object _lock = new object();
    private static T _instance;
    private static bool applicationIsQuitting = false;

    public static T Instance
    {
        get
        {
            // Once the application quits, Instance returns null from then on, so late access
            // during shutdown does not create a new object.
            if (applicationIsQuitting)
            {
                return null;
            }

            lock(_lock)
            {
                if (_instance == null)
                {
                    // The scene is searched first. If several instances exist, an error is logged
                    // and one of them is still returned.
                    _instance = (T) FindObjectOfType(typeof(T));
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                                       " - there should never be more than 1 singleton!" +
                                       " Reopenning the scene might fix it.");
                        return _instance;
                    }

                    // When none exists in the scene, a hidden-named object is created and kept
                    // across scene loads.
                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "[S] " + typeof(T).ToString();

                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }


    public void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}

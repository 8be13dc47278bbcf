using UnityEngine;

/// <summary>
///     Be aware this will not prevent a non singleton constructor
///     such as `T myT = new T();`
///     To prevent that, add `protected T () {}` to your singleton class.
/// 
///     As a note, this is made as MonoBehaviour because we need Coroutines.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    /// <summary>
    /// Instance is the current version of this singleton.
    /// </summary>
    public static T Instance
    {
        get
        {
            // Once any instance was destroyed, every later access returns null so nothing is
            // recreated during shutdown.
            if (applicationIsQuitting)
            {
                Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
                "' is al verwijderd. Zal geen nieuwe aanmaken - return null.");
                return null;
            }

            // The lock covers the lookup and creation, but Unity object APIs are expected on the
            // main thread anyway.
            lock (_lock)
            {
                if (_instance == null)
                {
                    // Find currently loaded instances.
                    _instance = (T)FindObjectOfType(typeof(T));

                    // Fallback: If there are more instances for this singleton: log an error.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Instance '" + typeof(T) +
                        "' staat meerdere keren in de scene, probeer de scene te heropenen of verwijder een instance.");
                        // Returns the first found instance without creating another.
                        return _instance;
                    }


                    // Fallback: If there is no instance available: Create a new singleton.
                    if (_instance == null)
                    {
                        var singletonObject = new GameObject();
                        _instance = singletonObject.AddComponent<T>();
                        // The name is only for finding the object in the hierarchy.
                        singletonObject.name = "Manager " + typeof(T).ToString();

                        // Make this singleton stay alive while loading a new scene and not get destroyed.
                        DontDestroyOnLoad(singletonObject);
                    }
                }

                return _instance;
            }
        }
    }

    /// <summary>
    /// This function sets that the application is quitting.
    /// </summary>
    public void OnDestroy()
    {
        // Set on any destroy, including a scene unload, so after that Instance stays null for the
        // rest of the run.
        applicationIsQuitting = true;
    }

    private static object _lock = new object();
    private static bool applicationIsQuitting = false;
}

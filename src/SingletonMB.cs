using UnityEngine;

/// <summary>
/// The one component of type T: the first one found among the active objects, or else a new one
/// on its own object named after the type. Subclasses keep their own Awake and OnEnable.
/// </summary>
public class SingletonMB<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            // Unity's == also counts a destroyed component as null, so one is then found or made
            // again.
            if (_instance == null)
            {
                _instance = Object.FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}

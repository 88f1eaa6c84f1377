using UnityEngine;

/// <summary>
/// One shared instance of T: the object of T already in the scenes if there is one, else a new
/// GameObject carrying T that is kept across scene loads. The new object wakes only after Instance
/// is set, so its Awake may use Instance.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    go.SetActive(false);
                    _instance = go.AddComponent<T>();
                    DontDestroyOnLoad(go);
                    go.SetActive(true);
                }
            }
            return _instance;
        }
    }
}

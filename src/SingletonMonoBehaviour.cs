using UnityEngine;

/// <summary>
/// A MonoBehaviour with one instance in the scene, reached through Instance.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this as T;
        OnAwake();
    }

    protected virtual void OnAwake()
    {
    }
}

using UnityEngine;

/// <summary>
/// The base of the game's managers. Instance is the one object of T in the scene; if there is none, it
/// is created on its own GameObject on first use.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<T>();
            if (m_Instance == null)
                m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
            return m_Instance;
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_Instance == this)
            m_Instance = null;
    }
}

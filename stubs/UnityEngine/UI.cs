// Stand-in for the Unity engine: UI Text and Button (its onClick), UnityEvent and UnityAction, the
// analytics call (it writes the event it would send), and the SceneManagement namespace.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction call in m_Listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public Events.UnityEvent onClick { get; } = new Events.UnityEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    // Only so the panel's using line resolves: nothing in it is called.
    internal static class Empty
    {
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>Writes the event it would send.</summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            System.Console.WriteLine("[analytics] " + customEventName + " " + string.Join(", ", eventData));
        }
    }
}

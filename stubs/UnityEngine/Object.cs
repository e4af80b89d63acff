// Stand-in for the Unity engine (UnityEngine.Object, Component, GameObject): only what the game's
// scripts call. Destroy takes effect at once; a destroyed object compares equal to null, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private bool m_Destroyed;

        public string name { get; set; }

        public static void Destroy(Object obj)
        {
            if (obj == null)
                return;
            obj.OnDestroyed();
            obj.m_Destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        /// <summary>Components of type T on active GameObjects, as in Unity.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.s_Live.Where(go => go.activeSelf).SelectMany(go => go.m_Components).OfType<T>().ToArray();
        }

        internal virtual void OnDestroyed()
        {
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            return IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public override bool Equals(object other)
        {
            return other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal override void OnDestroyed()
        {
            gameObject.m_Components.Remove(this);
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_Live = new List<GameObject>();
        internal readonly List<Component> m_Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            s_Live.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        /// <summary>Awake and OnEnable run at once when the object is active, else at its activation.</summary>
        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            m_Components.Add(component);
            if (activeSelf && component is MonoBehaviour behaviour)
                behaviour.Activate();
            return component;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            // Turning an object off only flips activeSelf here and calls nothing on its
            // behaviours, whereas Unity calls OnDisable on each enabled one.
            activeSelf = value;
            if (value)
                foreach (MonoBehaviour behaviour in m_Components.OfType<MonoBehaviour>().ToList())
                    behaviour.Activate();
        }

        internal override void OnDestroyed()
        {
            foreach (Component component in m_Components.ToList())
                Destroy(component);
            s_Live.Remove(this);
        }
    }
}

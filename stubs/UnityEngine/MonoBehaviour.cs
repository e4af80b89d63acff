// Stand-in for the Unity engine's MonoBehaviour and its frame loop. Messages (Awake, OnEnable, Start,
// OnDestroy) are found by name as Unity finds them. Frames.Run is the stand-in's own: it runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        private bool m_Awoken;
        internal bool m_StartQueued;

        internal void Activate()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                SendMessage("Awake");
            }
            SendMessage("OnEnable");
            if (!m_StartQueued)
            {
                m_StartQueued = true;
                Frames.s_ToStart.Add(this);
            }
        }

        internal void SendMessage(string message)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }

        /// <summary>Runs the routine to its first yield at once; it resumes once a frame after that.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(this, routine);
            if (routine.MoveNext())
                Frames.s_Coroutines.Add(coroutine);
            return coroutine;
        }

        internal bool IsRunning
        {
            get { return this != null && gameObject.activeSelf; }
        }

        internal override void OnDestroyed()
        {
            if (m_Awoken)
                SendMessage("OnDestroy");
            base.OnDestroyed();
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
        }
    }

    /// <summary>The stand-in's own frame loop, which Unity runs by itself.</summary>
    public static class Frames
    {
        internal static readonly List<MonoBehaviour> s_ToStart = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();

        /// <summary>
        /// Runs one frame: Start for behaviours enabled since the last one, then every coroutine resumes
        /// once. Coroutines of destroyed or inactive objects stop, as in Unity; an exception is logged
        /// and ends its coroutine. Returns whether anything waits for a later frame.
        /// </summary>
        public static bool Run()
        {
            List<Coroutine> coroutines = s_Coroutines.ToList();
            s_Coroutines.Clear();

            List<MonoBehaviour> toStart = s_ToStart.ToList();
            s_ToStart.Clear();
            foreach (MonoBehaviour behaviour in toStart)
            {
                // Start waits for the next activation of an object that was deactivated before it ran.
                if (behaviour.IsRunning)
                    behaviour.SendMessage("Start");
                else
                    behaviour.m_StartQueued = false;
            }

            foreach (Coroutine coroutine in coroutines.Where(c => c.m_Owner.IsRunning))
            {
                try
                {
                    if (coroutine.m_Routine.MoveNext())
                        s_Coroutines.Add(coroutine);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            return s_Coroutines.Count > 0 || s_ToStart.Count > 0;
        }
    }
}

// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour; not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public Component() { }

        public GameObject gameObject => mGameObject;
        public Transform transform => mGameObject.transform;

        public T GetComponent<T>() => mGameObject.GetComponent<T>();
        public T GetComponentInParent<T>(bool includeInactive = false) => mGameObject.GetComponentInParent<T>(includeInactive);

        /// <summary>Stand-in hook: called once a frame (after LateUpdate) on every component of an active object
        /// (behaviours only when enabled).</summary>
        internal virtual void OnEngineFrame() { }

        /// <summary>Stand-in hook: called on a fresh clone made by Instantiate, before any message.</summary>
        internal virtual void ResetEngineState() { }

        /// <summary>Destroying a component: OnDisable, OnDestroy, then it is removed from its object.</summary>
        internal override void DestroyNow()
        {
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            if (this is Behaviour b) b.SetEnableCalled(false);
            if (this is MonoBehaviour m)
            {
                Coroutines.StopAll(m);
                if (m.mAwake) Messages.Call(m, "OnDestroy");
                Coroutines.StopAll(m);
            }
            mDestroyed = true;
            mGameObject.mComponents.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;
        /// <summary>OnEnable was called and OnDisable not yet.</summary>
        internal bool mEnableCalled;

        public Behaviour() { }

        public bool enabled => mEnabled;
        public bool isActiveAndEnabled => mEnabled && mGameObject.IsLive;

        internal void RefreshEnabled() => SetEnableCalled(mEnabled && !mDestroyed && mGameObject.IsLive);

        internal void SetEnableCalled(bool on)
        {
            if (mEnableCalled == on) return;
            mEnableCalled = on;
            if (this is MonoBehaviour) Messages.Call(this, on ? "OnEnable" : "OnDisable");
        }

        internal override void ResetEngineState() { mEnableCalled = false; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwake, mStarted;

        public MonoBehaviour() { }

        internal override void ResetEngineState() { base.ResetEngineState(); mAwake = false; mStarted = false; }

        public static void print(object message) => Debug.Log(message);

        /// <summary>Runs the routine at once up to its first yield; needs an active object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!mGameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.mOwner == this) routine.mDone = true; }
        public void StopAllCoroutines() => Coroutines.StopAll(this);
    }

    /// <summary>Finds and calls message methods by reflection: private or public, inherited, the most derived one.</summary>
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), List<MethodInfo>> sCache = new Dictionary<(Type, string), List<MethodInfo>>();

        private static List<MethodInfo> Find(Type type, string name)
        {
            lock (sCache)
            {
                if (sCache.TryGetValue((type, name), out List<MethodInfo> found)) return found;
                found = new List<MethodInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(flags))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) found.Add(m);
                sCache[(type, name)] = found;
                return found;
            }
        }

        /// <summary>Calls the parameterless method if there is one; returns its result.</summary>
        internal static object Call(Component target, string name)
        {
            foreach (MethodInfo m in Find(target.GetType(), name))
                if (m.GetParameters().Length == 0) return Invoke(m, target, null);
            return null;
        }

        /// <summary>SendMessage: a one-parameter method that takes the value, else a parameterless one.</summary>
        internal static bool Send(Component target, string name, object value)
        {
            List<MethodInfo> methods = Find(target.GetType(), name);
            for (int pass = 0; pass < 2; pass++)
            {
                // With a value, a method taking it comes first; without one, a parameterless method.
                int arity = (value != null) == (pass == 0) ? 1 : 0;
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length != arity) continue;
                    if (arity == 1 && (value == null ? ps[0].ParameterType.IsValueType : !ps[0].ParameterType.IsInstanceOfType(value))) continue;
                    Invoke(m, target, arity == 1 ? new[] { value } : null);
                    return true;
                }
            }
            return false;
        }

        /// <summary>An exception in a message is logged and the engine goes on, as in the engine.</summary>
        private static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }
}

// Stand-in for the Unity engine's Object (identity, Destroy, Instantiate); not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int sNextId;
        private int mInstanceId = Interlocked.Increment(ref sNextId);
        internal string mName = string.Empty;
        internal bool mDestroyed;

        public Object() { }

        /// <summary>A component's name is its GameObject's name, as in the engine.</summary>
        public string name
        {
            get { return this is Component c && (object)c.mGameObject != null ? c.mGameObject.mName : mName; }
            set { if (this is Component c && (object)c.mGameObject != null) c.mGameObject.mName = value; else mName = value; }
        }

        internal static bool IsAlive(Object o) => (object)o != null && !o.mDestroyed;

        /// <summary>A destroyed object compares equal to null, as in the engine.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool an = !IsAlive(a), bn = !IsAlive(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => IsAlive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override int GetHashCode() => mInstanceId;
        public override string ToString() => IsAlive(this) ? name + " (" + GetType().FullName + ")" : "null";

        // ---- Destroy ----

        public static void Destroy(Object obj) { if (IsAlive(obj)) obj.DestroyNow(); }
        /// <summary>Destroys after <paramref name="t"/> seconds of simulated time (checked at the start of each frame).</summary>
        public static void Destroy(Object obj, float t)
        {
            if (t <= 0f) Destroy(obj);
            else if (IsAlive(obj)) EngineLoop.sDelayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.sTime + t));
        }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which moves the object's root into a scene that
        /// survives scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal virtual void DestroyNow() { mDestroyed = true; }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) => Clone(original, null, false, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Clone(original, null, true, new KeyValuePair<Vector3, Quaternion>(position, rotation));
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        /// <summary>A shallow copy with a fresh id, not destroyed.</summary>
        internal Object CloneRaw()
        {
            // Every field is copied as it stands, private and non-serialized ones included.
            // Reference fields other than the Object references, arrays and lists that RemapFields
            // handles stay shared with the original. Unity differs: it copies only serialized
            // fields and deep-copies serializable plain classes.
            Object o = (Object)MemberwiseClone();
            o.mInstanceId = Interlocked.Increment(ref sNextId);
            o.mDestroyed = false;
            return o;
        }

        private static Object Clone(Object original, Transform parent, bool worldStays, KeyValuePair<Vector3, Quaternion>? pose)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is Component comp)
            {
                GameObject goClone = (GameObject)Clone(comp.gameObject, parent, worldStays, pose);
                return goClone.mComponents[comp.gameObject.mComponents.IndexOf(comp)];
            }
            if (!(original is GameObject go))
            {
                Object copy = original.CloneRaw();
                copy.mName = original.mName + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(go, map);
            root.mName = go.mName + "(Clone)";
            foreach (object c in map.Values)
                if (c is Component cc) RemapFields(cc, map);

            // Place the root: the original's world pose, or its local pose under the new parent.
            Transform ot = go.transform, t = root.transform;
            if (parent == null || worldStays || pose.HasValue)
            {
                t.mLocalPosition = ot.position;
                t.mLocalRotation = ot.rotation;
                t.mLocalScale = ot.lossyScale;
                if (parent != null) t.Attach(parent, true);
            }
            else t.Attach(parent, false);
            if (pose.HasValue) { t.position = pose.Value.Key; t.rotation = pose.Value.Value; }

            Register(root);
            if (root.IsLive) root.Activate();
            return root;
        }

        private static void Register(GameObject go)
        {
            EngineLoop.sObjects.Add(go);
            foreach (Transform ch in go.transform.mChildren) Register(ch.gameObject);
        }

        private static GameObject CloneTree(GameObject go, Dictionary<object, object> map)
        {
            var c = new GameObject(go);
            map[go] = c;
            foreach (Component comp in go.mComponents)
            {
                if (comp.mDestroyed) continue;
                var cc = (Component)comp.CloneRaw();
                cc.mGameObject = c;
                cc.ResetEngineState();
                c.mComponents.Add(cc);
                map[comp] = cc;
            }
            Transform ct = c.transform;
            foreach (Transform child in go.transform.mChildren)
            {
                GameObject chc = CloneTree(child.gameObject, map);
                chc.transform.mParent = ct;
                ct.mChildren.Add(chc.transform);
            }
            return c;
        }

        /// <summary>Fields pointing inside the cloned hierarchy point to the clones; lists and arrays are copied.</summary>
        private static void RemapFields(Component c, Dictionary<object, object> map)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = c.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour)
                     && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(flags))
                {
                    object v = f.GetValue(c);
                    if (v == null) continue;
                    Type ft = f.FieldType;
                    if (v is Object)
                    {
                        if (map.TryGetValue(v, out object n)) f.SetValue(c, n);
                    }
                    else if (ft.IsArray)
                    {
                        var arr = (Array)((Array)v).Clone();
                        for (int i = 0; i < arr.Length; i++)
                            if (arr.GetValue(i) is object e && map.TryGetValue(e, out object n)) arr.SetValue(n, i);
                        f.SetValue(c, arr);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var list = (IList)Activator.CreateInstance(ft, v);
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] is object e && map.TryGetValue(e, out object n)) list[i] = n;
                        f.SetValue(c, list);
                    }
                }
            }
        }
    }
}

// Stand-in for the Unity engine's GameObject (components, activation, Find, SendMessage); not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0 }

    public sealed class GameObject : Object
    {
        /// <summary>The Transform is always the first component.</summary>
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        /// <summary>A registered prefab (Resources.Register): no lifecycle messages, not found by Find.</summary>
        internal bool mIsAsset;
        /// <summary>Set while OnDisable/OnDestroy of a destroy are running.</summary>
        internal bool mDying;

        /// <summary>
        /// Any layer number is kept in this stub, unlike Unity, which logs an error for a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mComponents.Add(new Transform { mGameObject = this });
            EngineLoop.sObjects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>For Instantiate: a bare copy of the object's own settings, no components, not in the scene.</summary>
        internal GameObject(GameObject original)
        {
            mName = original.mName;
            mActiveSelf = original.mActiveSelf;
            layer = original.layer;
            tag = original.tag;
        }

        public Transform transform => (Transform)mComponents[0];
        public bool activeSelf => mActiveSelf;
        public bool activeInHierarchy
        {
            get { Transform p = transform.mParent; return mActiveSelf && ((object)p == null || p.gameObject.activeInHierarchy); }
        }
        /// <summary>Active in the scene: gets lifecycle messages, Update and coroutines.</summary>
        internal bool IsLive
        {
            get
            {
                Transform p = transform.mParent;
                return mActiveSelf && !mDestroyed && !mDying && !mIsAsset && ((object)p == null || p.gameObject.IsLive);
            }
        }

        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool was = IsLive;
            mActiveSelf = value;
            AfterLiveChange(was);
        }

        internal void AfterLiveChange(bool wasLive)
        {
            bool now = IsLive;
            if (now && !wasLive) Activate();
            else if (wasLive && !now) Deactivate();
        }

        /// <summary>Awake (once) then OnEnable of each component, then the same for the active children.</summary>
        internal void Activate()
        {
            foreach (Component c in mComponents.ToArray())
            {
                if (!IsLive) return;
                if (!c.mDestroyed) Wake(c);
            }
            foreach (Transform ch in transform.mChildren.ToArray())
                if (ch.gameObject.IsLive) ch.gameObject.Activate();
        }

        private static void Wake(Component c)
        {
            if (c is MonoBehaviour m && !m.mAwake)
            {
                m.mAwake = true;
                Messages.Call(m, "Awake");
            }
            if (c is Behaviour b && !c.mDestroyed) b.RefreshEnabled();
        }

        /// <summary>OnDisable of enabled behaviours and halting of coroutines, here and in the children.</summary>
        internal void Deactivate()
        {
            foreach (Component c in mComponents.ToArray())
            {
                if (c is Behaviour b) b.RefreshEnabled();
                if (c is MonoBehaviour m) Coroutines.StopAll(m);
            }
            foreach (Transform ch in transform.mChildren.ToArray())
                if (ch.gameObject.mActiveSelf && !ch.mDestroyed) ch.gameObject.Deactivate();
        }

        /// <summary>
        /// Destruction happens at once here, so the object and its children are gone as soon as
        /// Destroy returns. Unity differs: it only marks the object and destroys it after the
        /// current frame's update loop.
        /// </summary>
        internal override void DestroyNow()
        {
            var all = new List<GameObject>();
            Collect(all);
            bool live = IsLive;
            foreach (GameObject go in all) go.mDying = true;
            if (live) Deactivate();
            foreach (GameObject go in all)
                foreach (Component c in go.mComponents.ToArray())
                    if (c is MonoBehaviour m && m.mAwake && !m.mDestroyed) Messages.Call(m, "OnDestroy");
            foreach (GameObject go in all)
            {
                foreach (Component c in go.mComponents)
                {
                    if (c is MonoBehaviour m) Coroutines.StopAll(m);
                    c.mDestroyed = true;
                }
                go.mDestroyed = true;
                EngineLoop.sObjects.Remove(go);
            }
            Transform p = transform.mParent;
            if ((object)p != null) p.mChildren.Remove(transform);
        }

        internal void Collect(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform ch in transform.mChildren) ch.gameObject.Collect(list);
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Awake (and OnEnable) at once when the object is active, else on its first activation.</summary>
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            if (IsLive) Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
                if (c is T t && !c.mDestroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c) && !c.mDestroyed) return c;
            return null;
        }

        /// <summary>This object, then its parents; only active objects unless includeInactive.</summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; (object)t != null; t = t.mParent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        // ---- Messages ----

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);

        /// <summary>Calls the method (public or private) on every component; not sent to inactive objects.</summary>
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!IsLive) return;
            bool received = false;
            foreach (Component c in mComponents.ToArray())
                if (!c.mDestroyed && Messages.Send(c, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>An active scene object by name, or by a path "A/B" of names ("/A/B": A is a root).</summary>
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = (rooted ? name.Substring(1) : name).Split('/');
            foreach (GameObject go in EngineLoop.sObjects)
            {
                if (!go.IsLive) continue;
                Transform t = go.transform;
                int i = parts.Length - 1;
                for (; i >= 0 && (object)t != null && t.gameObject.mName == parts[i]; i--) t = t.mParent;
                if (i < 0 && (!rooted || (object)t == null)) return go;
            }
            return null;
        }
    }
}

// Stand-in for the Unity engine: GameObject (components, active flags, tag, Find, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        /// Prefab assets (and clones being built) get no lifecycle calls and are not found by Find.
        internal bool mIsAsset;
        internal bool mDontDestroy;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when a tag that is not
        /// defined in the project is assigned.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            mIsAsset = asset;
            mTransform = new Transform();
            Attach(mTransform);
            if (!asset)
            {
                EngineLoop.Register(this);
            }
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return mTransform; } }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                return mActiveSelf && !mIsAsset && !mDestroyed
                    && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            mActiveSelf = value;
            EngineLoop.ActiveChanged(this, was);
        }

        internal Component Attach(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
            return c;
        }

        /// Replaces the plain Transform by a RectTransform in place, as adding a RectTransform does in Unity.
        internal RectTransform UseRectTransform()
        {
            if (mTransform is RectTransform rt)
            {
                return rt;
            }
            rt = new RectTransform();
            rt.TakeOver(mTransform);
            rt.mGameObject = this;
            mComponents[0] = rt;
            mTransform.mDestroyed = true;
            mTransform = rt;
            return rt;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                return UseRectTransform();
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            // No DisallowMultipleComponent check is made, so a second component of such a type is
            // still attached, whereas Unity refuses to add it.
            Component c = Attach((Component)Activator.CreateInstance(componentType, true));
            if (!mIsAsset)
            {
                EngineLoop.ComponentAdded(c);
            }
            return c;
        }

        /// The first component of type T (a class or an interface), or null.
        public T GetComponent<T>()
        {
            return mComponents.Find(c => c is T && !c.mDestroyed) is T found ? found : default(T);
        }

        public Component GetComponent(Type type)
        {
            return mComponents.Find(c => type.IsInstanceOfType(c) && !c.mDestroyed);
        }

        public T[] GetComponents<T>()
        {
            return mComponents.FindAll(c => c is T && !c.mDestroyed).ConvertAll(c => (T)(object)c).ToArray();
        }

        /// Searches this object and then its parents.
        public T GetComponentInParent<T>()
        {
            // Parents are searched whether or not they are active, unlike Unity, whose
            // GetComponentInParent skips inactive objects unless told to include them.
            for (Transform t = mTransform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        /// Calls the method named methodName (any visibility) on every MonoBehaviour of this object.
        public void SendMessage(string methodName, object value = null)
        {
            bool received = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (c is MonoBehaviour mb && !c.mDestroyed)
                {
                    received |= EngineLoop.CallMessage(mb, methodName, value);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        /// Finds an active object by name; a name with '/' matches the path of names ending at the object
        /// ("/A/B" starts at a root).
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            return EngineLoop.AllObjects().Find(go => go.activeInHierarchy && MatchesPath(go.mTransform, parts, name.StartsWith("/")));
        }

        static bool MatchesPath(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != parts[i])
                {
                    return false;
                }
            }
            return !fromRoot || t == null;
        }
    }
}

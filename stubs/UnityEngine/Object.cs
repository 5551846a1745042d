// Stand-in for the Unity engine: UnityEngine.Object (names, null-equality of destroyed objects, Instantiate,
// Destroy, DontDestroyOnLoad) and the cloner behind Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics UnityEngine.Object: ids come from a static counter, and destroyed objects compare
    /// equal to null. Instantiate clones a GameObject tree and attaches fresh components. It copies
    /// serializable fields through CopyFields and CopyValue, remapping references into the source
    /// tree to the clone, then places the root and passes it to EngineLoop.GoLive.
    /// </summary>
    public class Object
    {
        static int sNextId;
        [NonSerialized] int mId = ++sNextId;
        [NonSerialized] string mName = string.Empty;
        [NonSerialized] internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        public int GetInstanceID()
        {
            return mId;
        }

        /// True when the reference is null or the object was destroyed, as Unity's null check sees it.
        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.mDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other == null ? IsNull(this) : other is Object o && this == o;
        }

        public override int GetHashCode()
        {
            return mId;
        }

        public override string ToString()
        {
            return mName + " (" + GetType().FullName + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        /// The clone keeps the original's local position, rotation and scale under the new parent.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, position, rotation);
        }

        /// Destroys at the end of the current frame.
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                EngineLoop.QueueDestroy(obj, Time.time + t);
            }
        }

        /// Keeps the object's root across scene loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // Unity keeps only root objects here and warns for a child without keeping it; a
                // child here marks its whole root as kept.
                go.transform.root.gameObject.mDontDestroy = true;
            }
        }

        // ---- Instantiate: clone the hierarchy, copy serialized fields, remap references inside the clone.

        static Object Clone(Object original, Transform parent, bool setWorld, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // Unity copies only serialized fields and deep-copies serializable classes; here
                // every field is copied shallowly, private and [NonSerialized] ones included, so
                // lists and arrays are shared.
                Object copy = (Object)original.MemberwiseClone();
                copy.mId = ++sNextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, typeof(Component), map);
                }
            }
            Transform t = root.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
            }
            if (setWorld)
            {
                t.position = position;
                t.rotation = rotation;
            }
            else if (parent == null && source.transform.parent != null)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }
            EngineLoop.GoLive(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, true);
            go.tag = source.tag;
            go.layer = source.layer;
            go.mActiveSelf = source.mActiveSelf;
            Transform st = source.transform;
            Transform t = st is RectTransform ? go.UseRectTransform() : go.transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            if (st is RectTransform srt)
            {
                // After localPosition: the clone is not parented yet, so its anchoredPosition is copied.
                ((RectTransform)t).CopyRect(srt);
            }
            map[source] = go;
            map[st] = t;
            foreach (Component c in source.mComponents)
            {
                if (!(c is Transform))
                {
                    map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
                }
            }
            for (int i = 0; i < st.childCount; i++)
            {
                CloneTree(st.GetChild(i).gameObject, map).transform.SetParent(t, false);
            }
            return go;
        }

        /// Copies the fields Unity would serialize, declared below stopType. Engine stand-in types copy every
        /// field that is not [NonSerialized]; game types copy public or [SerializeField] ones.
        static void CopyFields(object source, object target, Type stopType, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != stopType && type != typeof(object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)
                        || (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)))
                    {
                        continue;
                    }
                    object value;
                    if (CopyValue(f.GetValue(source), map, out value))
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        static bool CopyValue(object value, Dictionary<Object, Object> map, out object result)
        {
            result = value;
            // A null field of a serializable class type stays null in the clone, whereas Unity's
            // serializer gives such a field a new default instance.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return true;
            }
            if (value is Object o)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped))
                {
                    result = mapped;
                }
                return true;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element;
                    copy.SetValue(CopyValue(array.GetValue(i), map, out element) ? element : null, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object element;
                    list.Add(CopyValue(item, map, out element) ? element : null);
                }
                result = list;
                return true;
            }
            if ((type.Attributes & TypeAttributes.Serializable) != 0 && !(type.Namespace ?? string.Empty).StartsWith("System"))
            {
                result = Activator.CreateInstance(type, true);
                CopyFields(value, result, null, map);
                return true;
            }
            return false;
        }
    }
}

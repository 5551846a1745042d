// Stand-in for the Unity engine: reads a prefab description (JSON) into a prefab asset.
//
// Prefab format: Resources/<path>.prefab.json holds one object; the root takes the file's name.
//   {
//     "name": "Child",                  object name (default "GameObject")
//     "active": true, "tag": "PokerCard", "layer": 0,         defaults: true, "Untagged", 0
//     "position": [x, y, z], "rotation": [x, y, z] (euler degrees), "scale": [x, y, z]   local values
//     "rect": { "anchorMin": [0, 0], "anchorMax": [1, 1], "anchoredPosition": [0, 0],
//               "sizeDelta": [100, 100], "pivot": [0.5, 0.5] }  makes the transform a RectTransform;
//               a "position" given beside it sets anchoredPosition (in the parent's rect as loaded)
//     "components": [ { "CardController": { "member": value, ... } }, { "BoxCollider2D": { "size": [2, 3] } } ],
//     "children": [ { ...same form... } ]
//   }
// A component is named by its class name (or full name, e.g. "UnityEngine.UI.Text"); its members are fields
// or settable properties of any visibility. Values:
//   numbers, strings, booleans; enums by name ("Vegas"); vectors, colors and rects as arrays of numbers
//   ([x, y], [r, g, b, a], [x, y, w, h]: a constructor with that many arguments); arrays and List<T> as JSON
//   arrays; [Serializable] classes and structs as JSON objects (members by name);
//   a reference to an object of this prefab: "A/B" (path from the root, "" is the root), giving the object,
//     its transform or the component of the member's type, or { "ref": "A/B", "component": "Text" };
//   an asset: { "asset": "Sprites/x" } (Resources path; a prefab for GameObject / component members);
//   a UnityEvent (e.g. Button.onClick): its persistent calls as an array of
//     { "target": "A/B", "component": "Game", "method": "OnClickButtonUndo", "arg": "text" }
//     (without "component", the first component of the target that has the method).
// Animator states: { "Animator": { "states": [ { "name": "Shake", "length": 0.5, "endEvent": "OnShakeEnd",
//   "next": "Idle" }, { "name": "Idle" } ] } }.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

        internal static GameObject Load(string json)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                var pending = new List<KeyValuePair<object, JsonElement>>();
                GameObject root = Build(doc.RootElement, null, pending);
                foreach (KeyValuePair<object, JsonElement> p in pending)
                {
                    SetMembers(p.Key, p.Value, root);
                }
                return root;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<object, JsonElement>> pending)
        {
            JsonElement v;
            var go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", true);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            go.mActiveSelf = !e.TryGetProperty("active", out v) || v.GetBoolean();
            go.tag = e.TryGetProperty("tag", out v) ? v.GetString() : go.tag;
            go.layer = e.TryGetProperty("layer", out v) ? v.GetInt32() : 0;
            if (e.TryGetProperty("rect", out v))
            {
                // Before "position": anchors keep anchoredPosition (0 unless given), and a position sets it.
                RectTransform rt = go.UseRectTransform();
                rt.anchoredPosition = Vector2.zero;
                SetMembers(rt, v, null);
            }
            Transform t = go.transform;
            if (e.TryGetProperty("position", out v))
            {
                t.localPosition = (Vector3)Convert(v, typeof(Vector3), null);
            }
            t.localRotation = e.TryGetProperty("rotation", out v) ? Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null)) : Quaternion.identity;
            t.localScale = e.TryGetProperty("scale", out v) ? (Vector3)Convert(v, typeof(Vector3), null) : Vector3.one;
            if (e.TryGetProperty("components", out v))
            {
                var fromJson = new HashSet<Component>();
                foreach (JsonElement c in v.EnumerateArray())
                {
                    foreach (JsonProperty p in c.EnumerateObject())
                    {
                        Type type = FindType(p.Name);
                        Component existing = go.GetComponent(type);
                        Component comp = existing != null && existing.GetType() == type && !fromJson.Contains(existing)
                            ? existing : go.AddComponent(type);
                        fromJson.Add(comp);
                        pending.Add(new KeyValuePair<object, JsonElement>(comp, p.Value));
                    }
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                foreach (JsonElement child in v.EnumerateArray())
                {
                    Build(child, t, pending);
                }
            }
            return go;
        }

        static Type FindType(string name)
        {
            Type found;
            if (!sTypes.TryGetValue(name, out found))
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = asm.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        types = ex.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t != null && typeof(Component).IsAssignableFrom(t) && (t.FullName == name || (found == null && t.Name == name)))
                        {
                            found = t;
                        }
                    }
                }
                if (found == null)
                {
                    throw new ArgumentException("Prefab: no component type " + name);
                }
                sTypes[name] = found;
            }
            return found;
        }

        static void SetMembers(object target, JsonElement members, GameObject root)
        {
            foreach (JsonProperty p in members.EnumerateObject())
            {
                FieldInfo field = null;
                PropertyInfo prop = null;
                for (Type t = target.GetType(); t != null && field == null && prop == null; t = t.BaseType)
                {
                    field = t.GetField(p.Name, Members);
                    prop = field == null ? t.GetProperty(p.Name, Members) : null;
                }
                if (field == null && prop == null)
                {
                    throw new ArgumentException("Prefab: " + target.GetType().Name + " has no member " + p.Name);
                }
                Type type = field != null ? field.FieldType : prop.PropertyType;
                object current = field != null ? field.GetValue(target) : prop.GetValue(target);
                object value = p.Value.ValueKind == JsonValueKind.Array && IsEvent(type) ? FillEvent(current ?? Activator.CreateInstance(type), p.Value, root)
                    : Convert(p.Value, type, root);
                if (field != null)
                {
                    field.SetValue(target, value);
                }
                else if (prop.CanWrite)
                {
                    prop.SetValue(target, value);
                }
            }
        }

        static object Convert(JsonElement v, Type type, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type) || type.IsInterface)
            {
                return Reference(v, type, root);
            }
            if (type == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (type.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
            }
            if (type.IsPrimitive)
            {
                return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False
                    ? v.GetBoolean() : System.Convert.ChangeType(v.GetDouble(), type);
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                Type element = type.IsArray ? type.GetElementType()
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                var items = new List<JsonElement>(v.EnumerateArray());
                if (element == null)
                {
                    return Construct(type, items, root);
                }
                Array array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(Convert(items[i], element, root), i);
                }
                if (type.IsArray)
                {
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in array)
                {
                    list.Add(item);
                }
                return list;
            }
            if (v.ValueKind == JsonValueKind.Number)
            {
                return Construct(type, new List<JsonElement> { v }, root);
            }
            object obj = Activator.CreateInstance(type, true);
            SetMembers(obj, v, root);
            return obj;
        }

        /// A value built with the constructor that takes as many arguments as there are items.
        static object Construct(Type type, List<JsonElement> items, GameObject root)
        {
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                ParameterInfo[] ps = ctor.GetParameters();
                if (ps.Length == items.Count)
                {
                    var args = new object[ps.Length];
                    for (int i = 0; i < ps.Length; i++)
                    {
                        args[i] = Convert(items[i], ps[i].ParameterType, root);
                    }
                    return ctor.Invoke(args);
                }
            }
            throw new ArgumentException("Prefab: no " + type.Name + " constructor with " + items.Count + " arguments");
        }

        static object Reference(JsonElement v, Type type, GameObject root)
        {
            JsonElement e;
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("asset", out e))
            {
                Object asset = Resources.Load(e.GetString(), typeof(Component).IsAssignableFrom(type) ? type : type.IsInterface ? typeof(GameObject) : type);
                if (asset == null)
                {
                    Debug.LogWarning("Prefab: no asset " + e.GetString());
                }
                return asset;
            }
            string path = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetProperty("ref").GetString();
            Transform t = path == string.Empty ? root.transform : root.transform.Find(path);
            if (t == null)
            {
                throw new ArgumentException("Prefab: no object at " + path);
            }
            if (v.ValueKind == JsonValueKind.Object && v.TryGetProperty("component", out e))
            {
                type = FindType(e.GetString());
            }
            return type == typeof(GameObject) || type == typeof(Object) ? t.gameObject : (object)t.gameObject.GetComponent(type);
        }

        /// A UnityEvent-like type: it keeps a List of calls with a methodName member.
        static bool IsEvent(Type type)
        {
            return CallList(type) != null;
        }

        static FieldInfo CallList(Type type)
        {
            for (Type t = type; t != null && t.IsClass && t != typeof(object) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Members))
                {
                    if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)
                        && f.FieldType.GetGenericArguments()[0].GetField("methodName") != null)
                    {
                        return f;
                    }
                }
            }
            return null;
        }

        static object FillEvent(object evt, JsonElement calls, GameObject root)
        {
            FieldInfo listField = CallList(evt.GetType());
            var list = (IList)listField.GetValue(evt);
            if (list == null)
            {
                listField.SetValue(evt, list = (IList)Activator.CreateInstance(listField.FieldType));
            }
            Type callType = listField.FieldType.GetGenericArguments()[0];
            foreach (JsonElement c in calls.EnumerateArray())
            {
                object call = Activator.CreateInstance(callType, true);
                string method = c.GetProperty("method").GetString();
                JsonElement e;
                Object target;
                if (c.TryGetProperty("component", out e))
                {
                    target = (Object)Reference(c.GetProperty("target"), FindType(e.GetString()), root);
                }
                else
                {
                    var go = (GameObject)Reference(c.GetProperty("target"), typeof(GameObject), root);
                    target = Array.Find(go.GetComponents<MonoBehaviour>(), mb => EngineLoop.FindMessage(mb.GetType(), method) != null);
                }
                callType.GetField("target").SetValue(call, target);
                callType.GetField("methodName").SetValue(call, method);
                callType.GetField("argument").SetValue(call, c.TryGetProperty("arg", out e) ? Convert(e, typeof(string), root) : null);
                list.Add(call);
            }
            return evt;
        }
    }
}

// Stand-in for the Unity engine: Resources (files under <root>/Resources, found case-insensitively by path
// without extension) and the asset types. Prefabs are "<path>.prefab.json" (format: PrefabLoader.cs);
// TextAsset comes from .txt/.json/.bytes/.xml/.csv; Sprite, Texture2D, AudioClip, Material, Font and Mesh are
// blank placeholders that exist when a file of any extension is at that path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        const string PrefabExtension = ".prefab.json";
        static readonly string[] sTextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv" };
        static Dictionary<string, List<string>> sIndex;
        static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>();

        internal static void Clear()
        {
            sIndex = null;
            sCache.Clear();
        }

        /// Files under Resources/ by lower-case path without extension (".prefab.json" counts as one).
        static List<string> Files(string path)
        {
            if (sIndex == null)
            {
                sIndex = new Dictionary<string, List<string>>();
                string folder = Path.Combine(EngineLoop.sRoot, "Resources");
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
                    {
                        string rel = Path.GetRelativePath(folder, file).Replace('\\', '/');
                        if (rel.EndsWith(".meta"))
                        {
                            continue;
                        }
                        rel = rel.EndsWith(PrefabExtension) ? rel.Substring(0, rel.Length - PrefabExtension.Length)
                            : Path.ChangeExtension(rel, null);
                        List<string> list;
                        if (!sIndex.TryGetValue(rel.ToLowerInvariant(), out list))
                        {
                            sIndex[rel.ToLowerInvariant()] = list = new List<string>();
                        }
                        list.Add(file);
                    }
                }
            }
            List<string> found;
            return sIndex.TryGetValue(path.ToLowerInvariant(), out found) ? found : new List<string>();
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        /// The asset at path of that type (a Component type gives that component of the prefab), or null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            bool wantsPrefab = systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance);
            Type type = wantsPrefab ? typeof(GameObject) : systemTypeInstance;
            string key = type.Name + ":" + path.ToLowerInvariant();
            Object asset;
            if (!sCache.TryGetValue(key, out asset) || asset == null)
            {
                asset = null;
                foreach (string file in Files(path))
                {
                    bool isPrefab = file.EndsWith(PrefabExtension);
                    bool isText = Array.IndexOf(sTextExtensions, Path.GetExtension(file)) >= 0;
                    if (isPrefab ? wantsPrefab : (type == typeof(TextAsset) ? isText : !wantsPrefab))
                    {
                        string name = Path.GetFileName(isPrefab ? file.Substring(0, file.Length - PrefabExtension.Length) : file);
                        asset = CreateAsset(type, isPrefab ? name : Path.GetFileNameWithoutExtension(name), File.ReadAllBytes(file));
                        break;
                    }
                }
                sCache[key] = asset;
            }
            if (asset != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                return ((GameObject)asset).GetComponent(systemTypeInstance);
            }
            return asset;
        }

        /// Unity frees the asset; here the next Load reads the file again.
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Object> e in new List<KeyValuePair<string, Object>>(sCache))
            {
                if (ReferenceEquals(e.Value, assetToUnload))
                {
                    sCache.Remove(e.Key);
                }
            }
        }

        /// Stand-in extra (AssetBundle uses it): an asset of the type made from file bytes. GameObject reads a
        /// prefab description; TextAsset keeps the bytes; textures and sprites take the PNG / JPEG size.
        public static Object CreateAsset(Type type, string name, byte[] data)
        {
            Object asset;
            if (type == typeof(GameObject))
            {
                asset = PrefabLoader.Load(Encoding.UTF8.GetString(data));
            }
            else if (type == typeof(TextAsset))
            {
                asset = new TextAsset(data);
            }
            else if (type == typeof(Sprite))
            {
                var texture = (Texture2D)CreateAsset(typeof(Texture2D), name, data);
                asset = new Sprite { texture = texture, rect = new Rect(0, 0, texture.width, texture.height) };
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture))
            {
                var texture = new Texture2D(1, 1);
                texture.LoadImage(data);
                asset = texture;
            }
            else
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            asset.name = name;
            return asset;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] mBytes;

        internal TextAsset(byte[] bytes)
        {
            mBytes = bytes;
        }

        public byte[] bytes { get { return mBytes; } }

        /// UTF-8 text without a byte order mark.
        public string text { get { return new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF'); } }

        /// As Unity does, a text asset prints as its text.
        public override string ToString()
        {
            return text;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// Takes the size from PNG or JPEG bytes; false when the bytes are neither.
        public bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            for (int i = 2; data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 8 < data.Length; )
            {
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (data[i + 5] << 8) | data[i + 6];
                    width = (data[i + 7] << 8) | data[i + 8];
                    return true;
                }
                i += 2 + ((data[i + 2] << 8) | data[i + 3]);
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }

        public Rect textureRect { get { return rect; } }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Font : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class Mesh : Object
    {
    }
}

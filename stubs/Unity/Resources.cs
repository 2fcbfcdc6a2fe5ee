// Stand-in for UnityEngine (the Unity engine): Resources — assets are files under Resources/ in the build
// output (.txt/.json TextAsset, .anim AnimationClip, .mat Material, .wav AudioClip, .png Texture2D,
// .ttf Font). With no file, an untyped or GameObject load gives a blank prefab placeholder (outside the
// scene) named after the path, holding the values of a file path.prefab if there is one; other types give null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static readonly (string extension, Type type)[] kinds =
        {
            (".txt", typeof(TextAsset)), (".json", typeof(TextAsset)), (".anim", typeof(AnimationClip)),
            (".mat", typeof(Material)), (".wav", typeof(AudioClip)), (".png", typeof(Texture2D)), (".ttf", typeof(Font)),
        };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        static Object Load(string path, Type type)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            string assetName = Path.GetFileName(path);
            foreach ((string extension, Type kind) in kinds)
            {
                if (!type.IsAssignableFrom(kind)) continue;
                string file = Path.Combine(folder, path + extension);
                if (!File.Exists(file)) continue;
                if (!loaded.TryGetValue(file, out Object asset))
                {
                    asset = ReadAsset(file, kind);
                    asset.name = assetName;
                    loaded[file] = asset;
                }
                return asset;
            }
            if (!type.IsAssignableFrom(typeof(GameObject))) return null;
            string key = "prefab:" + path;
            if (!loaded.TryGetValue(key, out Object prefab))
            {
                prefab = new GameObject(assetName, true);
                string values = Path.Combine(folder, path + ".prefab");
                if (File.Exists(values)) SetValues((GameObject)prefab, File.ReadAllLines(values));
                loaded[key] = prefab;
            }
            return prefab;
        }

        // 占位预制体的值: 每行 "子物体路径 组件 字段 值" (值里的 \n 为换行)
        static void SetValues(GameObject prefab, string[] lines)
        {
            foreach (string line in lines)
            {
                string[] part = line.Split(new[] { ' ' }, 4);
                if (part.Length < 4) continue;
                Component component = prefab.transform.Find(part[0]).gameObject.GetComponent(Type.GetType(part[1]));
                FieldInfo field = component.GetType().GetField(part[2]);
                field.SetValue(component, Convert.ChangeType(part[3].Replace("\\n", "\n"), field.FieldType));
            }
        }

        static Object ReadAsset(string file, Type kind)
        {
            byte[] bytes = File.ReadAllBytes(file);
            if (kind == typeof(TextAsset)) return new TextAsset(bytes);
            if (kind == typeof(Texture2D))
            {
                Texture2D texture = new Texture2D(1, 1);
                texture.LoadImage(bytes);
                return texture;
            }
            return (Object)Activator.CreateInstance(kind, true);
        }

        internal static void Reset()
        {
            loaded.Clear();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] content;

        internal TextAsset(byte[] content)
        {
            this.content = content;
        }

        public string text { get { return new UTF8Encoding(false).GetString(content).TrimStart('\uFEFF'); } }
    }
}

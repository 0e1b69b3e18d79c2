// Stand-in for Unity's asset loading (AssetBundle, Addressables and their async handles) and
// for UNET's networking components, which cannot be had here. Asset bundles and the host's own
// content are plain-text files in the form that AssetFile below describes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public bool isDone => true;
        public float progress => 1f;
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class AssetBundleRequest : AsyncOperation
    {
    }

    public class AssetBundle : Object
    {
        private Dictionary<string, Object> assets;

        /// <summary>A missing file gives a request whose assetBundle is null.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            if (File.Exists(path))
            {
                request.assetBundle = new AssetBundle { name = Path.GetFileName(path), assets = AssetFile.Read(path) };
            }
            return request;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return assets.TryGetValue(name, out Object asset) ? asset as T : null;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return assets.Values.OfType<T>().ToArray();
        }

        public AssetBundleRequest LoadAllAssetsAsync()
        {
            return new AssetBundleRequest();
        }
    }

    /// <summary>
    /// Reads a plain-text asset file, the stand-in for a built asset bundle:
    /// <code>
    /// # a comment
    /// asset NAME Type field=value ...   an asset, named as it is loaded; fields set on the asset
    ///   Type field=value ...            a component on the GameObject above it
    ///   child NAME field=value ...      a child GameObject, fields set on its Transform; nesting
    ///                                   follows the indentation
    /// </code>
    /// A value is text, a number, true or false, an enum member, a type name (an entity state), or a
    /// reference: an asset's name, else a child path from the asset ('Model/Head'), giving the
    /// object, or its component of the field's type. A struct or plain class is its field values
    /// in order, comma-separated (an array as the last field takes the values left); an array
    /// is ';'-separated. Values hold no spaces.
    /// </summary>
    internal class AssetFile
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private readonly List<(object target, GameObject root, string assignment)> pending = new List<(object, GameObject, string)>();
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        internal static Dictionary<string, Object> Read(string path)
        {
            var file = new AssetFile();
            var parents = new Stack<(int indent, GameObject gameObject)>();
            GameObject root = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int indent = raw.Length - raw.TrimStart().Length;
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                while (parents.Count > 0 && parents.Peek().indent >= indent)
                {
                    parents.Pop();
                }
                object made;
                if (words[0] == "asset")
                {
                    Type type = FindType(words[2]);
                    made = type == typeof(GameObject) ? new GameObject(words[1]) : (Object)Activator.CreateInstance(type, true);
                    ((Object)made).name = words[1];
                    file.assets[words[1]] = (Object)made;
                    root = made as GameObject;
                    parents.Clear();
                    words = words.Skip(2).ToArray();
                }
                else if (words[0] == "child")
                {
                    var child = new GameObject(words[1]) { isPrefab = true };
                    child.transform.SetParent(parents.Peek().gameObject.transform, false);
                    parents.Push((indent, child));
                    made = child.transform;
                    words = words.Skip(1).ToArray();
                }
                else
                {
                    made = parents.Peek().gameObject.AddComponent(FindType(words[0]));
                }
                if (made is GameObject gameObject)
                {
                    gameObject.isPrefab = true;
                    parents.Push((indent, gameObject));
                }
                foreach (string assignment in words.Skip(1))
                {
                    file.pending.Add((made, root, assignment));
                }
            }
            foreach ((object target, GameObject owner, string assignment) in file.pending)
            {
                file.Assign(target, owner, assignment);
            }
            return file.assets;
        }

        private void Assign(object target, GameObject root, string assignment)
        {
            string[] parts = assignment.Split(new[] { '=' }, 2);
            FieldInfo field = target.GetType().GetField(parts[0]);
            PropertyInfo property = target.GetType().GetProperty(parts[0]);
            Type type = field?.FieldType ?? property?.PropertyType ?? throw new InvalidDataException($"{target.GetType().Name} has no field {parts[0]}");
            object value = Parse(type, parts[1], root);
            if (field != null)
            {
                field.SetValue(target, value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }

        private object Parse(Type type, string text, GameObject root)
        {
            if (type.IsArray)
            {
                string[] items = text.Length == 0 ? new string[0] : text.Split(';');
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                {
                    array.SetValue(Parse(type.GetElementType(), items[i], root), i);
                }
                return array;
            }
            return IsComposite(type) ? ParseComposite(type, new Queue<string>(text.Split(',')), root) : ParseScalar(type, text, root);
        }

        private static bool IsComposite(Type type)
        {
            return !type.IsPrimitive && !type.IsEnum && !type.IsArray && type != typeof(string) && type != typeof(Type) && !typeof(Object).IsAssignableFrom(type);
        }

        private object ParseComposite(Type type, Queue<string> values, GameObject root)
        {
            object made = Activator.CreateInstance(type, true);
            FieldInfo[] fields = type.GetFields().OrderBy(f => f.MetadataToken).ToArray();
            foreach (FieldInfo field in fields)
            {
                if (values.Count == 0 && !field.FieldType.IsArray)
                {
                    break;
                }
                object value;
                if (field.FieldType.IsArray)
                {
                    Type element = field.FieldType.GetElementType();
                    var items = new List<object>();
                    while (values.Count > 0)
                    {
                        items.Add(IsComposite(element) ? ParseComposite(element, values, root) : ParseScalar(element, values.Dequeue(), root));
                    }
                    Array array = Array.CreateInstance(element, items.Count);
                    Array.Copy(items.ToArray(), array, items.Count);
                    value = array;
                }
                else
                {
                    value = IsComposite(field.FieldType) ? ParseComposite(field.FieldType, values, root) : ParseScalar(field.FieldType, values.Dequeue(), root);
                }
                field.SetValue(made, value);
            }
            return made;
        }

        private object ParseScalar(Type type, string text, GameObject root)
        {
            if (type == typeof(string))
            {
                return text;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Type))
            {
                return FindType(text);
            }
            if (!typeof(Object).IsAssignableFrom(type))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            Object found = assets.TryGetValue(text, out Object asset) ? asset : root?.transform.Find(text)?.gameObject;
            if (found is GameObject gameObject && typeof(Component).IsAssignableFrom(type))
            {
                found = gameObject.GetComponent(type);
            }
            return found ?? throw new InvalidDataException($"No {type.Name} named {text}");
        }

        internal static Type FindType(string name)
        {
            if (!types.TryGetValue(name, out Type type))
            {
                type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types)
                    .Where(t => typeof(Object).IsAssignableFrom(t) || typeof(EntityStates.EntityState).IsAssignableFrom(t))
                    .FirstOrDefault(t => t.FullName == name || t.Name == name)
                    ?? throw new InvalidDataException("Unknown type " + name);
                types[name] = type;
            }
            return type;
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Answers from the host's own content, the data file hostcontent.txt beside this assembly,
    /// read once; its keys are the game's asset paths.
    /// </summary>
    public static class Addressables
    {
        private static Dictionary<string, Object> content;

        public static Dictionary<string, Object> hostContent =>
            content ?? (content = AssetFile.Read(Path.Combine(Path.GetDirectoryName(typeof(Addressables).Assembly.Location), "hostcontent.txt")));

        /// <summary>An unknown key gives a done handle with a null Result.</summary>
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            hostContent.TryGetValue((string)key, out Object asset);
            return new AsyncOperationHandle<T>(asset is T result ? result : default);
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T>
    {
        public AsyncOperationHandle(T result)
        {
            Result = result;
        }

        public bool IsDone => true;

        public T Result { get; }

        public T WaitForCompletion()
        {
            return Result;
        }
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>Set by the host: true where it is the server.</summary>
        public static bool active;
    }

    public class NetworkIdentity : MonoBehaviour
    {
    }

    public class NetworkTransform : MonoBehaviour
    {
    }
}

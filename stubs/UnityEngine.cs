// Stand-in for the Unity engine, which cannot be had here: its object model (Object,
// GameObject, Component, Transform, MonoBehaviour), Instantiate and Destroy, and a player loop
// that the host steps by hand. Only the members that the plug-in and its example call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>False once destroyed, as well as for null.</summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject)
            {
                return Instantiate(original, (Transform)null);
            }
            // Only public fields are copied here and in Copy; Unity's serializer also copies
            // private fields marked SerializeField.
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            GameObject.CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject prefab = original as GameObject;
            return (T)(Object)GameObject.Copy(prefab, parent, prefab.transform.localPosition, prefab.transform.localRotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)(Object)GameObject.Copy(original as GameObject, null, position, rotation);
        }

        /// <summary>Takes effect at once here, where the engine waits for the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so prefab assets are destroyed like any other object;
        /// Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (obj)
            {
                // No OnDisable or OnDestroy message is sent to the destroyed behaviours here;
                // Unity calls both.
                obj.OnDestroyed();
            }
        }

        internal virtual void OnDestroyed()
        {
            destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return GameObject.all.Where(g => g && !g.isPrefab).SelectMany(g => g.GetComponents<T>()).ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>Every object made, prefabs included; the player loop skips prefabs.</summary>
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();

        /// <summary>Assets from a bundle or the host's content: no Awake runs on them.</summary>
        internal bool isPrefab;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            all.Add(this);
        }

        public Transform transform { get; }

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (!isPrefab)
            {
                // Only Awake is sent. Unity also sends OnEnable here and Start before the object's
                // first Update, and this stub sends neither.
                Engine.Send(component, "Awake");
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            // includeInactive is ignored here and in the other lookups, because this stub has no
            // inactive objects.
            return Tree().SelectMany(g => g.components.OfType<T>()).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (Transform t = transform; t; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>This object and all below it, parents before children.</summary>
        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
            {
                foreach (GameObject below in child.gameObject.Tree())
                {
                    yield return below;
                }
            }
        }

        internal override void OnDestroyed()
        {
            foreach (GameObject below in Tree().ToArray())
            {
                below.destroyed = true;
                below.components.ForEach(c => c.destroyed = true);
            }
            transform.parent = null;
        }

        /// <summary>
        /// Copies a prefab with its children and components as the engine's serializer does:
        /// each component is made new (its own field initializers run) and its public fields are
        /// copied, references into the prefab pointing into the copy. Then Awake runs on the copy.
        /// </summary>
        internal static GameObject Copy(GameObject original, Transform parent, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject copy = CopyTree(original, null, map, pairs);
            copy.name = original.name + "(Clone)";
            foreach ((Component from, Component to) in pairs)
            {
                CopyFields(from, to, map);
            }
            copy.transform.SetParent(parent, false);
            if (parent)
            {
                copy.transform.localPosition = position;
                copy.transform.localRotation = rotation;
            }
            else
            {
                copy.transform.SetPositionAndRotation(position, rotation);
            }
            foreach ((Component from, Component to) in pairs)
            {
                if (to && to.gameObject)
                {
                    Engine.Send(to, "Awake");
                }
            }
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(original.name);
            map[original] = copy;
            foreach (Component component in original.components)
            {
                Component made = component is Transform ? copy.transform : (Component)Activator.CreateInstance(component.GetType(), true);
                if (made != copy.transform)
                {
                    copy.Attach(made);
                }
                map[component] = made;
                pairs.Add((component, made));
            }
            copy.transform.SetParent(parent, false);
            foreach (Transform child in original.transform.children)
            {
                CopyTree(child.gameObject, copy.transform, map, pairs);
            }
            return copy;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
            if (from is Object source && !(from is Component))
            {
                ((Object)to).name = source.name;
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                case string _:
                case Type _:
                    return value;
                case Object obj:
                    return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                case Array array:
                    var copy = (Array)array.Clone();
                    for (int i = 0; i < copy.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return copy;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || typeof(Delegate).IsAssignableFrom(type))
            {
                return value;
            }
            object made = Activator.CreateInstance(type, true);
            CopyFields(value, made, map);
            return made;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return gameObject.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInParent<T>();
        }

        internal override void OnDestroyed()
        {
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 keptPosition = position;
            Quaternion keptRotation = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                SetPositionAndRotation(keptPosition, keptRotation);
            }
        }

        public Vector3 position
        {
            get { return parentTransform ? parentTransform.position + parentTransform.rotation * localPosition : localPosition; }
            set { localPosition = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform ? parentTransform.rotation * localRotation : localRotation; }
            set { localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetPositionAndRotation(Vector3 newPosition, Quaternion newRotation)
        {
            rotation = newRotation;
            position = newPosition;
        }

        /// <summary>A child by its path of names, '/'-separated.</summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string part in path.Split('/'))
            {
                found = found?.children.FirstOrDefault(c => c.name == part);
            }
            return found;
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
        public static float time;
    }

    /// <summary>
    /// The host's player loop: each Step advances Time by one fixed step and calls FixedUpdate,
    /// then Update and LateUpdate, on the live, enabled behaviours, found by name as the engine
    /// does.
    /// </summary>
    public static class Engine
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static string sceneName = "";

        public static void Step()
        {
            // Each step runs FixedUpdate exactly once, and Time.time moves by the fixed step.
            // Unity runs FixedUpdate zero or more times per frame and advances Time.time by the
            // frame's own time.
            Time.time += Time.fixedDeltaTime;
            GameObject.all.RemoveAll(g => !g);
            Behaviour[] behaviours = GameObject.all.Where(g => !g.isPrefab).SelectMany(g => g.GetComponents<Behaviour>()).ToArray();
            foreach (string message in new[] { "FixedUpdate", "Update", "LateUpdate" })
            {
                foreach (Behaviour behaviour in behaviours)
                {
                    if (behaviour && behaviour.enabled)
                    {
                        Send(behaviour, message);
                    }
                }
            }
        }

        /// <summary>Loading a scene destroys every object of the one before.</summary>
        public static void NewScene(string name)
        {
            sceneName = name;
            foreach (GameObject gameObject in GameObject.all.Where(g => g && !g.isPrefab && !g.transform.parent).ToArray())
            {
                Object.Destroy(gameObject);
            }
        }

        internal static void Send(Component component, string message)
        {
            Type type = component.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(Component); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(component, null);
            }
            catch (TargetInvocationException e)
            {
                // The exception is rethrown and ends this Step; Unity logs an exception thrown
                // from a message and goes on with the other behaviours.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}

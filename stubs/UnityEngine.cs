// Stand-in for the Unity engine (namespace UnityEngine), which these machines lack. It holds only the
// members that the library, its example and its tests call: an object hierarchy with paths and active
// state, components found by type, Instantiate copies, materials with colours, particle systems with a
// play state, Resources that the host registers assets in, and one stand-in-only call,
// Time.RunFixedStep, that sends FixedUpdate to the MonoBehaviours of active GameObjects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string mName;

        public virtual string name
        {
            get
            {
                return mName;
            }
            set
            {
                mName = value;
            }
        }

        /// <summary>
        /// Only a null reference is false here; in Unity an object that has been destroyed but is
        /// still referenced is false too.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null);
        }

        /// <summary>
        /// A copy of the object with its components and children, outside any parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            // The copy keeps the original's name and no Awake is sent to its MonoBehaviours; Unity
            // adds a "(Clone)" suffix to the name and wakes the copied behaviours.
            return original.Copy();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            transform.gameObject = this;
            components.Add(transform);
            activeSelf = true;
            All.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get
            {
                return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity also sends OnEnable or OnDisable to the object's
            // behaviours.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            // Awake is sent even when the GameObject is inactive, and OnEnable and Start are never
            // sent; Unity holds Awake back until the object becomes active.
            components.Add(component);
            (component as MonoBehaviour)?.Send("Awake");
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Components of this object and its active descendants, subclasses included.
        /// </summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>();
            Collect(result);
            return result.ToArray();
        }

        private void Collect<T>(List<T> result)
        {
            if (!activeSelf)
            {
                return;
            }
            result.AddRange(components.OfType<T>());
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.Collect(result);
            }
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name);
            copy.activeSelf = activeSelf;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
            {
                copy.components.Add(component.Copy(copy));
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.Copy().transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get
            {
                return gameObject.transform;
            }
        }

        public override string name
        {
            get
            {
                return gameObject.name;
            }
            set
            {
                gameObject.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        internal Component Copy(GameObject owner)
        {
            // This is a shallow copy: list fields and object references are shared with the
            // original. Unity gives the copy its own lists and points references inside the copied
            // hierarchy at the copies.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        private Transform mParent;

        /// <summary>
        /// A plain field, unlike Unity's position, which is the world position worked out through
        /// the parents.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent?.children.Remove(this);
                mParent = value;
                mParent?.children.Add(this);
            }
        }

        public int childCount
        {
            get
            {
                return children.Count;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>
        /// Follows a slash-separated path of child names; null when a step is missing.
        /// </summary>
        public Transform Find(string path)
        {
            Transform result = this;
            foreach (string part in path.Split('/'))
            {
                result = result.children.FirstOrDefault(child => child.name == part);
                if (result == null)
                {
                    return null;
                }
            }
            return result;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }
    }

    public class MonoBehaviour : Component
    {
        internal void Send(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(this, null);
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class Light : Component
    {
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            public float duration;
            public float startDelayMultiplier;
            public float startLifetimeMultiplier;
            public bool loop;
        }

        public MainModule main;
        public int maxParticles = 1000;

        public bool isPlaying { get; private set; }

        /// <summary>
        /// withChildren is ignored and no particles are simulated; Unity also plays child systems
        /// when it is true.
        /// </summary>
        public void Play(bool withChildren)
        {
            isPlaying = true;
        }

        public void Pause(bool withChildren)
        {
            isPlaying = false;
        }

        public void Stop(bool withChildren)
        {
            isPlaying = false;
        }

        public void Simulate(float t, bool withChildren)
        {
            isPlaying = false;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Any name gives a new Shader; Unity returns null for a shader it cannot find.
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Color GetColor(string name)
        {
            Color color;
            colors.TryGetValue(name, out color);
            return color;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3(0, 0, 0);

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator *(Vector3 v, float d)
        {
            return new Vector3(v.x * d, v.y * d, v.z * d);
        }
    }

    public struct Quaternion
    {
        public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// Stand-in only: the host registers an asset under the path that Load takes.
        /// </summary>
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            assets.TryGetValue(path, out asset);
            return asset as T;
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;

        /// <summary>
        /// Stand-in only: one fixed step, sending FixedUpdate to each MonoBehaviour of an active
        /// GameObject.
        /// </summary>
        public static void RunFixedStep()
        {
            foreach (GameObject go in GameObject.All.ToArray())
            {
                foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (go.activeInHierarchy)
                    {
                        behaviour.Send("FixedUpdate");
                    }
                }
            }
        }
    }
}

// Stand-in for the Unity engine, which no registry serves: objects, components, scenes and the
// frame loop, only as far as the game's scripts in src/ use them. It draws and plays nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object compares equal to null and is false, as the scripts expect.
        static bool Dead(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        /// <summary>
        /// Only a GameObject can be copied here, and only its components: a Component passed in
        /// throws a NullReferenceException and children are left out, while Unity clones the whole
        /// hierarchy and returns the matching component.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)(Object)(original as GameObject).Copy(parent);

        // Destroys are carried out at the end of the frame.
        public static void Destroy(Object obj)
        {
            // Anything but a GameObject that is not yet destroyed is ignored, whereas Unity's
            // Destroy also removes a single component.
            if (obj is GameObject g && g) Engine.destroys.Add(g);
        }

        public static void DontDestroyOnLoad(Object target) => (target as GameObject).kept = true;
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool live;
        internal bool kept;
        bool active = true;

        public GameObject(string name) : this(name, true) { }

        // A prefab is not live: it is never updated, found or awoken.
        internal GameObject(string name, bool live)
        {
            this.name = name;
            this.live = live;
            transform = new Transform { gameObject = this };
            if (live) Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => active = value;

        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = Add(new T());
            // Awake runs at once even on an inactive object, and on copies too; Unity waits until
            // the object is first active.
            if (live) Engine.Call(component, "Awake");
            return component;
        }

        T Add<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (live) Engine.components.Add(component);
            return component;
        }

        // A copy with a copy of each component, field values and all; each copy is awoken at once.
        internal GameObject Copy(Transform parent)
        {
            var copy = new GameObject(name + "(Clone)") { tag = tag, active = active };
            copy.transform.parent = parent;
            copy.transform.position = transform.position;
            copy.transform.rotation = transform.rotation;
            foreach (var component in components.Select(c => copy.Add(c.Clone())).ToList())
                Engine.Call(component, "Awake");
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal bool started;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        internal Component Clone()
        {
            // A shallow copy: fields pointing at the original's components or objects still point
            // there, whereas Unity's Instantiate redirects references within the copied object to
            // the copy.
            var copy = (Component)MemberwiseClone();
            copy.started = false;
            return copy;
        }
    }

    public class MonoBehaviour : Component
    {
        // A player writes its log apart from the screen.
        public static void print(object message) => Console.Error.WriteLine(message);
    }

    public class Transform : Component, IEnumerable
    {
        /// <summary>
        /// Setting position moves only this object; unlike Unity, children keep their own
        /// positions.
        /// </summary>
        public Vector3 position;
        public Quaternion rotation = new Quaternion(0, 0, 0, 1);
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        // Parents here are never rotated, so the local rotation is the world one.
        public Quaternion localRotation { get => rotation; set => rotation = value; }

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    // The host's side: the scenes it registers, the frame it runs, and whether it should go on.
    public static class Engine
    {
        public const float step = 1f / 60;
        public static readonly List<Action> scenes = new List<Action>();
        public static int scene = -1;
        public static bool running = true;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<GameObject> destroys = new List<GameObject>();
        internal static int? load;
        internal static float clock;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static GameObject Prefab(string name) => new GameObject(name, false);

        public static void Frame()
        {
            for (var i = 0; i < components.Count; i++)
            {
                var c = components[i];
                if (!c.started && c.gameObject.activeInHierarchy)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (var c in components.ToList())
                if (c.started && !c.destroyed && c.gameObject.activeInHierarchy)
                    Call(c, "Update");
            clock += step;
            Input.keysDown.Clear();
            foreach (var g in destroys.ToList())
                Remove(g);
            destroys.Clear();
            if (load is int index)
            {
                load = null;
                foreach (var g in objects.Where(g => g.transform.parent == null && !g.kept).ToList())
                    Remove(g);
                scene = index;
                scenes[index]();
            }
        }

        static void Remove(GameObject g)
        {
            if (g.destroyed) return;
            g.destroyed = g.transform.destroyed = true;
            foreach (Transform child in g.transform)
                Remove(child.gameObject);
            g.transform.parent = null;
            objects.Remove(g);
            foreach (var c in g.components)
            {
                c.destroyed = true;
                components.Remove(c);
            }
        }

        // The scripts' messages are private and found by name; an exception is logged and the
        // frame goes on.
        internal static void Call(Component c, string message)
        {
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                method?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

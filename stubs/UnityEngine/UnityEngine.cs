// A plain stand-in for the Unity engine, written from the calls in src/: not the engine, only the
// members that the scripts, the example and the tests call. Engine plays the host's part. What a
// player would see or hear is written to standard output, one line each.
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

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>A copy of the component on a new object.</summary>
        public static T Instantiate<T>(T original) where T : Component
        {
            // Unity's Instantiate clones the whole object with all its components and children;
            // this stub copies only this one component, shallowly, onto a new object that holds
            // just it and a fresh Transform.
            T copy = (T)original.MemberwiseClone();
            copy.gameObject = new GameObject(original.gameObject.name + "(Clone)");
            copy.gameObject.components.Add(copy);
            return copy;
        }

        public static void Destroy(Object obj)
        {
            // Unity destroys at the end of the frame and takes children along; this stub marks the
            // object and its components at once and leaves its children in the scene.
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                Engine.scene.Remove(gameObject);
                foreach (Component component in gameObject.components) component.destroyed = true;
            }
        }

        // There is one scene and it is never unloaded.
        public static void DontDestroyOnLoad(Object obj) { }

        public static T FindObjectOfType<T>() where T : Object => Engine.Active().OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Engine.scene.Add(this);
            transform = AddComponent<Transform>();
        }

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>Turning an object on wakes (Awake once, then OnEnable) the scripts of it and its active children.</summary>
        public void SetActive(bool value)
        {
            if (value == activeSelf)
                return;
            // Turning an object off only clears the flag in this stub, with no OnDisable call as
            // Unity makes.
            activeSelf = value;
            if (!value)
                return;
            System.Console.WriteLine(name + " is on");
            if (activeInHierarchy)
                foreach (MonoBehaviour behaviour in transform.GetComponentsInChildren<MonoBehaviour>()) behaviour.Enable();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
                behaviour.Enable();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // This object and its active children, theirs, and so on.
        internal IEnumerable<GameObject> Tree() =>
            Engine.scene.Where(g => g.activeSelf && g.transform.parent == transform).ToList().SelectMany(g => g.Tree()).Prepend(this);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.Tree().SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public class Transform : Component
    {
        /// <summary>
        /// Setting parent never wakes scripts in this stub, while in Unity moving an object under
        /// an active parent runs Awake and OnEnable on its newly active scripts.
        /// </summary>
        public Transform parent { get; set; }
    }

    public class MonoBehaviour : Component
    {
        bool awake;
        internal bool started;

        internal void Enable()
        {
            if (!awake)
            {
                awake = true;
                Call("Awake");
            }
            Call("OnEnable");
        }

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        /// <summary>Runs to the first yield now; Engine.Frame resumes it.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Step(new Engine.Routine { owner = this, body = routine });
    }

    /// <summary>The host's part: frames, clicks, keys, Quit, and clearing the scene.</summary>
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public int frame;
            public float resumeAt;
        }

        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly List<Routine> routines = new List<Routine>();
        static int frameCount;

        public static bool QuitCalled { get; internal set; }

        /// <summary>One frame of deltaTime simulated seconds: Start, Update, then coroutines.</summary>
        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = Active().OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started).ToList())
            {
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (MonoBehaviour behaviour in behaviours)
                if (behaviour && behaviour.gameObject.activeInHierarchy)
                    behaviour.Call("Update");
            foreach (Routine routine in routines.ToList())
                if (routine.frame < frameCount && Time.time >= routine.resumeAt)
                    Step(routine);
            keys.Clear();
        }

        public static void Click(GameObject target)
        {
            if (target.activeInHierarchy)
                foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList()) behaviour.Call("OnMouseDown");
        }

        /// <summary>The key is down in the next frame.</summary>
        public static void Press(KeyCode key) => keys.Add(key);

        public static void Clear()
        {
            scene.Clear();
            routines.Clear();
            keys.Clear();
            Time.time = 0;
            QuitCalled = false;
        }

        internal static IEnumerable<Component> Active() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components);

        internal static void Step(Routine routine)
        {
            routines.Remove(routine);
            if (!routine.owner || !routine.body.MoveNext())
                return;
            routine.frame = frameCount;
            routine.resumeAt = routine.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            routines.Add(routine);
        }
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class SpriteRenderer : Component
    {
        Sprite shown;

        public Sprite sprite
        {
            get => shown;
            set
            {
                shown = value;
                System.Console.WriteLine($"{gameObject.name} shows {value?.name}");
            }
        }
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public void Play() => System.Console.WriteLine($"{gameObject.name} plays {clip?.name} at volume {volume}");
    }

    public class Animator : Component
    {
        public void SetTrigger(string trigger) => System.Console.WriteLine($"{gameObject.name} is triggered: {trigger}");
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * System.Math.Clamp(t, 0f, 1f);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.WriteLine(message);
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitCalled = true;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class RangeAttribute : System.Attribute
    {
        /// <summary>
        /// The bounds are ignored in this stub; Unity's attribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }
}

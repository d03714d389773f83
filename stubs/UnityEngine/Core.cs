// Stand-in for the Unity engine's object model and player loop: scenes are built in code and
// Engine.Frame(count) runs frames the way the engine would. Not the real engine.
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

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy) Engine.Activate(component, true);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            activeSelf = value;
            if (wasActive != activeInHierarchy) Propagate(this, value);
        }

        static void Propagate(GameObject obj, bool active)
        {
            foreach (Component component in obj.components.ToArray()) Engine.Activate(component, active);
            foreach (Transform child in obj.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Propagate(child.gameObject, active);
            }
        }

        /// <summary>
        /// Compares the whole name only; Unity reads '/' in the argument as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject.activeInHierarchy) Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            if (coroutine.Step()) Engine.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal float resumeAt;

        internal bool Step()
        {
            if (!routine.MoveNext()) return false;
            // Realtime waits count game time here, unlike Unity, and a yielded Coroutine is not
            // waited for, as Unity would.
            resumeAt = Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds
                : routine.Current is WaitForSecondsRealtime realtime ? realtime.seconds : 0);
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime
    {
        internal float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The player loop: Start before the first Update, then per frame of Time.deltaTime the mouse
    /// messages, Update, coroutines, FixedUpdate and a physics step.
    /// </summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static GameObject lastPointerOver;

        /// <summary>The object under the mouse pointer, set by the host.</summary>
        public static GameObject pointerOver;

        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            pointerOver = lastPointerOver = null;
            Time.time = 0;
            Input.Clear();
        }

        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++) { Step(); }
        }

        static void Step()
        {
            Input.BeginFrame();
            List<MonoBehaviour> behaviours = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.isActiveAndEnabled && !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            if (lastPointerOver != pointerOver)
            {
                SendAll(lastPointerOver, "OnMouseExit");
                SendAll(pointerOver, "OnMouseEnter");
                lastPointerOver = pointerOver;
            }
            // Mouse messages go to whatever object the host names, with no collider check; Unity
            // sends them only to an object with a Collider.
            SendAll(pointerOver, "OnMouseOver");
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started)) Send(behaviour, "Update", true);
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                // A routine started this frame that yielded null steps again here, as time has not
                // yet advanced; Unity waits until the next frame.
                if (Time.time >= coroutine.resumeAt && !coroutine.Step()) coroutines.Remove(coroutine);
            }
            // FixedUpdate runs exactly once per frame, after Update and coroutines; Unity runs it
            // before Update, zero or more times per frame by the fixed timestep.
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started)) Send(behaviour, "FixedUpdate", true);
            Physics.Step();
            Input.EndFrame();
            Time.time += Time.deltaTime;
        }

        static void SendAll(GameObject target, string message)
        {
            if (target == null) return;
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>()) Send(behaviour, message, true);
        }

        internal static void Activate(Component component, bool active)
        {
            if (component is MonoBehaviour behaviour && active && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (component is Behaviour b && b.enabled) Send(b, active ? "OnEnable" : "OnDisable");
        }

        internal static void Send(Behaviour behaviour, string message, bool onlyIfEnabled = false)
        {
            if (!(behaviour is MonoBehaviour) || (onlyIfEnabled && !behaviour.isActiveAndEnabled)) return;
            Type type = behaviour.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    // Only parameterless methods are found, and an IEnumerator Start is invoked
                    // without running its body, which Unity runs as a coroutine.
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

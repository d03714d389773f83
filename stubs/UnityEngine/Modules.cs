// Stand-in for the Unity engine's modules that the scripts call: time, input (set by the host
// each frame), physics with box colliders, lights, render settings, animator, audio, resources,
// particle systems and attributes. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Unity's deltaTime is read-only and changes from frame to frame. In this stub it is a
        /// writable field that stays at 0.02 seconds unless something sets it.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float time;
    }

    public enum KeyCode { Backspace, Return, Space, LeftShift, LeftControl }

    public static class Input
    {
        /// <summary>Keys and mouse buttons ("mouse 0") held this frame, as Unity names them.</summary>
        public static HashSet<string> keys = new HashSet<string>();
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static string inputString = "";
        static HashSet<string> previousKeys = new HashSet<string>();

        public static bool GetKey(string name) => keys.Contains(name);
        public static bool GetKey(KeyCode key) => GetKey(Name(key));
        public static bool GetKeyDown(string name) => keys.Contains(name) && !previousKeys.Contains(name);
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(Name(key));
        public static bool GetMouseButton(int button) => GetKey("mouse " + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse " + button);
        /// <summary>
        /// An axis with no entry gives 0 in this stub. Unity instead throws for an axis name that
        /// is not set up in its input settings.
        /// </summary>
        public static float GetAxis(string name) => axes.TryGetValue(name, out float value) ? value : 0;

        static string Name(KeyCode key) => key == KeyCode.LeftShift ? "left shift" : key == KeyCode.LeftControl ? "left ctrl" : key.ToString().ToLowerInvariant();

        internal static void BeginFrame()
        {
            if (GetKeyDown(KeyCode.Backspace)) inputString += "\b";
            if (GetKeyDown(KeyCode.Return)) inputString += "\r";
        }

        internal static void EndFrame()
        {
            previousKeys = new HashSet<string>(keys);
            inputString = "";
        }

        internal static void Clear()
        {
            keys.Clear();
            axes.Clear();
            EndFrame();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class BoxCollider : Component
    {
        public Vector3 size = Vector3.one;

        /// <summary>
        /// The box is treated as axis-aligned around the transform position. Rotation is ignored,
        /// and there is no collider center offset, though Unity's BoxCollider takes both into
        /// account.
        /// </summary>
        internal Vector3 min => transform.position - Vector3.Scale(size, transform.localScale) / 2;
        internal Vector3 max => transform.position + Vector3.Scale(size, transform.localScale) / 2;
    }

    public struct RaycastHit
    {
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// Gravity is read-only here, whereas Unity lets Physics.gravity be assigned.
        /// </summary>
        public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static IEnumerable<BoxCollider> boxes => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<BoxCollider>());

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) => Raycast(origin, direction, out _, maxDistance);

        /// <summary>Casts against the box colliders; a box that holds the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = float.PositiveInfinity)
        {
            hit = new RaycastHit { distance = float.PositiveInfinity };
            Vector3 d = direction.normalized;
            float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
            foreach (BoxCollider box in boxes)
            {
                Vector3 boxMin = box.min, boxMax = box.max;
                float[] lo = { boxMin.x, boxMin.y, boxMin.z }, hi = { boxMax.x, boxMax.y, boxMax.z };
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    if (dir[i] == 0)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i]) far = -1;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near >= 0 && near <= far && near <= maxDistance && near < hit.distance) hit.distance = near;
            }
            return hit.distance <= maxDistance;
        }

        /// <summary>Gravity and velocity for each body, which comes to rest on the top of a box it falls onto.</summary>
        internal static void Step()
        {
            List<BoxCollider> colliders = boxes.ToList();
            foreach (Rigidbody body in Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Rigidbody>()).ToList())
            {
                body.velocity += gravity * Time.deltaTime;
                Vector3 from = body.transform.position, to = from + body.velocity * Time.deltaTime;
                foreach (BoxCollider box in colliders.Where(b => b.gameObject != body.gameObject))
                {
                    Vector3 boxMin = box.min, boxMax = box.max;
                    if (to.x >= boxMin.x && to.x <= boxMax.x && to.z >= boxMin.z && to.z <= boxMax.z
                        && from.y >= boxMax.y - 1e-4f && to.y < boxMax.y)
                    {
                        to.y = boxMax.y;
                        body.velocity.y = 0;
                    }
                }
                body.transform.position = to;
            }
        }
    }

    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public float intensity = 1;
        public float shadowStrength = 1;
        public LightShadows shadows;
    }

    public static class RenderSettings
    {
        public static Color ambientLight, fogColor;
        public static float fogStartDistance, fogEndDistance;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play plays nothing, and isPlaying stays true until Stop is called. In Unity, isPlaying
        /// turns false when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public static class Resources
    {
        /// <summary>Loads from the Resources folder beside the program, by name without extension.</summary>
        public static Object Load(string path, Type type)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            bool found = Directory.Exists(folder) && Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Length > 0;
            // Only an AudioClip carrying the file name is produced. Any other type gives null even
            // when the file exists, unlike Unity, which loads assets of any type.
            return found && type == typeof(AudioClip) ? new AudioClip { name = Path.GetFileName(path) } : null;
        }
    }

    public class ParticleSystem : Component
    {
        MinMaxCurve velocityX, velocityZ, rate;

        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem system;
            public MinMaxCurve x { get => system.velocityX; set => system.velocityX = value; }
            public MinMaxCurve z { get => system.velocityZ; set => system.velocityZ = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rateOverTime { get => system.rate; set => system.rate = value; }
        }

        public struct MinMaxCurve
        {
            public float constantMin, constantMax;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constantMin = constant, constantMax = constant };
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}

/// <summary>Stand-in for the outline effect that highlights an object while it is enabled.</summary>
public class Outline : UnityEngine.Behaviour
{
}

// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement), written from
// what src/ calls. It runs frames (Start, FixedUpdate, physics, Update, Invoke, coroutines, Destroy with
// OnDestroy, LoadScene), 2D circle triggers and raycasts, input fed by the host and PlayerPrefs in a file.
// It draws and plays nothing: renderers, particles and sounds only keep their values.
// Engine is the host's hook: scene and prefab builders by name, the scene's objects, one frame a Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeFieldAttribute : Attribute { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => MathF.Sqrt(x * x + y * y);
        /// <summary>
        /// A zero vector gives NaN components here, since it divides by its zero length. Unity's
        /// normalized returns the zero vector when the length is too small.
        /// </summary>
        public Vector2 normalized => this * (1 / magnitude);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public void Normalize() => this = magnitude < 1e-5f ? new Vector3() : this / magnitude;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    /// <summary>A 2D rotation: only the angle about z, in degrees.</summary>
    public struct Quaternion
    {
        public float angle;
        public static Quaternion identity => new Quaternion();
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { angle = z };
        public static Quaternion operator *(Quaternion a, Quaternion b) => Euler(0, 0, a.angle + b.angle);
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float c = MathF.Cos(q.angle * Mathf.Deg2Rad), s = MathF.Sin(q.angle * Mathf.Deg2Rad);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180 / MathF.PI, Deg2Rad = MathF.PI / 180;
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
        public static float Round(float f) => MathF.Round(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>
        /// This never returns maxInclusive, because NextDouble stays below 1; Unity's float Range
        /// can return either bound.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color blue => new Color(0, 0, 1);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Time
    {
        /// <summary>
        /// Here it is fixed at one 0.02-second frame. In Unity it is the measured time of the last
        /// frame, or the fixed step inside FixedUpdate.
        /// </summary>
        public static float deltaTime => Engine.FrameTime;
    }

    public static class Application
    {
        /// <summary>
        /// The value is only stored and caps nothing, unlike Unity, where it limits the frame rate.
        /// </summary>
        public static int targetFrameRate;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// <summary>Kept in a file, so a saved value is there at the next launch.</summary>
    public static class PlayerPrefs
    {
        public static string file = "playerprefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static string GetString(string key) => Values.TryGetValue(key, out var value) ? value : "";

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // The whole file is written on every call, whereas Unity keeps changes in memory and
            // writes them on quit or on PlayerPrefs.Save.
            File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public enum KeyCode { W, A, S, D, R, P, Mouse0 }

    /// <summary>The host holds and releases keys and moves the mouse; the frame tells what was pressed.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        public static Vector3 mousePosition = new Vector3(400, 300);

        internal static void NextFrame()
        {
            pressed = new HashSet<KeyCode>(held.Except(before));
            before = new HashSet<KeyCode>(held);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// The axis jumps straight to -1, 0 or 1 with no smoothing, and any name but Horizontal
        /// reads W and S. Unity eases keyboard axes toward their target and throws for axis names
        /// not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Horizontal" ? Axis(KeyCode.D, KeyCode.A) : Axis(KeyCode.W, KeyCode.S);
        static float Axis(KeyCode plus, KeyCode minus) => (held.Contains(plus) ? 1 : 0) - (held.Contains(minus) ? 1 : 0);
    }

    public class GameObject
    {
        public string name, tag = "Untagged";
        public int layer;
        public readonly Transform transform;
        readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// This only sets the flag; Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>Calls the method on every MonoBehaviour of the object, disabled ones too.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // This also runs on inactive objects and stays silent when no behaviour has the
            // method. Unity sends nothing to inactive objects and by default logs an error when
            // there is no receiver.
            foreach (var behaviour in GetComponents<MonoBehaviour>()) Engine.Send(behaviour, methodName, value);
        }

        public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);
        /// <summary>
        /// An unknown tag just finds nothing here, whereas Unity throws for a tag that is not
        /// defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public bool CompareTag(string tag) => gameObject.tag == tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so turning it on or off calls no OnEnable or OnDisable, unlike
        /// Unity's enabled property.
        /// </summary>
        public bool enabled = true;
    }

    /// <summary>A child follows its parent's position and rotation.</summary>
    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Euler(0, 0, -parent.rotation.angle) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Euler(0, 0, value.angle - parent.rotation.angle);
        }

        public Vector3 right => rotation * new Vector3(1, 0);
        public void Translate(Vector3 translation) => position += rotation * translation;
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Timer { behaviour = this, method = methodName, due = Engine.frame + Engine.Frames(time), every = Engine.Frames(repeatRate) });

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.Resume(this, routine);
            return new Coroutine();
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>An 800x600 screen whose centre is the camera's position, 100 px a unit.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + new Vector3((position.x - 400) / 100, (position.y - 300) / 100);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    /// <summary>Every collider of this stand-in is a circle.</summary>
    public class Collider2D : Behaviour
    {
        public Vector2 ClosestPoint(Vector2 position)
        {
            Vector2 centre = transform.position;
            var offset = position - centre;
            float radius = ((CircleCollider2D)this).radius;
            return offset.magnitude <= radius ? position : centre + offset.normalized * radius;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public static class Physics2D
    {
        static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();

        static CircleCollider2D[] Colliders() => Engine.Objects.Where(o => o.activeInHierarchy)
            .SelectMany(o => o.GetComponents<CircleCollider2D>()).Where(c => c.enabled).ToArray();

        /// <summary>Moves rigidbodies, then sends trigger enter and stay messages for overlapping circles.</summary>
        internal static void Step()
        {
            foreach (var body in Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            // Every pair of overlapping enabled circles counts as a trigger, with no Rigidbody2D
            // or isTrigger needed and no pushing apart, and no OnTriggerExit2D is sent when a pair
            // parts. Unity needs a rigidbody and a trigger collider, resolves solid contacts and
            // sends exit messages.
            var colliders = Colliders();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    Vector2 between = a.transform.position - b.transform.position;
                    if (a.gameObject == b.gameObject || between.magnitude >= a.radius + b.radius) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        a.gameObject.SendMessage("OnTriggerEnter2D", b);
                        b.gameObject.SendMessage("OnTriggerEnter2D", a);
                    }
                    a.gameObject.SendMessage("OnTriggerStay2D", b);
                    b.gameObject.SendMessage("OnTriggerStay2D", a);
                }
            touching = now;
        }

        /// <summary>The nearest enabled collider ahead whose layer is in the mask; no collider when nothing is hit.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            direction = direction.normalized;
            foreach (var c in Colliders().Where(c => (layerMask >> c.gameObject.layer & 1) != 0))
            {
                Vector2 centre = c.transform.position;
                var toCentre = centre - origin;
                float along = toCentre.x * direction.x + toCentre.y * direction.y;
                float inside = c.radius * c.radius - (toCentre.magnitude * toCentre.magnitude - along * along);
                if (inside < 0 || along + MathF.Sqrt(inside) < 0) continue;
                float t = Math.Max(0, along - MathF.Sqrt(inside));
                if (t <= distance)
                {
                    distance = t;
                    hit.collider = c;
                    hit.point = origin + direction * t;
                }
            }
            return hit;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1);
    }

    public class LineRenderer : Behaviour
    {
        public Color startColor, endColor;
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class AudioSource : Behaviour
    {
        public void Play() { }
    }

    /// <summary>The host's hook: builders of scenes and prefabs by name, the scene's objects and the frame.</summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        public static string scene;
        internal static string sceneToLoad;
        internal static readonly List<Action> nextFrame = new List<Action>();
        internal static int frame;
        internal static readonly List<Timer> invokes = new List<Timer>(), routines = new List<Timer>();

        internal class Timer
        {
            public MonoBehaviour behaviour;
            public string method;
            public IEnumerator routine;
            public int due, every;
        }

        internal static int Frames(float seconds) => (int)MathF.Round(seconds / FrameTime);

        /// <summary>Replaces the scene's objects with the ones the named scene's builder makes.</summary>
        public static void Load(string name)
        {
            foreach (var o in Objects.ToArray()) Remove(o);
            scene = name;
            Scenes[name]();
        }

        /// <summary>Runs a coroutine to its next yield and sets when it goes on.</summary>
        internal static void Resume(MonoBehaviour behaviour, IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add(new Timer { behaviour = behaviour, routine = routine, due = frame + (routine.Current is WaitForSeconds wait ? Math.Max(1, Frames(wait.seconds)) : 1) });
        }

        internal static void Send(MonoBehaviour behaviour, string method, object value = null)
        {
            try
            {
                behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(behaviour, value == null ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }

        static MonoBehaviour[] Behaviours() => Objects.ToArray().SelectMany(o => o.GetComponents<MonoBehaviour>()).ToArray();

        static void Call(string method)
        {
            foreach (var b in Behaviours())
                if (b.started && b.enabled && b.gameObject.activeInHierarchy) Send(b, method);
        }

        /// <summary>The object goes; its behaviours that have started get OnDestroy.</summary>
        static void Remove(GameObject o)
        {
            o.destroyed = true;
            Objects.Remove(o);
            foreach (var b in o.GetComponents<MonoBehaviour>().Where(b => b.started)) Send(b, "OnDestroy");
        }

        static bool Gone(GameObject o) => o.destroyed || o.transform.parent != null && Gone(o.transform.parent.gameObject);

        /// <summary>One frame: network events, Start, FixedUpdate, physics, Update, Invoke, coroutines, Destroy, LoadScene.</summary>
        public static void Step()
        {
            frame++;
            Input.NextFrame();
            var events = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (var e in events) e();
            foreach (var b in Behaviours())
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Call("FixedUpdate");
            Physics2D.Step();
            Call("Update");
            foreach (var t in invokes.ToArray().Where(t => t.due <= frame))
            {
                if (t.every > 0) t.due += t.every;
                else invokes.Remove(t);
                if (!t.behaviour.gameObject.destroyed) Send(t.behaviour, t.method);
            }
            foreach (var t in routines.ToArray().Where(t => t.due <= frame))
            {
                routines.Remove(t);
                if (!t.behaviour.gameObject.destroyed) Resume(t.behaviour, t.routine);
            }
            foreach (var o in Objects.Where(Gone).ToArray()) Remove(o);
            if (sceneToLoad != null) Load(sceneToLoad);
            sceneToLoad = null;
            invokes.RemoveAll(t => t.behaviour.gameObject.destroyed);
            routines.RemoveAll(t => t.behaviour.gameObject.destroyed);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is replaced at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}

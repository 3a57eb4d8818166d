// A plain stand-in for the Unity engine, not the engine: only the members that the game's scripts
// in src/ call, doing their work in a small 2D scene of boxes, plus the host's side (Host), which
// the engine itself would play: it keeps the scene, takes the keys and axes, and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public struct Quaternion { }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Bounds { public Vector3 size; }

    public struct AnimatorStateInfo { public float normalizedTime; }

    public enum KeyCode
    {
        Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button7, Joystick1Button8,
        Joystick1Button9, Joystick1Button10, Joystick2Button2, Joystick2Button3
    }

    public enum ForceMode2D { Impulse }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.keys.Contains(key);
        public static float GetAxis(string axisName) => Host.axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal double due;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class Object
    {
        internal virtual bool Alive => true;
        public static implicit operator bool(Object o) => o != null && o.Alive;

        /// <summary>Clones the original's object and its components into the scene.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject from = Owner(original);
            var copy = new GameObject(from.name) { tag = from.tag, layer = from.layer };
            copy.SetActive(from.activeSelf);
            copy.transform.position = from.transform.position;
            foreach (Component component in from.components.Skip(1))
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.components[from.components.IndexOf(original as Component)];
        }

        /// <summary>
        /// The rotation is ignored here; Unity applies it to the clone.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Owner(copy).transform.position = position;
            return copy;
        }

        /// <summary>
        /// Unlike Unity, only a GameObject can be passed (a component fails the cast), and the
        /// object leaves the scene at once rather than at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => ((GameObject)obj).Remove();

        static GameObject Owner(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal bool destroyed, prefab;
        internal readonly double born = Host.time;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Host.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        internal override bool Alive => !destroyed;
        internal bool Active => !destroyed && !prefab && activeSelf && (transform.parent == null || transform.parent.gameObject.Active);

        /// <summary>
        /// Only the flag changes: unlike Unity, no OnEnable or OnDisable is sent, and coroutines on
        /// the object keep running while it is inactive.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// A tag no object uses gives an empty array here, unlike Unity, which throws for an
        /// undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Host.objects.Where(o => o.tag == tag && o.Active).ToArray();

        internal void Remove()
        {
            destroyed = true;
            Host.objects.Remove(this);
            transform.SetParent(null);
            for (int i = transform.childCount - 1; i >= 0; i--)
                transform.GetChild(i).gameObject.Remove();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Alive => gameObject.Alive;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Positions only: no rotation or scale. A child keeps its offset from its parent.</summary>
    public class Transform : Component
    {
        Vector3 local;
        readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Vector3 position
        {
            get => parent == null ? local : parent.position + local;
            set => local = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = world;
        }
    }

    public class MonoBehaviour : Component
    {
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { routine = routine, owner = this };
            Host.Resume(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => Host.coroutines.Remove(routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => StartCoroutine(Repeat(methodName, time, repeatRate));

        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            while (true)
            {
                Host.Send(this, methodName);
                yield return new WaitForSeconds(repeatRate);
            }
        }
    }

    public class Renderer : Component { public Bounds bounds; }

    public class SpriteRenderer : Renderer { public bool flipX; }

    public class Canvas : Component { }

    public class Camera : Component
    {
        public float orthographicSize = 5;
        /// <summary>
        /// With no active object tagged MainCamera this throws, unlike Unity, which gives null.
        /// </summary>
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent<Camera>();
    }

    /// <summary>Keeps the parameters by name; every state is a clip of one second, started with the object.</summary>
    public class Animator : Component
    {
        public Dictionary<string, object> parameters;
        void Set(string name, object value) => (parameters ??= new Dictionary<string, object>())[name] = value;
        public void SetTrigger(string name) => Set(name, true);
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetBool(string name, bool value) => Set(name, value);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = (float)(Host.time - gameObject.born) };
        /// <summary>
        /// Never in a transition here, whatever the parameters say.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
    }

    /// <summary>An axis-aligned box centred on its transform.</summary>
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        /// <summary>How far this box is from the box of the given centre and half sizes; 0 when they touch.</summary>
        internal float Gap(Vector2 centre, float halfX, float halfY)
        {
            Vector3 p = transform.position;
            float dx = Math.Max(Math.Abs(p.x - centre.x) - size.x / 2 - halfX, 0);
            float dy = Math.Max(Math.Abs(p.y - centre.y) - size.y / 2 - halfY, 0);
            return MathF.Sqrt(dx * dx + dy * dy);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float mass = 1;

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            velocity.x += force.x / mass;
            velocity.y += force.y / mass;
        }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Host.Active<Collider2D>(layerMask).FirstOrDefault(c => c.Gap(point, 0, 0) <= radius);

        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask) =>
            Host.Active<Collider2D>(layerMask).FirstOrDefault(c => c.Gap(new Vector2((pointA.x + pointB.x) / 2, (pointA.y + pointB.y) / 2),
                Math.Abs(pointA.x - pointB.x) / 2, Math.Abs(pointA.y - pointB.y) / 2) <= 0);
    }

    /// <summary>
    /// The host's side, which has no Unity name: the scene's objects, the keys and axes that a
    /// player sets, and the frames of 0.02 s of game time.
    /// </summary>
    public static class Host
    {
        public const float deltaTime = 0.02f;
        static int frames;
        public static double time => frames * 0.02;
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Empties the scene and its input, and sets game time back to 0.</summary>
        public static void Reset()
        {
            frames = 0;
            keys.Clear(); axes.Clear(); objects.Clear(); coroutines.Clear(); started.Clear(); touching.Clear();
        }

        /// <summary>Takes an object out of the scene, to be cloned by Instantiate.</summary>
        public static void Prefab(GameObject prefab)
        {
            prefab.prefab = true;
            objects.Remove(prefab);
        }

        /// <summary>Runs one frame, with the given keys down for it alone.</summary>
        public static void Frame(params KeyCode[] down)
        {
            keys.UnionWith(down);
            frames++;
            Call("Start");
            Call("FixedUpdate");
            Step();
            Call("Update");
            foreach (Coroutine coroutine in coroutines.ToList())
                if (coroutines.Contains(coroutine) && coroutine.due <= time + 1e-9)
                    Resume(coroutine);
            keys.Clear();
        }

        /// <summary>Runs frames until that much more game time has passed.</summary>
        public static void Run(double seconds)
        {
            for (int end = frames + (int)Math.Round(seconds / deltaTime); frames < end;)
                Frame();
        }

        /// <summary>Calls Start once on each new behaviour, and the other methods on the started ones.</summary>
        static void Call(string method)
        {
            foreach (MonoBehaviour behaviour in Active<MonoBehaviour>())
                if (behaviour.gameObject.Active && (method == "Start" ? started.Add(behaviour) : started.Contains(behaviour)))
                    Send(behaviour, method);
        }

        internal static void Send(MonoBehaviour behaviour, string method, params object[] args) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, args);

        /// <summary>Runs a coroutine up to its next yield; a stopped one, or one whose object is gone, ends.</summary>
        internal static void Resume(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
            if (!coroutine.owner || !coroutine.routine.MoveNext())
                return;
            coroutine.due = time + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0);
            coroutines.Add(coroutine);
        }

        /// <summary>The components of that type on the active objects whose layer is in the mask.</summary>
        internal static List<T> Active<T>(int layerMask = ~0) =>
            objects.Where(o => o.Active && (layerMask & 1 << o.layer) != 0).SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>
        /// Pulls each body down and moves it by its velocity; a falling body stops on top of a solid
        /// collider without a body that it comes down onto, and a body's behaviours hear of each
        /// solid collider that its collider starts to touch.
        /// </summary>
        static void Step()
        {
            // Unlike Unity, trigger colliders raise no OnTriggerEnter2D, and only the moving
            // body's behaviours hear a collision, not the other object's.
            List<Collider2D> solids = Active<Collider2D>().Where(c => !c.isTrigger).ToList();
            foreach (Rigidbody2D body in Active<Rigidbody2D>())
            {
                Collider2D box = body.GetComponent<Collider2D>();
                float halfX = box ? box.size.x / 2 : 0, halfY = box ? box.size.y / 2 : 0;
                body.velocity.y -= 9.81f * deltaTime;
                Vector3 p = body.transform.position;
                float bottom = p.y - halfY;
                p += new Vector3(body.velocity.x * deltaTime, body.velocity.y * deltaTime, 0);
                foreach (Collider2D ground in solids.Where(c => !c.GetComponent<Rigidbody2D>()))
                {
                    Vector3 g = ground.transform.position;
                    float top = g.y + ground.size.y / 2;
                    if (body.velocity.y < 0 && bottom >= top - 1e-4f && p.y - halfY < top && Math.Abs(p.x - g.x) < halfX + ground.size.x / 2)
                    {
                        p.y = top + halfY;
                        body.velocity.y = 0;
                    }
                }
                body.transform.position = p;
                if (!box)
                    continue;
                foreach (Collider2D other in solids.Where(c => c != box))
                {
                    if (other.Gap(p, halfX, halfY) > 0)
                        touching.Remove((box, other));
                    else if (touching.Add((box, other)))
                        foreach (MonoBehaviour behaviour in body.gameObject.components.OfType<MonoBehaviour>().ToList())
                            Send(behaviour, "OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject });
                }
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text; }
}

// A plain stand-in for the Unity engine (UnityEngine), not the engine: only what the game's scripts,
// the start and the tests call, doing that work plainly in C#. There is no renderer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates the UnityEngine classes the game uses, in plain C#: a static list of GameObjects
    /// stands for the scene, and Engine.Frame runs Start once, then FixedUpdate, a small physics
    /// step, Update and LateUpdate on every script by reflection. Input, Time and Application are
    /// static fields that the host sets or reads between frames, and a transform keeps only an
    /// offset from its parent.
    /// </summary>
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
    }

    public class Object
    {
        public string name;
    }

    public class ScriptableObject : Object
    {
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class GameObject : Object
    {
        // The objects of the scene, in the order they were made.
        public static readonly List<GameObject> scene = new List<GameObject>();
        public string tag;
        public int layer;
        public Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            scene.Add(this);
        }

        /// <summary>
        /// Unlike Unity, no Awake or OnEnable runs when a component is added; scripts only ever get
        /// Start, FixedUpdate, Update and LateUpdate, from Engine.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => scene.Find(o => o.name == name);
    }

    public class Transform
    {
        private Vector3 offset;
        private Transform parentTransform;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion localRotation = Quaternion.Euler(0, 0, 0);

        // A child keeps its offset from its parent's position.
        public Vector3 position
        {
            get => parentTransform == null ? offset : parentTransform.position + offset;
            set => offset = parentTransform == null ? value : value - parentTransform.position;
        }

        /// <summary>
        /// Set-only in this stub, unlike Unity's parent, which can also be read.
        /// </summary>
        public Transform parent
        {
            set
            {
                Vector3 kept = position;
                parentTransform = value;
                position = kept;
            }
        }

        public void Translate(Vector3 translation) => position += translation;

        public void Rotate(float x, float y, float z) => localRotation *= Quaternion.Euler(x, y, z);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 down => new Vector2(0, -1);
        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = (float)Math.Sqrt(toTarget.x * toTarget.x + toTarget.y * toTarget.y + toTarget.z * toTarget.z);
            return distance <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / distance);
        }

        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Vector2Int
    {
    }

    public record struct Vector3Int(int x, int y, int z);

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        // Turns about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Axis(y, 0, 1, 0) * Axis(x, 1, 0, 0) * Axis(z, 0, 0, 1);

        private static Quaternion Axis(float degrees, float ax, float ay, float az)
        {
            double half = degrees * Math.PI / 360;
            float sin = (float)Math.Sin(half);
            return new Quaternion(ax * sin, ay * sin, az * sin, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        // Read back from the rotation matrix of the same z, x, y order, in degrees from 0 to 360.
        public Vector3 eulerAngles => new Vector3(
            Degrees(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
            Degrees(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
            Degrees(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

        private static float Degrees(double radians) => (float)((radians * 180 / Math.PI + 360) % 360);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / Math.PI);

        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

        public static float MoveTowards(float current, float target, float maxDelta) =>
            Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;

        // Gradient noise: a pseudo-random unit gradient at each whole-numbered corner, the four corners
        // of the cell blended with a smooth fade; from about 0 to 1, 0.5 on the corners themselves.
        public static float PerlinNoise(float x, float y)
        {
            // Same kind of noise as Unity's, but it gives other values for the same point.
            long cellX = (long)Math.Floor(x), cellY = (long)Math.Floor(y);
            double Corner(long cornerX, long cornerY)
            {
                ulong hash = (ulong)cornerX * 0x9E3779B97F4A7C15UL ^ (ulong)cornerY * 0xC2B2AE3D27D4EB4FUL;
                hash = (hash ^ (hash >> 31)) * 0xBF58476D1CE4E5B9UL;
                double angle = (hash >> 40) * (2 * Math.PI / (1 << 24));
                return Math.Cos(angle) * ((double)x - cornerX) + Math.Sin(angle) * ((double)y - cornerY);
            }
            double Fade(double t) => t * t * t * (t * (t * 6 - 15) + 10);
            double u = Fade(x - (double)cellX), v = Fade(y - (double)cellY);
            double bottom = Corner(cellX, cellY) + u * (Corner(cellX + 1, cellY) - Corner(cellX, cellY));
            double top = Corner(cellX, cellY + 1) + u * (Corner(cellX + 1, cellY + 1) - Corner(cellX, cellY + 1));
            return (float)(0.5 + 0.7 * (bottom + v * (top - bottom)));
        }
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        /// <summary>
        /// NextDouble stays below 1, so unlike Unity's float Range the maximum itself never comes
        /// back.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        // Nothing is drawn: there is no renderer.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class Time
    {
        // Set by the host.
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode
    {
        None, Space, A, D, LeftArrow, RightArrow
    }

    public static class Input
    {
        // The keys held and the mouse, set by the host each frame.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => held.Contains(key);

        public static float GetAxisRaw(string axisName)
        {
            if (axisName != "Horizontal")
            {
                throw new ArgumentException("Input axis " + axisName + " is not set up");
            }
            return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
        }
    }

    public class Camera : Component
    {
        public int pixelWidth, pixelHeight;
        public float orthographicSize;

        public static Camera main => GameObject.scene.Find(o => o.tag == "MainCamera")?.GetComponent<Camera>();

        // Orthographic: orthographicSize is half the height of the view in world units.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x - pixelWidth / 2f) * unitsPerPixel,
                center.y + (position.y - pixelHeight / 2f) * unitsPerPixel, center.z + position.z);
        }
    }

    public enum RigidbodyType2D
    {
        Dynamic, Kinematic
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public RigidbodyType2D bodyType;
    }

    public struct Bounds
    {
        public Vector3 center, extents;
    }

    public class BoxCollider2D : Component
    {
        public Vector2 size;
        public Bounds bounds => new Bounds { center = transform.position, extents = size * 0.5f };
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit2D
    {
        public BoxCollider2D collider;
    }

    public static class Physics2D
    {
        // The nearest box on a layer of the mask that the ray meets within the distance, a box that
        // the ray starts on or in included.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D hit = new RaycastHit2D();
            float nearest = float.MaxValue;
            foreach (BoxCollider2D box in Engine.All<BoxCollider2D>())
            {
                Bounds bounds = box.bounds;
                float enter = 0, exit = distance;
                if ((layerMask & 1 << box.gameObject.layer) != 0
                    && Slab(origin.x, direction.x, bounds.center.x, bounds.extents.x, ref enter, ref exit)
                    && Slab(origin.y, direction.y, bounds.center.y, bounds.extents.y, ref enter, ref exit)
                    && enter < nearest)
                {
                    nearest = enter;
                    hit.collider = box;
                }
            }
            return hit;
        }

        private static bool Slab(float origin, float direction, float center, float extent, ref float enter, ref float exit)
        {
            float low = center - extent - origin, high = center + extent - origin;
            if (direction == 0)
            {
                return low <= 0 && high >= 0;
            }
            enter = Math.Max(enter, Math.Min(low / direction, high / direction));
            exit = Math.Min(exit, Math.Max(low / direction, high / direction));
            return enter <= exit;
        }
    }

    public class Animator : Component
    {
        public float speed = 1;
        // The state that the last CrossFade went to, read by the host.
        public int currentState;

        /// <summary>
        /// string.GetHashCode can differ from one run of .NET to the next, unlike Unity's hash,
        /// which is the same on every run; the host only compares hashes made in one run.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();

        /// <summary>
        /// Switches at once and ignores duration and layer; Unity blends into the state over the
        /// transition.
        /// </summary>
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer) => currentState = stateHashName;
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    public enum FilterMode
    {
        Point, Bilinear
    }

    public class Texture2D : Object
    {
        public int width, height;
        public FilterMode filterMode = FilterMode.Bilinear;
        private readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => pixels[y * width + x];

        // Nothing to upload: there is no graphics card.
        public void Apply()
        {
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public void SetTexture(string name, Texture2D value) => textures[name] = value;
        public Texture2D GetTexture(string name) => textures.GetValueOrDefault(name);
    }

    public static class Application
    {
        // Read by the host, whose loop ends.
        public static bool quitting;

        public static void Quit() => quitting = true;
    }

    // The host's side of the engine: the frame, and a serialized field loaded as a scene loads it.
    public static class Engine
    {
        public const float Gravity = 9.81f;
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static List<T> All<T>() => GameObject.scene.SelectMany(o => o.components).OfType<T>().ToList();

        // Start, once on each script, before its first frame or anything the player does.
        public static void StartScripts()
        {
            foreach (MonoBehaviour script in All<MonoBehaviour>().Where(s => !s.started))
            {
                script.started = true;
                Call(script, "Start");
            }
        }

        /// <summary>
        /// One FixedUpdate per frame whatever deltaTime is, unlike Unity, which runs as many fixed
        /// steps as the elapsed time needs, possibly none.
        /// </summary>
        public static void Frame()
        {
            StartScripts();
            List<MonoBehaviour> scripts = All<MonoBehaviour>();
            scripts.ForEach(s => Call(s, "FixedUpdate"));
            PhysicsStep();
            scripts.ForEach(s => Call(s, "Update"));
            scripts.ForEach(s => Call(s, "LateUpdate"));
        }

        private static void Call(MonoBehaviour script, string method) => script.GetType().GetMethod(method, Members)?.Invoke(script, null);

        // A dynamic body falls, moves by its velocity, and rests on top of a box that it falls into.
        private static void PhysicsStep()
        {
            foreach (Rigidbody2D body in All<Rigidbody2D>().Where(b => b.bodyType == RigidbodyType2D.Dynamic))
            {
                body.velocity.y -= Gravity * Time.fixedDeltaTime;
                Vector3 from = body.transform.position;
                Vector3 to = from + body.velocity * Time.fixedDeltaTime;
                BoxCollider2D own = body.GetComponent<BoxCollider2D>();
                foreach (BoxCollider2D box in All<BoxCollider2D>().Where(b => own != null && b != own))
                {
                    Bounds bounds = box.bounds;
                    float top = bounds.center.y + bounds.extents.y, half = own.size.y / 2;
                    if (Math.Abs(to.x - bounds.center.x) < own.size.x / 2 + bounds.extents.x
                        && from.y - half >= top - 0.001f && to.y - half < top)
                    {
                        to.y = top + half;
                        body.velocity.y = 0;
                    }
                }
                body.transform.position = to;
            }
        }

        public static void SetField(object target, string field, object value) => target.GetType().GetField(field, Members).SetValue(target, value);
    }
}

// Stand-in for the Unity engine (UnityEngine): no registry serves it, so this holds only the members
// that the game's scripts call, with plain fields where Unity has native state, and a minimal frame
// loop (Engine) that the host steps. Nothing is drawn; art and sound are plain objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
    public enum KeyCode { None, Escape }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }
    public enum LineAlignment { View, TransformZ }
    public enum MotionVectorGenerationMode { Camera, Object, ForceNoMotion }

    [Serializable]
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
        }
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    [Serializable]
    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2}, {w:F2})";
    }

    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color red => new Color(1, 0, 0);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    /// <summary>Rotations as unit quaternions; Euler angles in degrees, applied z, then x, then y.</summary>
    [Serializable]
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion Axis(float deg, int i)
            {
                double h = deg * Math.PI / 360;
                float s = (float)Math.Sin(h);
                return new Quaternion(i == 0 ? s : 0, i == 1 ? s : 0, i == 2 ? s : 0, (float)Math.Cos(h));
            }
            return Axis(y, 1) * Axis(x, 0) * Axis(z, 2);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                float Deg(double rad) => (float)((rad * 180 / Math.PI % 360 + 360) % 360);
                double m12 = 2 * (y * z - w * x);
                return new Vector3(
                    Deg(Math.Asin(Math.Clamp(-m12, -1, 1))),
                    Deg(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                    Deg(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
            }
        }

        static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static float Angle(Quaternion a, Quaternion b) =>
            (float)(2 * Math.Acos(Math.Min(Math.Abs(Dot(a, b)), 1f)) * 180 / Math.PI);

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float s = Dot(a, b) < 0 ? -1 : 1;
            Quaternion q = new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t, a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
            float n = (float)Math.Sqrt(Dot(q, q));
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public override string ToString() => eulerAngles.ToString();
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Abs(float f) => Math.Abs(f);
    }

    /// <summary>One shared generator, as Unity's: int Range excludes max, float Range includes it.</summary>
    public static class Random
    {
        static System.Random generator = new System.Random();
        static int state;
        public static void InitState(int seed) { state = seed; generator = new System.Random(seed); }
        public static int seed { get => state; set => InitState(value); }
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    /// <summary>Set by Engine.Step: time and deltaTime are scaled by timeScale, the unscaled ones are not.</summary>
    public static class Time
    {
        public static float time, deltaTime, unscaledTime, unscaledDeltaTime;
        public static float timeScale = 1f;
        public static int frameCount;
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard error in this stub; Unity's Debug.Log goes to its console and player
        /// log instead.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 in this stub, whereas Unity reports the real window or screen
        /// size.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    /// <summary>Keys are pressed by the host (Engine.PressKey) and count as down for one frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    /// <summary>Assets by path, as the host registers them; Load gives null for a missing one.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>
        /// Unity has no Resources.Add; here the host fills the table. A GameObject added here
        /// leaves the live set along with its children, so, like a Unity prefab, it gets no Awake,
        /// Start or Update until Instantiate copies it.
        /// </summary>
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject prefab)
            {
                Engine.MakeAsset(prefab);
            }
        }
        public static Object Load(string path) => assets.TryGetValue(path, out Object asset) ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    /// <summary>Public fields and [Serializable] classes, as Unity's; enums by name or number.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// Enums are written by name here, while Unity's JsonUtility writes their numbers. Only
        /// public fields are included, while Unity's also takes private fields marked
        /// [SerializeField].
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            foreach (JsonProperty p in JsonDocument.Parse(json).RootElement.EnumerateObject())
            {
                FieldInfo f = objectToOverwrite.GetType().GetField(p.Name);
                f?.SetValue(objectToOverwrite, p.Value.Deserialize(f.FieldType, options));
            }
        }
    }

    /// <summary>A destroyed object equals null, as in Unity.</summary>
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }
        public HideFlags hideFlags;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();
        /// <summary>
        /// Returns only the name in this stub; Unity's Object.ToString also adds the type in
        /// brackets.
        /// </summary>
        public override string ToString() => name;

        public static Object Instantiate(Object original) => Engine.Instantiate(original);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Instantiate(original);
        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DontDestroyOnLoad(Object target) => Engine.DontDestroyOnLoad(target);
    }

    public class ScriptableObject : Object { }
    public class Sprite : Object { }
    public class Material : Object { }
    public class AudioClip : Object { }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isActiveAndEnabled => !destroyed && m_Enabled && owner.isLive && owner.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isLive, isAsset;
        public Transform transform { get; private set; }
        public GameObject gameObject => this;

        /// <summary>A Transform type among the components (RectTransform) becomes the transform.</summary>
        public GameObject(string name, params Type[] components) : this(name, true, components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)))
        {
            foreach (Type t in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, bool live, Type transformType)
        {
            this.name = name;
            transform = (Transform)Activator.CreateInstance(transformType ?? typeof(Transform));
            transform.owner = this;
            components.Add(transform);
            if (live)
            {
                Engine.Register(this);
            }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parentTransform is null || transform.parentTransform.owner.activeInHierarchy);

        /// <summary>
        /// Neither SetActive nor the enabled setter calls OnEnable or OnDisable in this stub, as
        /// Unity does; activating only runs Awake for scripts that have not yet been awoken.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                Engine.Wake(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                Engine.Awake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default;
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in transform.children)
            {
                T found = child.owner.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>Calls the named method, with or without the value, on every script of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
            {
                // A script without the method is skipped silently here; by default, Unity's
                // SendMessage logs an error when no script receives the message.
                Engine.Call(mb, methodName, value);
            }
        }
    }

    /// <summary>Position and rotation follow the parent; scale is kept but not applied to children.</summary>
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentTransform; set => SetParent(value); }

        public void SetParent(Transform p)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            position = pos;
            rotation = rot;
        }

        public Vector3 position
        {
            get => parentTransform is null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
            set => localPosition = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform is null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform is null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform { }
    public class CanvasRenderer : Component { }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// Returns the first active, enabled camera, with no tag check; Unity's Camera.main is the
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.FindLive<Camera>();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Rendering.ShadowCastingMode shadowCastingMode;
        public bool receiveShadows;
        public Material material, sharedMaterial;
        public Material[] materials = new Material[0], sharedMaterials = new Material[0];
        public int lightmapIndex = -1, realtimeLightmapIndex = -1;
        public Vector4 lightmapScaleOffset, realtimeLightmapScaleOffset;
        public MotionVectorGenerationMode motionVectorGenerationMode;
        public Rendering.LightProbeUsage lightProbeUsage;
        public GameObject lightProbeProxyVolumeOverride;
        public Transform probeAnchor;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage;
        public string sortingLayerName = "Default";
        public int sortingLayerID, sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    [Serializable] public struct GradientColorKey { public Color color; public float time; }
    [Serializable] public struct GradientAlphaKey { public float alpha; public float time; }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys = new GradientAlphaKey[0];
    }

    public class LineRenderer : Renderer
    {
        public float startWidth = 1f, endWidth = 1f, widthMultiplier = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public Gradient colorGradient = new Gradient();
        public bool useWorldSpace = true, loop;
        public int numCornerVertices, numCapVertices;
        public LineTextureMode textureMode;
        public LineAlignment alignment;
        public Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public int GetPositions(Vector3[] buffer)
        {
            int n = Math.Min(buffer.Length, positions.Length);
            Array.Copy(positions, buffer, n);
            return n;
        }

        /// <summary>
        /// Replaces the whole array, so positionCount becomes the length passed in; Unity's
        /// SetPositions keeps positionCount and sets only that many points.
        /// </summary>
        public void SetPositions(Vector3[] values) => positions = (Vector3[])values.Clone();
    }

    /// <summary>Keeps the state it is told to play; every state lasts stateLength seconds.</summary>
    public class Animator : Behaviour
    {
        public float stateLength = 0.5f;
        public string state = "";
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Play and SetTrigger only record the given name as the state. In Unity, a trigger only
        /// feeds the controller's transitions, and the state it leads to has its own name and
        /// length.
        /// </summary>
        public void Play(string stateName, int layer = -1) => state = stateName;
        public void SetTrigger(string name) => state = name;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = stateLength };
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    /// <summary>A sound device that only records the clips it is given.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public readonly List<string> played = new List<string>();
        public void Play() => played.Add(clip.name);
        public void PlayOneShot(AudioClip audioClip) => played.Add(audioClip.name);
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float resumeAt;
        internal int frame, yields;
        internal bool done;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    /// <summary>
    /// The frame loop that Unity runs and the host steps: Awake when a script first stands on an
    /// active object, Start before its first Update, coroutines as Unity resumes them (at once up to
    /// the first yield, then after Update or at the end of the frame), Invoke on scaled time, and
    /// Destroy and scene loads at the end of the frame. An exception in a script is logged and the
    /// frame goes on, as in Unity; the host can read them from exceptions.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Object> doomed = new List<Object>();
        static readonly HashSet<GameObject> kept = new HashSet<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;

        public static readonly List<Exception> exceptions = new List<Exception>();
        /// <summary>Builds the named scene; SceneManager.LoadScene asks it at the end of the frame.</summary>
        public static Action<string> sceneLoader;
        public static string activeScene = "";
        internal static bool pointerOverUI;

        /// <summary>Destroys every object and clears the clock, for a new start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject go in live.ToList())
            {
                Kill(go);
            }
            kept.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            exceptions.Clear();
            Input.down.Clear();
            pendingScene = null;
            activeScene = "";
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1f;
        }

        public static void PressKey(KeyCode key) => Input.down.Add(key);

        /// <summary>A click as the player makes it: pointer events on UI, OnMouseUp where a collider is on.</summary>
        public static void Click(GameObject go)
        {
            if (go == null || !go.isLive || !go.activeInHierarchy)
            {
                return;
            }
            StartPending(Behaviours());
            pointerOverUI = go.transform is RectTransform;
            PointerEventData data = new PointerEventData { button = PointerEventData.InputButton.Left };
            foreach (Component c in go.components.ToList())
            {
                if (c is IPointerDownHandler down && ((Behaviour)c).isActiveAndEnabled)
                {
                    Guard(() => down.OnPointerDown(data));
                }
                if (c is IPointerClickHandler click && ((Behaviour)c).isActiveAndEnabled)
                {
                    Guard(() => click.OnPointerClick(data));
                }
            }
            Collider2D collider = go.GetComponent<Collider2D>();
            if (collider != null && collider.enabled)
            {
                go.SendMessage("OnMouseUp", null);
            }
            pointerOverUI = false;
        }

        /// <summary>Calls the named method on every live, active script that has it.</summary>
        public static void Broadcast(string methodName, params object[] args)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.isActiveAndEnabled && Find(mb.GetType(), methodName) != null)
                {
                    Call(mb, methodName, args);
                }
            }
        }

        public static void Step(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.unscaledTime += dt;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            List<MonoBehaviour> scripts = Behaviours();
            StartPending(scripts);
            // Only Start and Update are called each frame in this stub; FixedUpdate, LateUpdate
            // and OnGUI, which Unity also calls, never run.
            foreach (MonoBehaviour mb in scripts)
            {
                if (mb.started && mb.isActiveAndEnabled)
                {
                    Call(mb, "Update");
                }
            }

            foreach (var invoke in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.target.isActiveAndEnabled)
                {
                    Call(invoke.target, invoke.method);
                }
            }

            ResumeWhere(co => co.frame < Time.frameCount && (co.wait == null || (co.wait is WaitForSeconds && co.resumeAt <= Time.time)));
            ResumeWhere(co => co.wait is WaitForEndOfFrame);

            foreach (Object o in doomed.ToList())
            {
                Kill(o);
            }
            doomed.Clear();

            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject go in live.ToList())
                {
                    if (go.transform.parentTransform is null && !kept.Contains(go))
                    {
                        Kill(go);
                    }
                }
                coroutines.RemoveAll(co => co.owner.destroyed);
                activeScene = scene;
                sceneLoader?.Invoke(scene);
            }
            Input.down.Clear();
        }

        /// <summary>Start for each script not yet started: before a frame's Updates and its input, as in Unity.</summary>
        static void StartPending(List<MonoBehaviour> scripts)
        {
            foreach (MonoBehaviour mb in scripts)
            {
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
        }

        static void ResumeWhere(Func<Coroutine, bool> due)
        {
            foreach (var (co, yields) in coroutines.Where(due).Select(co => (co, co.yields)).ToList())
            {
                if (!co.done && co.yields == yields)
                {
                    Resume(co);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            go.isLive = true;
            live.Add(go);
        }

        internal static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            go.isLive = false;
            live.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                MakeAsset(child.owner);
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.owner;
            kept.Add(go);
        }

        internal static T FindLive<T>() where T : Behaviour =>
            live.SelectMany(go => go.components).OfType<T>().FirstOrDefault(c => c.isActiveAndEnabled);

        internal static Object FindLive(Type type, string name) =>
            live.Cast<Object>().Concat(live.SelectMany(go => go.components)).FirstOrDefault(o => type.IsInstanceOfType(o) && o.name == name);

        static List<MonoBehaviour> Behaviours() => live.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();

        internal static void Awake(MonoBehaviour mb)
        {
            if (!mb.awoken && mb.owner.isLive && mb.owner.activeInHierarchy)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
        }

        internal static void Wake(GameObject go)
        {
            if (!go.isLive || !go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                Awake(mb);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                Wake(child.owner);
            }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo found))
            {
                for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>Calls a method by name, as Unity's messages: the arguments are dropped where it takes none.</summary>
        public static void Call(MonoBehaviour target, string methodName, params object[] args)
        {
            MethodInfo m = Find(target.GetType(), methodName);
            if (m == null)
            {
                return;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] given = ps.Select((p, i) => args != null && i < args.Length ? args[i] : (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)).ToArray();
            Guard(() => m.Invoke(target, given));
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException t ? t.InnerException : e;
                exceptions.Add(inner);
                Debug.Log(inner);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        /// <summary>Runs to the next yield. A coroutine whose object is gone or inactive stops for good.</summary>
        static void Resume(Coroutine co)
        {
            if (co.owner.destroyed || !co.owner.owner.activeInHierarchy)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            bool more = false;
            Guard(() => more = co.routine.MoveNext());
            co.yields++;
            co.frame = Time.frameCount;
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                foreach (Coroutine waiter in co.waiters)
                {
                    Resume(waiter);
                }
                return;
            }
            co.wait = co.routine.Current;
            if (co.wait is WaitForSeconds w)
            {
                co.resumeAt = Time.time + w.seconds;
            }
            else if (co.wait is Coroutine inner)
            {
                if (inner.done)
                {
                    co.wait = null;
                }
                else
                {
                    inner.waiters.Add(co);
                }
            }
        }

        internal static void Invoke(MonoBehaviour target, string methodName, float time) => invokes.Add((target, methodName, Time.time + time));

        internal static void Destroy(Object obj)
        {
            if (obj is not null && !doomed.Contains(obj))
            {
                doomed.Add(obj);
            }
        }

        /// <summary>
        /// Killing an object calls no OnDestroy or OnDisable on its scripts in this stub, unlike
        /// Unity.
        /// </summary>
        static void Kill(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    Kill(child.owner);
                }
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                go.isLive = false;
                live.Remove(go);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.owner.components.Remove(c);
            }
            o.destroyed = true;
        }

        internal static void LoadScene(string sceneName) => pendingScene = sceneName;

        /// <summary>Copies a hierarchy with its scripts' serialized fields; references inside it point at the copies.</summary>
        internal static Object Instantiate(Object original)
        {
            // Only a GameObject or a component can be copied here; any other Object, such as a
            // Material, fails the cast, whereas Unity's Instantiate clones it.
            GameObject source = original as GameObject ?? ((Component)original).owner;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, typeof(Component), map);
                }
            }
            foreach (GameObject go in map.Values.OfType<GameObject>())
            {
                Register(go);
            }
            Wake(copy);
            return map[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, false, source.transform.GetType()) { active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            go.transform.parentTransform = parent;
            parent?.children.Add(go.transform);
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component n = (Component)Activator.CreateInstance(c.GetType());
                n.owner = go;
                go.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.owner, go.transform, map);
            }
            return go;
        }

        static void CopyFields(object source, object target, Type stop, Dictionary<Object, Object> map)
        {
            for (Type t = source.GetType(); t != stop && t != null; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map));
                    }
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return Serializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            }
            return t.IsClass && t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value.GetType().IsValueType || value is string)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in list)
                {
                    copy.Add(CopyValue(e, map));
                }
                return copy;
            }
            object c = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, c, typeof(object), map);
            return c;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum LightProbeUsage { Off, BlendProbes, UseProxyVolume, CustomProvided }
    public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
        /// <summary>
        /// No scene is loaded at startup in this stub, so until a LoadScene completes, the name is
        /// whatever Engine.activeScene was set to; in Unity, the first scene is active from launch.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}

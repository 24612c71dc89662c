// Stand-in for the Unity engine (UnityEngine.dll): input, screen, camera, raycasts, saved preferences,
// application paths, resources, attributes, and plain holders for renderers, particles and audio. Not Unity's
// code; nothing here draws or plays anything.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type;

        public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input as the host program feeds it; button edges last one frame.</summary>
    public static class Input
    {
        static readonly bool[] held = new bool[3];
        static readonly bool[] heldBefore = new bool[3];
        static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool simulateMouseWithTouches { get; set; }

        /// <summary>Stand-in only: presses or releases a mouse button from the next frame on.</summary>
        public static void SetMouseButton(int button, bool pressed) { held[button] = pressed; }

        /// <summary>Stand-in only: the touches of the next frame.</summary>
        public static void SetTouches(params Touch[] current)
        {
            touches.Clear();
            touches.AddRange(current);
        }

        public static bool GetMouseButton(int button) { return held[button]; }
        public static bool GetMouseButtonDown(int button) { return held[button] && !heldBefore[button]; }
        public static bool GetMouseButtonUp(int button) { return !held[button] && heldBefore[button]; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }

        internal static void EndFrame()
        {
            Array.Copy(held, heldBefore, held.Length);
            mouseScrollDelta = Vector2.zero;
        }
    }

    public enum ScreenOrientation { Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public static class Screen
    {
        /// <summary>
        /// Fixed starting size that the host can overwrite; Unity reports the real window or
        /// display size, and its width and height cannot be set.
        /// </summary>
        public static int width { get; set; } = 1334;
        public static int height { get; set; } = 750;
        public static bool autorotateToLandscapeLeft { get; set; }
        public static bool autorotateToLandscapeRight { get; set; }
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static ScreenOrientation orientation { get; set; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>
        /// Returns the first camera found, whatever its tag or enabled state; Unity's Camera.main
        /// gives the first enabled camera tagged MainCamera, or null if there is none.
        /// </summary>
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(); } }

        /// <summary>A screen point in pixels, its z the distance in front of the camera, to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Perspective only, over the whole screen: Unity also handles orthographic cameras and
            // maps through the camera's own viewport rectangle, which this stub ignores.
            float aspect = (float)Screen.width / Screen.height;
            float halfHeight = position.z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float nx = position.x / Screen.width * 2f - 1f;
            float ny = position.y / Screen.height * 2f - 1f;
            Vector3 local = new Vector3(nx * halfHeight * aspect, ny * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Collider : Component
    {
        /// <summary>
        /// Any collider that is not a SphereCollider is never hit in this stub, whereas Unity tests
        /// boxes, capsules, meshes and other shapes against the ray.
        /// </summary>
        internal virtual bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
    }

    /// <summary>A sphere around its object's position, of radius 0.5 scaled by the object's scale.</summary>
    public class SphereCollider : Collider
    {

        /// <summary>
        /// The radius is fixed at 0.5 and the centre at the object's position; Unity's
        /// SphereCollider lets both be set and can be offset from the object.
        /// </summary>
        internal override bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 d = direction.normalized;
            Vector3 s = transform.lossyScale;
            float r = 0.5f * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 m = origin - transform.position;
            float b = Vector3.Dot(m, d);
            float c = m.sqrMagnitude - r * r;
            if (c > 0f && b > 0f) return false;
            float disc = b * b - c;
            if (disc < 0f) return false;
            return Math.Max(0f, -b - (float)Math.Sqrt(disc)) <= maxDistance;
        }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the collider is filled in; Unity's RaycastHit also gives the hit point, normal and
        /// distance.
        /// </summary>
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return PlayerLoop.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>()
                .Where(c => !c.destroyed && c.Raycast(origin, direction, maxDistance))
                .Select(c => new RaycastHit { collider = c }).ToArray();
        }
    }

    /// <summary>Integer preferences kept in a file: PLAYERPREFS_PATH, or PlayerPrefs.txt in the working folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;
        static string loadedFrom;

        static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? Path.GetFullPath("PlayerPrefs.txt"); }
        }

        static Dictionary<string, int> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = new Dictionary<string, int>();
                if (File.Exists(loadedFrom))
                    foreach (string line in File.ReadAllLines(loadedFrom))
                    {
                        int tab = line.LastIndexOf('\t');
                        if (tab > 0) values[line.Substring(0, tab)] = int.Parse(line.Substring(tab + 1), CultureInfo.InvariantCulture);
                    }
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        /// <summary>
        /// Only integers are stored here; Unity's PlayerPrefs also keeps floats and strings, and
        /// saves to its own per-platform store rather than a text file.
        /// </summary>
        public static int GetInt(string key) { return Values.TryGetValue(key, out int v) ? v : 0; }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + p.Value.ToString(CultureInfo.InvariantCulture)));
        }
    }

    public enum SystemLanguage { English, Russian }

    public static class Application
    {
        public static bool runInBackground { get; set; }
        public static string version { get; set; } = "1.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isQuitting { get; private set; }

        /// <summary>StreamingAssets beside the program, made when first asked for, as a build has it.</summary>
        public static string streamingAssetsPath
        {
            get { return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "StreamingAssets")).FullName; }
        }

        public static void Quit()
        {
            PlayerLoop.Quit();
            PlayerPrefs.Save();
            isQuitting = true;
        }
    }

    public class AsyncOperation
    {
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>No art or sound exists here: every path gives a blank clip of that name (the game loads only sound).</summary>
    public static class Resources
    {
        /// <summary>
        /// Every path succeeds and gives a new AudioClip, even for art; Unity returns null when no
        /// asset exists at the path and otherwise returns an asset of its real type.
        /// </summary>
        public static Object Load(string path) { return new AudioClip { name = path }; }

        /// <summary>
        /// The asset is ready as soon as the call returns; in Unity the request completes over
        /// later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { asset = Load(path) }; }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public int sortingOrder { get; set; }

        public void UpdateGIMaterials() { }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = { Vector3.zero, Vector3.forward };

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        /// <summary>An index out of range is ignored, as Unity logs it and goes on.</summary>
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < positions.Length) positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    /// <summary>A holder of the settings the game gives a particle system; it emits no particles.</summary>
    public class ParticleSystem : Component
    {
        public MainModule main { get; } = new MainModule();
        public ShapeModule shape { get; } = new ShapeModule();
        public VelocityOverLifetimeModule velocityOverLifetime { get; } = new VelocityOverLifetimeModule();

        /// <summary>
        /// Always reports zero particles and leaves the array untouched; Unity copies the live
        /// particles into the array and returns how many it copied.
        /// </summary>
        public int GetParticles(Particle[] particles) { return 0; }

        public void SetParticles(Particle[] particles, int size) { }

        public class MainModule
        {
            public int maxParticles { get; set; } = 1000;
            public MinMaxCurve startSize { get; set; } = new MinMaxCurve(1f, 1f);
        }

        public class ShapeModule
        {
            public Vector3 scale { get; set; } = Vector3.one;
        }

        public class VelocityOverLifetimeModule { }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }

            public float constantMin { get; set; }
            public float constantMax { get; set; }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    /// <summary>Holds what the game sets; plays nothing.</summary>
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spatialBlend { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool loop { get; set; }
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Stays playing until Stop is called, even for a clip that is not looped; in Unity
        /// isPlaying turns false once a clip that does not loop ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
        string userName { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }

    public interface IScore
    {
        string userID { get; }
        int rank { get; }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Unity's networking namespace: the game imports it and uses nothing from it.</summary>
    public static class NetworkingNamespace { }
}

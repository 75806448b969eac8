// Stand-ins for Unity's rendering side: textures keep their size, format and raw bytes, materials
// keep the values set on them, renderers, cameras and canvases keep their settings and draw
// nothing. Camera keeps the list of live enabled cameras (allCameras, main). Animator animates
// nothing, but a trigger sends the animation events of its clip (as its controller names them) to
// the animator's object on the next frame; AnimationCurve interpolates linearly between its keys.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width, m_Height;

        /// <summary>No graphics device here: there is no native texture.</summary>
        public IntPtr GetNativeTexturePtr()
        {
            return IntPtr.Zero;
        }

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        [SerializeField] TextureFormat m_Format = TextureFormat.RGBA32;
        [NonSerialized] byte[] data = new byte[0];

        Texture2D()
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
        }

        public TextureFormat format
        {
            get { return m_Format; }
        }

        public void LoadRawTextureData(byte[] data)
        {
            this.data = (byte[])data.Clone();
        }

        public byte[] GetRawTextureData()
        {
            return (byte[])data.Clone();
        }

        public void Apply()
        {
        }

        /// <summary>Takes an encoded PNG or JPEG: its size and format are read from the header, its bytes kept as they are.</summary>
        internal bool LoadImage(byte[] image)
        {
            int w, h;
            bool png = image.Length > 24 && image[0] == 0x89 && image[1] == 'P' && image[2] == 'N' && image[3] == 'G';
            if (png)
            {
                w = BigEndian(image, 16);
                h = BigEndian(image, 20);
            }
            else if (!JpegSize(image, out w, out h))
            {
                return false;
            }
            m_Width = w;
            m_Height = h;
            m_Format = png ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            LoadRawTextureData(image);
            return true;
        }

        static int BigEndian(byte[] b, int i)
        {
            return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
        }

        static bool JpegSize(byte[] b, out int w, out int h)
        {
            w = h = 0;
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            for (int i = 2; i + 9 < b.Length;)
            {
                if (b[i] != 0xFF) return false;
                int marker = b[i + 1];
                int length = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (b[i + 5] << 8) | b[i + 6];
                    w = (b[i + 7] << 8) | b[i + 8];
                    return true;
                }
                i += 2 + length;
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        RenderTexture()
        {
        }

        /// <summary>The render texture that pixel reads come from (none renders here).</summary>
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>Every shader name is found: there are no shader sources here to miss.</summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name ?? "", out shader)) shaders[name ?? ""] = shader = new Shader { name = name };
            return shader;
        }
    }

    public partial class Material : Object
    {
        [NonSerialized] readonly Dictionary<string, object> values = new Dictionary<string, object>();

        Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source.values) values[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        /// <summary>True for any name: with no shader sources here, every property a script asks about is taken to exist.</summary>
        public bool HasProperty(string name)
        {
            return true;
        }

        T Get<T>(string name)
        {
            object value;
            return values.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }

        public float GetFloat(string name) { return Get<float>(name); }
        public void SetFloat(string name, float value) { values[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetColor(string name, Color value) { values[name] = value; }
        public void SetTexture(string name, Texture value) { values[name] = value; }

        public Texture mainTexture
        {
            get { return Get<Texture>("_MainTex"); }
            set { values["_MainTex"] = value; }
        }

        public Vector2 mainTextureScale
        {
            get { return values.ContainsKey("_MainTex_Scale") ? Get<Vector2>("_MainTex_Scale") : Vector2.one; }
            set { values["_MainTex_Scale"] = value; }
        }

        public Vector2 mainTextureOffset
        {
            get { return Get<Vector2>("_MainTex_Offset"); }
            set { values["_MainTex_Offset"] = value; }
        }
    }

    public partial class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [NonSerialized] bool instanced;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        /// <summary>The world box around the object's mesh (its MeshFilter's), axis-aligned; an
        /// empty box at the object's position when it has no mesh.</summary>
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var local = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero);
                var size = Vector3.Scale(local.size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(local.center), new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
            }
        }

        public Material[] sharedMaterials
        {
            get { return new[] { sharedMaterial }; }
            set { if (value.Length > 0) sharedMaterial = value[0]; }
        }

        public Material sharedMaterial
        {
            get
            {
                if (m_Material == null) m_Material = new Material(Shader.Find("Standard"));
                return m_Material;
            }
            set
            {
                m_Material = value;
                instanced = false;
            }
        }

        /// <summary>This renderer's own copy of its shared material, made on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    m_Material = new Material(sharedMaterial);
                    instanced = true;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                instanced = true;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [NonSerialized] readonly Dictionary<int, float> weights = new Dictionary<int, float>();

        public float GetBlendShapeWeight(int index)
        {
            float w;
            return weights.TryGetValue(index, out w) ? w : 0f;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            weights[index] = value;
        }
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> live = new List<Camera>();

        public enum MonoOrStereoscopicEye
        {
            Left,
            Right,
            Mono
        }

        [SerializeField] float m_FieldOfView = 60f;

        public RenderTexture targetTexture { get; set; }

        /// <summary>The far clipping plane's distance (kept; nothing is drawn).</summary>
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>The vertical field of view, in degrees.</summary>
        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        /// <summary>Width over height of the screen.</summary>
        public float aspect
        {
            get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; }
        }

        /// <summary>The four corners (bottom left, top left, top right, bottom right) of the viewport
        /// part of the view at distance z, in camera space.</summary>
        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            var halfHeight = z * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            var halfWidth = halfHeight * aspect;
            System.Func<float, float, Vector3> at = (u, v) => new Vector3((u * 2f - 1f) * halfWidth, (v * 2f - 1f) * halfHeight, z);
            outCorners[0] = at(viewport.x, viewport.y);
            outCorners[1] = at(viewport.x, viewport.yMax);
            outCorners[2] = at(viewport.xMax, viewport.yMax);
            outCorners[3] = at(viewport.xMax, viewport.y);
        }

        /// <summary>The enabled cameras on active objects, in the order they were enabled.</summary>
        public static Camera[] allCameras
        {
            get { return live.ToArray(); }
        }

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        /// <summary>The camera rendering now: the main camera (only one renders here).</summary>
        public static Camera current { get { return main; } }

        public static Camera main
        {
            get { return live.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }

        void OnEnable()
        {
            if (!live.Contains(this)) live.Add(this);
        }

        void OnDisable()
        {
            live.Remove(this);
        }

        public void ResetAspect()
        {
        }

        public void Render()
        {
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }

        public RenderMode renderMode
        {
            get { return m_RenderMode; }
            set { m_RenderMode = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }
    }

    /// <summary>The state an Animator is in, known by its name's id.</summary>
    public struct AnimatorStateInfo
    {
        readonly int hash;

        public AnimatorStateInfo(int hash)
        {
            this.hash = hash;
        }

        public int fullPathHash { get { return hash; } }

        public bool IsName(string name)
        {
            return hash == Animator.StringToHash(name);
        }
    }

    public partial class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        int currentStateHash;

        /// <summary>Enters the state at once (there is no animation to run): GetCurrentAnimatorStateInfo reports it.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            currentStateHash = stateNameHash;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(currentStateHash);
        }

        public void SetFloat(string name, float value)
        {
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        /// <summary>The trigger's clip plays: its animation events reach the object's components on the next frame.</summary>
        public void SetTrigger(int id)
        {
            string[] events;
            if (runtimeAnimatorController == null || !runtimeAnimatorController.triggerEvents.TryGetValue(id, out events)) return;
            var frame = Time.frameCount;
            Action send = null;
            send = () =>
            {
                if (Time.frameCount == frame) return;
                EngineLoop.AfterUpdate -= send;
                if (!this || !isActiveAndEnabled) return;
                foreach (var e in events) gameObject.SendMessage(e);
            };
            EngineLoop.AfterUpdate += send;
        }

        public void SetBool(int id, bool value)
        {
        }

        public void SetBool(string name, bool value)
        {
        }

        /// <summary>A parameter name's id: the same name always gives the same id.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (var c in name ?? string.Empty) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        /// <summary>Steps the animation by deltaTime seconds: nothing to step here.</summary>
        public void Update(float deltaTime)
        {
        }

        /// <summary>The controller's parameters: a blank controller has none.</summary>
        public AnimatorControllerParameter[] parameters
        {
            get { return new AnimatorControllerParameter[0]; }
        }
    }

    public class AnimatorControllerParameter
    {
        public string name;

        public int nameHash
        {
            get { return Animator.StringToHash(name); }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        /// <summary>How the curve goes on after its last key: held (Default, Clamp), or repeated from the first key (Loop).</summary>
        public WrapMode postWrapMode { get; set; }

        /// <summary>Adds a key at time (none is added where one already is); returns its index in time order, or -1.</summary>
        public int AddKey(float time, float value)
        {
            if (keys == null) keys = new Keyframe[0];
            if (keys.Any(k => k.time == time)) return -1;
            keys = keys.Concat(new[] { new Keyframe(time, value) }).OrderBy(k => k.time).ToArray();
            return System.Array.FindIndex(keys, k => k.time == time);
        }

        /// <summary>The value at time, linear between keys and held beyond the first and last (past the last, repeated from the first when postWrapMode is Loop).</summary>
        public float Evaluate(float time)
        {
            if (keys == null || keys.Length == 0) return 0f;
            var sorted = keys.OrderBy(k => k.time).ToArray();
            var first = sorted[0].time;
            var length = sorted[sorted.Length - 1].time - first;
            if (postWrapMode == WrapMode.Loop && length > 0f && time > first + length) time = first + Mathf.Repeat(time - first, length);
            if (time <= sorted[0].time) return sorted[0].value;
            for (int i = 1; i < sorted.Length; i++)
            {
                if (time <= sorted[i].time)
                {
                    var a = sorted[i - 1];
                    var b = sorted[i];
                    return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value;
                }
            }
            return sorted[sorted.Length - 1].value;
        }
    }

    public static class ColorUtility
    {
        static readonly Dictionary<string, Color> named = new Dictionary<string, Color>
        {
            { "red", Color.red }, { "green", Color.green }, { "blue", Color.blue }, { "white", Color.white },
            { "black", Color.black }, { "yellow", Color.yellow }, { "cyan", Color.cyan }, { "magenta", Color.magenta },
            { "grey", Color.gray }, { "gray", Color.gray }, { "clear", Color.clear }
        };

        /// <summary>"RRGGBB" in upper-case hex, without the '#'.</summary>
        public static string ToHtmlStringRGB(Color color)
        {
            Color32 c = new Color32((byte)Mathf.RoundToInt(Mathf.Clamp01(color.r) * 255), (byte)Mathf.RoundToInt(Mathf.Clamp01(color.g) * 255),
                (byte)Mathf.RoundToInt(Mathf.Clamp01(color.b) * 255), 255);
            return string.Format("{0:X2}{1:X2}{2:X2}", c.r, c.g, c.b);
        }

        /// <summary>Reads "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (!htmlString.StartsWith("#")) return named.TryGetValue(htmlString.ToLowerInvariant(), out color);
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            uint v;
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}

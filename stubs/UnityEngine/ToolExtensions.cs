// Stand-in for engine methods the app's small tool components call on materials, meshes, audio
// sources and animators (kept as extensions so the engine's classes stay as they are), and for
// RectTransformUtility. Materials keep the values set on them; the rest is plain.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class ToolEngineExtensions
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Material, Dictionary<string, object>> materialValues =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Material, Dictionary<string, object>>();

        static Dictionary<string, object> Values(Material material) { return materialValues.GetOrCreateValue(material); }

        public static void SetTextureScale(this Material material, string name, Vector2 value) { Values(material)[name + "_ST.scale"] = value; }
        public static void SetTextureOffset(this Material material, string name, Vector2 value) { Values(material)[name + "_ST.offset"] = value; }
        public static Vector2 GetTextureOffset(this Material material, string name)
        {
            object value;
            return Values(material).TryGetValue(name + "_ST.offset", out value) ? (Vector2)value : new Vector2(0f, 0f);
        }
        public static void SetVector(this Material material, string name, Vector4 value) { Values(material)[name] = value; }
        public static void EnableKeyword(this Material material, string keyword) { Values(material)["keyword:" + keyword] = true; }

        public static bool SetPass(this Material material, int pass) { return true; }

        /// <summary>No renderer: the pixels read are left as they were (clear).</summary>
        public static void ReadPixels(this Texture2D texture, Rect source, int destX, int destY) { }
        public static Color[] GetPixels(this Texture2D texture) { return new Color[texture.width * texture.height]; }

        public static void PlayOneShot(this AudioSource source, AudioClip clip) { }

        public static void SetInteger(this Animator animator, int id, int value) { }
        public static void Play(this Animator animator, string stateName) { animator.Play(Animator.StringToHash(stateName)); }

        public static void Clear(this Mesh mesh) { }
        public static void RecalculateBounds(this Mesh mesh) { }
        public static void BakeMesh(this SkinnedMeshRenderer renderer, Mesh mesh) { }
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rect's local plane (no camera projection here: the rect faces the screen).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var origin = rect.position;
            localPoint = new Vector2(screenPoint.x - origin.x, screenPoint.y - origin.y);
            return true;
        }
    }
}

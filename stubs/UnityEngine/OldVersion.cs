// Stand-ins for the Unity members the older version's scripts call: the screen orientation, the
// loaded level's name, touches (none here), sprite renderers, planes, a renderer's materials,
// animator layer weights, material texture scale/offset and colour, the audio listener and the
// Android runnable. Values are kept as given; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>The older form of SceneManager.GetActiveScene().name.</summary>
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static partial class Input
    {
        /// <summary>Whether Android's back key quits the app (there is no such key here).</summary>
        public static bool backButtonLeavesApp { get; set; } = true;

        /// <summary>No touch screen here: touchCount is 0, so no index is valid.</summary>
        public static Touch GetTouch(int index)
        {
            throw new ArgumentOutOfRangeException("index");
        }
    }

    public enum Space
    {
        World,
        Self
    }

    public partial struct Vector3
    {
        public static float SqrMagnitude(Vector3 vector)
        {
            return vector.x * vector.x + vector.y * vector.y + vector.z * vector.z;
        }
    }

    public partial class Material
    {
        public Color color
        {
            get { return values.ContainsKey("_Color") ? GetColor("_Color") : Color.white; }
            set { SetColor("_Color", value); }
        }

        public void SetTextureScale(string name, Vector2 value) { values[name + "_Scale"] = value; }
        public void SetTextureOffset(string name, Vector2 value) { values[name + "_Offset"] = value; }
    }

    public partial class Renderer
    {
        /// <summary>This renderer's own materials (one slot here).</summary>
        public Material[] materials
        {
            get { return new[] { material }; }
            set { if (value != null && value.Length > 0) material = value[0]; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public partial class Animator
    {
        [NonSerialized] readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        public float GetLayerWeight(int layerIndex)
        {
            float weight;
            return layerWeights.TryGetValue(layerIndex, out weight) ? weight : (layerIndex == 0 ? 1f : 0f);
        }
    }

    /// <summary>A plane through a point with a normal; Raycast gives the distance along a ray.</summary>
    public struct Plane
    {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, normal);
            float ndot = -Vector3.Dot(ray.origin, normal) - distance;
            if (Math.Abs(vdot) < 1e-6f)
            {
                enter = 0f;
                return false;
            }
            enter = ndot / vdot;
            return enter > 0f;
        }

        public bool GetSide(Vector3 point)
        {
            return Vector3.Dot(normal, point) + distance > 0f;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public delegate void AndroidJavaRunnable();
}

namespace UnityEngine
{
    public partial class Transform
    {
        /// <summary>The older name of Find.</summary>
        public Transform FindChild(string path)
        {
            return Find(path);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            var q = Quaternion.AngleAxis(angle, relativeTo == Space.World ? axis : rotation * axis);
            rotation = q * rotation;
        }
    }

    public static partial class Application
    {
        /// <summary>This machine is no phone.</summary>
        public static bool isMobilePlatform { get { return false; } }
    }
}

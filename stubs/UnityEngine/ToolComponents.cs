// Stand-in for the UnityEngine pieces the app's small tool components name: animator state-machine behaviours, the edit-mode attribute and the UI colour block.
using System;

namespace UnityEngine
{
    /// <summary>A script on an animator state: the animator calls it when the state is entered.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color pressedColor;
        public Color disabledColor;
        public float colorMultiplier;
        public float fadeDuration;

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white,
                    highlightedColor = new Color(0.96f, 0.96f, 0.96f, 1f),
                    pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f),
                    disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
                    colorMultiplier = 1f,
                    fadeDuration = 0.1f
                };
            }
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>A canvas's raycaster for the screen's pointer (nothing is cast here: no renderer).</summary>
    public class GraphicRaycaster : EventSystems.UIBehaviour
    {
    }
}

namespace UnityEngine
{
    /// <summary>The device's gyroscope: no sensor here, so it reports no rotation unless a test sets one.</summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
    }
}

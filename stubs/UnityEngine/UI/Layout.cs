// Stand-ins for the UnityEngine.UI layout components: LayoutElement (the sizes a child asks for, or
// ignoreLayout), the horizontal and vertical layout groups, which line up their active children from the
// left / top edge with their spacing (each child's length is its LayoutElement's min / preferred size,
// else its own rectangle's), anchoring them at the top left as the engine does; ContentSizeFitter, which
// makes a group's rectangle as long as its children need (it grows from its pivot); and LayoutRebuilder,
// which lays a rectangle and the groups under it out at once. Groups also lay out in LateUpdate.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] bool m_IgnoreLayout;
        [SerializeField] float m_MinWidth = -1f;
        [SerializeField] float m_MinHeight = -1f;
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;

        public bool ignoreLayout { get { return m_IgnoreLayout; } set { m_IgnoreLayout = value; } }
        public float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public abstract void SetLayout();

        protected virtual void LateUpdate()
        {
            SetLayout();
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;
        [SerializeField] bool m_ChildForceExpandWidth = true;
        [SerializeField] bool m_ChildForceExpandHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }

        protected abstract int Axis { get; }

        static float Length(Transform child, int axis)
        {
            var element = child.GetComponent<LayoutElement>();
            if (element != null)
            {
                var asked = Mathf.Max(axis == 0 ? element.minWidth : element.minHeight, axis == 0 ? element.preferredWidth : element.preferredHeight);
                if (asked >= 0f) return asked;
            }
            var rect = child as RectTransform;
            return rect == null ? 0f : rect.rect.size[axis];
        }

        static bool InLayout(Transform child)
        {
            if (!child.gameObject.activeSelf) return false;
            var element = child.GetComponent<LayoutElement>();
            return element == null || !element.ignoreLayout;
        }

        /// <summary>The length the children take along the group's axis, with the spacing between them.</summary>
        public float PreferredLength
        {
            get
            {
                var total = 0f;
                var count = 0;
                foreach (Transform child in transform)
                {
                    if (!InLayout(child)) continue;
                    total += Length(child, Axis);
                    count++;
                }
                return count == 0 ? 0f : total + m_Spacing * (count - 1);
            }
        }

        public override void SetLayout()
        {
            var own = transform as RectTransform;
            if (own == null) return;
            var axis = Axis;
            var fitter = GetComponent<ContentSizeFitter>();
            if (fitter != null && (axis == 0 ? fitter.horizontalFit : fitter.verticalFit) == ContentSizeFitter.FitMode.PreferredSize)
            {
                var size = own.sizeDelta;
                size[axis] = PreferredLength;
                own.sizeDelta = size;
            }
            var area = own.rect;
            var cursor = 0f;
            foreach (Transform child in transform)
            {
                if (!InLayout(child)) continue;
                var length = Length(child, axis);
                var rect = child as RectTransform;
                var pivot = rect == null ? new Vector2(0.5f, 0.5f) : rect.pivot;
                var size = rect == null ? Vector2.zero : rect.rect.size;
                // the child's pivot: along the axis from the start edge, across it at the area's start edge
                var x = axis == 0 ? area.x + cursor + length * pivot.x : area.x + size.x * pivot.x;
                var y = axis == 1 ? area.yMax - cursor - length * (1f - pivot.y) : area.yMax - size.y * (1f - pivot.y);
                child.localPosition = new Vector3(x, y, child.localPosition.z);
                if (rect != null)
                {
                    rect.anchorMin = new Vector2(0f, 1f);
                    rect.anchorMax = new Vector2(0f, 1f);
                    rect.anchoredPosition = new Vector2(x - area.x, y - area.yMax);
                }
                cursor += length + m_Spacing;
            }
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        [SerializeField] FitMode m_HorizontalFit;
        [SerializeField] FitMode m_VerticalFit;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int Axis { get { return 0; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected override int Axis { get { return 1; } }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (var group in layoutRoot.GetComponentsInChildren<LayoutGroup>(true)) group.SetLayout();
        }
    }
}

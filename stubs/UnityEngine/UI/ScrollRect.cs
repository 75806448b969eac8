// Stand-in for UnityEngine.UI.ScrollRect: a scroll view that keeps its scrolling state. The content's
// place inside the viewport gives the normalized positions (0 = left / bottom end, 1 = right / top end)
// and setting them moves the content; a scroll-wheel event (turned down, a negative y, shows what lies
// below) and the velocity (slowed by the deceleration rate) move it too, within its ends; onValueChanged
// fires in LateUpdate with the normalized position when the content has moved (by whatever means) or the
// content or the viewport has changed size since the last frame.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] Vector3 m_PrevContentPosition;
        [NonSerialized] Vector2 m_PrevContentSize;
        [NonSerialized] Vector2 m_PrevViewSize;
        [NonSerialized] bool m_HasPrev;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        /// <summary>The content's rectangle in the viewport's own space (min corner, size).</summary>
        void ContentInView(out Vector2 min, out Vector2 size)
        {
            var r = m_Content.rect;
            var a = viewRect.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.x, r.y, 0f)));
            var b = viewRect.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMax, r.yMax, 0f)));
            min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            size = new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null || viewRect == null) return 0f;
            Vector2 contentMin, contentSize;
            ContentInView(out contentMin, out contentSize);
            var view = viewRect.rect;
            var hidden = contentSize[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > contentMin[axis] ? 1f : 0f;
            return (view.min[axis] - contentMin[axis]) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null || viewRect == null) return;
            Vector2 contentMin, contentSize;
            ContentInView(out contentMin, out contentSize);
            var view = viewRect.rect;
            var hidden = contentSize[axis] - view.size[axis];
            if (hidden <= 0f) return;
            var offset = view.min[axis] - value * hidden - contentMin[axis];
            MoveContent(axis == 0 ? new Vector2(offset, 0f) : new Vector2(0f, offset));
        }

        /// <summary>Moves the content by an offset given in the viewport's space.</summary>
        void MoveContent(Vector2 offset)
        {
            if (offset == Vector2.zero) return;
            var from = viewRect.TransformPoint(Vector3.zero);
            var to = viewRect.TransformPoint(new Vector3(offset.x, offset.y, 0f));
            m_Content.position += to - from;
        }

        /// <summary>Moves the content by an offset in the viewport's space, on the enabled axes and within its ends.</summary>
        void ScrollBy(Vector2 offset)
        {
            if (!m_Horizontal) offset.x = 0f;
            if (!m_Vertical) offset.y = 0f;
            Vector2 contentMin, contentSize;
            ContentInView(out contentMin, out contentSize);
            var view = viewRect.rect;
            for (var axis = 0; axis < 2; axis++)
            {
                var hidden = Mathf.Max(0f, contentSize[axis] - view.size[axis]);
                var lowest = view.min[axis] - hidden;
                var highest = view.min[axis];
                var target = Mathf.Clamp(contentMin[axis] + offset[axis], lowest, highest);
                offset[axis] = target - contentMin[axis];
            }
            MoveContent(offset);
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            ScrollBy(new Vector2(data.scrollDelta.x, -data.scrollDelta.y) * m_ScrollSensitivity);
        }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            var deltaTime = Time.unscaledDeltaTime;
            if (m_Velocity != Vector2.zero && deltaTime > 0f)
            {
                ScrollBy(m_Velocity * deltaTime);
                if (m_Inertia)
                {
                    m_Velocity *= Mathf.Pow(m_DecelerationRate, deltaTime);
                    if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
                    if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
                }
                else
                {
                    m_Velocity = Vector2.zero;
                }
            }
            var position = m_Content.position;
            var contentSize = m_Content.rect.size;
            var viewSize = viewRect.rect.size;
            var changed = position != m_PrevContentPosition || contentSize != m_PrevContentSize || viewSize != m_PrevViewSize;
            if (m_HasPrev && changed) m_OnValueChanged.Invoke(normalizedPosition);
            m_PrevContentPosition = position;
            m_PrevContentSize = contentSize;
            m_PrevViewSize = viewSize;
            m_HasPrev = true;
        }
    }
}

// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): the normalized positions move the content within the view and call onValueChanged; no dragging or inertia runs.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_Velocity;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public void StopMovement()
        {
            m_Velocity = Vector2.zero;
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

        private RectTransform ViewRect
        {
            get { return transform as RectTransform; }
        }

        // The content's extent along the axis in the view's space (content taken as a child of the view, unrotated and unscaled).
        private void GetExtents(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
        {
            Rect viewRect = ViewRect.rect;
            Rect contentRect = m_Content.rect;
            float offset = m_Content.localPosition[axis];
            if (ViewRect != m_Content.parent)
            {
                offset = ViewRect.InverseTransformPoint(m_Content.position)[axis];
            }
            contentMin = offset + (axis == 0 ? contentRect.xMin : contentRect.yMin);
            contentSize = axis == 0 ? contentRect.width : contentRect.height;
            viewMin = axis == 0 ? viewRect.xMin : viewRect.yMin;
            viewSize = axis == 0 ? viewRect.width : viewRect.height;
        }

        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            float contentMin, contentSize, viewMin, viewSize;
            GetExtents(axis, out contentMin, out contentSize, out viewMin, out viewSize);
            if (contentSize <= viewSize)
            {
                return viewMin > contentMin ? 1f : 0f;
            }
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            float contentMin, contentSize, viewMin, viewSize;
            GetExtents(axis, out contentMin, out contentSize, out viewMin, out viewSize);
            float hiddenLength = contentSize - viewSize;
            float newContentMin = viewMin - value * hiddenLength;
            float delta = newContentMin - contentMin;
            if (Mathf.Abs(delta) <= 0.01f)
            {
                return;
            }
            Vector2 anchored = m_Content.anchoredPosition;
            anchored[axis] += delta;
            m_Content.anchoredPosition = anchored;
            m_Velocity[axis] = 0f;
            m_OnValueChanged.Invoke(normalizedPosition);
        }
    }
}

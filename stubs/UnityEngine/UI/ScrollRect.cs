// Stand-in for Unity's UnityEngine.UI.ScrollRect: horizontal drag, normalized position and inertia (content a child of the view).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool inertia = true;
        public float decelerationRate = 0.135f;

        bool _dragging;

        public Vector2 velocity { get; set; }

        RectTransform viewRect { get { return viewport != null ? viewport : GetComponent<RectTransform>(); } }

        // Content's left edge in the view's space (content is a child of the view, unscaled).
        float contentMin { get { return content.localPosition.x + content.rect.xMin; } }

        // As Unity: (view left - content left) / (content width - view width).
        public float horizontalNormalizedPosition
        {
            get
            {
                float hidden = content.rect.width - viewRect.rect.width;
                if (hidden <= 0) return viewRect.rect.xMin > contentMin ? 1 : 0;
                return (viewRect.rect.xMin - contentMin) / hidden;
            }
            set
            {
                float hidden = Mathf.Max(0, content.rect.width - viewRect.rect.width);
                float shift = (viewRect.rect.xMin - value * hidden) - contentMin;
                var p = content.localPosition;
                p.x += shift;
                content.localPosition = p;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            _dragging = true;
            velocity = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging) return;
            var p = content.anchoredPosition;
            p.x += eventData.delta.x;
            content.anchoredPosition = p;
            float dt = Time.unscaledDeltaTime;
            if (dt > 0) velocity = new Vector2(eventData.delta.x / dt, 0);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            _dragging = false;
        }

        // Unity moves the content by the velocity after a drag and slows it down by decelerationRate per second (unscaled time).
        protected virtual void LateUpdate()
        {
            if (_dragging || content == null) return;
            float dt = Time.unscaledDeltaTime;
            var v = velocity;
            if (v.x == 0 || dt <= 0) return;
            var p = content.anchoredPosition;
            p.x += v.x * dt;
            content.anchoredPosition = p;
            v.x = inertia ? v.x * Mathf.Pow(decelerationRate, dt) : 0;
            if (Mathf.Abs(v.x) < 1) v.x = 0;
            velocity = v;
        }
    }
}

// Stand-in for Unity's UnityEngine.EventSystems (EventSystem, UIBehaviour, pointer event data, drag/click handler interfaces).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();

        // As in Unity: the first live, active and enabled EventSystem; null while input is disabled this way.
        public static EventSystem current
        {
            get
            {
                _systems.RemoveAll(s => s == null);
                return _systems.Find(s => s.IsActive());
            }
        }

        void Awake() { _systems.Add(this); }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped here, whereas Unity's BaseEventData keeps it for
        /// its selection and input module members.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}

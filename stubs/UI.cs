// Stand-ins for Unity's UI (UnityEngine.UI), its events (UnityEngine.Events) and pointer input
// (UnityEngine.EventSystems). Nothing is drawn: the components keep their state, and the start
// program delivers taps and drags by calling the handlers.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;
    }

    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class RawImage : Graphic
    {
        public Texture2D texture;
    }

    public class Image : Graphic
    {
    }

    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Slider : Selectable
    {
    }



    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    public class LayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    /// <summary>
    /// A drag moves the content along the enabled axes; nothing else is simulated.
    /// </summary>
    public class ScrollRect : MonoBehaviour, IDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public MovementType movementType = MovementType.Elastic;

        protected virtual void Awake() { }

        /// <summary>
        /// This is empty here, whereas Unity's ScrollRect applies inertia and elastic pull-back in
        /// LateUpdate.
        /// </summary>
        protected virtual void LateUpdate() { }

        /// <summary>
        /// The screen delta is added unconverted and with no bounds, so movementType has no effect,
        /// unlike Unity, which clamps or springs the content.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            var p = content.anchoredPosition;
            if (horizontal) p.x += eventData.delta.x;
            if (vertical) p.y += eventData.delta.y;
            content.anchoredPosition = p;
        }
    }
}

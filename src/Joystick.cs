using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the joysticks: keeps the input vector, which the pointer handlers of each kind set.
/// </summary>
public abstract class Joystick : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public RectTransform background;
    public RectTransform handle;
    //How far the handle may move, in background radii
    public float handleLimit = 1f;

    protected Vector2 inputVector = Vector2.zero;

    public float Horizontal { get { return inputVector.x; } }
    public float Vertical { get { return inputVector.y; } }
    public Vector2 Direction { get { return new Vector2(Horizontal, Vertical); } }

    public abstract void OnDrag(PointerEventData eventData);
    public abstract void OnPointerDown(PointerEventData eventData);
    public abstract void OnPointerUp(PointerEventData eventData);

    //Keeps the input inside the unit circle
    protected void ClampJoystick()
    {
        if (inputVector.magnitude > 1)
        {
            inputVector = inputVector.normalized;
        }
    }

    //Input and handle back to neutral
    public void Reset()
    {
        inputVector = Vector2.zero;
        handle.anchoredPosition = Vector2.zero;
    }
}

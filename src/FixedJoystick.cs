using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A joystick whose background stays in place; input is the touch offset from its screen centre.
/// </summary>
public class FixedJoystick : Joystick
{
    //The original position of the stick assuming that the joystick is completely fixed
    Vector2 joystickPosition = Vector2.zero; 
    private Camera cam;

    void Start()
    {
        //The camera that renders the canvas; an overlay canvas has none, as its world positions
        //are screen positions
        Canvas canvas = GetComponentInParent<Canvas>();
        cam = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
        //Sets the joystickPosition to the position of the joystick converted into screen coordinates
        joystickPosition = RectTransformUtility.WorldToScreenPoint(cam, background.position);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        /*Gets the location of the touch relative to the center of the background
         * Normalizes that value and sets it equal to the input vector
         */
        Vector2 touchPosition = eventData.position - joystickPosition;
        // The radius is half the background width. Inside it, input scales linearly; outside, it
        // is normalised to length 1. Example: width 200 with a touch 50 to the right gives (0.5,
        // 0), and 300 to the right gives (1, 0).
        inputVector = (touchPosition.magnitude > background.sizeDelta.x / 2f) ? touchPosition.normalized : touchPosition / (background.sizeDelta.x / 2f);
        //Limits the joystick within a circle
        ClampJoystick();
        //Figures out where the joystick should be with relation to the background image and the handleLimit 
        handle.anchoredPosition = (inputVector * background.sizeDelta.x / 2f) * handleLimit;
    }

    //Runs the drag functionality when user clicks down
    public override void OnPointerDown(PointerEventData eventData)
    {
        // A press counts as a drag, so the stick responds before the finger moves.
        OnDrag(eventData);
    }

    //Sets the input vector and joystick handle position to be when there are no inputs on the joystick
    public override void OnPointerUp(PointerEventData eventData)
    {
        // Release returns both the input and the handle to neutral.
        inputVector = Vector2.zero;
        handle.anchoredPosition = Vector2.zero;
    }
}

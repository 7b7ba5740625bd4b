using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A joystick that appears where pressed, hides on release, and is dragged along when the finger
/// leaves its radius.
/// </summary>
public class FloatingJoystick : Joystick
{
    //The radius of the joystick
    float r;
    //The position of the joystick center
    Vector2 joystickCenter = Vector2.zero;

    //Setup code
    void Start()
    {
        // Read once, so resizing the background later does not change r.
        r = (background.sizeDelta.x / 2f);
    }

    //Drag functionality
    public override void OnDrag(PointerEventData eventData)
    {
        //Gets the difference between the joystick's old position and the new touch
        Vector2 position = eventData.position;
        // Direction and distance use the centre from before this step. The centre then moves by
        // distToTouch - r so the touch ends exactly r away. Example: r 100 and a touch 150 away
        // move the centre 50 toward it.
        Vector2 dirToTouch = (position - joystickCenter).normalized;
        float distToTouch = Vector2.Distance(position, joystickCenter);

        //If the touch is out of the joystick's radius, then the center of the joystick has to follow the touch
        //This is how the joystick "floats"
        if (distToTouch > r)
        {
            //Moves the center of the joystick to a point such that the difference in position is equal to the radius
            UpdateCenter(joystickCenter + dirToTouch * (distToTouch - r));
        }

        //Scales the direction by the touch distance over the radius
        inputVector = (distToTouch > r) ? dirToTouch : dirToTouch * (distToTouch / r);
        //Limits the visual representation of the joystick to be inside of the bounds of the radius
        ClampJoystick();
        //Sets the location of the joystick to the location of the touch, with radius taken into account
        handle.anchoredPosition = (inputVector * r) * handleLimit;
    }

    //Runs the drag functionality when the user clicks down
    public override void OnPointerDown(PointerEventData eventData)
    {
        // A press only places the joystick; input stays zero until the first drag.
        UpdateCenter(eventData.position);
    }

    //Moves the joystick to a new position
    void UpdateCenter(Vector2 pos)
    {
        //Activates the background just in case it wasn't active
        background.gameObject.SetActive(true);
        //Sets the position to the new position entered in
        background.position = pos;
        //Resets the visual representation of the joystick and updates the center of the joystick
        handle.anchoredPosition = Vector2.zero;
        // Kept in screen pixels, like eventData.position. background.position receives the same
        // value as a world position, which matches on a Screen Space Overlay canvas.
        joystickCenter = pos;
    }

    //Resets the joystick once the user is no longer touching it
    public override void OnPointerUp(PointerEventData eventData)
    {
        //Deactivates the joystick visuals
        background.gameObject.SetActive(false);
        //Resets the input vector so the player doesn't move
        inputVector = Vector2.zero;
    }
}

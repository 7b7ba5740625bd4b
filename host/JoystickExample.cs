// The joystick pack's example: a FixedJoystick moves a Player3DExample on x/z and a
// FloatingJoystick a Player2DExample on x/y. Commands: wait S, stick fixed|floating [X Y], show.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Builds the joystick pack's two joysticks, each driving its own example player, under an inactive
/// root. It then runs them by text commands.
/// </summary>
public class JoystickExample
{
    public FixedJoystick Fixed;
    public FloatingJoystick Floating;
    public Player3DExample Player3D;
    public Player2DExample Player2D;

    static T MakeJoystick<T>(string name, Transform parent, float x) where T : Joystick
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        var joystick = go.AddComponent<T>();
        // The background sits at world (x, 200) and is 200 wide, so the radius is 100. The handle
        // goes under the background.
        joystick.background = (RectTransform)new GameObject("Background", typeof(RectTransform)).transform;
        joystick.background.SetParent(go.transform, false);
        joystick.background.position = new Vector3(x, 200, 0);
        joystick.background.sizeDelta = new Vector2(200, 200);
        joystick.handle = (RectTransform)new GameObject("Handle", typeof(RectTransform)).transform;
        joystick.handle.SetParent(joystick.background, false);
        return joystick;
    }

    public static JoystickExample Load()
    {
        Engine.Reset();
        var e = new JoystickExample();
        var root = new GameObject("Scene");
        // The root stays inactive until every joystick and player is wired, then one frame runs.
        root.SetActive(false);
        var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        canvas.SetParent(root.transform, false);
        e.Fixed = MakeJoystick<FixedJoystick>("Fixed Joystick", canvas, 200);
        // The fixed stick is at x = 200 and the floating stick at x = 880.
        e.Floating = MakeJoystick<FloatingJoystick>("Floating Joystick", canvas, 880);
        var player3D = new GameObject("Player3D");
        player3D.transform.SetParent(root.transform, false);
        e.Player3D = player3D.AddComponent<Player3DExample>();
        e.Player3D.joystick = e.Fixed;
        var player2D = new GameObject("Player2D");
        player2D.transform.SetParent(root.transform, false);
        e.Player2D = player2D.AddComponent<Player2DExample>();
        e.Player2D.joystick = e.Floating;
        root.SetActive(true);
        Engine.Step(GameScene.FrameTime);
        return e;
    }

    /// <summary>
    /// Presses the joystick and drags it to (x, y) of its radius, or lets go without a direction.
    /// </summary>
    public void Stick(Joystick joystick, Vector2? direction)
    {
        var press = new PointerEventData { position = joystick.background.position };
        if (!direction.HasValue)
        {
            joystick.OnPointerUp(press);
            return;
        }
        // The drag point is the direction times the radius, so (0, 1) is 100 pixels above the
        // centre.
        var drag = new PointerEventData { position = press.position + direction.Value * (joystick.background.sizeDelta.x / 2) };
        // The fixed stick is pressed at the drag point itself. The floating stick is pressed at
        // the centre and then dragged; both then receive the same OnDrag.
        joystick.OnPointerDown(joystick is FixedJoystick ? drag : press);
        joystick.OnDrag(drag);
    }

    public string Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        var inv = CultureInfo.InvariantCulture;
        switch (words[0])
        {
            case "wait":
                // A "wait" with no number throws, because words[1] is read without a check.
                GameScene.Run(float.Parse(words[1], inv));
                return "";
            case "stick":
                // Any word other than "floating", or none at all, picks the fixed stick.
                Joystick joystick = words.Length > 1 && words[1] == "floating" ? Floating : Fixed;
                // Only four words give a direction. "stick fixed 1 0" pushes right, while "stick 1
                // 0" has three words and lets go.
                Stick(joystick, words.Length == 4 ? new Vector2(float.Parse(words[2], inv), float.Parse(words[3], inv)) : (Vector2?)null);
                return "";
            case "show":
                return string.Format("fixed {0} -> Player3D {1}\nfloating {2} -> Player2D {3}\n",
                    Fixed.Direction, Player3D.transform.position, Floating.Direction, Player2D.transform.position);
            default:
                return "unknown command: " + words[0] + "\n";
        }
    }
}

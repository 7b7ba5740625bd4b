/*
 * Tests library code used by the game: the Arabic text fixer, the joystick example scene, and
 * scheduled items ticked by the game scene. The Arabic cases compare Fix output with fixed
 * expected strings, and the flags change how marks, digits and surrounding Latin text are handled.
 * The joystick case drives two sticks and checks player movement and the normalised direction,
 * including on a camera canvas. The schedule case checks how many frames loading runs and that an
 * item nobody references can still be garbage-collected.
 */
using System;
using System.Runtime.CompilerServices;
using ArabicSupport;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class LibraryTests : GameTest
{
    const string Salam = "\u0633\u0644\u0627\u0645";
    const string SalamFixed = "\uFEE1\uFEFC\uFEB3";

    [Fact]
    public void ArabicIsShapedAndPutInVisualOrder()
    {
        Assert.Equal(SalamFixed, ArabicFixer.Fix(Salam));
        Assert.Equal("\uFEEA\uFEDF\uFE87 \uFEFB", ArabicFixer.Fix("\u0644\u0627 \u0625\u0644\u0647"));
        // With both flags false the ASCII digits stay as they are, while the default call below
        // replaces them with other code points.
        Assert.Equal("123 abc \uFEA9\uFEAA\uFECB", ArabicFixer.Fix("\u0639\u062F\u062F 123 abc", false, false));
        Assert.Equal("\u0661\u0662\u0663", ArabicFixer.Fix("123"));
        // The exact spaces matter: the spaces around the Arabic word end up in different places in
        // the output, as the expected strings show.
        Assert.Equal("Hello  " + SalamFixed + "World ", ArabicFixer.Fix("Hello " + Salam + " World", false));
        Assert.Equal(" Hello   " + SalamFixed + " ", ArabicFixer.Fix(" Hello  " + Salam + " ", false));
        // A bare "\n" in the input comes back as Environment.NewLine.
        Assert.Equal(SalamFixed + Environment.NewLine + SalamFixed, ArabicFixer.Fix(Salam + "\n" + Salam));
    }

    [Fact]
    public void MarksAreDroppedUnlessShownAndShaddaCombines()
    {
        const string withFatha = "\u0633\u064E\u0644\u0627\u0645";
        Assert.Equal(SalamFixed, ArabicFixer.Fix(withFatha));
        // With the second argument true, the mark is kept after the shaped letters instead of
        // being dropped.
        Assert.Equal("\uFEE1\uFEFC\uFEB3\u064E", ArabicFixer.Fix(withFatha, true, false));
        // The last two arguments decide whether the two marks after the letter merge into one code
        // point or stay as separate characters.
        Assert.Equal("\uFE8F\uFC60", ArabicFixer.Fix("\u0628\u064E\u0651", true, true, false));
        Assert.Equal("\uFE8F\u064E\u0651", ArabicFixer.Fix("\u0628\u064E\u0651", true, false, false));
    }

    [Fact]
    public void JoysticksMovePlayersAtTheirDeflection()
    {
        var example = JoystickExample.Load();
        // Full deflection on the floating stick and half deflection on the fixed one give
        // positions of about 8 and 4 after 1 s. That is roughly 8 units per second per unit of
        // deflection, and the 3D player stays at height 0.
        example.Stick(example.Floating, new Vector2(1, 0));
        example.Stick(example.Fixed, new Vector2(0, 0.5f));
        example.Command("wait 1");
        Assert.Equal(8, example.Player2D.transform.position.x, 1);
        Assert.Equal(4, example.Player3D.transform.position.z, 1);
        Assert.Equal(0, example.Player3D.transform.position.y, 3);

        example.Stick(example.Fixed, new Vector2(3, 4));
        // An input longer than 1 is normalised: (3, 4) has length 5 and becomes (0.6, 0.8).
        Assert.Equal(new Vector2(0.6f, 0.8f), example.Fixed.Direction);

        // Releasing both sticks stops the players where they are, so the positions read the same
        // after another second.
        example.Stick(example.Floating, null);
        example.Stick(example.Fixed, null);
        example.Command("wait 1");
        Assert.Equal(8, example.Player2D.transform.position.x, 1);
        Assert.Equal(4, example.Player3D.transform.position.z, 1);

        // A copy of the fixed stick is put on a screen-space-camera canvas with its background 10
        // units in front of the camera. A touch 50 px right of screen centre then reads as a
        // deflection of (0.5, 0).
        var camera = new GameObject("Camera").AddComponent<Camera>();
        var canvas = new GameObject("CameraCanvas", typeof(RectTransform), typeof(Canvas)).GetComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        canvas.worldCamera = camera;
        var onCamera = UnityEngine.Object.Instantiate(example.Fixed);
        onCamera.transform.SetParent(canvas.transform, false);
        onCamera.background.position = new Vector3(0, 0, 10);
        example.Command("wait 0.1");
        var touch = new Vector2(Screen.width / 2 + 50, Screen.height / 2);
        onCamera.OnPointerDown(new PointerEventData { position = touch });
        Assert.Equal(new Vector2(0.5f, 0), onCamera.Direction);
    }

    /// <summary>
    /// Counts how often Update runs and adds up the dt it receives.
    /// </summary>
    class Counter : ScheduleItemBase
    {
        public int calls;
        public float time;

        public override void Update(float dt)
        {
            calls++;
            time += dt;
        }
    }

    /// <summary>
    /// Creating the Counter in a separate method that is never inlined means nothing in the test
    /// keeps a reference to it, so the collection below can reclaim it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    static WeakReference DroppedCounter()
    {
        return new WeakReference(new Counter());
    }

    [Fact]
    public void TheGameSceneUpdatesScheduleItemsEachFrame()
    {
        var counter = new Counter();
        var dropped = DroppedCounter();
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // The dropped Counter must be collectable even though the later UnRegister suggests that
        // creating a Counter registers it.
        Assert.False(dropped.IsAlive);
        Load();
        // Loading runs 30 frames that add up to 0.5 s, which is 1/60 s each.
        Assert.Equal(30, counter.calls);
        Assert.Equal(0.5f, counter.time, 3);
        // Unregistering stops this counter from being ticked in later tests.
        Schedule.UnRegister(counter);
    }
}

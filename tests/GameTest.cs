using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from cleared settings, a fixed seed and the scene the host builds.
/// </summary>
public abstract class GameTest
{
    protected GameScene scene;

    protected GameTest()
    {
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "snowball-tests", "PlayerPrefs.json");
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(7);
    }

    protected RoomMgr Room { get { return scene.Room; } }
    protected GamePlayer Me { get { return Room.MyPlayer; } }
    protected IEnumerable<GamePlayer> Bots { get { return Room.AllPlayers.Where(p => !p.isME); } }

    protected GameScene Load()
    {
        return scene = GameScene.Load();
    }

    /// <summary>
    /// From the start page to a running match, waiting out the spawn protection (shielded) when asked.
    /// </summary>
    protected void StartMatch(bool pastProtection = false, string name = "Ann")
    {
        if (scene == null) Load();
        scene.Type(name);
        scene.Tap("start");
        while (!Room.IsGameing) scene.Wait(GameScene.FrameTime);
        if (!pastProtection) return;
        WaitAlive(2.1f);
        while (Me.IsProtected) WaitAlive(0.1f);
    }

    /// <summary>
    /// Lets time pass with a fresh shield on my ball every half second, so no bot ends the match.
    /// </summary>
    protected void WaitAlive(float seconds)
    {
        for (; seconds > 0; seconds -= 0.5f)
        {
            Me.StartCoverEffect();
            scene.Wait(System.Math.Min(0.5f, seconds));
        }
    }

    /// <summary>
    /// What the devices did since the last call.
    /// </summary>
    protected List<string> Devices()
    {
        var entries = DeviceLog.Entries.ToList();
        DeviceLog.Entries.Clear();
        return entries;
    }

    /// <summary>
    /// Moves every bot but the kept one (if any) to a row along the south edge, out of the way.
    /// </summary>
    protected void ParkOthers(GamePlayer kept)
    {
        int i = 0;
        foreach (var b in Bots.Where(b => b != kept)) Place(b, -27 + 6 * i++, -28);
    }

    /// <summary>
    /// Finishes a bounce first, so its tween does not carry the ball back.
    /// </summary>
    protected static void Place(GamePlayer p, float x, float z)
    {
        DG.Tweening.ShortcutExtensions.DOComplete(p.transform);
        p.transform.position = new Vector3(x, 0, z);
    }
}

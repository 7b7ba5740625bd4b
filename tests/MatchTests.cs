/*
 * Tests the match itself: refusing a blank name, the countdown and spawn layout, steering with the
 * stick, bouncing off edges and obstacles, timer cues, and the HUD ranking, arrows, crown, name
 * label and camera. Most tests start a match through GameTest and then move balls with Place and
 * the stick. Scores are set directly to force a particular ranking, and each is followed by a 1.1
 * s wait before the HUD is checked.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    PageGaming Hud { get { return Room.pageGaming; } }

    [Fact]
    public void BlankNameIsRefused()
    {
        Load();
        // A name made only of spaces counts as blank: the start page stays up with its error
        // animation on, and no players are created.
        scene.Type("   ");
        scene.Tap("start");
        scene.Wait(1);
        Assert.True(Room.pageStart.Main.activeInHierarchy);
        Assert.True(Room.pageStart.inputErrAnim.enabled);
        Assert.Empty(Room.AllPlayers);
    }

    [Fact]
    public void MatchStartsAfterTheCountdownWithTenPlayersApart()
    {
        DataModel.Instance.curSkinId = 0;
        Load();
        scene.Type("Ann");
        scene.Tap("start");
        // Half a second after start the countdown shows "3" and the ranking list is still hidden.
        scene.Wait(0.5f);
        Assert.Equal("3", Hud.readyText.text);
        Assert.False(Hud.rankList.activeSelf);
        Devices();
        while (!Room.IsGameing) scene.Wait(GameScene.FrameTime);

        var spots = Room.AllPlayers.Select(p => new Vector2(p.transform.position.x, p.transform.position.z)).ToList();
        var rect = Room.evnMgr.rect;
        Assert.All(spots, s => Assert.True(s.x >= rect.xMin && s.x <= rect.xMax && s.y >= rect.yMin && s.y <= rect.yMax));
        // Each spawn point must be at least birthPointSpace minus a 0.5 tolerance from its nearest
        // neighbour.
        Assert.All(spots, s => Assert.True(spots.Where(o => o != s).Min(o => Vector2.Distance(o, s)) >= Room.evnMgr.birthPointSpace - 0.5f));
        Assert.Equal("Ann", Me.roleName);
        // The nine bots have nine different names, all taken from allUsers.
        Assert.Equal(9, Bots.Select(b => b.roleName).Distinct().Count());
        Assert.All(Bots, b => Assert.Contains(DataModel.Instance.allUsers, u => u.name == b.roleName));

        scene.Wait(0.5f);
        var devices = Devices();
        // In the next 0.5 s the clock sound plays twice, and the timer then shows 01:29.
        Assert.Equal(2, devices.Count(d => d == "sound timeClock"));
        Assert.Contains("ad show banner", devices);
        Assert.True(Hud.rankList.activeSelf);
        Assert.Equal("01:29", Hud.leftTimeText.text);
        Assert.Equal("x0", Hud.killed.text);
    }

    [Fact]
    public void StickSteersAndGrowsMyBall()
    {
        StartMatch(true);
        ParkOthers(null);
        Place(Me, 0, -20);
        var size = Me.snowball.GetSize();
        scene.Stick(new Vector2(1, 0));
        scene.Wait(1);
        // One second of full stick to the east moves the ball about 8 units with no drift in z.
        // The score rises by about the same amount as the ball grows.
        Assert.InRange(Me.transform.position.x, 7, 9);
        Assert.InRange(Me.transform.position.z, -20.1f, -19.9f);
        Assert.InRange(Me.score, 7, 9);
        Assert.True(Me.snowball.GetSize() > size);

        scene.Stick(null);
        var stopped = Me.transform.position;
        scene.Wait(0.5f);
        // After the stick is released the ball stays exactly where it stopped.
        Assert.Equal(stopped, Me.transform.position);
    }

    [Fact]
    public void EdgesAndObstaclesBounceMyBallBack()
    {
        StartMatch(true);
        // A push east from x = 29 ends with the ball bounced back to between 27 and 28.5.
        Place(Me, 29, 0);
        scene.Stick(new Vector2(1, 0));
        scene.Wait(0.2f);
        scene.Stick(null);
        scene.Wait(1);
        Assert.InRange(Me.transform.position.x, 27, 28.5f);

        // The first child of the environment is used as the obstacle. A push from 2.5 units to its
        // west leaves the ball more than 3 units west of it.
        var tree = Room.evnMgr.transform.GetChild(0).position;
        Place(Me, tree.x - 2.5f, tree.z);
        scene.Stick(new Vector2(1, 0));
        scene.Wait(0.2f);
        scene.Stick(null);
        scene.Wait(1);
        Assert.True(Me.transform.position.x < tree.x - 3);
    }

    [Fact]
    public void TimerCuesCountdownAndRanking()
    {
        Load();
        Room.GameTimeLen = 65;
        StartMatch();
        Devices();
        // After 4.5 s of a 65 s match, 60.5 s remain. The timer shows 01:00, the 60S countdown
        // appears, and the tips sound plays.
        WaitAlive(4.5f);
        Assert.Equal("01:00", Hud.leftTimeText.text);
        Assert.True(Hud.RemaingText.gameObject.activeSelf);
        Assert.Equal("60S", Hud.timeCutdown.text);
        Assert.Contains("sound timeTips", Devices());

        // 56 more seconds leave 4.5 s, shown as 4S. The tips sound played once in that span, along
        // with the clock sound.
        WaitAlive(56);
        Assert.Equal("4S", Hud.timeCutdown.text);
        var devices = Devices();
        Assert.Single(devices, d => d == "sound timeTips");
        Assert.Contains("sound timeClock", devices);

        Me.score = 0;
        foreach (var b in Bots) b.score = 10 + b.id;
        scene.Wait(1.1f);
        Assert.Equal(10, Me.rankIdx);
        Assert.True(Hud.rankMe.activeSelf);
        Assert.Equal("10", Hud.meRankText.text);
        Me.score = 1000;
        scene.Wait(1.1f);
        Assert.Equal("Ann", Hud.names[0].text);
        Assert.Equal(Hud.MeRankColor, Hud.bgs[0].color);
        Assert.Equal(Hud.OtherRankColor, Hud.bgs[1].color);
        Assert.False(Hud.rankMe.activeSelf);
    }

    [Fact]
    public void ArrowsCrownLabelsAndCameraFollowMe()
    {
        StartMatch();
        var offset = Camera.main.transform.position - Me.transform.position;
        Place(Me, -25, -25);
        var far = Bots.First();
        Place(far, 25, 25);
        Me.score = 500;
        scene.Wait(1.1f);

        Assert.Equal(offset, Camera.main.transform.position - Me.transform.position);
        var arrow = Hud.playerArrowRoots[Room.AllPlayers.IndexOf(far)];
        Assert.True(arrow.activeSelf);
        Assert.Equal(far.rankIdx.ToString(), arrow.transform.GetChild(1).GetComponent<UnityEngine.UI.Text>().text);
        Assert.False(Hud.playerArrowRoots[Room.AllPlayers.IndexOf(Me)].activeSelf);
        // With 500 points the crown follows my ball and sits higher than the ball's size.
        Assert.Same(Me, Room.crown.target);
        Assert.True(Room.crown.gameObject.activeSelf);
        Assert.Equal(Me.transform.position.x, Room.crown.transform.position.x, 2);
        Assert.True(Room.crown.transform.position.y > Me.snowball.GetSize());
        // My name label is the last GUI label with that text, and its centre lies within 5 px of
        // the screen's horizontal centre.
        var label = GUI.labels.Last(l => l.text == "Ann").position;
        Assert.InRange(label.x + label.width / 2, Screen.width / 2 - 5, Screen.width / 2 + 5);
    }
}

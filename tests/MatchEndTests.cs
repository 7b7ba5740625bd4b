using System.Linq;
using UnityEngine;
using Xunit;

public class MatchEndTests : GameTest
{
    PageGameOver Results { get { return Room.pageGameOver; } }

    string[] RankedNames()
    {
        // Reads the name text from the first AllPlayers.Count rows of the results list, in display
        // order.
        return Enumerable.Range(0, Room.AllPlayers.Count).Select(i => Results.RankList.GetChild(i).Find("name").GetComponent<UnityEngine.UI.Text>().text).ToArray();
    }

    [Fact]
    public void TimeOutShowsTheRankingOfEveryPlayer()
    {
        Load();
        // The time limit is set after loading but before the start, so it applies to this match.
        Room.GameTimeLen = 20;
        StartMatch();
        Devices();
        // Waits half a second past the 20 s limit, with my ball shielded the whole time.
        WaitAlive(20.5f);

        Assert.False(Room.pageGaming.gameObject.activeSelf);
        Assert.True(Results.root.gameObject.activeSelf);
        Assert.Equal("TIME OUT", Results.title.text);
        Assert.Equal(Room.AllPlayers.OrderByDescending(p => p.score).Select(p => p.roleName), RankedNames());
        int mine = Room.AllPlayers.IndexOf(Me);
        Assert.Equal(Results.MeRankColor, Results.RankList.GetChild(mine).Find("bk").GetComponent<UnityEngine.UI.RawImage>().color);
        Assert.Equal(Results.OtherRankColor, Results.RankList.GetChild(mine == 0 ? 1 : 0).Find("bk").GetComponent<UnityEngine.UI.RawImage>().color);
        Assert.Contains("ad remove banner", Devices());
    }

    [Fact]
    public void MyDeathShowsGameOverOneSecondLater()
    {
        StartMatch(true);
        Kill(Me);
        // Half a second after death the results page is active but its root is still hidden, and
        // by 1.1 s the root is showing.
        scene.Wait(0.5f);
        Assert.True(Results.gameObject.activeSelf);
        Assert.False(Results.root.gameObject.activeSelf);
        scene.Wait(0.6f);
        Assert.True(Results.root.gameObject.activeSelf);
        Assert.Equal("GAME OVER", Results.title.text);
        Assert.Contains("Ann", RankedNames());
    }

    /// <summary>
    /// A second blow when a shield took the first.
    /// </summary>
    static void Kill(GamePlayer p)
    {
        while (!p.isDead) p.Die(null);
    }

    void KillAllBots()
    {
        foreach (var b in Bots) Kill(b);
    }

    [Fact]
    public void LastAliveWinsWhenFirst()
    {
        StartMatch(true);
        // A score of 5000 puts me first, so outliving every bot counts as a win. The 1.2 s wait
        // covers the delay before results appear.
        Me.score = 5000;
        scene.Wait(1.1f);
        KillAllBots();
        scene.Wait(1.2f);
        Assert.True(Results.winRoot.activeSelf);
        Assert.False(Results.failRoot.activeSelf);
    }

    [Fact]
    public void LastAliveBehindOnScoreSeesTheRanking()
    {
        StartMatch(true);
        // Here a bot leads on score, so being the last one alive still shows the fail view.
        Bots.First().score = 5000;
        scene.Wait(1.1f);
        KillAllBots();
        scene.Wait(1.2f);
        Assert.False(Results.winRoot.activeSelf);
        Assert.True(Results.failRoot.activeSelf);
        Assert.Equal("GAME OVER", Results.title.text);
    }

    [Fact]
    public void HomeClosesTheRoomAndASecondMatchReusesThePlayers()
    {
        StartMatch(true);
        Kill(Me);
        scene.Wait(1.2f);
        Devices();
        Assert.True(scene.Tap("home"));
        scene.Wait(0.2f);
        Assert.True(Room.pageStart.Main.activeInHierarchy);
        Assert.False(Room.pageGameOver.gameObject.activeSelf);
        Assert.Empty(Room.AllPlayers);
        Assert.Empty(Room.ballDieEffectShowing);
        Assert.Contains("ad show interstitial", Devices());

        // The player template's parent holds the player objects. After a second match it has
        // exactly 10 GamePlayer children, so the players are reused rather than added again.
        var players = Room.ballPlayerTemplate.transform.parent;
        StartMatch(true, "Ann");
        Assert.Equal(10, Enumerable.Range(0, players.childCount).Count(i => players.GetChild(i).GetComponent<GamePlayer>() != null));
        Assert.Equal(10, Room.AllPlayers.Count);
        Assert.True(Room.IsGameing);
        // At least one bot must have a score above zero in the new match.
        Assert.Contains(Bots, b => b.score > 0);
    }
}

/*
 * Drives the game through text commands, in the same form the joystick test sends its waits: show
 * the page, type a name, tap start and wait. Four seconds get past the countdown, and one more
 * shows the match running with ten players. At least eight players other than me must have moved
 * in that last second, comparing positions by their AllPlayers index.
 */
using System.Linq;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void HostCommandsReachARunningMatch()
    {
        Load();
        Assert.Contains("buttons: start select", scene.Command("show"));
        scene.Command("type Ann");
        scene.Command("tap start");
        scene.Command("wait 4");
        var before = Room.AllPlayers.Select(p => p.transform.position).ToArray();
        scene.Command("wait 1");
        var show = scene.Command("show");

        Assert.True(Room.IsGameing);
        Assert.Equal(10, Room.AllPlayers.Count);
        Assert.Contains("ball Ann (me)", show);
        Assert.Contains("LeftTime=\"01:2", show);
        Assert.Contains("Kills=\"x0\"", show);
        Assert.True(Room.AllPlayers.Where((p, i) => !p.isME && p.transform.position != before[i]).Count() >= 8);
    }
}

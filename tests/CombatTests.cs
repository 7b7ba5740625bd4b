/*
 * Tests what happens when balls meet during a match: crushes, bounces, rider hits, shields,
 * pickups and bot steering. Each test starts a match, usually past spawn protection, and most move
 * the other bots away. They then place two balls so they overlap, or drop a pickup on one, and run
 * exactly one fixed step so one trigger pass resolves the contact. The device log is cleared with
 * Devices() before the contact, so the sounds and vibrations read afterwards come from that
 * contact alone.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    /// <summary>
    /// One frame with exactly one fixed step, so one trigger pass.
    /// </summary>
    static void FixedStep()
    {
        Engine.Step(Time.fixedDeltaTime);
    }

    /// <summary>
    /// Sets up a contact between me and the first living bot and returns that bot. Both are placed
    /// on the z = 25 row, 0.8 units apart at x = -20 and -19.2, so their balls already overlap
    /// before the next fixed step.
    /// </summary>
    GamePlayer Touching(float myScore, float botScore)
    {
        var bot = Bots.First(b => !b.isDead);
        // Moves the remaining bots to the south edge so none of them joins the contact.
        ParkOthers(bot);
        Me.score = myScore;
        bot.score = botScore;
        Place(Me, -20, 25);
        Place(bot, -19.2f, 25);
        return bot;
    }

    [Fact]
    public void BotsWanderTurnFromEdgesAndUseItems()
    {
        StartMatch(true);
        Assert.False(Me.aiControll.enabled);
        Assert.All(Bots, b => Assert.True(b.aiControll.enabled));
        // Headings are stored in Bots order, so the index-wise comparison at the end lines each
        // bot up with its own starting heading.
        var headings = Bots.Select(b => b.moveVector2).ToList();

        var bot = Bots.First(b => !b.isDead);
        ParkOthers(bot);
        // The item is used as soon as it is eaten: the bag is empty one frame later, and item 0
        // shows the speed effect, as in the skill-button test.
        bot.EatItem(0);
        // Places the bot close to the east side and heads it east, so one frame is enough for it
        // to report edging.
        Place(bot, 29.9f, 0);
        bot.SetDir(new Vector2(1, 0));
        scene.Wait(GameScene.FrameTime);
        Assert.True(bot.IsEdging);
        Assert.Empty(bot.items);
        Assert.True(bot.speedEffect.activeSelf);

        scene.Wait(1.5f);
        Assert.True(bot.moveVector2.x < 0);
        // At least 5 bots must have changed heading within the 1.5 s.
        Assert.True(Bots.Where((b, i) => b.moveVector2 != headings[i]).Count() >= 5);
    }

    [Fact]
    public void BiggerBallCrushesTheSmallerAndLeavesAPickup()
    {
        StartMatch(true);
        // Scores of 100 against 10 make my ball the clearly bigger one.
        var bot = Touching(100, 10);
        var spot = bot.transform.position;
        Devices();
        FixedStep();

        Assert.True(bot.isDead);
        Assert.False(bot.gameObject.activeSelf);
        Assert.Equal(1u, Me.killedNum);
        Assert.Contains(Me.emojList, e => e.activeSelf);
        var devices = Devices();
        Assert.Contains("sound laugh", devices);
        Assert.Contains("vibrate", devices);
        // The pickup left behind must sit within 0.01 units of where the crushed bot stood before
        // the step.
        Assert.Contains(Room.ballDieEffectShowing, e => Vector3.Distance(e.transform.position, spot) < 0.01f);
    }

    [Fact]
    public void EqualSizesBounceApart()
    {
        StartMatch(true);
        // Scores of 50 and 50.5 are close enough to count as equal, so neither ball dies. The bot
        // heads west and my stick pushes east, so the two balls drive into each other.
        var bot = Touching(50, 50.5f);
        bot.SetDir(new Vector2(-1, 0));
        scene.Stick(new Vector2(1, 0));
        FixedStep();
        Assert.False(bot.isDead || Me.isDead);
        Assert.False(Me.IsRolling);
        Assert.False(bot.IsRolling);
        scene.Stick(null);
        // After the stick is released, 1.1 s lets the bounce play out until the balls are more
        // than 2 units apart.
        scene.Wait(1.1f);
        Assert.True(Vector3.Distance(Me.transform.position, bot.transform.position) > 2);
    }

    [Fact]
    public void TouchingARiderKillsItsPlayer()
    {
        StartMatch(true);
        var bot = Bots.First(b => !b.isDead);
        ParkOthers(bot);
        Me.score = 10;
        // The bot is ten times my size, yet touching its rider still kills it. That shows the
        // rider contact is separate from the size comparison.
        bot.score = 100;
        var rider = bot.snowballPeople.transform.position;
        Place(Me, rider.x, rider.z);
        // Copying the bot's rotation lines my ball up with the rider's position rather than with
        // the bot's ball.
        Me.transform.rotation = bot.transform.rotation;
        FixedStep();
        Assert.True(bot.isDead);
        Assert.False(Me.isDead);
        Assert.Equal(1u, Me.killedNum);
    }

    [Fact]
    public void SpawnProtectionAndShieldStopAKill()
    {
        // Without waiting out protection, the first contact happens while spawn protection is
        // still active, so the smaller bot survives.
        StartMatch();
        var bot = Touching(100, 10);
        FixedStep();
        Assert.False(bot.isDead);

        scene.Wait(2.1f);
        // After 2.1 s positions have changed, so the contact is set up again, this time with a
        // shield on the bot.
        bot = Touching(100, 10);
        bot.StartCoverEffect();
        // Kills are snapshotted here because this match may already have counted some.
        var kills = Me.killedNum;
        FixedStep();
        Assert.False(bot.isDead);
        Assert.False(bot.coverEffect.activeSelf);
        Assert.True(bot.coverBrokenEffect.activeSelf);
        Assert.Equal(kills, Me.killedNum);
    }

    [Fact]
    public void PickupsFeedBallsAndGiveItemsForTheSkillButton()
    {
        StartMatch();
        Me.score = 3000;
        // Waits 6 s so pickups spawn. Pickups that are not marked NeedBack and lie within 0.01 of
        // an item spawn point must number between 1 and ItemMaxCount.
        scene.Wait(6);
        var points = Enumerable.Range(0, Room.itemPosList.childCount).Select(i => Room.itemPosList.GetChild(i).position).ToList();
        int onPoints = Room.ballDieEffectShowing.Count(e => !e.NeedBack && points.Any(p => Vector3.Distance(p, e.transform.position) < 0.01f));
        Assert.InRange(onPoints, 1, (int)Room.ItemMaxCount);

        ParkOthers(null);
        Place(Me, 0, -20);
        Me.items.Clear();
        float score = Me.score;
        Devices();
        // Drops a pickup onto my ball, with every bot parked and my bag emptied. Two fixed steps
        // then let it be eaten.
        Room.AddBallDieEffect(Me.snowball.transform.position);
        FixedStep();
        FixedStep();
        // One pickup adds 20 to the score, compared to 0 decimal places.
        Assert.Equal(score + 20, Me.score, 0);
        Assert.True(Me.eatSnowEffect.activeSelf);
        Assert.Single(Me.items);
        Assert.Equal(new[] { "sound eatSnowMan", "sound eatItem" }, Devices().Where(d => d.StartsWith("sound eat")));
        int item = Me.items[0];
        // The icon indexes are 0 and 1, so the item held is one of two kinds: exactly its own icon
        // is lit and the other is not.
        Assert.True(Room.pageGaming.itemIcons[item].activeSelf);
        Assert.False(Room.pageGaming.itemIcons[1 - item].activeSelf);

        // A second pickup while an item is held leaves the bag holding that one item.
        Room.AddBallDieEffect(Me.snowball.transform.position);
        FixedStep();
        Assert.Equal(new[] { item }, Me.items);

        scene.Tap("skill");
        Assert.Empty(Me.items);
        // Item 0 turns on speed with a 1.5 boost, and the other item turns on the shield. Both end
        // once ItemEffectTime has passed.
        Assert.True(item == 0 ? Me.speedEffect.activeSelf && Me.speedEffectAdd == 1.5f : Me.coverEffect.activeSelf);
        scene.Wait(Me.ItemEffectTime + 0.1f);
        Assert.False(Me.speedEffect.activeSelf || Me.coverEffect.activeSelf);
    }
}

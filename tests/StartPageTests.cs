/*
 * Tests the start page: restoring the saved name and skin, the skin carousel, choosing a skin, the
 * talk bubble, unlocking with reward videos, settings that persist, and the link, shop and match
 * buttons. Saved data is set through DataModel.Instance before Load so the page opens with it.
 * Button taps go through scene.Tap, and outside effects such as ads, sounds and opened URLs are
 * read from the device log.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartPageTests : GameTest
{
    PageStart Page { get { return Room.pageStart; } }

    Transform Cell(int i)
    {
        return scene.Carousel.content.GetChild(i);
    }

    [Fact]
    public void OpeningShowsTheSavedNameAndAnnouncesTheSavedSkin()
    {
        // The name and skin are saved before loading, so the page opens with them.
        DataModel.Instance.curName = "Bea";
        DataModel.Instance.curSkinId = 2;
        Load();

        Assert.Equal("Bea", scene.NameInput.text);
        Assert.Equal("Pine", Page.talkerName.text);
        Assert.Equal("I hide behind trees.", Page.talkText.text);
        // Skin 2 is locked: select is hidden and the ads button shows 0 of the 2 videos needed.
        Assert.False(Page.select_Btn.gameObject.activeSelf);
        Assert.True(Page.ads_Btn.gameObject.activeSelf);
        Assert.Equal("0", Page.btn_ads_curNum_text.text);
        Assert.Equal("2", Page.btn_ads_needNum_text.text);
        Assert.True(Page.actorList[2].activeSelf);
    }

    [Fact]
    public void SwipeSnapsToTheNearestCellAndButtonsCentreCells()
    {
        Load();
        // A swipe of 480 snaps to cell 2, with the content at about -440. That matches the
        // 220-unit spacing also seen with cell 5 at -1100.
        scene.Swipe(-480);
        scene.Wait(0.5f);
        Assert.Equal("Pine", Page.talkerName.text);
        Assert.InRange(scene.Carousel.content.localPosition.x, -441, -439);
        Assert.True(Cell(2).Find("select").gameObject.activeSelf);
        Assert.False(Cell(0).Find("select").gameObject.activeSelf);

        // Next moves from cell 2 to 3, and two taps on prev then reach cell 1. Tapping a cell's
        // own button centres that cell.
        scene.Tap("next");
        Assert.Equal("Blizzard", Page.talkerName.text);
        scene.Tap("prev");
        scene.Tap("prev");
        Assert.Equal("Frost", Page.talkerName.text);
        scene.Tap("item5");
        Assert.Equal("Icicle", Page.talkerName.text);
        scene.Wait(0.5f);
        Assert.InRange(scene.Carousel.content.localPosition.x, -1101, -1099);

        // Cell 0 has no lock, while cell 1 is locked and drawn with the gray material.
        Assert.False(Cell(0).Find("lock").gameObject.activeSelf);
        Assert.True(Cell(1).Find("lock").gameObject.activeSelf);
        Assert.Same(Page.gray, Cell(1).Find("bg").GetComponent<RawImage>().material);
    }

    [Fact]
    public void SelectedSkinIsWornInTheNextMatch()
    {
        // Skin 4 is unlocked before loading so that selecting it works. The match then wears skin
        // 4 and hides skin 0.
        DataModel.Instance.UnlockCar(4);
        Load();
        scene.Tap("item4");
        Assert.True(scene.Tap("select"));
        Assert.Equal(4, DataModel.Instance.curSkinId);

        StartMatch();
        Assert.Equal(4u, Me.snowballPeople.skinId);
        Assert.True(Me.snowballPeople.skinList[4].activeSelf);
        Assert.False(Me.snowballPeople.skinList[0].activeSelf);
    }

    [Fact]
    public void TalkBubbleClosesAndOpens()
    {
        Load();
        scene.Tap("closeTalk");
        Assert.False(Page.talkImage.activeSelf);
        // Once the bubble is closed, its close button disappears from Show, and openTalk brings
        // the bubble back.
        Assert.DoesNotContain("closeTalk", scene.Show());
        Assert.True(scene.Tap("openTalk"));
        Assert.True(Page.talkImage.activeSelf);
        Assert.Contains("TalkerName=\"Snowy\"", scene.Show());
    }

    [Fact]
    public void RewardVideosUnlockTheCentredActor()
    {
        Load();
        scene.Tap("item1");
        Devices();

        // Without a granted reward, the tap asks for a video but counts nothing and leaves the
        // actor locked.
        scene.Tap("ads");
        scene.Wait(0.2f);
        Assert.Contains("ad show rewardVideo", Devices());
        Assert.Equal(0, DataModel.Instance.WatchVideoCount(1));
        Assert.False(Page.select_Btn.gameObject.activeSelf);

        // After a video reward is granted, the next tap records one view. The count turns
        // canUnlockColor, but the actor stays locked.
        Ads.GrantReward("video", 1);
        scene.Tap("ads");
        scene.Wait(0.2f);
        Assert.Equal(1, DataModel.Instance.WatchVideoCount(1));
        Assert.False(DataModel.Instance.isCarUnlock(1));
        Assert.Equal("1", Page.btn_ads_curNum_text.text);
        Assert.Equal(Page.canUnlockColor, Page.btn_ads_curNum_text.color);
        Devices();

        // The next tap unlocks the actor without asking for another video: select replaces the ads
        // button and the cell loses its lock.
        scene.Tap("ads");
        Assert.DoesNotContain("ad show rewardVideo", Devices());
        Assert.True(DataModel.Instance.isCarUnlock(1));
        Assert.True(Page.select_Btn.gameObject.activeSelf);
        Assert.False(Page.ads_Btn.gameObject.activeSelf);
        Assert.False(Cell(1).Find("lock").gameObject.activeSelf);
    }

    [Fact]
    public void SettingsFlipAndSurviveARestart()
    {
        Load();
        // With vibration and audio off, the vibrate call logs nothing and the laugh is logged as
        // muted.
        scene.Tap("vibrate");
        scene.Tap("voice");
        Devices();
        VibrateHelper.Vibrate(20);
        AudioMgr.Instance.PlayLaugh();
        Assert.Equal(new[] { "sound laugh (muted)" }, Devices());

        // Loading again reads the saved settings, so both buttons show Off with their second child
        // active and the music muted.
        Load();
        Assert.Equal("Vibrations\nOff", Page.btn_vibrate.transform.GetChild(1).GetComponent<Text>().text);
        Assert.True(Page.btn_vibrate.transform.GetChild(2).gameObject.activeSelf);
        Assert.Equal("Audio\nOff", Page.btn_voice.transform.GetChild(1).GetComponent<Text>().text);
        Assert.True(AudioMgr.Instance.audioBgm.mute);

        scene.Tap("voice");
        Assert.Equal("Audio\nOn", Page.btn_voice.transform.GetChild(1).GetComponent<Text>().text);
        Assert.False(Page.btn_voice.transform.GetChild(2).gameObject.activeSelf);
        Assert.False(AudioMgr.Instance.audioEffect.mute);
    }

    [Fact]
    public void LinksShopAndMatchPanel()
    {
        Load();
        Devices();
        // Each link opens its URL, logged as "open" followed by the URL, in the order tapped.
        scene.Tap("privacy");
        scene.Tap("fb");
        Assert.Equal(new[] { "open " + Page.privacy_url, "open " + Page.fb_url }, Devices());

        scene.Tap("shop");
        Assert.True(Page.ShopCamera.activeSelf);
        scene.Tap("closeShop");
        Assert.False(Page.ShopCamera.activeSelf);

        // Match hides the main panel and shows the loading text.
        scene.Tap("match");
        Assert.False(Page.Main.activeSelf);
        Assert.Contains("MatchText=\"Loading ...\"", scene.Show());
    }
}

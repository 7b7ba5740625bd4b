// The start: builds in code what the game's Unity scene holds, with blank placeholder art, and
// plays it on the stand-in engine by the commands a player would give.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene tree in code and keeps handles on what a player can touch: the buttons
/// by tap name, the name field, the stick and the carousel. It then drives the engine a frame at a
/// time through text commands.
/// </summary>
public class GameScene
{
    /// <summary>
    /// One frame at 60 frames a second; Run and every input method advance the engine by steps of
    /// this size.
    /// </summary>
    public const float FrameTime = 1f / 60;
    /// <summary>
    /// Sets how many skins each rider gets, how many actor images the start page has and how many
    /// carousel cells there are.
    /// </summary>
    public const int ActorCount = 8;
    public GameObject Root;
    public RoomMgr Room;
    /// <summary>
    /// Keyed by the word a tap command uses, not by the object's name. MakeButton and BuildCarousel
    /// fill it, and a second button under the same key replaces the first.
    /// </summary>
    public readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
    public InputField NameInput;
    public Joystick Joystick;
    public ScrollRectCenter Carousel;
    /// <summary>
    /// Set in Build before any page is made, because every page is built under it; Show walks the
    /// texts from here.
    /// </summary>
    Transform canvas;

    /// <summary>
    /// A new scene on a reset engine, loaded as Unity would: built under an inactive root, then
    /// activated, then half a second of frames.
    /// </summary>
    public static GameScene Load()
    {
        // The engine is reset before anything is created, so every object made below exists only
        // after the reset.
        Engine.Reset();
        var scene = new GameScene();
        scene.Build();
        // Build leaves Root inactive, so the components wake up only here, after every reference
        // between them has been set.
        scene.Root.SetActive(true);
        // Half a second is 30 frames of FrameTime.
        scene.Wait(0.5f);
        return scene;
    }

    /// <summary>
    /// SetParent with false keeps the local values rather than the world position, and a null
    /// parent leaves the object at the top level. The active flag is applied last.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The object is created with a RectTransform, which is why callers can cast its transform to
    /// RectTransform.
    /// </summary>
    static GameObject MakeUI(string name, Transform parent, float x = 0, float y = 0, bool active = true)
    {
        var go = Make(name, parent, active, typeof(RectTransform));
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>
    /// The default text is empty, and CollectTexts skips empty texts, so such a field shows up only
    /// once something writes to it.
    /// </summary>
    static Text MakeText(string name, Transform parent, string text = "", bool active = true)
    {
        var t = MakeUI(name, parent, 0, 0, active).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// tapName is the key in Buttons and name is the object's name; they can differ, as with "fb"
    /// and "Facebook".
    /// </summary>
    Button MakeButton(string tapName, string name, Transform parent, UnityAction onClick)
    {
        var b = MakeUI(name, parent).AddComponent<Button>();
        b.onClick.AddListener(onClick);
        Buttons[tapName] = b;
        return b;
    }

    /// <summary>
    /// Creates a bare engine object that has only its name set; clips, fonts, materials and
    /// textures are all made this way.
    /// </summary>
    static T Named<T>(string name) where T : UnityEngine.Object, new()
    {
        return new T { name = name };
    }

    /// <summary>
    /// Tags the object and gives it a Collider of the given radius; the trees, the pickup, the ball
    /// and the rider all use this.
    /// </summary>
    static void AddCollider(GameObject go, float radius, string tag)
    {
        go.tag = tag;
        go.AddComponent<Collider>().radius = radius;
    }

    void Build()
    {
        // The root starts inactive so that nothing starts while the tree is half built; Load
        // activates it.
        Root = Make("Scene", null, false);
        var root = Root.transform;
        Make("Schedule", root).AddComponent<Schedule>();
        BuildAudio(root);

        var cam = Make("Main Camera", root);
        // Unity finds Camera.main by this tag.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        // The camera sits 22 up and 16 back from the origin, pitched 55 degrees down toward the
        // arena.
        cam.transform.position = new Vector3(0, 22, -16);
        cam.transform.rotation = Quaternion.Euler(55, 0, 0);
        var follow = cam.AddComponent<CameraFllow>();

        var arena = Make("Arena", root);
        var evn = arena.AddComponent<EvnMgr>();
        // The arena spans x and z from -30 to 30. AIControll.TurnToCenter takes the middle of this
        // rect, (0, 0), as the point bots turn toward.
        evn.rect = new Rect(-30, -30, 60, 60);
        // The trees stand on the ground plane at y = 0, each with a collider of radius 1.5 tagged
        // "Impediment".
        var obstacles = new[] { new Vector3(12, 0, 10), new Vector3(-14, 0, 6), new Vector3(2, 0, -16), new Vector3(-8, 0, -22), new Vector3(20, 0, -12) };
        for (int i = 0; i < obstacles.Length; i++)
        {
            var tree = Make("Tree" + i, arena.transform);
            tree.transform.position = obstacles[i];
            AddCollider(tree, 1.5f, "Impediment");
        }
        var itemPoints = Make("ItemPoints", root).transform;
        for (int i = 0; i < 8; i++)
        {
            // x goes from -21 to 21 in steps of 6. An even i gives z = 12 - 3i and an odd i gives
            // z = -20 + 4i, so i = 0 is (-21, 0, 12), i = 1 is (-15, 0, -16) and i = 7 is (21, 0,
            // 8).
            Make("ItemPoint" + i, itemPoints).transform.position = new Vector3(-21 + i * 6, 0, i % 2 == 0 ? 12 - i * 3 : -20 + i * 4);
        }

        // The pickup starts inactive, and its DieEffect becomes Room.ballDieEffect; "Untagged" is
        // Unity's default tag.
        var pickup = Make("Pickup", Make("Pickups", root).transform, false);
        AddCollider(pickup, 0.6f, "Untagged");
        var dieEffect = pickup.AddComponent<DieEffect>();

        // The crown and its effect both start inactive.
        var crown = Make("Crown", root, false).AddComponent<SnowCrown>();
        var crownEffect = Make("CrownEffect", root, false);

        var canvasGo = MakeUI("Canvas", root);
        canvasGo.AddComponent<Canvas>();
        canvas = canvasGo.transform;
        var scaler = canvasGo.AddComponent<CanvasScaler>();
        // The canvas scales against a 720 by 1280 reference resolution.
        scaler.referenceResolution = new Vector2(720, 1280);

        // The pages' scripts come before RoomMgr, so the saved audio setting is applied before
        // RoomMgr.Start opens the start page and its music.
        var pageStart = BuildPageStart();
        // Each page is added under the canvas in this order: start, gaming, game over.
        var pageGaming = BuildPageGaming();
        var pageGameOver = BuildPageGameOver();
        Room = Make("RoomMgr", root).AddComponent<RoomMgr>();
        Room.pageStart = pageStart;
        Room.pageGaming = pageGaming;
        Room.pageGameOver = pageGameOver;
        // Makes ten colours: red rises from 0 to 0.9 in steps of 0.1, green falls from 1 to 0.1,
        // and blue stays 0.5. For example, i = 3 gives (0.3, 0.7, 0.5).
        Room.playerColors = Enumerable.Range(0, 10).Select(i => new Color(i / 10f, 1 - i / 10f, 0.5f)).ToArray();
        Room.evnMgr = evn;
        Room.cameraFllow = follow;
        Room.crown = crown;
        Room.crownEffect = crownEffect;
        Room.ballDieEffect = dieEffect;
        Room.itemPosList = itemPoints;
        Room.GameTimeLen = 90;
        Room.ItemMaxCount = 5;
        // The player template is built last, inactive, under Players; it needs the scaler for its
        // rider's name label.
        Room.ballPlayerTemplate = BuildPlayer(Make("Players", root).transform, scaler);
    }

    void BuildAudio(Transform root)
    {
        // AudioMgr gets three sources: music, a looping roll sound whose clip is set here, and an
        // effect source. The other clips are only named objects handed to the manager.
        var go = Make("AudioMgr", root);
        var mgr = go.AddComponent<AudioMgr>();
        mgr.audioBgm = Make("Bgm", go.transform).AddComponent<AudioSource>();
        mgr.audioRoll = Make("Roll", go.transform).AddComponent<AudioSource>();
        mgr.audioRoll.clip = Named<AudioClip>("roll");
        mgr.audioRoll.loop = true;
        mgr.audioEffect = Make("Effect", go.transform).AddComponent<AudioSource>();
        mgr.bgm = Named<AudioClip>("bgm");
        mgr.laugh = Named<AudioClip>("laugh");
        mgr.eatItem = Named<AudioClip>("eatItem");
        mgr.useItem = Named<AudioClip>("useItem");
        mgr.eatSnowMan = Named<AudioClip>("eatSnowMan");
        mgr.duang = Named<AudioClip>("duang");
        mgr.timeClock = Named<AudioClip>("timeClock");
        mgr.timeTips = Named<AudioClip>("timeTips");
        mgr.unlock = Named<AudioClip>("unlock");
    }

    GamePlayer BuildPlayer(Transform players, CanvasScaler scaler)
    {
        // The template starts inactive, so its components do not run as part of the scene.
        var go = Make("Player", players, false);
        var player = go.AddComponent<GamePlayer>();
        var ai = go.AddComponent<AIControll>();
        ai.gamePlayer = player;
        // The AI and the player each hold a reference to the other, and both links are set here.
        player.aiControll = ai;
        player.spriteFootCircle = Make("FootCircle", go.transform).AddComponent<SpriteRenderer>();

        // The ball sits under BallRoot, which sits under the player.
        var ballGo = Make("Ball", Make("BallRoot", go.transform).transform);
        AddCollider(ballGo, 0.5f, "SnowBall");
        var ball = ballGo.AddComponent<Snowball>();
        ball.gamePlayer = player;
        ball.movingEffect = Make("MovingEffect", ballGo.transform, false).AddComponent<ParticleSystem>();
        // The shadow goes under BallRoot beside the ball rather than under the ball itself.
        ball.shadow = Make("Shadow", ballGo.transform.parent, false).transform;
        ball.rollSpeedInit = 300;
        ball.sizeInit = 1;
        player.snowball = ball;

        var trail = Make("Trail", go.transform).AddComponent<SnowballTrail>();
        trail.trailRenderer = trail.gameObject.AddComponent<TrailRenderer>();
        ball.snowballTrail = trail;
        // The ball and the player share one trail.
        player.snowballTrail = trail;

        var riderGo = Make("Rider", go.transform);
        // The rider sits 0.5 up and 2.7 back on z from the player's origin.
        riderGo.transform.localPosition = new Vector3(0, 0.5f, -2.7f);
        AddCollider(riderGo, 0.5f, "Role");
        var people = riderGo.AddComponent<SnowballPeople>();
        people.gamePlayer = player;
        people.canvasScaler = scaler;
        people.animator = riderGo.AddComponent<Animator>();
        people.namePos = Make("NamePos", riderGo.transform).transform;
        people.namePos.localPosition = new Vector3(0, 2.5f, 0);
        // Creates one inactive skin object per actor, eight in all.
        people.skinList = Enumerable.Range(0, ActorCount).Select(i => Make("Skin" + i, riderGo.transform, false)).ToArray();
        people.font = Named<Font>("Arial");
        people.fontSize = 30;
        people.colorMe = Color.green;
        people.colorOther = Color.white;
        people.outLineSize = 2;
        player.snowballPeople = people;
        // The ball and the player reference the same rider component.
        ball.snowballPlayer = people;

        player.speedEffect = Make("SpeedEffect", go.transform, false);
        player.coverEffect = Make("CoverEffect", go.transform, false);
        player.coverBrokenEffect = Make("CoverBrokenEffect", go.transform, false);
        player.eatSnowEffect = Make("EatSnowEffect", go.transform, false);
        // Creates three emoji objects, all inactive.
        player.emojList = Enumerable.Range(0, 3).Select(i => Make("Emoj" + i, go.transform, false)).ToArray();
        return player;
    }

    /// <summary>
    /// A settings button: child 1 is its label and child 2 the overlay shown while it is off.
    /// </summary>
    Button MakeSetting(string tapName, Transform parent, UnityAction onClick)
    {
        // The object name is tapName with its first letter capitalised, so "vibrate" becomes
        // "Vibrate". tapName must not be empty, because tapName[0] throws on an empty string.
        var b = MakeButton(tapName, char.ToUpper(tapName[0]) + tapName.Substring(1), parent, onClick);
        // The order of creation sets the child indices: Icon is 0, Label is 1 and Off is 2.
        MakeUI("Icon", b.transform);
        MakeText("Label", b.transform);
        MakeUI("Off", b.transform);
        return b;
    }

    PageStart BuildPageStart()
    {
        var go = MakeUI("PageStart", canvas);
        var page = go.AddComponent<PageStart>();
        page.bk = (RectTransform)MakeUI("Background", go.transform).transform;
        page.bk.sizeDelta = new Vector2(1080, 1920);
        var actors = MakeUI("Actors", go.transform).transform;
        // Creates one actor image per actor, all inactive.
        page.actorList = Enumerable.Range(0, ActorCount).Select(i => MakeUI("Actor" + i, actors, 0, 0, false)).ToArray();
        page.gray = Named<Material>("Gray");
        page.canUnlockColor = Color.green;
        page.fb_url = "https://example.com/snowball/fb";
        page.privacy_url = "https://example.com/snowball/privacy";

        // Main holds the start page's controls. Match and ShopCamera are its siblings and start
        // inactive, so their contents cannot be tapped until they are shown.
        var main = page.Main = MakeUI("Main", go.transform);
        var m = main.transform;
        // The field is also kept as NameInput so that Type can fill it. CollectTexts reports its
        // error Animator as "(shaking)" while that Animator is enabled.
        page.input = NameInput = MakeUI("NameInput", m).AddComponent<InputField>();
        page.inputErrAnim = NameInput.gameObject.AddComponent<Animator>();
        page.start_Btn = MakeButton("start", "Start", m, page.StartGame);
        page.select_Btn = MakeButton("select", "Select", m, page.SelectSkin);
        page.ads_Btn = MakeButton("ads", "Ads", m, page.OnBtn_Ads);
        page.btn_ads_curNum_text = MakeText("Watched", page.ads_Btn.transform);
        page.btn_ads_needNum_text = MakeText("Needed", page.ads_Btn.transform);
        // "prev" is wired to SelectIdxForward and "next" to SelectIdxBehind.
        page.buttonLeft = (RectTransform)MakeButton("prev", "Prev", m, page.SelectIdxForward).transform;
        page.buttonRight = (RectTransform)MakeButton("next", "Next", m, page.SelectIdxBehind).transform;
        BuildCarousel(page, m);

        page.talkImage = MakeUI("Talk", m);
        page.talkerName = MakeText("TalkerName", page.talkImage.transform);
        page.talkText = MakeText("TalkText", page.talkImage.transform);
        page.btn_openTalk = MakeButton("openTalk", "OpenTalk", m, page.ShowTalk).gameObject;
        page.btn_closeTalk = MakeButton("closeTalk", "CloseTalk", m, page.CloseTalk).gameObject;
        page.btn_vibrate = MakeSetting("vibrate", m, page.OnBtn_Vibrate);
        page.btn_voice = MakeSetting("voice", m, page.OnBtn_Voicce);
        page.btn_privacy = MakeButton("privacy", "Privacy", m, page.OnBtn_Privacy);
        // These three buttons are not stored on the page and can be reached only through Buttons.
        MakeButton("fb", "Facebook", m, page.OpenFB);
        MakeButton("shop", "Shop", m, page.OpenShop);
        MakeButton("match", "Match", m, page.StartMatch);

        page.Match = MakeUI("Match", go.transform, 0, 0, false);
        page.MatchText = MakeText("MatchText", page.Match.transform);
        page.ShopCamera = MakeUI("ShopCamera", go.transform, 0, 0, false);
        // This button lives under ShopCamera, so Tap finds it only while the shop is shown.
        MakeButton("closeShop", "CloseShop", page.ShopCamera.transform, page.CloseShop);
        return page;
    }

    void BuildCarousel(PageStart page, Transform parent)
    {
        // Places the carousel at (540, 1100).
        var go = MakeUI("Carousel", parent, 540, 1100);
        Carousel = go.AddComponent<ScrollRectCenter>();
        var proxy = go.AddComponent<ScrollRectCenterProxy>();
        var controller = go.AddComponent<ScrollRectController>();
        Carousel.horizontal = true;
        Carousel.vertical = false;
        proxy.centerTransform = (RectTransform)MakeUI("Center", go.transform).transform;
        // Each cell takes 200 plus 20 spacing, which is 220 per cell, so the content is 8 × 220 =
        // 1760 wide.
        proxy.itemSize = 200;
        proxy.itemSpacing = 20;
        var content = (RectTransform)MakeUI("Content", go.transform).transform;
        content.sizeDelta = new Vector2(ActorCount * 220, 200);
        content.gameObject.AddComponent<LayoutGroup>();
        Carousel.content = content;
        for (int i = 0; i < ActorCount; i++)
        {
            // Cell i starts at x = 220 × i, so Item3 is at 660.
            var cell = MakeUI("Item" + i, content, i * 220);
            var item = cell.AddComponent<ScrollItem>();
            item.scrollRectController = controller;
            // The children are created in the order bg, select, icon, lock, which fixes their
            // indices.
            MakeUI("bg", cell.transform).AddComponent<RawImage>();
            MakeUI("select", cell.transform);
            MakeUI("icon", cell.transform).AddComponent<RawImage>();
            MakeUI("lock", cell.transform);
            var button = cell.AddComponent<Button>();
            // Each cell is its own button, keyed "item0" to "item7", and calls its ScrollItem's
            // OnTouch.
            button.onClick.AddListener(item.OnTouch);
            Buttons["item" + i] = button;
        }
        page.scrollRectController = controller;
        page.scrollRectCenterProxy = proxy;
    }

    PageGaming BuildPageGaming()
    {
        // The gaming page starts inactive.
        var go = MakeUI("PageGaming", canvas, 0, 0, false);
        var page = go.AddComponent<PageGaming>();
        var p = go.transform;
        var stick = MakeUI("Joystick", p);
        var joystick = stick.AddComponent<FixedJoystick>();
        // The stick background is 300 wide at (540, 300), so Stick's full radius is 150 pixels.
        joystick.background = (RectTransform)MakeUI("Background", stick.transform, 540, 300).transform;
        joystick.background.sizeDelta = new Vector2(300, 300);
        joystick.handle = (RectTransform)MakeUI("Handle", joystick.background).transform;
        page.joystick = Joystick = joystick;
        page.arrList = Enumerable.Range(0, 10).Select(i => Named<Texture2D>("Arrow" + i)).ToArray();
        page.OtherRankColor = Color.white;
        page.MeRankColor = Color.yellow;
        // Sets the cut times to 60 and then 30.
        page.cutTimeList = new[] { 60, 30 };

        // The three top rows sit 30 apart at y offsets of 0, -30 and -60, each with a background,
        // a name and a score.
        page.rankList = MakeUI("RankList", p, 900, 1800);
        page.names = new Text[3];
        page.scores = new Text[3];
        page.bgs = new RawImage[3];
        for (int i = 0; i < 3; i++)
        {
            var row = MakeUI("Top" + (i + 1), page.rankList.transform, 0, -30 * i);
            page.bgs[i] = row.AddComponent<RawImage>();
            page.names[i] = MakeText("Name", row.transform);
            page.scores[i] = MakeText("Score", row.transform);
        }
        // The player's own rank row starts hidden, 100 below the list.
        page.rankMe = MakeUI("RankMe", page.rankList.transform, 0, -100, false);
        page.meRankText = MakeText("MyRank", page.rankMe.transform);
        page.meNameText = MakeText("MyName", page.rankMe.transform);
        page.meScoreText = MakeText("MyScore", page.rankMe.transform);

        page.posList = MakeUI("PosList", p);
        // Creates ten arrow roots, all inactive. Each has an image as child 0 and a rank text as
        // child 1.
        page.playerArrowRoots = Enumerable.Range(0, 10).Select(i =>
        {
            var arrow = MakeUI("Arrow" + i, page.posList.transform, 0, 0, false);
            MakeUI("Image", arrow.transform).AddComponent<RawImage>();
            MakeText("Rank", arrow.transform);
            return arrow;
        }).ToArray();

        page.leftTimeText = MakeText("LeftTime", MakeUI("Timer", p, 540, 1850).transform);
        // "Time left" exists from the start but is hidden.
        page.RemaingText = MakeText("Remaining", p, "Time left", false);
        page.timeCutdown = MakeText("TimeCutdown", p, "", false);
        page.killed = MakeText("Kills", p);
        page.waitRelive = MakeUI("WaitRelive", p, 0, 0, false);
        page.waitReliveImgPro = MakeUI("Progress", page.waitRelive.transform).AddComponent<Image>();
        page.waitReliveTextTime = MakeText("ReliveTime", page.waitRelive.transform);
        var skill = MakeButton("skill", "Skill", p, page.UseSkill);
        // The icons are children of the skill button, speed first and shield second.
        page.itemIcons = new[] { MakeUI("SpeedIcon", skill.transform, 0, 0, false), MakeUI("ShieldIcon", skill.transform, 0, 0, false) };
        // The ready prompt starts hidden at (540, 960).
        page.readyNode = MakeUI("Ready", p, 540, 960, false);
        page.readyHand = MakeUI("ReadyHand", page.readyNode.transform);
        page.readyText = MakeText("ReadyText", page.readyNode.transform);
        return page;
    }

    PageGameOver BuildPageGameOver()
    {
        var go = MakeUI("PageGameOver", canvas, 0, 0, false);
        var page = go.AddComponent<PageGameOver>();
        page.root = MakeUI("Root", go.transform, 540, 960).transform;
        page.title = MakeText("Title", page.root);
        page.failRoot = MakeUI("Fail", page.root);
        page.RankList = MakeUI("RankList", page.failRoot.transform).transform;
        // Creates ten rows 60 apart. Their children are name, score and bk, in that order.
        for (int i = 0; i < 10; i++)
        {
            var row = MakeUI("Row" + (i + 1), page.RankList, 0, -60 * i);
            MakeText("name", row.transform);
            MakeText("score", row.transform);
            MakeUI("bk", row.transform).AddComponent<RawImage>();
        }
        page.winRoot = MakeUI("Win", page.root);
        MakeText("WinText", page.winRoot.transform, "Champion!");
        page.MeRankColor = Color.yellow;
        page.OtherRankColor = Color.white;
        page.RequestStoreReviewGameTimesCount = 3;
        // A lambda is used because Room is still null at this point (RoomMgr is created after the
        // pages); the lambda reads Room only when the button is tapped.
        MakeButton("home", "Home", page.root, () => Room.CloseRoom());
        return page;
    }

    /// <summary>
    /// The instance form of Run, used by the "wait" command.
    /// </summary>
    public void Wait(float seconds)
    {
        Run(seconds);
    }

    /// <summary>
    /// Lets seconds of game time pass, at least one frame.
    /// </summary>
    public static void Run(float seconds)
    {
        // The frame count is seconds × 60, rounded, with at least one frame. For example, 0.5
        // gives 30 frames, while 0.01 gives 0.6, which rounds to 1. Zero or a negative time also
        // runs a single frame.
        int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(FrameTime);
        }
    }

    static bool Visible(Component c)
    {
        // A component counts as visible only when it is not null and every ancestor is active, so
        // hiding a page hides all of its buttons.
        return c != null && c.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Taps a button that is on screen; false when there is none of that name.
    /// </summary>
    public bool Tap(string name)
    {
        if (!Buttons.TryGetValue(name, out var button) || !Visible(button)) return false;
        // The listeners are invoked directly, with no pointer events, and then one frame runs so
        // their effects appear.
        button.onClick.Invoke();
        Engine.Step(FrameTime);
        return true;
    }

    public bool Type(string text)
    {
        if (!Visible(NameInput)) return false;
        // The text is set directly on the field, and one frame follows.
        NameInput.text = text;
        Engine.Step(FrameTime);
        return true;
    }

    /// <summary>
    /// Holds the stick at (x, y) of its radius, or lets go when no direction is given.
    /// </summary>
    public bool Stick(Vector2? direction)
    {
        if (!Visible(Joystick) || !Joystick.background.gameObject.activeInHierarchy) return false;
        // With no camera, the background's world position is taken as the screen point.
        var center = RectTransformUtility.WorldToScreenPoint(null, Joystick.background.position);
        // The direction is scaled by half the background's width. With a radius of 150, (1, 0)
        // presses 150 pixels right of the centre; a null direction falls back to the centre for
        // the release.
        var touch = new PointerEventData { position = center + direction.GetValueOrDefault() * (Joystick.background.sizeDelta.x / 2) };
        // Only a pointer down or up is sent, with no drag in between.
        if (direction.HasValue) Joystick.OnPointerDown(touch);
        else Joystick.OnPointerUp(touch);
        Engine.Step(FrameTime);
        return true;
    }

    /// <summary>
    /// Drags the carousel by dx pixels over ten frames, then lets go.
    /// </summary>
    public bool Swipe(float dx)
    {
        if (!Visible(Carousel)) return false;
        // Each frame moves dx/10, so over ten frames the total is dx. For example, -440 sends -44
        // ten times, which is two 220-wide cells.
        var drag = new PointerEventData { delta = new Vector2(dx / 10, 0) };
        for (int i = 0; i < 10; i++)
        {
            // Every component on the carousel object that handles drags receives each step.
            foreach (var h in Carousel.gameObject.GetComponents<IDragHandler>()) h.OnDrag(drag);
            Engine.Step(FrameTime);
        }
        // The drag ends with the last step's delta, followed by one more frame.
        foreach (var h in Carousel.gameObject.GetComponents<IEndDragHandler>()) h.OnEndDrag(drag);
        Engine.Step(FrameTime);
        return true;
    }

    /// <summary>
    /// What a player would see now, and what the devices did since the last call.
    /// </summary>
    public string Show()
    {
        // A "\n" line ending keeps the output the same on every platform.
        var w = new StringWriter { NewLine = "\n" };
        w.WriteLine(string.Format(CultureInfo.InvariantCulture, "== {0:F2} s ==", Time.time));
        w.WriteLine("buttons: " + string.Join(" ", Buttons.Where(b => Visible(b.Value)).Select(b => b.Key)));
        var texts = new List<string>();
        CollectTexts(canvas, texts);
        w.WriteLine("texts: " + string.Join(" ", texts));
        // Keeps the last label of each text, then prints only labels lying fully on screen, with
        // their horizontal centre and their top.
        var labels = GUI.labels.GroupBy(l => l.text).Select(g => g.Last())
            .Where(l => l.position.x >= 0 && l.position.xMax <= Screen.width && l.position.y >= 0 && l.position.yMax <= Screen.height)
            .Select(l => string.Format(CultureInfo.InvariantCulture, "{0} ({1:F0}, {2:F0})", l.text, l.position.x + l.position.width / 2, l.position.y));
        w.WriteLine("name labels: " + string.Join(", ", labels));
        // The condition does not depend on the player, so either every player is printed (while a
        // game runs or is over) or none are.
        foreach (var p in Room.AllPlayers.Where(p => Room.IsGameing || Room.isGameOver))
        {
            w.WriteLine(string.Format(CultureInfo.InvariantCulture, "ball {0}{1}: {2} score {3:F0} {4} item {5} kills {6}{7}{8}",
                p.roleName, p.isME ? " (me)" : "", p.transform.position, p.score, p.isDead ? "dead" : "alive",
                p.items.Count == 0 ? "-" : p.items[0] == 0 ? "speed" : "shield", p.killedNum,
                p.speedEffect.activeSelf ? " boost" : "", p.coverEffect.activeSelf ? " shield" : ""));
        }
        w.WriteLine("devices: " + string.Join("; ", DeviceLog.Entries));
        // The log is cleared after printing, so each Show reports only what happened since the
        // previous one.
        DeviceLog.Entries.Clear();
        return w.ToString();
    }

    static void CollectTexts(Transform t, List<string> texts)
    {
        // Uses activeSelf, but an inactive object ends the walk for its whole subtree, so only
        // objects active down from the canvas are reported.
        if (!t.gameObject.activeSelf) return;
        var text = t.GetComponent<Text>();
        // Empty texts are skipped and line breaks become spaces. An input field is listed even
        // when empty.
        if (text != null && text.text != "") texts.Add(t.name + "=\"" + text.text.Replace("\n", " ") + "\"");
        var input = t.GetComponent<InputField>();
        if (input != null) texts.Add(t.name + "=\"" + input.text + "\"");
        var anim = t.GetComponent<Animator>();
        if (anim != null && anim.enabled) texts.Add(t.name + "(shaking)");
        for (int i = 0; i < t.childCount; i++) CollectTexts(t.GetChild(i), texts);
    }

    /// <summary>
    /// Runs one command line; returns what it prints.
    /// </summary>
    public string Command(string line)
    {
        // Splits into at most two parts, so "type Snow King" keeps "Snow King" as one argument,
        // spaces and all.
        var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        string arg = words.Length > 1 ? words[1] : "";
        var inv = CultureInfo.InvariantCulture;
        switch (words[0])
        {
            case "wait":
                // A missing or non-numeric argument makes float.Parse throw.
                Wait(float.Parse(arg, inv));
                return "";
            case "tap":
                return Tap(arg) ? "" : "no button " + arg + " on screen\n";
            case "type":
                return Type(arg) ? "" : "no name field on screen\n";
            case "stick":
                var xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Exactly two numbers hold the stick, so "stick 1 0" pushes right at full radius.
                // Anything else, including a bare "stick", lets go.
                Vector2? dir = xy.Length == 2 ? new Vector2(float.Parse(xy[0], inv), float.Parse(xy[1], inv)) : (Vector2?)null;
                return Stick(dir) ? "" : "no joystick on screen\n";
            case "swipe":
                return Swipe(float.Parse(arg, inv)) ? "" : "no carousel on screen\n";
            case "show":
                return Show();
            default:
                return "unknown command: " + words[0] + "\n";
        }
    }
}

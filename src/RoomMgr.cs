/*
 * Runs the room as a scene singleton: Ready adds the local player and nine bots, OnEnterRoom
 * starts the three-second countdown, and StartRun begins the timed round. During play Update
 * checks the three end conditions, then re-ranks players, returns finished effects and spawns
 * items. A single GameOver pass hands off to the result page, and CloseRoom returns every player
 * to the pool and reopens the start page. Players and DieEffect objects are pooled: inactive
 * instances wait in cache lists and are cloned from a template only when a cache is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomMgr : MonoBehaviour
{
    public Color[] playerColors;
    public PageStart pageStart;
    public PageGaming pageGaming;
    public PageGameOver pageGameOver;
    public EvnMgr evnMgr;
    public CameraFllow cameraFllow;
    public SnowCrown crown;
    public DieEffect ballDieEffect;
    public Transform itemPosList;
    public uint GameTimeLen;
    public uint ItemMaxCount;

    public GameObject crownEffect;

    /// <summary>
    /// Pool of inactive effects; GetBallDieEffect takes from the front and BackBallDieEffect adds
    /// to the back.
    /// </summary>
    private List<DieEffect> ballDieEffectCache = new List<DieEffect>();

    /// <summary>
    /// Every DieEffect currently active; item spawns also come from this pool and count toward
    /// ItemMaxCount.
    /// </summary>
    public List<DieEffect> ballDieEffectShowing = new List<DieEffect>();

    public GamePlayer ballPlayerTemplate;

    /// <summary>
    /// Inactive players ready for reuse; CreatePlayer takes from the front and BackPlayer adds to
    /// the back.
    /// </summary>
    List<GamePlayer> ballPlayersCache = new List<GamePlayer>();

    /// <summary>
    /// The players in the current round, in rank order after each UpdateRank.
    /// </summary>
    List<GamePlayer> players = new List<GamePlayer>();

    static RoomMgr inst;
    float gameOverTime;
    float nextUpdateRankTime;
    float nextUpdateDieEffect;
    float nextUpdateItem;
    bool isGaming = false;
    bool _isGameOver = false;
    int liveCount
    {
        get {
            var count = 0;
            foreach (var player in players)
            {
                if (!player.isDead)
                {
                    count++;
                }
            }
            return count;
        }
    }
    public List<GamePlayer> AllPlayers { get { return players; } }
    bool ContainsPlayer(uint id)
    {
        foreach (var ball in players)
        {
            if (ball.id == id)
            {
                return true;
            }
        }
        return false;
    }
    GamePlayer GetPlayer(uint id)
    {
        foreach (var ball in players)
        {
            if (ball.id == id)
            {
                return ball;
            }
        }
        return null;
    }
    /// <summary>
    /// Counts players that are local or AI and compares with the total, so an empty list also gives
    /// true.
    /// </summary>
    public bool IsAllAI
    {
        get
        {
            var aiCount = 0;
            foreach (var ball in players)
            {
                if (ball.isME || ball.isAI)
                {
                    aiCount++;
                }
            }
            return aiCount == players.Count;
        }
    }
    public static RoomMgr Instance { get { return inst; } }
    void Awake()
    {
        // Set in Awake, so other components should read Instance from Start on.
        inst = this;
    }
    void Start()
    {
        GameInit();
        evnMgr.gameObject.SetActive(false);
    }

    public float getLeftTime
    {
        get
        {
            // Clamped at zero once the end time has passed, never negative.
            if (gameOverTime >= Time.time)
            {
                return gameOverTime - Time.time;
            }
            return 0;
        }
    }

    void Update()
    {
        if (!isGaming)
        {
            return;
        }
        // The time-out check runs first, so it wins over any other end condition in the same frame
        // and also clears isGaming.
        if (gameOverTime < Time.time)
        {
            isGaming = false;
            StartCoroutine(GameOver(true, 0));
            return;
        }
        // The local player as the only survivor ends the round after a one-second wait; isGaming
        // stays true, and the _isGameOver flag makes later calls exit at once.
        if (liveCount <= 1 && !MyPlayer.isDead)
        {
            StartCoroutine(GameOver(false, 1));
            return;
        }
        foreach (var ball in players)
        {
            if (ball.isME || ball.isAI)
            {
                // Only the local player's death ends the round, with no wait before closing the
                // HUD and a one-second delay on the result page.
                if (ball.isDead && ball.isME)
                {
                    StartCoroutine(GameOver(false, 0, 1));
                    return;
                }
            }
        }
        UpdateRank(Time.deltaTime);
        UpdateDieEffect();
        UpdateGameItems(Time.deltaTime);
    }
    /// <summary>
    /// Orders players by descending score; List.Sort is unstable, so players with equal scores may
    /// swap places between sorts.
    /// </summary>
    static int sort(GamePlayer a, GamePlayer b)
    {
        if (a.score > b.score)
        {
            return -1;
        }
        if (a.score < b.score)
        {
            return 1;
        }
        return 0;
    }
    public void UpdateRank(float dt, bool force = false)
    {
        if (!force)
        {
            // Without force this runs at most once per second of accumulated frame time.
            nextUpdateRankTime -= dt;
            if (nextUpdateRankTime > 0)
            {
                return;
            }
        }

        nextUpdateRankTime = 1f;
        players.Sort(sort);
        for (int i = 0; i < players.Count; i++)
        {
            // Ranks are 1-based, and players[0] after sorting is the leader, so the list must not
            // be empty here.
            players[i].rankIdx = i + 1;
        }
        players[0].SetNumberFirst();
    }
    void UpdateDieEffect()
    {
        // The counter drops to -1 and is reset to 0 each time, so the return pass actually runs
        // every frame.
        nextUpdateDieEffect--;
        if (nextUpdateDieEffect > 0)
        {
            return;
        }

        // Walks backwards because BackBallDieEffect removes the item from this list.
        for (int i = ballDieEffectShowing.Count - 1; i >= 0; i--)
        {
            if (ballDieEffectShowing[i].NeedBack)
            {
                BackBallDieEffect(ballDieEffectShowing[i]);
            }
        }

        nextUpdateDieEffect = 0;
    }
    void UpdateGameItems(float dt)
    {
        nextUpdateItem -= dt;
        if (nextUpdateItem > 0)
        {
            return;
        }

        // Only effects not yet marked NeedBack count as items on the field.
        var curCount = ShowingItemsCount();
        // At the cap the timer stays at or below zero, so the count is checked again next frame
        // and a spawn can follow as soon as one is freed.
        if (curCount >= ItemMaxCount)
        {
            return;
        }

        // Spawns at a random child of itemPosList, where the int overload of Random.Range excludes
        // childCount; the list needs at least one child.
        AddBallDieEffect(itemPosList.GetChild(Random.Range(0, itemPosList.childCount)).position);

        nextUpdateItem = 1f;
    }
    int ShowingItemsCount()
    {
        int count = 0;
        foreach (var effect in ballDieEffectShowing)
        {
            if (!effect.NeedBack)
            {
                count++;
            }
        }
        return count;
    }
    void GameInit()
    {
        pageStart.Open();
        pageGaming.gameObject.SetActive(false);
        pageGameOver.gameObject.SetActive(false);
        // Both scene templates are put into their pools and hidden, so each becomes the first
        // instance reused.
        BackPlayer(ballPlayerTemplate);
        BackBallDieEffect(ballDieEffect);
        players.Clear();
    }
    void Reset() { players.Clear(); }
    void AddPlayer(GamePlayer ballPlayer) { players.Add(ballPlayer); }
    void RemovePlayer(uint id)
    {
        for (int i = 0; i < players.Count; i++)
        {
            if (players[i].id == id)
            {
                players.RemoveAt(i);
                break;
            }
        }
    }
    GamePlayer CreatePlayer()
    {
        GamePlayer snowballPlayer;
        if (ballPlayersCache.Count > 0)
        {
            snowballPlayer = ballPlayersCache[0];
            ballPlayersCache.RemoveAt(0);
        }
        else
        {
            // Clones sit under the template's parent with unit scale and no rotation.
            snowballPlayer = GameObject.Instantiate(ballPlayerTemplate);
            snowballPlayer.transform.SetParent(ballPlayerTemplate.transform.parent);
            snowballPlayer.transform.localScale = Vector3.one;
            snowballPlayer.transform.localRotation = Quaternion.identity;
        }
        // Returned inactive and reset; the caller activates it later.
        snowballPlayer.gameObject.SetActive(false);
        snowballPlayer.Reset();
        return snowballPlayer;
    }
    void BackPlayer(GamePlayer ballPlayer)
    {
        ballPlayer.gameObject.SetActive(false);
        ballPlayersCache.Add(ballPlayer);
    }
    /// <summary>
    /// Returns the first local player, or null when there is none, as before Ready or after
    /// CloseRoom.
    /// </summary>
    public GamePlayer MyPlayer
    {
        get {
            foreach (var b in players)
            {
                if (b.isME)
                {
                    return b;
                }
            }
            return null;
        }
    }
    public DieEffect AddBallDieEffect(Vector3 pos)
    {
        var effect = GetBallDieEffect();
        ballDieEffectShowing.Add(effect);
        effect.SetPos(pos);
        effect.SetSize(1f);
        effect.gameObject.SetActive(true);
        return effect;
    }
    DieEffect GetBallDieEffect()
    {
        DieEffect snowballDieEffect;
        if (ballDieEffectCache.Count > 0)
        {
            snowballDieEffect = ballDieEffectCache[0];
            ballDieEffectCache.RemoveAt(0);
        }
        else
        {
            snowballDieEffect = GameObject.Instantiate(ballDieEffect);
            snowballDieEffect.transform.SetParent(ballDieEffect.transform.parent);
            snowballDieEffect.transform.localScale = Vector3.one;
            snowballDieEffect.transform.localRotation = Quaternion.identity;
        }
        snowballDieEffect.gameObject.SetActive(false);
        return snowballDieEffect;
    }
    public void BackBallDieEffect(DieEffect effect)
    {
        ballDieEffectShowing.Remove(effect);
        effect.gameObject.SetActive(false);
        ballDieEffectCache.Add(effect);
    }
    void Clear()
    {

        for (int i = ballDieEffectShowing.Count - 1; i >= 0; i--)
        {
            BackBallDieEffect(ballDieEffectShowing[i]);
        }

        // Zeroed timers let the first item spawn and effect pass run on the first frame of the
        // next round.
        nextUpdateDieEffect = 0;
        nextUpdateItem = 0;
        crown.gameObject.SetActive(false);
        crownEffect.gameObject.SetActive(false);

        AudioMgr.Instance.audioRoll.Stop();

        evnMgr.Clear();
    }
    void AddLocalPlayers()
    {
        //添加玩家
        var person = CreatePlayer();
        // The local player always gets id 1, and bots get ids 2 to 10, making ten players per
        // room.
        person.id = 1;
        person.isME = true;
        person.isAI = false;
        person.roleName = DataModel.Instance.curName;
        person.snowballPeople.SetSkin((uint)DataModel.Instance.curSkinId);
        AddPlayer(person);

        var allRandomUsers = DataModel.Instance.allUsers;
        List<int> allRandomUsersIndex = new List<int>();
        for (int i = 0; i < allRandomUsers.Count; i++)
        {
            allRandomUsersIndex.Add(i);
        }
        for (int i = 2; i <= 10; i++)
        {
            //添加机器人
            var bot = CreatePlayer();
            bot.id = (uint)i;
            bot.isME = false;
            bot.isAI = true;
            // Names are drawn without replacement, so allUsers needs at least nine entries or the
            // indexing fails.
            var randomIndex = Random.Range(0, allRandomUsersIndex.Count);
            bot.roleName = allRandomUsers[allRandomUsersIndex[randomIndex]].name;
            allRandomUsersIndex.RemoveAt(randomIndex);
            AddPlayer(bot);
        }
    }

    void OnEnterRoom()
    {
        evnMgr.gameObject.SetActive(true);
        // Counted on every room entry; NeedRequestStoreReview compares this count with its
        // threshold.
        DataModel.Instance.gameTimes++;

        _isGameOver = false;
        isGaming = false;
        pageStart.gameObject.SetActive(false);
        // The countdown deadline and the StartRun delay share the same three seconds, so the ready
        // digits end as play begins.
        pageGaming.Show(Time.time + /* waitToStartTime */ 3);
        Clear();
        Invoke("StartRun", /* waitToStartTime */ 3);
    }

    public void Ready(float readyTime)
    {
        AddLocalPlayers();
        // Players are added immediately, but the room opens only after readyTime seconds.
        Invoke("OnEnterRoom" , readyTime);
    }

    public bool IsGameing
    {
        get
        {
            return isGaming;
        }
    }
    public bool isGameOver
    {
        get
        {
            return _isGameOver;
        }
    }
    void StartRun()
    {
        _isGameOver = false;
        isGaming = true;
        // The round lasts GameTimeLen seconds from the moment running starts, not from room entry.
        gameOverTime = Time.time + GameTimeLen;
        int color = 0;
        foreach (var b in players)
        {
            // Colors follow list position, so each of the ten players gets a distinct index from 0
            // to 9, which the HUD uses to pick arrow textures.
            b.color = color;
            if (b.isME || b.isAI)
            {
                Vector2 p = evnMgr.RandomBirthPoint();
                // Each component is random in [-1, 1], so the starting direction is not normalized
                // here.
                var d = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));

                if (b.isME)
                {
                    // The last argument is -1 for the local player and a random value from 0 to 7
                    // for each bot.
                    b.StartRun(p, d, b.roleName, -1);
                }
                else
                {
                    b.StartRun(p, d, b.roleName, Random.Range(0, 8));
                }
            }
            color++;
        }

        cameraFllow.target = MyPlayer;
        AudioMgr.Instance.audioRoll.Play();
    }
    IEnumerator GameOver(bool isTimeOut, float delay, float uidelay = 0)
    {
        if (_isGameOver)
        {
            yield break;
        }
        // Set before the wait, so any GameOver started during the delay exits at once and the
        // result page opens only once per round.
        _isGameOver = true;

        yield return new WaitForSeconds(delay);
        pageGaming.Close();
        pageGameOver.Show(isTimeOut, uidelay);
    }

    public void CloseRoom()
    {
        isGaming = false;
        evnMgr.gameObject.SetActive(false);
        foreach (var player in players)
        {
            // Each player is killed and pooled before the list is cleared, so the next Ready
            // starts from an empty room.
            player.Die(null);
            BackPlayer(player);
        }
        players.Clear();
        Clear();
        pageStart.Open();
        pageGaming.gameObject.SetActive(false);
        pageGameOver.gameObject.SetActive(false);

        Ads.DestoryAds(Ads.AdsType.banner);

        StartCoroutine(ShowAds(0.1f));
    }

    IEnumerator ShowAds(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The finish callback is cleared before the interstitial is requested, 0.1 s after the
        // banner is removed.
        Ads.OnAdsFinished = null;
        Ads.ShowAds(Ads.AdsType.interstitial);
    }
}

/*
 * Drives the in-round HUD: a ready countdown before play, then each fixed step it updates the
 * remaining-time display and alerts, the held-item icon, joystick steering, the top-three board
 * and edge arrows for off-screen players. Show must run before a round begins, since it resets the
 * HUD, builds the per-round alert flags and starts the countdown that reveals the hidden panels.
 * Everything is read from RoomMgr.Instance, and players are addressed by their index in its sorted
 * AllPlayers list.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PageGaming : MonoBehaviour
{
    public Joystick joystick;
    public Texture2D[] arrList;
    public Text[] names;
    public Text[] scores;
    public RawImage[] bgs;
    public Color OtherRankColor;
    public Color MeRankColor;

    public GameObject rankMe;
    public Text meNameText;
    public Text meScoreText;
    public Text meRankText;
    public Text leftTimeText;
    public Text RemaingText;
    public Text timeCutdown;
    public Text killed;
    public GameObject waitRelive;
    public Image waitReliveImgPro;
    public Text waitReliveTextTime;
    public int[] cutTimeList;
    /// <summary>
    /// One flag per cutTimeList entry, so each time alert plays at most once per round; rebuilt in
    /// Show.
    /// </summary>
    bool[] cutTimeFinishList;
    //技能道具
    public GameObject[] itemIcons;
    //其他玩家提示箭头
    public GameObject[] playerArrowRoots;
    /// <summary>
    /// Filled in Start from each arrow root: child 0 holds the arrow image and child 1 the rank
    /// text.
    /// </summary>
    RawImage[] playerArrowImg;
    Text[] playerArrowText;

    uint leftTime;

    public GameObject rankList;
    public GameObject posList;
    public GameObject readyNode;
    public GameObject readyHand;
    public Text readyText;

    private int startLeftVal;
    private float runTime;

    // Use this for initialization
    void Start()
    {
        playerArrowText = new Text[playerArrowRoots.Length];
        playerArrowImg = new RawImage[playerArrowRoots.Length];
        for (int i = 0; i < playerArrowRoots.Length; i++)
        {
            playerArrowImg[i] = playerArrowRoots[i].transform.GetChild(0).GetComponent<RawImage>();
            playerArrowText[i] = playerArrowRoots[i].transform.GetChild(1).GetComponent<Text>();
        }
    }
    private void FixedUpdate()
    {
        var player = RoomMgr.Instance.MyPlayer;
        // Once the local player dies, time, items, steering and the board stop updating.
        if (!RoomMgr.Instance.IsGameing || player.isDead)
        {
            return;
        }
        //剩余时间
        uint _leftTime = (uint)RoomMgr.Instance.getLeftTime;
        // The truncated whole-second value is compared, so the alert logic runs once per second
        // rather than every fixed step.
        if (leftTime != _leftTime)
        {
            // In the last five seconds every second pops the number from zero scale to full over
            // 0.5 s with a clock sound, then hides it.
            if (_leftTime <= 5)
            {
                timeCutdown.gameObject.SetActive(true);
                timeCutdown.text = _leftTime.ToString() + "S";
                AudioMgr.Instance.PlayTimeClock();
                timeCutdown.transform.localScale = Vector3.zero;
                var tween = timeCutdown.transform.DOScale(1, 0.5f);
                tween.SetEase(Ease.OutBack);
                tween.onComplete = () =>
                {
                    timeCutdown.gameObject.SetActive(false);
                };
            }
            else
            {
                // Entries are checked in array order and the break allows only one alert per
                // changed second; with cutTimeList {60, 30}, the first entry fires when 60 is
                // reached and the second when 30 is reached.
                for (int i = 0; i < cutTimeList.Length; i++)
                {
                    if (!cutTimeFinishList[i] && _leftTime <= cutTimeList[i])
                    {
                        cutTimeFinishList[i] = true;
                        RemaingText.gameObject.SetActive(true);
                        timeCutdown.gameObject.SetActive(true);
                        timeCutdown.text = _leftTime.ToString() + "S";
                        var tween = timeCutdown.transform.DOScale(1, 2f);
                        tween.onComplete = () =>
                        {
                            RemaingText.gameObject.SetActive(false);
                            timeCutdown.gameObject.SetActive(false);
                        };
                        AudioMgr.Instance.PlayTimeTips();
                        break;
                    }
                }
            }
            // Minutes and seconds, two digits each: 125 seconds shows "02:05".
            leftTimeText.text = string.Format("{0:D2}:{1:D2}", _leftTime / 60, _leftTime % 60);
            leftTime = _leftTime;
        }


        //更新技能道具
        for (int i = 0; i < itemIcons.Length; i++)
        {
            if (RoomMgr.Instance.MyPlayer.items.Count > 0)
            {
                // Only the icon whose index equals the first held item is shown; an empty item
                // list hides them all.
                itemIcons[i].SetActive(RoomMgr.Instance.MyPlayer.items[0] == i);
            }
            else
            {
                itemIcons[i].SetActive(false);
            }
        }

        var dir = joystick.Direction;
        // The stick direction is pushed to the local player on every fixed step the round is live.
        RoomMgr.Instance.MyPlayer.SetDir(dir);
        UpdateRank();
        killed.text = "x" + RoomMgr.Instance.MyPlayer.killedNum;
    }

    void ShowReadyNode()
    {
        readyNode.SetActive(true);
        // -1 never equals a real countdown digit, so the first call always plays the clock sound.
        startLeftVal = -1;
        UpdateReadyTime();
        // Polls every 0.02 s after a 0.2 s pause, so the digit changes close to each whole second.
        InvokeRepeating("UpdateReadyTime", 0.2f, 0.02f);
    }

    void UpdateReadyTime()
    {
        float t = runTime - Time.time;
        // Under 0.1 s left, the countdown ends: the polling stops and the board, position list and
        // timer appear along with a banner ad.
        if (t < 0.1f)
        {
            CancelInvoke("UpdateReadyTime");
            readyNode.SetActive(false);

            rankList.SetActive(true);
            posList.SetActive(true);
            leftTimeText.transform.parent.gameObject.SetActive(true);
            Ads.ShowAds(Ads.AdsType.banner);
            return;
        }
        // Rounds up to the digit shown: 2.5 s left shows 3 and 0.5 s shows 1; the clock plays only
        // when the digit changes.
        int leftVal = (int)(Mathf.Floor(t) + 1);
        if (startLeftVal != leftVal)
        {
            startLeftVal = leftVal;
            AudioMgr.Instance.PlayTimeClock();
        }
        readyText.text = startLeftVal + "";
    }
    public void Show(float _runTime)
    {
        // Taking off 1 ms keeps a start exactly three seconds ahead showing 3 rather than 4: t
        // begins at 2.999, so Floor gives 2 and 2 + 1 = 3.
        runTime = _runTime - 0.001f;
        this.gameObject.SetActive(true);
        rankList.SetActive(false);
        posList.SetActive(false);
        timeCutdown.gameObject.SetActive(false);
        joystick.background.gameObject.SetActive(true);
        joystick.Reset();
        leftTimeText.text = "00:00";
        killed.text = "x0";
        leftTimeText.transform.parent.gameObject.SetActive(false);

        waitRelive.SetActive(false);

        for (int i = 0; i < itemIcons.Length; i++)
        {
            itemIcons[i].SetActive(false);
        }

        // A new array starts all false, so every cutTimeList alert is armed again for the new
        // round.
        cutTimeFinishList = new bool[cutTimeList.Length];
        for (int i = 0; i < cutTimeFinishList.Length; i++)
        {
            cutTimeFinishList[i] = false;
        }
        ShowReadyNode();

        AudioMgr.Instance.PlayBgm();
    }

    public void Close()
    {
        waitRelive.SetActive(false);
        // Calls the joystick's pointer-up handler with no event so it is released as the page
        // closes.
        joystick.OnPointerUp(null);
        this.gameObject.SetActive(false);
    }
    void UpdateRank()
    {
        var players = RoomMgr.Instance.AllPlayers;
        // Assumes AllPlayers holds at least three players; a player with an empty name shows a
        // blank score.
        for (int i = 0; i < 3; i++)
        {
            names[i].text = players[i].roleName;
            if (string.IsNullOrEmpty(players[i].roleName))
            {
                scores[i].text = string.Empty;
            }
            else
            {
                scores[i].text = string.Format("{0}", (int)players[i].score);
            }
            // rankIdx is 1-based, so row i is the local player when rankIdx equals i + 1; that row
            // is highlighted and 10 units wider.
            if (RoomMgr.Instance.MyPlayer.rankIdx == i + 1)
            {
                bgs[i].color = MeRankColor;
                bgs[i].GetComponent<RectTransform>().sizeDelta = new Vector2(210, 29);
            }
            else
            {
                bgs[i].color = OtherRankColor;
                bgs[i].GetComponent<RectTransform>().sizeDelta = new Vector2(200, 29);
            }
        }

        //更新排名
        if (RoomMgr.Instance.MyPlayer.rankIdx <= 3)
        {
            rankMe.SetActive(false);
        }
        else
        {
            rankMe.SetActive(true);
            meRankText.text = RoomMgr.Instance.MyPlayer.rankIdx + "";
            meNameText.text = RoomMgr.Instance.MyPlayer.roleName;
            meScoreText.text = string.Format("{0}", (int)RoomMgr.Instance.MyPlayer.score);
        }

        // Arrow roots are indexed like AllPlayers, so there must be at least as many roots, and
        // arrList must cover every player's color.
        for (int i = 0; i < players.Count; i++)
        {
            var p = players[i];
            if (p.isDead)
            {
                playerArrowRoots[i].SetActive(false);
                continue;
            }
            Vector2 pos = Camera.main.WorldToScreenPoint(p.transform.position);
            // Only players whose screen point lies outside the screen get an arrow.
            if (pos.x < 0 || pos.x > Screen.width || pos.y < 0 || pos.y > Screen.height)
            {
                // Each coordinate past an edge is clamped to 50 pixels inside it, keeping the
                // arrow fully visible near that edge.
                Vector2 newPos = pos;
                if (newPos.x < 0)
                {
                    newPos.x = 50;
                }
                if (newPos.x > Screen.width)
                {
                    newPos.x = Screen.width - 50;
                }
                if (newPos.y < 0)
                {
                    newPos.y = 50;
                }
                if (newPos.y > Screen.height)
                {
                    newPos.y = Screen.height - 50;
                }
                playerArrowRoots[i].SetActive(true);
                playerArrowRoots[i].transform.position = newPos;
                // The arrow turns from up toward the true screen point: a player at (-200, 300)
                // clamps to (50, 300), giving dir (-250, 0) and a +90 degree turn, so it points
                // left.
                var dir = pos - newPos;
                playerArrowImg[i].transform.rotation = Quaternion.AngleAxis(Vector2.SignedAngle(Vector2.up, dir), Vector3.forward);
                playerArrowText[i].text = p.rankIdx.ToString();
                playerArrowImg[i].texture = arrList[p.color];
            }
            else
            {
                playerArrowRoots[i].SetActive(false);
            }


        }

    }

    public void UseSkill()
    {
        // Using an item needs the player to be running and to hold at least one; the first held
        // item is used.
        if (!RoomMgr.Instance.MyPlayer.IsRun || RoomMgr.Instance.MyPlayer.items.Count == 0)
        {
            return;
        }
        RoomMgr.Instance.MyPlayer.UseItem(RoomMgr.Instance.MyPlayer.items[0]);
    }
}

/*
 * Shows the end-of-round panel: Show activates it, then a coroutine waits, slides the panel in,
 * and fills either a fail view with the full ranking or a win view. The row widgets are looked up
 * once from RankList's children and reused on every later showing.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PageGameOver : MonoBehaviour
{
    public Transform RankList;
    public Text title;
    public Transform root;
    public Color MeRankColor;
    public Color OtherRankColor;
    public GameObject failRoot;
    public GameObject winRoot;

    public int RequestStoreReviewGameTimesCount;
    List<Text> names = new List<Text>();
    List<Text> scores = new List<Text>();
    List<RawImage> bgs = new List<RawImage>();
    Vector3 oldPos;
    bool inited;
    // Use this for initialization
    void Start()
    {
        Init();
    }
    /// <summary>
    /// Show also calls this, because Show can run on an inactive object whose Start has not run
    /// yet; the inited flag stops the row lists being filled twice.
    /// </summary>
    private void Init()
    {
        if (inited)
        {
            return;
        }
        for (int i = 0; i < RankList.childCount; i++)
        {
            // Each ranking row must have children named "name", "score" and "bk", and row i is
            // later paired with AllPlayers[i].
            names.Add(RankList.GetChild(i).Find("name").GetComponent<Text>());
            scores.Add(RankList.GetChild(i).Find("score").GetComponent<Text>());
            bgs.Add(RankList.GetChild(i).Find("bk").GetComponent<RawImage>());
        }

        // Captured once, so every slide-in returns the panel to its first resting spot rather than
        // a spot left by an earlier tween.
        oldPos = root.localPosition;
        inited = true;
    }
    public void Show(bool isTimeOut, float delay)
    {
        // An already active page means a result is on screen, so a second end-of-game call is
        // ignored.
        if (this.gameObject.activeSelf)
        {
            return;
        }
        Init();
        this.gameObject.SetActive(true);
        root.gameObject.SetActive(false);
        StartCoroutine(ShowUI(isTimeOut, delay));
    }

    IEnumerator ShowUI(bool isTimeOut, float delay)
    {
        yield return new WaitForSeconds(delay);

        root.gameObject.SetActive(true);
        // Starts 300 units above the rest spot and drops back in 0.2 s; OutBack overshoots
        // slightly before settling.
        root.localPosition = new Vector3(oldPos.x, oldPos.y + 300, oldPos.z);
        root.DOLocalMoveY(oldPos.y, 0.2f)
            .SetEase(Ease.OutBack);

        if (NeedRequestStoreReview())
        {
            RequestStoreReview();
        }

        Ads.DestoryAds(Ads.AdsType.banner);

        // Not ranked first counts as a loss, and a time-out always counts as a loss even for the
        // leader.
        if (isTimeOut || RoomMgr.Instance.MyPlayer.rankIdx != 1)
        {
            if (isTimeOut)
            {
                title.text = "TIME OUT";
            }
            else
            {
                title.text = "GAME OVER";
            }

            failRoot.SetActive(true);
            winRoot.SetActive(false);
            // A forced rank update re-sorts AllPlayers right now instead of waiting for the
            // one-second throttle, so the rows below show the final order.
            RoomMgr.Instance.UpdateRank(0f, true);
            var players = RoomMgr.Instance.AllPlayers;
            // RankList needs at least as many rows as there are players, since rows are indexed by
            // the player's sorted position.
            for (int i = 0; i < players.Count; i++)
            {
                names[i].text = players[i].roleName;
                scores[i].text = string.Format("{0}", (int)players[i].score);
                if (players[i].isME)
                {
                    bgs[i].color = MeRankColor;
                }
                else
                {
                    bgs[i].color = OtherRankColor;
                }
            }
            yield break;
        }
        else
        {
            failRoot.SetActive(false);
            winRoot.SetActive(true);
        }
    }

    /// <summary>
    /// True only on iPhone builds after at least RequestStoreReviewGameTimesCount rounds with no
    /// review counted yet; with a threshold of 3, gameTimes 3 and storeReviewTimes 0 gives true.
    /// </summary>
    private bool NeedRequestStoreReview()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (DataModel.Instance.gameTimes >= RequestStoreReviewGameTimesCount &&
                DataModel.Instance.storeReviewTimes <= 0)
            {
                return true;
            }
        }

        return false;
    }

    void RequestStoreReview()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }
    }
}

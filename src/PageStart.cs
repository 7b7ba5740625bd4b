/*
 * Drives the start page. Start scales the background, subscribes OnCenter to the scroll
 * controller's SelectIndex and applies the saved settings. Each time an actor is centred, OnCenter
 * shows that actor's model and dialogue, then shows either the select button (unlocked) or a
 * reward-video button with watched and needed counts. Once enough videos are watched, the same
 * button unlocks the actor. Other handlers read and write the name, skin, vibration and audio
 * flags on DataModel, and switch between the Main and Match panels and the shop camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PageStart : MonoBehaviour
{
    public GameObject ShopCamera;
    public RectTransform bk;
    public GameObject[] actorList;
    public ScrollRectController scrollRectController;
    public ScrollRectCenterProxy scrollRectCenterProxy;

    public Button start_Btn;
    public Button ads_Btn;
    public Button select_Btn;

    public Button btn_privacy;
    public Button btn_vibrate;
    public Button btn_voice;

    public GameObject btn_openTalk;
    public GameObject btn_closeTalk;
    public GameObject talkImage;
    public Text talkerName;
    public Text talkText;
    public InputField input;
    public Animator inputErrAnim;
    public Material gray;
    public static Material StaticGrayShader;
    public RectTransform buttonLeft;
    public RectTransform buttonRight;
    public Text btn_ads_curNum_text;
    public Text btn_ads_needNum_text;
    public Color canUnlockColor;

    public GameObject Main;
    public GameObject Match;
    public Text MatchText;
    public Text TipText;
    public string[] tips;
    public string fb_url;
    public string privacy_url;

    public Slider attSlider;
    public Slider wanDeathSlider;
    public Slider obSlider;
    public Text attSliderValue;
    public Text wanDeathSliderValue;
    public Text obSliderValue;

    void Start()
    {
        // proportion_y works out to the reciprocal of proportion_x, so the larger one is always at
        // least 1. Example: a 1080x1920 background on a 1080x2400 screen gives proportion_x
        // 0.45/0.5625 = 0.8 and proportion_y 1.25, so the background is scaled by 1.25.
        float size_x = bk.sizeDelta.x / bk.sizeDelta.y;
        float screenRatio = (float)Screen.width / Screen.height;
        float proportion_x = screenRatio / size_x;
        float size_y = bk.sizeDelta.y / bk.sizeDelta.x;
        float screenRatio_y = (float)Screen.height / Screen.width;
        float proportion_y = screenRatio_y / size_y;
        float proportion = proportion_x > proportion_y ? proportion_x : proportion_y;
        bk.localScale = Vector3.one * proportion;

        scrollRectController.SelectIndex += OnCenter;

        // Stored statically so each ScrollItem can gray out locked entries without holding a
        // reference to this page.
        StaticGrayShader = gray;

        UpdateSetting();
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
        Main.SetActive(true);
        Match.SetActive(false);

        Ads.RequestAds(Ads.AdsType.interstitial);
        Ads.RequestAds(Ads.AdsType.rewardVideo);
        AudioMgr.Instance.PlayBgm();
    }

    private int lastSelectedUnlocked;
    /// <summary>
    /// Stays -1 until the first OnCenter call, which is how OnEnable knows the saved skin still
    /// needs centring.
    /// </summary>
    private int curSelected = -1;
    private void OnEnable()
    {
        inputErrAnim.enabled = false;
        input.text = DataModel.Instance.curName;
        if (curSelected < 0)
        {
            // The wait lets Start subscribe OnCenter to SelectIndex first, since OnEnable runs
            // before Start on the first activation.
            StartCoroutine(UpdateCenterIdx());
        }
    }

    public void SelectSkin()
    {
        DataModel.Instance.curSkinId = curSelected;
    }

    private IEnumerator UpdateCenterIdx()
    {
        yield return new WaitForSeconds(0.1f);
        // This only broadcasts the index to SelectIndex subscribers, this page and each ScrollItem
        // included; it does not move the scroll content.
        scrollRectController.OnCenter(DataModel.Instance.curSkinId);
    }

    public void OnCenter(int idx)
    {
        // The range check covers the first call, when curSelected is still -1; idx itself must be
        // a valid index into actorList.
        if (curSelected >= 0 && curSelected < actorList.Length)
        {
            actorList[curSelected].SetActive(false);
        }
        curSelected = idx;
        actorList[curSelected].SetActive(true);
        ShowTalk();

        PlayUnlock();
        UpdateUI();
    }

    private void UpdateUI()
    {
        if (DataModel.Instance.isCarUnlock(curSelected))
        {
            lastSelectedUnlocked = curSelected;
            select_Btn.gameObject.SetActive(true);
            ads_Btn.gameObject.SetActive(false);
        }
        else
        {
            select_Btn.gameObject.SetActive(false);
            ads_Btn.gameObject.SetActive(true);
            var curNum = DataModel.Instance.WatchVideoCount(curSelected);
            var needNum = DataModel.Instance.GetActorCfg(curSelected).ads;
            btn_ads_curNum_text.text = curNum.ToString();
            btn_ads_needNum_text.text = needNum.ToString();
            // Example: with 3 videos needed, a count of 2 shows white and 3 shows canUnlockColor,
            // matching the test in OnBtn_Ads that makes the next press unlock instead of playing a
            // video.
            if (curNum >= needNum)
            {
                btn_ads_curNum_text.color = canUnlockColor;
            }
            else
            {
                btn_ads_curNum_text.color = Color.white;
            }
        }
    }

    public void SelectIdxForward()
    {
        // Stops at the first item; SelectIdxBehind has no matching check because OnSetItemCenter
        // ignores indexes at or past the child count.
        if (curSelected == 0) { return; }
        scrollRectCenterProxy.SetUpdateItemCenter(curSelected - 1);
    }
    public void SelectIdxBehind()
    {
        scrollRectCenterProxy.SetUpdateItemCenter(curSelected + 1);
    }

    public void ShowTalk()
    {
        var actorCfg = DataModel.Instance.GetActorCfg(curSelected);
        talkerName.text = actorCfg.name;
        talkText.text = actorCfg.talk;
        talkImage.SetActive(true);
        btn_openTalk.SetActive(false);
        btn_closeTalk.SetActive(true);
    }

    public void CloseTalk()
    {
        talkImage.SetActive(false);
        btn_openTalk.SetActive(true);
        btn_closeTalk.SetActive(false);
    }

    public void StartGame()
    {
        // Trim rejects names made only of spaces, though the untrimmed text is what gets saved.
        if (String.IsNullOrEmpty(input.text.Trim()))
        {
            input.gameObject.SetActive(false);
            input.gameObject.SetActive(true);
            inputErrAnim.enabled = true;
            return;
        }
        DataModel.Instance.curName = input.text;
        RoomMgr.Instance.Ready(0);
    }
    /// <summary>
    /// Unlocks the centred actor once enough reward videos are watched; otherwise shows one.
    /// </summary>
    public void OnBtn_Ads()
    {
        if (DataModel.Instance.WatchVideoCount(curSelected) >= DataModel.Instance.GetActorCfg(curSelected).ads)
        {
            DataModel.Instance.UnlockCar(curSelected);
            // Re-centring the same index raises SelectIndex again, so UpdateUI swaps in the select
            // button and each ScrollItem drops its gray material and lock icon.
            scrollRectController.OnCenter(curSelected);
            return;
        }
        // Assignment replaces any earlier callback, so only this page handles the video it
        // requested.
        Ads.OnAdsFinished = OnAdsFinish;
        Ads.ShowAds(Ads.AdsType.rewardVideo);
    }

    private void OnAdsFinish(Ads.AdsType _type, string argType = null, double argAmount = 0)
    {
        if (_type == Ads.AdsType.rewardVideo)
        {
            // A non-null reward type counts as a completed video; null is treated as skipped and
            // adds nothing.
            if (argType != null)
            {
                DataModel.Instance.WatchVideo(curSelected); 
                // Invoke finds the method by its name string, so that string must match UpdateUI
                // exactly.
                Invoke("UpdateUI",0.1f);
            }
            else //skip
            {
                Invoke("UpdateUI",0.1f);
            }
        }
    }

    private void PlayUnlock()
    {
        AudioMgr.Instance.PlayUnlock();
    }

    public void OpenFB()
    {
        Application.OpenURL(fb_url);
    }

    public void UpdateSetting()
    {
        // Child 2 of each settings button is shown only when its option is off, and child 1 holds
        // the On/Off label.
        if (DataModel.Instance.isVibrateOn)
        {
            btn_vibrate.transform.GetChild(2).gameObject.SetActive(false);
            btn_vibrate.transform.GetChild(1).GetComponent<Text>().text = "Vibrations\nOn";
        }
        else
        {
            btn_vibrate.transform.GetChild(2).gameObject.SetActive(true);
            btn_vibrate.transform.GetChild(1).GetComponent<Text>().text = "Vibrations\nOff";
        }

        if (DataModel.Instance.isAudioOn)
        {
            btn_voice.transform.GetChild(2).gameObject.SetActive(false);
            btn_voice.transform.GetChild(1).GetComponent<Text>().text = "Audio\nOn";
            AudioMgr.Instance.On();
        }
        else
        {
            btn_voice.transform.GetChild(2).gameObject.SetActive(true);
            btn_voice.transform.GetChild(1).GetComponent<Text>().text = "Audio\nOff";
            AudioMgr.Instance.Off();
        }
    }
    public void OnBtn_Privacy()
    {
        Application.OpenURL(privacy_url);
    }
    public void OnBtn_Vibrate()
    {
        DataModel.Instance.isVibrateOn = !DataModel.Instance.isVibrateOn;
        UpdateSetting();
    }

    public void OnBtn_Voicce()
    {
        DataModel.Instance.isAudioOn = !DataModel.Instance.isAudioOn;
        UpdateSetting();
    }

    public void StartMatch()
    {
        Main.SetActive(false);
        Match.SetActive(true);
        MatchText.text = "Loading ...";
    }

    public void OpenShop()
    {
        ShopCamera.SetActive(true);
    }

    public void CloseShop()
    {
        ShopCamera.SetActive(false);
    }
}

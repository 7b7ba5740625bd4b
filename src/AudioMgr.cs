/*
 * Plays the game's sounds from three sources. Awake publishes the component in the static
 * Instance, so callers reach it only after Awake has run. Music loops on its own source, and every
 * effect is a one-shot on the shared effect source, so effects can overlap. On and Off mute or
 * unmute all three sources together without stopping them.
 */
using UnityEngine;

/// <summary>
/// Plays the music and the sound effects. Instance is set in Awake.
/// </summary>
public class AudioMgr : MonoBehaviour
{
    public static AudioMgr Instance;

    public AudioSource audioBgm;        //背景音乐
    public AudioSource audioRoll;       //滚动声
    public AudioSource audioEffect;     //音效

    public AudioClip bgm;
    public AudioClip laugh;
    public AudioClip eatItem;
    public AudioClip useItem;
    public AudioClip eatSnowMan;
    public AudioClip duang;
    public AudioClip timeClock;
    public AudioClip timeTips;
    public AudioClip unlock;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Keeps the music going when it already plays.
    /// </summary>
    public void PlayBgm()
    {
        // The early return keeps a repeated call from restarting the track, since Play on a source
        // that is already playing starts it again from the beginning.
        if (audioBgm.isPlaying)
        {
            return;
        }
        audioBgm.clip = bgm;
        audioBgm.loop = true;
        audioBgm.Play();
    }

    public void PlayLaugh() { audioEffect.PlayOneShot(laugh); }
    public void PlayEatItem() { audioEffect.PlayOneShot(eatItem); }
    public void PlayUseItem() { audioEffect.PlayOneShot(useItem); }
    public void PlayEatSnowMan() { audioEffect.PlayOneShot(eatSnowMan); }
    public void PlayDuang() { audioEffect.PlayOneShot(duang); }
    public void PlayTimeClock() { audioEffect.PlayOneShot(timeClock); }
    public void PlayTimeTips() { audioEffect.PlayOneShot(timeTips); }
    public void PlayUnlock() { audioEffect.PlayOneShot(unlock); }

    public void On()
    {
        SetMute(false);
    }

    public void Off()
    {
        SetMute(true);
    }

    void SetMute(bool mute)
    {
        audioBgm.mute = mute;
        audioRoll.mute = mute;
        audioEffect.mute = mute;
    }
}

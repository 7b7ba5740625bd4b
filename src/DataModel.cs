/*
 * Holds the game's saved state and its config tables. The Instance getter builds the singleton on
 * first use, and the constructor then reads both resource files once. The settings properties read
 * or write PlayerPrefs on every get and set, so nothing is cached and a written value is seen at
 * once. Video counts and unlock flags are stored per actor id under the keys "video" + id and
 * "unlock" + id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActorCfg
{
    public string name;
    public string talk;
    public int coin;
    //解锁需要看的视频数
    public int ads;
}

public class UserCfg
{
    public string name;
}

/// <summary>
/// Saved settings and progress, read from PlayerPrefs each time, and the configs from the text
/// files in Resources: actors ("name|talk|coin|ads" a line) and users (a bot name a line).
/// </summary>
public class DataModel
{
    static DataModel inst;
    public static DataModel Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new DataModel();
            }
            return inst;
        }
    }

    List<ActorCfg> actors = new List<ActorCfg>();
    public List<UserCfg> allUsers = new List<UserCfg>();

    DataModel()
    {
        foreach (var line in Lines("actors"))
        {
            var cols = line.Split('|');
            // Each line needs four fields, with coin and ads as integers; a short line throws
            // IndexOutOfRangeException and a non-number throws FormatException, which aborts the
            // constructor. For example, "A|hi|100|3" gives coin 100 and ads 3.
            actors.Add(new ActorCfg { name = cols[0], talk = cols[1], coin = int.Parse(cols[2]), ads = int.Parse(cols[3]) });
        }
        foreach (var line in Lines("users"))
        {
            allUsers.Add(new UserCfg { name = line });
        }
    }

    static List<string> Lines(string resource)
    {
        var lines = new List<string>();
        // Trimming also removes the '\r' left by Windows line ends, and blank lines are skipped. A
        // missing resource makes Resources.Load return null, so .text throws.
        foreach (var line in Resources.Load<TextAsset>(resource).text.Split('\n'))
        {
            if (line.Trim().Length > 0)
            {
                lines.Add(line.Trim());
            }
        }
        return lines;
    }

    public string curName
    {
        get { return PlayerPrefs.GetString("curName", ""); }
        set { PlayerPrefs.SetString("curName", value); }
    }

    public int curSkinId
    {
        get { return PlayerPrefs.GetInt("curSkinId", 0); }
        set { PlayerPrefs.SetInt("curSkinId", value); }
    }

    public int gameTimes
    {
        get { return PlayerPrefs.GetInt("gameTimes", 0); }
        set { PlayerPrefs.SetInt("gameTimes", value); }
    }

    public int storeReviewTimes
    {
        get { return PlayerPrefs.GetInt("storeReviewTimes", 0); }
        set { PlayerPrefs.SetInt("storeReviewTimes", value); }
    }

    public bool isVibrateOn
    {
        get { return PlayerPrefs.GetInt("isVibrateOn", 1) == 1; }
        set { PlayerPrefs.SetInt("isVibrateOn", value ? 1 : 0); }
    }

    public bool isAudioOn
    {
        get { return PlayerPrefs.GetInt("isAudioOn", 1) == 1; }
        set { PlayerPrefs.SetInt("isAudioOn", value ? 1 : 0); }
    }

    public ActorCfg GetActorCfg(int id)
    {
        return actors[id];
    }

    public void WatchVideo(int id)
    {
        PlayerPrefs.SetInt("video" + id, WatchVideoCount(id) + 1);
    }

    public int WatchVideoCount(int id)
    {
        return PlayerPrefs.GetInt("video" + id, 0);
    }

    /// <summary>
    /// Actors that need no videos are always unlocked.
    /// </summary>
    public bool isCarUnlock(int id)
    {
        // With ads 0 the actor counts as unlocked without any saved entry. With ads 3 it stays
        // locked until UnlockCar writes 1, whatever WatchVideoCount reaches, because nothing here
        // compares the count with ads.
        return GetActorCfg(id).ads <= 0 || PlayerPrefs.GetInt("unlock" + id, 0) == 1;
    }

    public void UnlockCar(int id)
    {
        PlayerPrefs.SetInt("unlock" + id, 1);
    }
}

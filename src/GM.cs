using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;

/// <summary>
/// Game manager: the save data and the outside services (ads, analytics, leaderboards, sharing).
/// </summary>
public class GM : MonoBehaviour
{
    public static GM inst;

    public enum GooglePlayLeaderboardType
    {
        Campaign,
        Daily
    }

    const string BoardCampaign = "leaderboard_campaign";
    const string BoardDaily = "leaderboard_daily";

    /// <summary>Rate-us shows on every this many campaign holes, from hole rateUsFirstHole on.</summary>
    public int rateUsEvery = 10;
    public int rateUsFirstHole = 10;

    public SaveData saveData;

    bool savePending;

    public static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, "save.json"); }
    }

    void Awake()
    {
        inst = this;
        LoadGame();
    }

    void LoadGame()
    {
        saveData = null;
        string path = SavePath;
        if (File.Exists(path))
        {
            try
            {
                saveData = JsonUtility.FromJson<SaveData>(File.ReadAllText(path));
            }
            catch (Exception e)
            {
                Debug.LogError("Save file unreadable, starting a new one: " + e.Message);
            }
        }
        if (saveData == null)
        {
            saveData = new SaveData();
            Debug.Log("New player");
        }
        saveData.lastSkipTime = DateTime.FromBinary(saveData.serialisedLastSkipTime);
        saveData.RefreshDaily(DateTime.Today);
    }

    /// <summary>
    /// Writes the save now, or at the end of this frame so that several saves in a frame write
    /// once. There is no cloud save service here, so cloud saves go to the same file.
    /// </summary>
    public void SaveGame(bool writeNow = false, bool cloud = false)
    {
        if (writeNow)
            WriteSave();
        else
            savePending = true;
    }

    void LateUpdate()
    {
        if (savePending)
            WriteSave();
    }

    void OnDestroy()
    {
        if (savePending)
            WriteSave();
    }

    void WriteSave()
    {
        savePending = false;
        saveData.serialisedLastSkipTime = saveData.lastSkipTime.ToBinary();
        string path = SavePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, JsonUtility.ToJson(saveData, true));
    }

    public void LogAnalytics(string eventName, Dictionary<string, object> data)
    {
        Analytics.CustomEvent(eventName, data);
    }

    #region Currencies

    public void AddUndo(int amount)
    {
        saveData.undoes += amount;
    }

    public void AddHints(int amount)
    {
        saveData.hints += amount;
    }

    #endregion

    #region Ads

    public bool IsAdAvailable()
    {
        return Advertisement.IsReady();
    }

    /// <summary>Shows a rewarded ad; the callback gets true only when it was watched to the end.</summary>
    public void PlayAd(Action<bool> callback)
    {
        if (!Advertisement.IsReady())
        {
            callback(false);
            return;
        }
        Advertisement.Show(new ShowOptions { resultCallback = r => callback(r == ShowResult.Finished) });
    }

    #endregion

    #region Leaderboards

    static string BoardId(GooglePlayLeaderboardType type)
    {
        return type == GooglePlayLeaderboardType.Daily ? BoardDaily : BoardCampaign;
    }

    /// <summary>Runs the action once the local player is signed in.</summary>
    void SignedIn(Action action)
    {
        if (Social.localUser.authenticated)
        {
            action();
            return;
        }
        Social.localUser.Authenticate(ok =>
        {
            if (ok) action();
            else Debug.LogWarning("Sign-in failed");
        });
    }

    public void ReportScore(GooglePlayLeaderboardType type, long score)
    {
        SignedIn(() => Social.ReportScore(score, BoardId(type), ok =>
        {
            if (!ok) Debug.LogWarning("Score not reported to " + BoardId(type));
        }));
    }

    public void LoadScores(GooglePlayLeaderboardType type, Action<IScore[]> callback)
    {
        SignedIn(() => Social.LoadScores(BoardId(type), callback));
    }

    public void TryOpenGoogleLeaderboards(GooglePlayLeaderboardType type)
    {
        LogAnalytics("Open_Leaderboard", new Dictionary<string, object> { { "Type", type.ToString() } });
        SignedIn(Social.ShowLeaderboardUI);
    }

    public void TryOpenGoogleAchievements()
    {
        SignedIn(Social.ShowAchievementsUI);
    }

    #endregion

    /// <summary>
    /// Rate-us is due on every rateUsEvery-th campaign hole from rateUsFirstHole, once per hole.
    /// </summary>
    public bool ShouldWeShowRateUs()
    {
        if (LM.inst.currentGameType != GameType.Campaign)
            return false;
        int h = LM.inst.currentHole.hole;
        if (h < rateUsFirstHole || (h - rateUsFirstHole) % rateUsEvery != 0 || saveData.rateUsHole == h)
            return false;
        saveData.rateUsHole = h;
        SaveGame();
        return true;
    }

    public void ShareScreenshot(string text, string path)
    {
        LogAnalytics("Share", new Dictionary<string, object> { { "Hole", saveData.hole } });
        new NativeShare().AddFile(path).SetText(text).Share();
    }
}

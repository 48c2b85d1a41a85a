using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's progress, written as JSON by GM. A new instance holds a new player's values.
/// </summary>
[Serializable]
public class SaveData
{
    public int hole = 1;
    public int hints = 5;
    public int undoes = 10;
    public int hintCount;
    public bool hasUnlimited;
    public bool usedUndo;
    public bool usedHint;
    public bool usedSkip;
    public bool showIntro = true;
    public int showGamesCount;

    public bool dailyComplete;
    public int dailyBonusHintsToAward;
    public int highestDailyStreak;
    /// <summary>The last day the daily was won, "yyyy-MM-dd"; empty when never.</summary>
    public string lastDailyWin = "";
    /// <summary>Days in a row won up to lastDailyWin.</summary>
    public int dailyStreak;

    public int adCountUndo;
    public int adCountHint;
    public int adCountSkip;
    [NonSerialized] public DateTime lastSkipTime;
    public long serialisedLastSkipTime;

    /// <summary>The campaign hole rate-us was last shown on, so it never shows twice for a hole.</summary>
    public int rateUsHole;

    const string DayFormat = "yyyy-MM-dd";

    static string Day(DateTime d)
    {
        return d.ToString(DayFormat, CultureInfo.InvariantCulture);
    }

    /// <summary>Days since the last daily win, or -1 when there is none.</summary>
    int DaysSinceWin(DateTime today)
    {
        DateTime last;
        if (string.IsNullOrEmpty(lastDailyWin) || !DateTime.TryParseExact(lastDailyWin, DayFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out last))
            return -1;
        return (today.Date - last.Date).Days;
    }

    public int GetCurrentDailyStreak()
    {
        return GetCurrentDailyStreak(DateTime.Today);
    }

    /// <summary>The streak still counts while its last win is today or yesterday; a missed day ends it.</summary>
    public int GetCurrentDailyStreak(DateTime today)
    {
        int days = DaysSinceWin(today);
        return days == 0 || days == 1 ? dailyStreak : 0;
    }

    /// <summary>Records today's daily as won: the streak goes on from yesterday or starts again at 1.</summary>
    public void WinDaily(DateTime today)
    {
        int days = DaysSinceWin(today);
        dailyComplete = true;
        if (days == 0)
            return; // today is already counted
        dailyStreak = days == 1 ? dailyStreak + 1 : 1;
        lastDailyWin = Day(today);
        highestDailyStreak = Mathf.Max(highestDailyStreak, dailyStreak);
        dailyBonusHintsToAward = Mathf.Clamp(dailyStreak, 1, 5);
    }

    /// <summary>A new day opens a new daily.</summary>
    public void RefreshDaily(DateTime today)
    {
        if (dailyComplete && lastDailyWin != Day(today))
            dailyComplete = false;
    }
}

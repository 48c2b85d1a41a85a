/*
 * Checks the daily challenge both through SaveData directly and through the running game. It
 * covers how wins on given dates build and break the streak, and that the seed depends only on the
 * date. It also covers which panel opens when switching game type, and how a daily win's bonus
 * hints pass to the next campaign win. Saves are seeded through Game.Start's edit hook, so the
 * last win can be set to yesterday.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

/// <summary>The daily challenge: streak, seed, switching and winning.</summary>
public class DailyTests
{
    /// <summary>
    /// Formatted with the invariant culture as year-month-day, the form these tests write into
    /// lastDailyWin.
    /// </summary>
    static string Yesterday => DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    /// <summary>
    /// Opens settings and taps the campaign/daily toggle, then waits with Host.Idle before anything
    /// is checked.
    /// </summary>
    static void SwitchGameType()
    {
        Game.Click("Panel_Settings.OnClicked_Settings");
        Game.Click("Panel_Settings.OnClicked_CampaignDaily");
        Host.Idle();
    }

    [Fact]
    public void TheStreakCountsDaysInARowAndEndsOnAMissedDay()
    {
        DateTime d = new DateTime(2026, 3, 1);
        SaveData s = new SaveData();
        s.WinDaily(d);
        // A second win on the same day does not add to the streak, which stays at 1.
        s.WinDaily(d);
        Assert.Equal(1, s.GetCurrentDailyStreak(d));
        s.WinDaily(d.AddDays(1));
        Assert.Equal(2, s.GetCurrentDailyStreak(d.AddDays(2)));
        // The last win was on d+1. On d+2 the streak still counts it, but by d+3 a day was missed
        // and it reads 0.
        Assert.Equal(0, s.GetCurrentDailyStreak(d.AddDays(3)));
        s.RefreshDaily(d.AddDays(3));
        Assert.False(s.dailyComplete);
        s.WinDaily(d.AddDays(3));
        Assert.Equal(1, s.GetCurrentDailyStreak(d.AddDays(3)));
        Assert.Equal(2, s.highestDailyStreak);
        // The streak restarts at 1 while highestDailyStreak keeps 2. The bonus hints to award
        // equal the new streak, 1, just as a streak of 3 gives 3 in the last test.
        Assert.Equal(1, s.dailyBonusHintsToAward);
    }

    [Fact]
    public void TheDailySeedHoldsAllDayAndChangesTheNext()
    {
        DateTime d = new DateTime(2026, 12, 14);
        Assert.Equal(LM.DailySeed(d), LM.DailySeed(d.AddHours(23.9)));
        Assert.NotEqual(LM.DailySeed(d), LM.DailySeed(d.AddDays(1)));
    }

    [Fact]
    public void SwitchingBuildsTheDailyAndOpensTheRightPanel()
    {
        Game.Start(6);
        SwitchGameType();
        Assert.Equal(GameType.Daily, LM.inst.currentGameType);
        Assert.Same(LM.inst.currentDaily, LM.inst.currentHole);
        Assert.Equal(3, LM.inst.pieces.Count);
        Assert.Same(Panel_Daily_Intro.inst, UIContainer.focused);
        string path = string.Join(";", LM.inst.currentHole.parPath);

        Game.Start(6, d => { d.lastDailyWin = Yesterday; d.dailyStreak = 1; });
        SwitchGameType();
        Assert.Same(Panel_Daily_Next.inst, UIContainer.focused);
        // The daily hole comes from the date, so a save with a streak rebuilds the same par path.
        Assert.Equal(path, string.Join(";", LM.inst.currentHole.parPath));

        Game.Start(6, d => { d.lastDailyWin = Yesterday; d.dailyStreak = 1; d.WinDaily(DateTime.Today); });
        SwitchGameType();
        Assert.Same(Panel_Daily_Complete.inst, UIContainer.focused);
        SwitchGameType();
        Assert.Equal(GameType.Campaign, LM.inst.currentGameType);
        Assert.Equal(6, LM.inst.currentHole.hole);
        // A hide before the show's fade ends still hides.
        UIDailyHole.inst.Show(true);
        Host.Frames(5);
        UIDailyHole.inst.Show(false);
        Host.Wait(2);
        Assert.Equal(0f, UIDailyHole.inst._canvasGroup.alpha);
    }

    [Fact]
    public void WinningTheDailySetsItsBonusHintsWhichTheNextCampaignWinGivesOnce()
    {
        Game.Start(6, d => { d.lastDailyWin = Yesterday; d.dailyStreak = 2; d.highestDailyStreak = 2; });
        SwitchGameType();
        Game.Click("Panel_Daily_Next.OnClicked_Go");
        Game.Win();
        Assert.True(Game.Save.dailyComplete);
        Assert.Equal(3, Game.Save.GetCurrentDailyStreak());
        Assert.Equal(3, Game.Save.highestDailyStreak);
        Assert.Equal(3, Game.Save.dailyBonusHintsToAward);
        Assert.True(Panel_Daily_Complete.inst.infoOpen);

        Game.Click("Panel_Daily_Complete.OnClicked_Go");
        SwitchGameType();
        int hints = Game.Save.hints;
        Game.Win();
        // The first campaign win after the daily pays all three bonus hints and clears the count.
        // The win after Next pays none.
        Assert.Equal(hints + 3, Game.Save.hints);
        Assert.Equal(0, Game.Save.dailyBonusHintsToAward);
        Assert.True(UINextHole.inst.showBonus);
        Game.Click("Next");
        Game.Win();
        Assert.Equal(hints + 3, Game.Save.hints);
    }
}

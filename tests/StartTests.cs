/*
 * Checks start-up for new and saved players, the intro and how it ends, and the UI framework's
 * focus, fade and input blocking. Each test starts a game with Game.Start, optionally without a
 * save or with edited save data, then drives it with clicks, key presses, taps and waits, and
 * asserts on panel state and the saved file.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Start-up, save, intro and the UI framework.</summary>
public class StartTests
{
    [Fact]
    public void NewPlayerGetsTheIntroAndSavedPlayerItsHole()
    {
        // Without a save, the defaults are hole 1 and five hints, with the intro open and the main
        // menu state.
        Game.Start(save: false);
        Assert.Equal(1, Game.Save.hole);
        Assert.Equal(5, Game.Save.hints);
        Assert.True(Panel_Intro.inst.isOpen);
        Assert.Equal(LM.LMState.MainMenu, LM.inst.state);

        // A saved hole of 3 skips the intro and builds that hole directly, keeping the edited hint
        // count of 2.
        Game.Start(3, d => d.hints = 2);
        Assert.Equal(LM.LMState.Hole, LM.inst.state);
        Assert.Equal(3, LM.inst.currentHole.hole);
        Assert.Equal(2, Game.Save.hints);
        Assert.False(Panel_Intro.inst.isOpen);
        Assert.Equal("Hole 3", UIScore.inst.level.text);
        Host.Wait(1);
        Assert.Equal(new Vector2(0f, -10f), Panel_MoreGames.inst.buttonRoot.anchoredPosition);
    }

    [Fact]
    public void IntroEndsOnATapClearsShowIntroAndSaves()
    {
        // Three seconds into the intro, the settings and more-games clicks leave both panels
        // closed.
        Game.Start(save: false);
        // The bottom buttons are off during the intro.
        Host.Wait(3);
        Game.Click("Panel_Settings.OnClicked_Settings");
        Game.Click("More Games");
        Assert.False(Panel_Settings.inst.settingsOpen);
        Assert.False(Panel_MoreGames.inst.moreGamesOpen);
        // No hole is built until the intro is tapped away, after which hole 1 exists and accepts a
        // roll.
        Host.Wait(5);
        Assert.Null(LM.inst.currentHole);
        Host.TapScreen(new Vector3(500, 500, 0));
        Assert.False(Panel_Intro.inst.isOpen);
        Assert.Equal(1, LM.inst.currentHole.hole);
        Game.Roll(ShapeMoveDirection.Forward);
        Assert.Single(LM.inst.moves);
        // The file is read directly to confirm showIntro was cleared and saved.
        Assert.False(JsonUtility.FromJson<SaveData>(File.ReadAllText(Path.Combine(Game.Dir, "save.json"))).showIntro);
    }

    [Fact]
    public void CancelGivesFocusBackAndBlockFadeKeepsAPanelShown()
    {
        Game.Start(6);
        Game.Click("Panel_Settings.OnClicked_Settings");
        Assert.True(Panel_Settings.inst.settingsOpen);
        Game.Click("Panel_Settings.OnClicked_Themes");
        Assert.Same(Panel_Themes.inst, UIContainer.focused);
        // Escape closes Themes and returns focus to Settings.
        Host.Key(KeyCode.Escape);
        Assert.Same(Panel_Settings.inst, UIContainer.focused);
        Assert.False(Panel_Themes.inst.root.activeSelf);

        Game.Click("Panel_Settings.OnClicked_Themes");
        // With blockFade set, Escape still moves focus back, but the Themes root stays active.
        Panel_Themes.inst.blockFade = true;
        Host.Key(KeyCode.Escape);
        Assert.Same(Panel_Settings.inst, UIContainer.focused);
        Assert.True(Panel_Themes.inst.root.activeSelf);
    }

    [Fact]
    public void BlockInputOrAGroupThatIsOffStopsAClick()
    {
        Game.Start(2);
        // Game over's Reset is not interactable while its panel is hidden.
        LM lm = LM.inst;
        // Clicking Reset while game over is hidden leaves the same LM instance after two seconds.
        Game.Click("UIGameOver.OnClicked_Reset");
        Host.Wait(2);
        Assert.Same(lm, LM.inst);
        // A two-second wait panel blocks the settings click, and after three more seconds the same
        // click opens settings.
        Panel_PleaseWait.inst.ShowWait(2f);
        Host.Frames(2);
        Game.Click("Panel_Settings.OnClicked_Settings");
        Assert.False(Panel_Settings.inst.settingsOpen);
        Host.Wait(3);
        Game.Click("Panel_Settings.OnClicked_Settings");
        Assert.True(Panel_Settings.inst.settingsOpen);
    }
}

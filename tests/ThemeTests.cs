/*
 * Checks theme unlocking and recolouring, the language switch, the leaderboard row, GIF sharing
 * and the music crossfade. Each test starts a game at a chosen hole, reaches the panel through
 * settings clicks or Game.Win, and compares panel fields, materials, files and player volumes
 * after enough Host.Wait time for changes to show.
 */
using System.IO;
using System.Linq;
using Sdcb.SimdCodecs.Gif;
using UnityEngine;
using Xunit;

/// <summary>Themes, language, leaderboards, GIF sharing and music.</summary>
public class ThemeTests
{
    /// <summary>
    /// Themes is opened from inside Settings, so the two clicks must come in this order.
    /// </summary>
    static void OpenThemes()
    {
        Game.Click("Panel_Settings.OnClicked_Settings");
        Game.Click("Panel_Settings.OnClicked_Themes");
    }

    [Fact]
    public void ThemesUnlockByHole()
    {
        // At hole 1 only theme 0 is enabled, so clicking the locked theme 1 leaves palette 0
        // current; by hole 5 theme 1 unlocks while theme 2 stays locked.
        Game.Start(1);
        OpenThemes();
        Assert.False(Panel_Themes.inst.buttons[0].key.disabled);
        Assert.True(Panel_Themes.inst.buttons[1].key.disabled);
        Assert.True(Panel_Themes.inst.buttons[1].lockIcon.activeSelf);
        Game.Click("Theme 1");
        Assert.Same(ColorPalette.inst.palettes[0], ColorPalette.inst.current);
        Game.Start(5);
        OpenThemes();
        Assert.False(Panel_Themes.inst.buttons[1].key.disabled);
        Assert.True(Panel_Themes.inst.buttons[2].key.disabled);
    }

    [Fact]
    public void APaletteChangeRecoloursThePiecesAndTheUI()
    {
        Game.Start(12);
        OpenThemes();
        Game.Click("Theme 2");
        Palette p = ColorPalette.inst.palettes[2];
        Assert.Same(p, ColorPalette.inst.current);
        Host.Wait(1);
        // After a second, piece materials, UI corners, move markers and ground all carry palette
        // 2's colours.
        Assert.Equal(p.colPieceOuter, Game.Piece.externalMaterial.color);
        Assert.Equal(p.colPieceInner, Game.Piece.internalMaterial.color);
        Assert.Equal(p.colUIBack_Corners, UIColorPaletteSwitcher.inst.corners[0].color);
        Assert.Equal(p.colPlacement, LM.inst.possibleMoveColor);
        Assert.Equal(p.colGradientTop, LM.inst.currentHole.groundPieces[0].groundRenderer.sharedMaterial.color);
    }

    [Fact]
    public void TheLanguageSwitchSetsTheScoreBarTextAndFontSizes()
    {
        Game.Start(3);
        Game.Click("Panel_Settings.OnClicked_Settings");
        // The first click switches to RU with smaller score bar fonts, and the second restores the
        // level font to 40 and the text to "Hole 3".
        Game.Click("Panel_Settings.OnClicked_Language");
        Assert.Equal(LanguageCode.RU, Language.CurrentLanguage());
        Assert.Equal(28, UIScore.inst.level.fontSize);
        Assert.Equal(16, UIScore.inst.skips.fontSize);
        Assert.Equal(22, UIScore.inst.undoes.fontSize);
        Game.Click("Panel_Settings.OnClicked_Language");
        Assert.Equal(40, UIScore.inst.level.fontSize);
        Assert.Equal("Hole 3", UIScore.inst.level.text);
    }

    [Fact]
    public void TheLeaderboardFillsRowsWithTheOwnRowMarked()
    {
        // Scores are kept for the whole run, so this hole is above any other test's.
        Game.Start(40);
        Game.Win();
        // Single requires exactly one own row under rowRoot.
        UILeaderboardScore own = Panel_Leaderboard.inst.rowRoot.GetComponentsInChildren<UILeaderboardScore>().Single();
        Assert.True(Panel_Leaderboard.inst.root.activeSelf);
        Assert.Equal("1", own.rank.text);
        Assert.Equal("40", own.score.text);
        // The own row's background is the current palette's next-hole colour with alpha set to
        // 0.85.
        Color c = ColorPalette.inst.current.colUIBack_NextHole;
        c.a = 0.85f;
        Assert.Equal(c, own.back.color);
    }

    [Fact]
    public void TheSharedGifHasAFrameForEverySnapshot()
    {
        Game.Start(7);
        Game.Win();
        int shots = LM.inst.recorder2.snapshots.Count;
        Assert.True(shots > 1);
        Game.Click("Share");
        Host.Wait(2);
        Assert.False(LM.inst.processingGifSave);
        // The decoded GIF must have one frame per recorded snapshot, and more than one snapshot is
        // required first.
        Assert.Equal(shots, GifDecoder.ReadInfo(File.ReadAllBytes(LM.inst.gifSavePath)).FrameCount);
        Game.Click("Panel_SharePrompt.OnClicked_Share");
    }

    [Fact]
    public void SwitchingCrossfadesTheMusicGroups()
    {
        Game.Start(6);
        // Campaign and daily players are collected before the switch so both groups can be checked
        // afterwards.
        SemitoneVariationPlayer[] campaign = SM.inst.campaignMusic.GetComponentsInChildren<SemitoneVariationPlayer>();
        SemitoneVariationPlayer[] daily = SM.inst.dailyMusic.GetComponentsInChildren<SemitoneVariationPlayer>();
        Host.Wait(2);
        Assert.All(campaign, p => Assert.Equal(1f, p.Volume));
        Game.Click("Panel_Settings.OnClicked_Settings");
        Game.Click("Panel_Settings.OnClicked_CampaignDaily");
        Host.Wait(3);
        // Three seconds after the switch, every campaign player is silent and stopped, every daily
        // player is at full volume, and the active players are exactly the daily ones.
        Assert.All(campaign, p => Assert.True(p.Volume == 0f && !p.IsPlaying));
        Assert.All(daily, p => Assert.Equal(1f, p.Volume));
        Assert.Equal(daily, SemitoneHandler.Instance.ActivePlayers.ToArray());
    }
}

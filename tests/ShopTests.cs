/*
 * Checks hints, the shop, the ad skip, store purchases and bonus tiles by starting a game at a
 * chosen hole with Game.Start, driving it through Game.Click and Host input and time calls, and
 * then asserting on UI state and the live Game.Save. Where a value must also reach disk, the test
 * first lets time pass with Host.Wait and then compares the same field from save.json through
 * Saved.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Hints, bonus tiles, the ad skip and the shop.</summary>
public class ShopTests
{
    /// <summary>
    /// Reads save.json from Game.Dir again on each call, so asserts made with it see what was
    /// written to disk rather than the in-memory Game.Save.
    /// </summary>
    static SaveData Saved() => JsonUtility.FromJson<SaveData>(File.ReadAllText(Path.Combine(Game.Dir, "save.json")));

    [Fact]
    public void AHintSpendsOneAndRevealsTheNextGroupAndItsSlotNumber()
    {
        Game.Start(5);
        Hole h = LM.inst.currentHole;
        Assert.DoesNotContain(h.hintPieces, t => t.IsVisible());
        Game.Click("Hint");
        // Hole 5 starts with five hints, so one click leaves 4, and the second click below leaves
        // 3, which is the value checked in the file at the end.
        Assert.Equal(4, Game.Save.hints);
        Assert.Equal(1, Game.Save.hintCount);
        Assert.True(Game.Save.usedHint);
        Assert.All(h.shapeHints[0], t => Assert.True(t.IsVisible()));
        Assert.DoesNotContain(h.shapeHints[1], t => t.IsVisible());
        Game.Click("Hint");
        Assert.All(h.shapeHints[1], t => Assert.True(t.IsVisible()));
        // hintSlotOrder maps group index 1 to a slot, and that slot's label reads "2" because
        // groups are numbered from one.
        UIHintNumber n = LM.inst.hintSlotNumbers[h.hintSlotOrder[1]];
        Assert.True(n.gameObject.activeSelf);
        Assert.Equal("2", n.number.text);
        Assert.Contains(Host.ChangedTexts(), l => l.EndsWith("Hint Number: 2"));
        // Each group keeps its own shade.
        Host.Wait(1);
        // Alphas are compared to three decimal places: the first group is 0.3 and the second 0.4.
        Assert.Equal(0.3f, h.shapeHints[0][0].hintVisual.material.GetColor("_Color").a, 3);
        Assert.Equal(0.4f, h.shapeHints[1][0].hintVisual.material.GetColor("_Color").a, 3);
        Assert.Equal(3, Saved().hints);
    }

    [Fact]
    public void WithNoHintsTheShopOpensAndAnAdGrantsHintsOrUndos()
    {
        // The delegate edits the save data before the game starts, so with zero hints the Hint
        // click opens the shop and hintCount stays 0.
        Game.Start(5, d => d.hints = 0);
        Game.Click("Hint");
        Assert.Same(Panel_BuyUndos.inst, UIContainer.focused);
        Assert.Equal(0, Game.Save.hintCount);
        Game.Click("Shop Ad Hints");
        Host.Wait(1);
        // Watching the ad takes the hints from 0 to 6 and closes the shop.
        Assert.Equal(6, Game.Save.hints);
        Assert.Equal(6, Saved().hints);
        Assert.NotSame(Panel_BuyUndos.inst, UIContainer.focused);
        // Reopens the shop straight into the undo offer to test the second ad reward, which sets
        // undoes to 50.
        Panel_BuyUndos.inst.ShowToBuyUndo();
        Host.Idle();
        Game.Click("Shop Ad Undos");
        Host.Wait(1);
        Assert.Equal(50, Game.Save.undoes);
        Assert.Equal(50, Saved().undoes);
    }

    [Fact]
    public void TheAdSkipBuildsTheNextHole()
    {
        // With three hints already used, the skip canvas is interactable at hole 6.
        Game.Start(6, d => d.hintCount = 3);
        Assert.True(UIScore.inst.canvasSkip.interactable);
        Game.Click("Skip");
        Host.Wait(1);
        Host.Idle();
        Assert.Equal(7, Game.Save.hole);
        Assert.Equal(7, LM.inst.currentHole.hole);
        Assert.True(Game.Save.usedSkip);
        Assert.True(Saved().usedSkip);
    }

    [Fact]
    public void AnUnpaidPurchaseGrantsNothingAndAPaidOneSetsUnlimited()
    {
        Game.Start(5);
        Game.Click("Panel_Settings.OnClicked_Settings");
        Game.Click("Panel_Settings.OnClicked_Shop");
        Assert.Equal("$2.99", Panel_BuyUndos.inst.priceUnlimited.text);
        Game.Click("Shop Buy Unlimited");
        Assert.True(Panel_PleaseWait.inst.root.activeSelf);
        // Before SetPays(true) the store stub does not pay, so after six seconds nothing is
        // granted and the shop keeps focus with its root still shown.
        Host.Wait(6);
        Assert.False(Game.Save.hasUnlimited);
        Assert.Same(Panel_BuyUndos.inst, UIContainer.focused);
        Assert.True(Panel_BuyUndos.inst.root.activeSelf);
        StubStore.SetPays(true);
        Game.Click("Shop Buy Unlimited");
        Host.Wait(1);
        Assert.True(Game.Save.hasUnlimited);
        Assert.True(Saved().hasUnlimited);
        Assert.NotSame(Panel_BuyUndos.inst, UIContainer.focused);
    }

    [Fact]
    public void ATileLaidOnABonusTileEarnsItOnce()
    {
        int hole = 5;
        // Starts at hole 5 and moves to the next hole until the current one has at least one bonus
        // tile.
        for (Game.Start(hole); LM.inst.currentHole.bonusTiles.Count == 0; Game.Start(++hole)) { }
        BonusPointsTile bonus = LM.inst.currentHole.bonusTiles[0];
        int hints = Game.Save.hints;
        // Lays pieces in order along their hint tiles and stops as soon as the bonus is earned.
        for (int i = 0; i < LM.inst.pieces.Count && !bonus.earned; i++)
        {
            // Piece 0 is already selected at start, so only later pieces are tapped first.
            if (i > 0)
                Host.Tap(LM.inst.pieces[i].gameObject);
            Vector3 at = LM.inst.currentHole.unfoldPlaces[i];
            foreach (HintTile t in LM.inst.currentHole.shapeHints[i])
            {
                Vector3 d = t.transform.position - at;
                // Each world-space step between hint tiles becomes a drag of 250 pixels per unit,
                // with x and z mapped to the two screen axes.
                Host.Drag(d.x * 250, d.z * 250);
                at = t.transform.position;
            }
        }
        Assert.True(bonus.earned);
        Assert.Equal(hints + 1, Game.Save.hints);
        // Checking the bonus tiles again leaves the count at one extra hint, since the tile is
        // already marked earned.
        Game.Piece.CheckBonusTiles();
        Assert.Equal(hints + 1, Game.Save.hints);
    }
}

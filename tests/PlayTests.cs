/*
 * Plays holes through Game and Host as a person would and checks the board after each step. It
 * covers building a hole from its seed, single and refused rolls, drags, palette taps, undo and
 * hold-undo, the dead-end tutorial, and the win followed by Next. Game.Cells and Layout turn board
 * state into sorted or joined strings, so a whole layout compares in one assert.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Building a hole, rolling, placing, undo, the win and the next hole.</summary>
public class PlayTests
{
    /// <summary>
    /// Fingerprint of the built hole: the par path, ground piece positions, start and end positions
    /// and hint slot order, joined into one string so two builds compare equal or not.
    /// </summary>
    static string Layout()
    {
        Hole h = LM.inst.currentHole;
        return string.Join(";", h.parPath) + "|" + string.Join(";", h.groundPieces.Select(g => g.transform.position))
            + "|" + h.startPosition.position + h.endPosition.position + string.Join(",", h.hintSlotOrder);
    }

    [Fact]
    public void SameSeedBuildsTheSameHoleWithNoSimulatedTilesLeft()
    {
        Game.Start(4);
        string first = Layout();
        // Only one placed item renderer exists after building, and again after ReplayHole, so no
        // extra tiles are left on the board.
        Assert.Single(LM.inst.placedItemsRenderers);
        Assert.Equal(3, LM.inst.pieces.Count);
        LM.inst.ReplayHole();
        Host.Idle();
        Assert.Equal(first, Layout());
        Assert.Single(LM.inst.placedItemsRenderers);
        Game.Start(5);
        Assert.NotEqual(first, Layout());
    }

    [Fact]
    public void ARollLaysTheTileOnTheNextCellAndAddsOneMove()
    {
        Game.Start(1);
        Vector3 target = LM.inst.currentHole.shapeHints[0][0].transform.position;
        // Rolls from the first unfold place toward the first hint cell, which Toward turns into
        // one arrow key.
        Game.Roll(Game.Toward(LM.inst.currentHole.unfoldPlaces[0], target));
        Assert.Single(LM.inst.moves);
        Assert.Contains(target.ToString(), Game.Cells());
        Assert.Equal(target, Game.Cell(Game.Piece._transform));
        Assert.Equal("1", LM.inst.scoreText.uiText.text);
    }

    [Fact]
    public void ARollOntoALaidTileIsRefused()
    {
        Game.Start(1);
        Vector3 start = LM.inst.currentHole.unfoldPlaces[0];
        ShapeMoveDirection d = Game.Toward(start, LM.inst.currentHole.shapeHints[0][0].transform.position);
        Game.Roll(d);
        Vector3 at = Game.Piece._transform.position;
        // Rolling back the reverse way would land on the tile just laid. The move count stays 1,
        // the piece stays put and the error sound is the last one played.
        Game.Roll(Game.Piece.GetReverseDirection(d));
        Assert.Single(LM.inst.moves);
        Assert.Equal(at, Game.Piece._transform.position);
        Assert.Equal(SFXType.PIECE_ERROR.ToString(), SM.inst.sfxSource.played.Last().name);
    }

    [Fact]
    public void AShortDragSpringsBackAndALongOneRolls()
    {
        Game.Start(1);
        Vector3 at = Game.Piece._transform.position;
        Vector3 d = LM.inst.currentHole.shapeHints[0][0].transform.position - LM.inst.currentHole.unfoldPlaces[0];
        // A drag of 80 pixels per unit of the step springs back to angle 0 with no move, while 250
        // pixels per unit rolls once.
        Host.Drag(d.x * 80, d.z * 80);
        Assert.Empty(LM.inst.moves);
        Assert.Equal(at, Game.Piece._transform.position);
        Assert.Equal(0f, Game.Piece.currentAngle);
        Host.Drag(d.x * 250, d.z * 250);
        Assert.Single(LM.inst.moves);
    }

    [Fact]
    public void ATapOnAPalettePieceSetsItOnNextPos()
    {
        Game.Start(2);
        Game.PlayPiece(0);
        Assert.True(LM.inst.showingPieces);
        Assert.Equal(1, LM.inst.GetNumberOfShapesInPallette());
        Shape next = LM.inst.pieces[1];
        Host.Tap(next.gameObject);
        Assert.Same(next, Game.Piece);
        Assert.True(next.inPlay);
        // The tapped piece is compared by its rounded cell, so only the x and z of nextPos must
        // match.
        Assert.Equal(new Vector3(LM.inst.nextPos.x, 0, LM.inst.nextPos.z), Game.Cell(next._transform));
        Assert.Equal(0, LM.inst.GetNumberOfShapesInPallette());
    }

    [Fact]
    public void UndoTakesBackOneMoveAndAHoldTakesBackAll()
    {
        Game.Start(2);
        string[] atStart = Game.Cells();
        Vector3 start = Game.Piece._transform.position;
        Game.PlayPiece(0);
        Host.Tap(LM.inst.pieces[1].gameObject);
        int moves = LM.inst.moves.Count;
        Game.Click("Undo");
        Assert.Equal(moves - 1, LM.inst.moves.Count);
        Assert.Same(LM.inst.pieces[0], Game.Piece);
        Assert.False(LM.inst.pieces[1].inPlay);
        // One undo leaves 9 in the save and sets usedUndo. The 1.2 s hold below takes back every
        // move and restores the cells from before play.
        Assert.Equal(9, Game.Save.undoes);
        Assert.True(Game.Save.usedUndo);
        Host.Click(Host.Find("Undo"), 1.2f);
        Assert.Empty(LM.inst.moves);
        Assert.True(start == Game.Piece._transform.position);
        Assert.Equal(atStart, Game.Cells());
    }

    [Fact]
    public void ADeadEndPlaysTheUndoTutorialAndThreeUndosShowTheResetText()
    {
        Game.Start(1);
        // On hole 1 these four drags (forward, right, forward, forward) are expected to end with
        // no legal roll, which plays TUTORIAL_4.
        Host.Drag(0, 300);
        Host.Drag(300, 0);
        Host.Drag(0, 300);
        Host.Drag(0, 300);
        Assert.Contains(SM.inst.tutorialSource.played, c => c.name == "TUTORIAL_4");
        Assert.True(UIScore.inst.undoTutorial.gameObject.activeSelf);
        for (int i = 0; i < 3; i++)
            Game.Click("Undo");
        Text reset = UIScore.inst.resetLabel.GetComponent<Text>();
        Assert.True(reset.gameObject.activeInHierarchy);
        Assert.Equal("Hold undo to take back\nevery move", reset.text);
        // Switching language updates the reset text already on screen, here to the Russian string.
        LM.inst.SetLanguage(LanguageCode.RU);
        Assert.StartsWith("Удерживайте", reset.text);
    }

    [Fact]
    public void ReachingTheEndOpensTheResultsAndNextBuildsTheNextHole()
    {
        Game.Start(2);
        Game.Win();
        Assert.True(LM.inst.currentHole.complete);
        Assert.Same(UINextHole.inst, UIContainer.focused);
        Assert.True(UINextHole.inst.root.activeSelf);
        Assert.All(LM.inst.currentHole.groundPieces, g => Assert.Same(g.groundMaterialComplete, g.groundRenderer.sharedMaterial));
        // Escape leaves the results open; the game closes them.
        Host.Key(KeyCode.Escape);
        Assert.Same(UINextHole.inst, UIContainer.focused);
        // Next raises the saved hole from 2 to 3, builds hole 3 unfinished and leaves input
        // unblocked.
        Game.Click("Next");
        Assert.Equal(3, Game.Save.hole);
        Assert.Equal(3, LM.inst.currentHole.hole);
        Assert.False(LM.inst.currentHole.complete);
        Assert.False(SprocketInputModule.inst.blockInput);
    }
}

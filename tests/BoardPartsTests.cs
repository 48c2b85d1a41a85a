/*
 * Exercises single board and reward parts inside a started game: ground pieces shading their
 * neighbours, a hint tile's turn and fade, the tutorial pointer holding still over a moved target,
 * and a reward item's day, count and colours. Each test calls Game.Start first, so LM.inst and the
 * panels exist before prefabs are instantiated or items are read.
 */
using UnityEngine;
using Xunit;

/// <summary>First-commit board and reward parts, run in the started game.</summary>
public class BoardPartsTests
{
    /// <summary>
    /// Builds a loose ground piece at p that is active, reset and unshaded, so any shadow a test
    /// sees comes only from the call under test.
    /// </summary>
    GroundPiece Ground(Vector3 p)
    {
        GroundPiece g = Object.Instantiate(LM.inst.groundPrefab, p, Quaternion.identity);
        g.gameObject.SetActive(true);
        g.ResetToDefault();
        g.SetShadow(false);
        return g;
    }

    [Fact]
    public void CompleteShadesOnlyTheGroundOneForwardAndOneRight()
    {
        Game.Start();
        Vector3 c = new Vector3(40, 0, 40);
        GroundPiece mid = Ground(c), fwd = Ground(c + Vector3.forward), right = Ground(c + Vector3.right),
            back = Ground(c + Vector3.back), left = Ground(c + Vector3.left);
        // Completing mid swaps its material and shades fwd and right. The shaded pieces show
        // landMeshes[0], and the unshaded back piece shows landMeshes[1].
        mid.Complete();
        Assert.Same(mid.groundMaterialComplete, mid.groundRenderer.sharedMaterial);
        Assert.True(fwd.setShadow && right.setShadow);
        Assert.Same(fwd.landMeshes[0], fwd.groundMesh.mesh);
        Assert.False(back.setShadow || left.setShadow);
        Assert.Same(back.landMeshes[1], back.groundMesh.mesh);
    }

    [Fact]
    public void HintTileTurnsAndFadesByShapeIndex()
    {
        Game.Start(5);
        HintTile t = Object.Instantiate(LM.inst.hintTilePrefab);
        t.gameObject.SetActive(true);
        t.SetRotation(2);
        Assert.Equal(180f, t.hintTransform.localEulerAngles.y, 3);
        t.Show(true);
        // The 0.6 s wait lets the fade finish before alpha is read: it is 0.5 after index 2 and
        // 0.3 after index 0.
        Host.Wait(0.6f);
        Assert.True(t.IsVisible());
        Assert.Equal(0.5f, t.hintVisual.material.GetColor("_Color").a, 3);
        Assert.Equal(Vector3.zero, t.hintTransform.localPosition);
        t.SetRotation(0);
        t.Show(true);
        Host.Wait(0.6f);
        Assert.Equal(0.3f, t.hintVisual.material.GetColor("_Color").a, 3);
        t.Show(false);
        Assert.False(t.IsVisible());
    }

    [Fact]
    public void APointerOverARaisedTargetKeepsItsPlaceWithAnOffset()
    {
        Game.Start(2);
        UIPosition p = Panel_Tutorial.inst.pointer;
        Transform raised = new GameObject("raised").transform;
        raised.position = new Vector3(0, 0.2f, 0);
        p._offsetWorld = new Vector2(1f, 0f);
        Panel_Tutorial.inst.ShowTutoral_Hole2_End(true, raised);
        Host.Frames(2);
        raised.position = new Vector3(0, 1f, 0);
        Host.Frames(1);
        // Taken one frame after the target rose from 0.2 to 1. The five frames after that must
        // leave the pointer exactly here.
        Vector3 at = p._rect.position;
        Host.Frames(5);
        Assert.Equal(at, p._rect.position);
    }

    [Fact]
    public void RewardItemLabelsAndColoursFollowDayAndState()
    {
        Game.Start();
        UIHintRewards_Item item = Panel_Daily_Complete.inst.rewards.rewardItems[0];
        item.SetState(8, RewardState.Today);
        Assert.Equal("Day 8", item.dayLabel.text);
        Assert.Equal("x5", item.rewardLabel.text);
        Assert.Equal(Color.white, item.outline.color);
        item.SetState(2, RewardState.Future);
        Assert.Equal("x2", item.rewardLabel.text);
        Assert.Equal(Color.clear, item.outline.color);
        Assert.Equal(0.5f, item.icon.color.a);
        // A day of -1 gives the label "Day ?" but still the count "x5", the same as day 8.
        item.SetState(-1, RewardState.Past);
        Assert.Equal("Day ?", item.dayLabel.text);
        Assert.Equal("x5", item.rewardLabel.text);
        Assert.Equal(0.5f, item.outline.color.a);
    }
}

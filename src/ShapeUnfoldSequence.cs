using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A planned way of unfolding a piece: the rolls in order.
/// </summary>
[Serializable]
public class ShapeUnfoldSequence
{
    public List<ShapeMoveDirection> moves = new List<ShapeMoveDirection>();

    /// <summary>
    /// Lays the copy's bottom tiles, then plays every move that is valid where the copy stands and
    /// goes on rolling (first valid of Forward, Right, Left, Back) as far as the copy can go: in
    /// play the next piece only comes once the one before has no move left.
    /// par is the number of rolls played; path gets every laid cell, hpath the cells the rolls laid
    /// (where the hint tiles go).
    /// </summary>
    public void Simulate(Shape original, Shape copy, out int par, ref List<Vector3> hpath, ref List<Vector3> path)
    {
        par = 0;

        Side bottom = copy.GetSide(Vector3.down);
        if (bottom != null && bottom.attached)
        {
            copy.DetachFace(bottom.face, true);
            AddCells(copy.lastDetatched, path);
            copy.CalculateValidMoves_Height(true, false);
        }

        for (int i = 0; i < moves.Count; i++)
        {
            Roll(copy, moves[i], ref par, hpath, path);
        }
        while (Roll(copy, ShapeMoveDirection.Forward, ref par, hpath, path) || Roll(copy, ShapeMoveDirection.Right, ref par, hpath, path)
            || Roll(copy, ShapeMoveDirection.Left, ref par, hpath, path) || Roll(copy, ShapeMoveDirection.Back, ref par, hpath, path))
        {
        }
    }

    static bool Roll(Shape copy, ShapeMoveDirection m, ref int par, List<Vector3> hpath, List<Vector3> path)
    {
        if (copy.GetDirectionState(m).currentState != DirectionStateType.Valid)
        {
            return false;
        }
        copy.SimulateUnfold(m);
        par++;
        AddCells(copy.lastDetatched, hpath);
        AddCells(copy.lastDetatched, path);
        return true;
    }

    static void AddCells(List<Transform> tiles, List<Vector3> cells)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            // + 0 turns a rounded -0 into 0.
            cells.Add(new Vector3(Mathf.Round(tiles[i].position.x) + 0f, 0, Mathf.Round(tiles[i].position.z) + 0f));
        }
    }
}

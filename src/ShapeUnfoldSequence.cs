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
    /// Lays the copy's bottom tiles, then plays every move that is valid where the copy stands.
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
            if (copy.GetDirectionState(moves[i]).currentState != DirectionStateType.Valid)
            {
                continue;
            }
            copy.SimulateUnfold(moves[i]);
            par++;
            AddCells(copy.lastDetatched, hpath);
            AddCells(copy.lastDetatched, path);
        }
    }

    static void AddCells(List<Transform> tiles, List<Vector3> cells)
    {
        for (int i = 0; i < tiles.Count; i++)
        {
            cells.Add(new Vector3(Mathf.Round(tiles[i].position.x), 0, Mathf.Round(tiles[i].position.z)));
        }
    }
}

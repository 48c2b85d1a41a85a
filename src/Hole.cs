/*
 * Holds the layout and runtime state of one hole: start and end markers, ground and bridge pieces,
 * obstacles, bonus tiles, and hint tiles grouped by shape index. Hint tiles can be shown all at
 * once from the flat list. They can also be revealed shape by shape by a coroutine that stops at
 * the saved hint count. The start and end markers take their colour from the current palette.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Hole : MonoBehaviour
{
	public int hole;
	public GameObject root;

	public Transform _transform;

	public bool complete = false;
	public bool holeBonusesAwarded = false;

	public Transform startPosition;
	public Transform endPosition;
	public Vector3[] hintCorners = new Vector3[4];
	public List<Vector3> parPath = new List<Vector3>();

	public float distance;

	public List<GroundPiece> groundPieces = new List<GroundPiece>();
	public List<Transform> bridgePieces = new List<Transform>();
	public List<Obstacle> obstacles = new List<Obstacle>();
	public List<BonusPointsTile> bonusTiles = new List<BonusPointsTile>();
	public int holeIndex;

	public List<int> parUnfoldSequence = new List<int>();
	public List<Vector3> unfoldPlaces = new List<Vector3>();
	public int[] palletteUsed;

	public List<ShapeType> shapeOrder = new List<ShapeType>();
	public List<int> hintSlotOrder = new List<int>();

	public List<HintTile> hintPieces = new List<HintTile>();
	/// <summary>
	/// Keys are shape indices starting at 0. ToggleHintsNow reads hintSlotOrder at the same index,
	/// so each key it reaches needs a matching entry there.
	/// </summary>
	public Dictionary<int, List<HintTile>> shapeHints = new Dictionary<int, List<HintTile>>();

	public Bounds hintBounds;
	public bool hadBonusTile;
	public GameType holeType;
	public bool ready;
	public List<Vector2> shrinkPositions = new List<Vector2>();

	public void ToggleStartEnd(bool state)
	{
		startPosition.gameObject.SetActive(state);
		endPosition.gameObject.SetActive(state);
	}

	public void ToggleHintPiecesTutorial(bool state)
	{
		for(int i = 0; i < hintPieces.Count; i++)
		{
			hintPieces[i].Show(state);
		}
	}

	public void ToggleHintPieces(bool state)
	{
		if(!state)
		{
			foreach(KeyValuePair<int, List<HintTile>> entry in shapeHints)
			{
				for(int i = 0; i < entry.Value.Count; i++)
				{
					entry.Value[i].Show(false);
				}
			}
		}  
		else
		{
			StartCoroutine(ToggleHintsNow());
		}
	}

	IEnumerator ToggleHintsNow()
	{
		// A saved hint count of 2 reveals shapes 0 and 1; a count of 0 reveals none. Indices with
		// no key are skipped.
		int hintCutoff = GM.inst.saveData.hintCount - 1;

		for(int i = 0; i <= hintCutoff; i++)
		{
			if(shapeHints.ContainsKey(i))
			{
				HintTile h = null;

				for(int j = 0; j < shapeHints[i].Count; j++)
				{
					h = shapeHints[i][j];
					if(!h.IsVisible())
					{
						h.Show(true);

						// Only tiles that were hidden add a 0.05 s pause, so tiles that are
						// already visible cost no time. After each shape, its slot is given the
						// hint number i + 1.
						yield return new WaitForSeconds(0.05f);
					}
				}

				LM.inst.SetSlotHints(hintSlotOrder[i], i + 1);
			}
		}

		yield return null;
	}

	public void SetStartEndColours()
	{
		Renderer r = startPosition.GetComponent<Renderer>();
		if(r != null)
		{
			r.material.color = ColorPalette.inst.current.colStart;
		}

		r = endPosition.GetComponent<Renderer>();
		if(r != null)
		{
			r.material.color = ColorPalette.inst.current.colStart;
		}
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A bonus on a cell where one piece hands over to the next: a tile rolled onto it earns a hint.
/// </summary>
public class BonusPointsTile : MonoBehaviour
{
    public static List<BonusPointsTile> bonuses = new List<BonusPointsTile>();

    public bool earned = false;
    /// <summary>Hidden once earned.</summary>
    public GameObject visual;

    void OnEnable()
    {
        if (!bonuses.Contains(this))
        {
            bonuses.Add(this);
        }
    }

    void OnDisable()
    {
        bonuses.Remove(this);
    }

    /// <summary>
    /// The cell under the tile, from ground height up to one unit.
    /// </summary>
    public Bounds GetBlockingBounds()
    {
        Vector3 p = transform.position;
        return new Bounds(new Vector3(Mathf.Round(p.x), 0.4f, Mathf.Round(p.z)), new Vector3(0.9f, 1f, 0.9f));
    }

    public void Earn()
    {
        if (earned)
        {
            return;
        }
        earned = true;
        GM.inst.AddHints(1);
        GM.inst.SaveGame();
        SM.inst.PlaySFX(SFXType.BONUS_EARNED);
        if (LM.inst.currentHole != null)
        {
            LM.inst.currentHole.hadBonusTile = true;
        }
        if (visual != null)
        {
            visual.SetActive(false);
        }
    }
}

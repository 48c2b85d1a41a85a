using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One side of a piece: its outer tiles (detachFaces), the inner faces behind them (reverseFaces,
/// forward pointing into the piece) and the points the piece stands on when this side is down.
/// </summary>
[Serializable]
public class Side
{
    public FaceType face;
    public List<Transform> detachFaces = new List<Transform>();
    public List<Transform> reverseFaces = new List<Transform>();
    public List<Transform> placement = new List<Transform>();
    public bool attached = true;
    public List<Renderer> detachRenderers = new List<Renderer>();

    List<Transform> parents = new List<Transform>();
    List<Material> materials = new List<Material>();

    public void LoadRenderers()
    {
        detachRenderers.Clear();
        for (int i = 0; i < detachFaces.Count; i++)
        {
            detachRenderers.Add(detachFaces[i].GetComponent<Renderer>());
        }
    }

    /// <summary>
    /// Leaves the tiles on the board where they are and lists them as placed items. A simulated
    /// copy's tiles keep their look; Shape.CleanupShape takes them away again.
    /// </summary>
    public List<Transform> Detach(bool simulate)
    {
        if (attached)
        {
            if (detachRenderers.Count != detachFaces.Count)
            {
                LoadRenderers();
            }
            parents.Clear();
            materials.Clear();
            for (int i = 0; i < detachFaces.Count; i++)
            {
                parents.Add(detachFaces[i].parent);
                detachFaces[i].SetParent(null, true);

                Renderer r = detachRenderers[i];
                materials.Add(r != null ? r.sharedMaterial : null);
                if (r != null)
                {
                    if (!simulate && LM.inst.detachMaterial != null)
                    {
                        r.material = LM.inst.detachMaterial;
                    }
                    LM.inst.placedItemsRenderers.Add(r);
                    LM.inst.placedItemsAllRenderers.Add(r);
                }
            }
            attached = false;
        }
        return new List<Transform>(detachFaces);
    }

    /// <summary>
    /// Takes the tiles back under the piece (t, or the parent each had before) with their old look.
    /// </summary>
    public void Attach(Transform t)
    {
        for (int i = 0; i < detachFaces.Count; i++)
        {
            Transform p = i < parents.Count && parents[i] != null ? parents[i] : t;
            detachFaces[i].SetParent(p, true);

            Renderer r = i < detachRenderers.Count ? detachRenderers[i] : null;
            if (r != null)
            {
                if (i < materials.Count && materials[i] != null)
                {
                    r.sharedMaterial = materials[i];
                }
                LM.inst.placedItemsRenderers.Remove(r);
                LM.inst.placedItemsAllRenderers.Remove(r);
            }
        }
        attached = true;
    }

    public void ShowFaces(bool state)
    {
        for (int i = 0; i < detachFaces.Count; i++)
        {
            detachFaces[i].gameObject.SetActive(state);
        }
        for (int i = 0; i < reverseFaces.Count; i++)
        {
            reverseFaces[i].gameObject.SetActive(state);
        }
    }
}

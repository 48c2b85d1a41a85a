using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the colour themes and the one in use; SetPalette switches it and tells every subscriber.
/// </summary>
public class ColorPalette : MonoBehaviour
{
    public static ColorPalette inst;
    public static event Action onChangedPallete;

    public List<Palette> palettes = new List<Palette>();
    public int selected;

    public Palette current { get; private set; }

    void Awake()
    {
        inst = this;
        if (current == null && palettes.Count > 0)
            current = palettes[Mathf.Clamp(selected, 0, palettes.Count - 1)];
    }

    public void SetPalette(int index)
    {
        selected = index;
        current = palettes[index];
        if (onChangedPallete != null)
            onChangedPallete();
    }
}

using System;
using UnityEngine;

/// <summary>One colour theme: the swatch shown on its theme button and every colour the game reads.</summary>
[Serializable]
public class Palette
{
    public Color colSwatch;
    public Color colPieceInner;
    public Color colPieceOuter;
    public Color colError;
    public Color colUndo;
    public Color colStart;
    public Color colPlacement;
    public Color colDestination;
    public Color colGradientTop;
    public Color colGradientBottom;
    public Color colLandComplete;
    public Color colUIBack_Corners;
    public Color colUIBack_Settings;
    public Color colUIBack_Tutorials;
    public Color colUIBack_BackBlocker;
    public Color colUIBack_Bonus;
    public Color colUIBack_NextHole;
}

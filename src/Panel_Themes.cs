using UnityEngine;

/// <summary>
/// Theme picker: one UIThemeButton per theme; a theme unlocks at its hole in themeHoleUnlocks
/// (the first theme always). Picking an unlocked theme switches ColorPalette to it.
/// </summary>
public sealed class Panel_Themes : UIContainer_Fade
{
    public static Panel_Themes inst = null;
    public int[] themeHoleUnlocks;
    /// <summary>Set before each populate; the first locked button shows its unlock hole and clears it.</summary>
    public bool firstHole = true;
    public UIThemeButton[] buttons;

    private void Awake()
    {
        inst = this;
    }

    public void Open()
    {
        Populate();
        FocusOnThis();
        SM.inst.PlaySFX(SFXType.UI_MENU_OPEN);
    }

    public void Close()
    {
        ForceGoBack();
        SM.inst.PlaySFX(SFXType.UI_MENU_CLOSE);
    }

    void Populate()
    {
        firstHole = true;
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].Populate(i);
    }

    public void OnClicked_Theme(int index)
    {
        if (index < 0 || index >= ColorPalette.inst.palettes.Count)
            return;
        if (index > 0 && LM.inst.currentHole.hole < themeHoleUnlocks[index])
            return;
        ColorPalette.inst.SetPalette(index);
        Populate();
    }
}

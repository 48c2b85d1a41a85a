/*
 * Sets up one theme button for an index. It places the button, then shows it as unlocked, as
 * locked with its unlock hole number, or as empty and locked, depending on the palette list and
 * the current hole.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIThemeButton : MonoBehaviour {

	public UIKey key;
	public Text labelHole;
	public Image swatch;
	public GameObject outline, lockIcon;
	public Sprite spriteSwatchEmpty;
	public RectTransform rectT;

	public void Populate(int index) {
		// Buttons stack 55 apart from y -320, so index 2 sits at y -210.
		rectT.anchoredPosition = new Vector2(98, -320+(index*55));
		lockIcon.SetActive(false);
		// Index 0 is unlocked whenever a palette exists for it.
		if(index == 0) {
			if(ColorPalette.inst.palettes.Count > index) {
				swatch.color = ColorPalette.inst.palettes[index].colSwatch;
				swatch.sprite = null;
				outline.SetActive(true);
				labelHole.gameObject.SetActive(false);
				key.SetDisabled(false);
			}
		}else if(LM.inst.currentHole.hole < Panel_Themes.inst.themeHoleUnlocks[index] && Panel_Themes.inst.firstHole) {
			Panel_Themes.inst.firstHole = false;
			labelHole.text = Panel_Themes.inst.themeHoleUnlocks[index].ToString();
			labelHole.gameObject.SetActive(true);
			lockIcon.SetActive(true);
			if(ColorPalette.inst.palettes.Count > index) {
				swatch.color = ColorPalette.inst.palettes[index].colSwatch;
			}else {
				swatch.color = new Color(1, 1, 1, 0.2f);
			}
			swatch.sprite = null;
			outline.SetActive(true);
			key.SetDisabled(true);
		}else {
			labelHole.gameObject.SetActive(false);
			if(ColorPalette.inst.palettes.Count > index && LM.inst.currentHole.hole >= Panel_Themes.inst.themeHoleUnlocks[index]) {
				swatch.color = ColorPalette.inst.palettes[index].colSwatch;
				swatch.sprite = null;
				outline.SetActive(true);
				labelHole.gameObject.SetActive(false);
				key.SetDisabled(false);
			}else {
				swatch.color = new Color(1, 1, 1, 0.2f);
				swatch.sprite = spriteSwatchEmpty;
				outline.SetActive(false);
				key.SetDisabled(true);
				lockIcon.SetActive(true);
			}
		}
	}
}

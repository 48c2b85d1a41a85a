/*
 * Displays a hint number on a renderer. Awake hides it, and Show sets the text, hands the palette
 * corner colour to colorTo on the back material and tints the bounce. Hide deactivates the object
 * and sets _Color to transparent.
 */
using UnityEngine;

public class UIHintNumber : MonoBehaviour {

	public Renderer back;
	public TextMesh number;
	public UIBounce uiBounce;
	
	void Awake () {
		Hide();
	}
	
	public void Show(int num) {
		number.text = num.ToString();
		back.material.colorTo(0.5f, ColorPalette.inst.current.colUIBack_Corners, "_Color");
		
		if(uiBounce != null && uiBounce.shareBounceRenderer != null) {
			uiBounce.shareBounceRenderer.material.color = ColorPalette.inst.current.colUIBack_Corners;
			// The bounce on-colour keeps alpha 0.6 and the off-colour alpha 0.
			uiBounce.colorOn = uiBounce.colorOff = ColorPalette.inst.current.colUIBack_Corners; uiBounce.colorOn.a = 0.6f; uiBounce.colorOff.a = 0;
		}
		gameObject.SetActive(true);
	}
	public void Hide() {
		gameObject.SetActive(false);
		back.material.SetColor("_Color", Color.clear);
	}
}

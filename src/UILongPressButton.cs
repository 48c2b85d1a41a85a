/*
 * Undo button that fires on a long or deep press. Pointer down sets _pressed and pointer up or
 * exit clears it. Each frame while it is held, WhilePressed adds unscaled time to
 * LM.inst.undoPressTimer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
 
public sealed class UILongPressButton : Button, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
	public bool _pressed;
	
    public void Update()
    {
        if (_pressed)
        {
            WhilePressed();
        }
    }
 
    public void OnPointerDown(PointerEventData eventData)
    {
        _pressed = true;
    }
 
    public void OnPointerUp(PointerEventData eventData)
    {
        _pressed = false;
    }
 
	public void OnPointerExit(PointerEventData eventData) {
		_pressed = false;
	}
	
	public void WhilePressed() {
		// Unscaled time keeps the hold counting even when the time scale is 0.
		LM.inst.undoPressTimer += Time.unscaledDeltaTime;

		if(Input.touchPressureSupported) {
		    Touch touch = Input.GetTouch(0);
		    if(touch.pressure > 6) {
		        Debug.Log("Pressure.... " + touch.pressure);
				// Clearing _pressed before Undo gives one undo per press.
				_pressed = false;
		        LM.inst.undoPressTimer = 0;
		        LM.inst.deepPress = true;
		        LM.inst.Undo();
		    }
		}else {
			// Without pressure input, the undo fires once the button has been held for more than
			// 0.95 s.
			if(LM.inst.undoPressTimer > 0.95f) {
				_pressed = false;
				LM.inst.Undo();
			}		
		}
	}
}

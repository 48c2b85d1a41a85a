/*
 * Opens and closes the panel shown before the next daily puzzle, using infoOpen to choose the
 * direction. Each time the panel gains focus, it saves the game with both flags set to true.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public sealed class Panel_Daily_Next : UIContainer_Fade
{
    public static Panel_Daily_Next inst = null;
    public bool infoOpen = false;

	#region LIFECYCLE

	private void Awake()
	{
		inst = this;
	}

    public void Toggle()
    {
        if (!infoOpen)
        {
            FocusOnThis();
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_OPEN);
            infoOpen = true;
        }
        else
        {
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_CLOSE);
            infoOpen = false;
            CancelInput();
        }
    }

    protected override void OnGainedFocus()
    {
        base.OnGainedFocus();
        GM.inst.SaveGame(true, true);
    }

	#endregion

	#region INPUT
	
    public void OnClicked_Go()
    {
        Toggle();
    }

	#endregion
}

/*
 * Opens and closes the daily-mode intro panel, using infoOpen to track which way Toggle should go.
 * Opening fades out the undo display and closing restores its text. The game is saved each time
 * the panel gains focus.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public sealed class Panel_Daily_Intro : UIContainer_Fade
{
    public static Panel_Daily_Intro inst = null;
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
            UIScore.inst.FadeOut_Undo();
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_OPEN);
            infoOpen = true;
        }
        else
        {
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_CLOSE);
            infoOpen = false;
            UIScore.inst.UpdateText_Undos();
            CancelInput();
        }
    }

    protected override void OnGainedFocus()
    {
        base.OnGainedFocus();
        // Saves on every focus gain, not only the first.
        GM.inst.SaveGame(true);
    }

	#endregion

	#region INPUT
	
    public void OnClicked_Go()
    {
        Toggle();
    }

	#endregion
}

/*
 * Shows the panel that appears after a daily puzzle: the player's streak, the reward row, and a
 * live countdown to the next daily at local midnight. Toggle opens or closes it depending on
 * whether root is active. Opening fills the rewards, or hides them for players with unlimited, and
 * lays out the streak text and countdown. While infoOpen is true, Update rebuilds the countdown
 * once a second and flashes today's reward every frame. A language change relays the streak text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public sealed class Panel_Daily_Complete : UIContainer_Fade
{
    public static Panel_Daily_Complete inst = null;
    public UIHintRewards rewards;
    public bool infoOpen = false;
    public Text completeLabel;
    public Text nextLabel;
    public Text beatLabel;
    public RectTransform nextRect;
    public RectTransform backgroundRect;
    public RectTransform offsetRect;
    private float nextTick = 0f;
    /// <summary>
    /// Last countdown text built by ShowNextDaily.
    /// </summary>
    private string timeString = string.Empty;

	#region LIFECYCLE

	private void Awake()
	{
		inst = this;
	}

    protected override void OnGainedFocus()
    {
        base.OnGainedFocus();
    }

    private void OnEnable()
    {
        // Subscribed only while enabled and removed in OnDisable, so a disabled panel receives no
        // language callbacks.
        LM.onChangedLanguage += UpdateStreakText;
    }

    private void OnDisable()
    {
        LM.onChangedLanguage -= UpdateStreakText;
    }

    /// <summary>
    /// Decides between opening and closing from root.activeSelf rather than infoOpen; justFinished
    /// is passed on to rewards.Populate.
    /// </summary>
    public void Toggle(bool justFinished = false)
    {
        if (!root.activeSelf)
        {
            if (!GM.inst.saveData.hasUnlimited)
            {
                rewards.Populate(justFinished);
            }
            else
            {
                rewards.Hide();
            }
            UpdateStreakText();
            ShowNextDaily();
            UIDailyHole.inst.Show(true);
            FocusOnThis();
            LM.inst.DisableBottomButtons(false);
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

    /// <summary>
    /// Three layouts. Highest 5 with current 3 shows BEAT_YOUR_STREAK with 5. Highest 3 with
    /// current 3 shows BEST_STREAK with 3. Highest 1 or less leaves the line empty and uses the
    /// compact 35-wide background.
    /// </summary>
    private void UpdateStreakText()
    {
        if(GM.inst.saveData.highestDailyStreak > GM.inst.saveData.GetCurrentDailyStreak())
        {
            beatLabel.text = string.Format(LM.inst.GetLocalizedStringRaw("BEAT_YOUR_STREAK"), GM.inst.saveData.highestDailyStreak);
            nextRect.anchoredPosition = new Vector2(0f, -20f);
            backgroundRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 70f);
            offsetRect.anchoredPosition = new Vector3(10f, -95f);
        }
        else if(GM.inst.saveData.highestDailyStreak > 1)
        {
            beatLabel.text = string.Format(LM.inst.GetLocalizedStringRaw("BEST_STREAK"), GM.inst.saveData.highestDailyStreak);
            nextRect.anchoredPosition = new Vector2(0f, -20f);
            backgroundRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 70f);
            offsetRect.anchoredPosition = new Vector3(10f, -95f);
        }
        else
        {
            beatLabel.text = string.Empty;
            nextRect.anchoredPosition = Vector2.zero;
            backgroundRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 35f);
            offsetRect.anchoredPosition = new Vector3(10f, -73f);
        }
    }

    /// <summary>
    /// Counts down to the next local midnight. At 22:30:15 the remaining span is 1:29:45, shown as
    /// hours, minutes and seconds. At 23:59:30 zero parts are dropped and only 30s shows. The span
    /// is under a day, so TimeSpan.Hours is enough.
    /// </summary>
    private void ShowNextDaily()
    {
        System.DateTime now = System.DateTime.Now;
        System.DateTime midnight = new System.DateTime(now.Year, now.Month, now.Day, 0, 0, 0, 0);
        midnight = midnight.AddDays(1);
        int hours = (midnight - now).Hours;
        int mins = (midnight - now).Minutes;
        int secs = (midnight - now).Seconds;
        if(hours > 0)
        {
            timeString = string.Format("{0}<color='#ccc'>h</color> {1}<color='#ccc'>m</color> {2}<color='#ccc'>s</color>", hours, mins, secs);
        }
        else if (mins > 0)
        {
            timeString = string.Format("{0}<color='#ccc'>m</color> {1}<color='#ccc'>s</color>", mins, secs);
        }
        else if (secs > 0)
        {
            timeString = string.Format("{0}<color='#ccc'>s</color>", secs);
        }
        else
        {
            timeString = "READY NOW!";
        }
        // The label gets the streak the next daily would reach (current plus 1) and the countdown
        // text.
        nextLabel.text = string.Format(LM.inst.GetLocalizedString("DAILY_NEXT", nextLabel), GM.inst.saveData.GetCurrentDailyStreak() + 1, timeString);
    }
    private void Update()
    {
        if (infoOpen)
        {
            if (nextTick < Time.time)
            {
                // Scaled time, so the countdown refreshes once per game second.
                nextTick = Time.time + 1f;
                ShowNextDaily();

            }
            rewards.FlashToday();
        }
    }

	#endregion

	#region INPUT
	
    public void OnClicked_Go()
    {
        Toggle();
    }

    /// <summary>
    /// Does the same as Toggle's closing branch, without checking root first.
    /// </summary>
    public void Close()
    {
        SM.inst.PlaySFX(SFXType.UI_SETTINGS_CLOSE);
        infoOpen = false;
        CancelInput();
    }
	#endregion
}

/*
 * One day cell in the reward row. SetState fills the day and reward labels and colours them by
 * Past, Future or Today. It caches the day so LanguageChanged can rebuild the labels when the
 * language switches. Flash pulses the outline for today's award.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHintRewards_Item : MonoBehaviour {

	public Image back;
	public Text dayLabel, rewardLabel;
	public Image outline;
	public Image icon;
	public CanvasGroup canvas;

	RewardState state;

	/// <summary>
	/// A value of -1 means no day; the labels then show ? and x5.
	/// </summary>
	int cachedDay = -1;



	void OnEnable () {
		LM.onChangedLanguage += LanguageChanged;
	}
	
	void OnDisable () {
		LM.onChangedLanguage -= LanguageChanged;
	}

	public void SetState(int day, RewardState s) {
		state = s;
		Color c = ColorPalette.inst.current.colUIBack_Tutorials;
		c.a = 0.5f;
		back.color = c;

		cachedDay = day;
		if(day > -1) {
			dayLabel.text = string.Format(LM.inst.GetLocalizedStringRaw("DAYILY_DAY"), day);
			// The reward is the day clamped to 1..5: day 0 shows x1 and day 7 shows x5.
			rewardLabel.text = string.Format("x{0}", Mathf.Clamp(day, 1, 5));
		}else {
			dayLabel.text = string.Format(LM.inst.GetLocalizedStringRaw("DAYILY_DAY"), "?");
			rewardLabel.text = "x5";
		}

		if(state == RewardState.Past) {
			dayLabel.color = icon.color = Color.white;
			outline.color = new Color(1f, 1f, 1f, 0.5f);
		}else if(state == RewardState.Future) {
			dayLabel.color = icon.color = new Color(1f, 1f, 1f, 0.5f);
			outline.color = Color.clear;
		}else {
			dayLabel.color = icon.color = Color.white;
			outline.color = Color.white;
		}
	}

	void LanguageChanged() {
		if(cachedDay > -1) {
			dayLabel.text = string.Format(LM.inst.GetLocalizedStringRaw("DAYILY_DAY"), cachedDay);
			rewardLabel.text = string.Format("x{0}", Mathf.Clamp(cachedDay, 1, 5));
		}else {
			dayLabel.text = string.Format(LM.inst.GetLocalizedStringRaw("DAYILY_DAY"), "?");
			rewardLabel.text = "x5";
		}
	}

	public void Flash(bool award) {
		if(!award) {
			if(outline.color.a > 0) outline.color = new Color(1f, 1f, 1f, 0f);
			return;
		}
		// Pulse alpha runs from 0.3 to 1.3 from Time.time, so repeated calls animate the outline;
		// without an award the outline is just cleared.
		if(state == RewardState.Today) {
			float f = Mathf.PingPong(Time.time * 2.0f, 1.0f) + 0.3f;
			outline.color = new Color(1f, 1f, 1f, f);
		}
	}
	
	public void SetVisible(bool show) {
		if(canvas != null) {
			canvas.alpha = show ? 1:0.5f;
		}
	}
}

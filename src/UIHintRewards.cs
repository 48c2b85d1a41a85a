/*
 * Fills the daily hint-reward texts from the saved streak, and flashes today's item when the hole
 * was just finished.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIHintRewards : MonoBehaviour {

	public UIHintRewards_Item[] rewardItems;
	public UIHintRewards_Item rewardItemsLast;
	public Text rewardHeading, rewardTomorrow;
	public UIHintRewards_Item todayReward;
	bool award = false;

	public void Populate(bool justFinished = false) {
		award = justFinished;
		// Get the current streak
		int currentStreak = GM.inst.saveData.GetCurrentDailyStreak() - 1;
		// Get tomorrow's hints
		int tomorrow = Mathf.Clamp(currentStreak + 2, 1, 5);

		if(rewardHeading != null) {
			// Uses the singular string for a count of 1 or less, and the plural one, clamped to
			// 1..5, otherwise.
			if(currentStreak+1 > 1) {
				rewardHeading.text = string.Format(LM.inst.GetLocalizedString("DAILY_HINTS", rewardHeading), Mathf.Clamp(currentStreak+1, 1, 5));
			}else {
				rewardHeading.text = string.Format(LM.inst.GetLocalizedString("DAILY_HINT", rewardHeading), currentStreak+1);
			}
			
			rewardTomorrow.text = string.Format(LM.inst.GetLocalizedString("DAILY_HINT_NEXT", rewardTomorrow), tomorrow);
			
			// The heading shows only after the hole has just been finished.
			rewardHeading.gameObject.SetActive(award);
		}

        rewardItems[0].SetState(GM.inst.saveData.GetCurrentDailyStreak(), RewardState.Today);
	}

	public void FlashToday() {
		if(rewardItems[0] != null) {
			rewardItems[0].Flash(award);
		}
	}
    
	public void Hide() {
		if(gameObject.activeSelf) gameObject.SetActive(false);
	}
}

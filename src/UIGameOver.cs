/*
 * Game-over panel. Show(true) writes the saved hole into the score text and fades the panel in
 * over about a second. Show(false) fades either just the buttons or the whole panel, deactivating
 * it in the latter case. Reset clears the static obstacle and bonus lists, fades the buttons and
 * reloads the _Sandbox scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIGameOver : MonoBehaviour {
	public static UIGameOver inst;

	public RectTransform rootrect;
	public CanvasGroup canvasGroup, canvasGroupButtons;
	public Text textTotalScore;

	void Awake()
	{
		inst = this;
		// Starts hidden and non-interactive until Show(true) is called.
		canvasGroup.alpha = 0;
		canvasGroup.interactable = false;
	}

	public void Show(bool state, bool buttons = false) {
		if(state) {
			textTotalScore.text = GM.inst.saveData.hole.ToString();
			canvasGroup.alpha = 0f;
			canvasGroupButtons.alpha = 1f;
			gameObject.SetActive(true);
			StartCoroutine(ShowNow(1));
		}
		else StartCoroutine(ShowNow(0, buttons));
	}
	
	IEnumerator ShowNow(float a, bool buttons = true) {
		if(a > 0) {
			while(canvasGroup.alpha < 1) {
				canvasGroup.alpha += Time.deltaTime;
				yield return null;
			}
			canvasGroup.interactable = true;
		}else {
			if(buttons) {
				while(canvasGroupButtons.alpha > 0) {
					canvasGroupButtons.alpha -= Time.deltaTime;
					yield return null;
				}
				canvasGroup.interactable = false;
			}else {
				while(canvasGroup.alpha > 0) {
					canvasGroup.alpha -= Time.deltaTime;
					yield return null;
				}
				gameObject.SetActive(false);
				canvasGroup.interactable = false;
			}
		}
	}

	public void OnClicked_Reset() {
		Debug.Log("RESET");
		// Static lists outlive a scene load, so they are emptied before the reload.
		Obstacle.obstacles.Clear();
		BonusPointsTile.bonuses.Clear();
		StartCoroutine(FadeAndRestart());
	}

	IEnumerator FadeAndRestart() {
		while(canvasGroupButtons.alpha > 0) {
			canvasGroupButtons.alpha -= Time.deltaTime;
			yield return null;
		}
		Application.LoadLevel("_Sandbox");
	}

	public void OnClicked_Share() {
		Debug.Log("SHARE");
	}

	public void OnClicked_GameCentre() {
		Debug.Log("GAME CENTRE");
	}
}

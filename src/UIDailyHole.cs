/*
 * Shows and hides the daily-hole panel. Show stops any running fade and starts FadeNow. FadeNow
 * lays out the share, leaderboard and hint-award rows, fades the canvas group and, if useSlide is
 * set, slides sliderect between slidePositionOut and slidePositionIn. Interaction stays off until
 * the fade finishes. OnClickedShare toggles shareOpen and opens the share prompt, starting the GIF
 * save only on the first open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UIDailyHole : MonoBehaviour {
	public static UIDailyHole inst;

	public GameObject root;
	public CanvasGroup _canvasGroup;
	public bool blockFade;

	[Header("Sliding")]
	public RectTransform sliderect;
	public bool useSlide;
	
	public Vector2 slidePositionIn = Vector2.zero;
	public Vector2 slidePositionOut = Vector2.zero;
	public float slideTime = 1;
	public UIBounce shareUIBounce;

	[Header("General")]
	public Vector3 pos;
	public Vector2 offset;
	public RectTransform rootrect, offsetrect;
	public RectTransform leaderbordRect, leaderbordRect_Android, hintAwardRect, shareRect;
	public UIPosition uiPosition;
	public CanvasGroup canvasGroup, canvasGroupShare, canvasRate;
	public GameObject imageRateBounce;
	public RectTransform mainMover;
	public CanvasGroup canvasGroupLeaderboard, canvasGroupLeaderboard_Android;

	public GameObject shareBounce;
	public bool shareOpen = false;


	void Awake()
	{
		inst = this;
	}

	/// <summary>
	/// Places the slider at its out position so the first Show slides in from slidePositionOut.
	/// </summary>
	void OnEnable() {
		if(useSlide) sliderect.anchoredPosition = slidePositionOut;
	}

	IEnumerator FadeNow(bool state) {
		root.SetActive(true);
		float target = state ? 1.0f : 0.0f;
		
		_canvasGroup.interactable = false;

		// The share row appears only when a GIF recording exists, and the rows below move down to
		// make room; without unlimited, for example, leaderboard y goes from -15 to -72.
		bool showShare = LM.inst.HasGifRecording();
		canvasGroupShare.alpha = showShare ? 1:0;
		canvasGroupShare.blocksRaycasts = showShare;
		canvasGroupShare.interactable = showShare;
		shareBounce.SetActive(showShare);

		if(!GM.inst.saveData.hasUnlimited) {
			leaderbordRect.anchoredPosition = new Vector2(0, showShare ? -72:-15);
			leaderbordRect_Android.anchoredPosition = new Vector2(0, showShare ? -125:-65);
			shareRect.anchoredPosition = new Vector2(0, 70);
			hintAwardRect.anchoredPosition = new Vector2(0, showShare ? -220:-164);
		}else {
			leaderbordRect.anchoredPosition = new Vector2(0, showShare ? -138:-72);
			leaderbordRect_Android.anchoredPosition = new Vector2(0, showShare ? -164:-125);
			shareRect.anchoredPosition = new Vector2(0, 35);
		}

		// Fade in android always
		canvasGroupLeaderboard_Android.alpha = 1;
		canvasGroupLeaderboard_Android.interactable = true;
		canvasGroupLeaderboard_Android.blocksRaycasts = true;
		// And hide iOS always
		canvasGroupLeaderboard.alpha = 0;
		canvasGroupLeaderboard.interactable = false;
		canvasGroupLeaderboard.blocksRaycasts = false;

		// Starts from the opposite alpha so each call plays the full fade, even if Show cut off a
		// previous one.
		if(target == 1) { // Coming on.. so make sure it's off first
			_canvasGroup.alpha = 0f;
		}else { // Hiding... Make sure it's on to start
			_canvasGroup.alpha = 1f;
		}

		if(useSlide) {
			Go.killAllTweensWithTarget(sliderect);
			if(state) {
				Go.to(sliderect, slideTime, new GoTweenConfig().anchoredPosition(slidePositionIn, false).setEaseType(GoEaseType.QuadOut));
			}else {
				Go.to(sliderect, slideTime, new GoTweenConfig().anchoredPosition(slidePositionOut, false).setEaseType(GoEaseType.QuadIn));
			}
		}
		float elapsed = 0;
		// Loops until alpha reaches the target and slideTime has passed. Alpha moves 3 per second,
		// so the fade itself takes 1/3 s; with slideTime 1 the loop lasts about 1 s, keeping input
		// blocked until the slide ends.
		while(_canvasGroup.alpha != target || elapsed < slideTime) {
			_canvasGroup.alpha = Mathf.MoveTowards(_canvasGroup.alpha, target, Time.deltaTime * 3);
			elapsed += Time.deltaTime;
			yield return null;
		}
		_canvasGroup.interactable = state;
		_canvasGroup.blocksRaycasts = state;

		// After showing, the undo count is refreshed and the share bounce sound is enabled; only a
		// hide turns shareBounce off.
		if(state) {
			UIScore.inst.UpdateText_Undos();
			shareUIBounce.playSound = true;
			yield break;
		}
		
		shareBounce.SetActive(false);
	}

	public void Show(bool state) {
		// A fade still running would fight the new one.
		StopAllCoroutines();
		StartCoroutine(FadeNow(state));
	}

    public void OnClicked_Achivements()
    {
        GM.inst.TryOpenGoogleAchievements();
    }

    public void OnClickedLeaderboard()
    {
        GM.inst.TryOpenGoogleLeaderboards(GM.GooglePlayLeaderboardType.Daily);
    }

	public void OnClickedShare() {
		blockFade = true;
		Debug.Log("Clicked share");
		if(!shareOpen) { // open!
			// The first open sets gifSaved and processingGifSave and starts recorder2.Save; later
			// opens show the prompt with progress already at 1.
			if(!LM.inst.gifSaved) {
				LM.inst.gifSaved = true;
				LM.inst.processingGifSave = true;
				Panel_SharePrompt.inst.ShowSharePrompt();
				LM.inst.recorder2.Save();
			}else {
				Panel_SharePrompt.inst.ShowSharePrompt();
				Panel_SharePrompt.inst.SetSaveProgress(1);
			}
			SM.inst.PlaySFX(SFXType.UI_SETTINGS_OPEN);

			shareOpen = true;
		}else {
			blockFade = false;
			SM.inst.PlaySFX(SFXType.UI_SETTINGS_CLOSE);

			shareOpen = false;
		}
	}


	public void PanelHasClosed(AbstractGoTween tween) {
	}

	public void OnGainedFocus()
    {
    }
}

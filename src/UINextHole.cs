/*
 * Drives the between-holes results panel. It lays out the next, share, leaderboard and rate-us
 * controls from the current hole number and whether a GIF recording exists, shows an optional
 * bonus message, and toggles the share prompt. SetRateUs stores the shouldRate flag that
 * SetupButtons later reads when placing the main group, so Open runs them in that order.
 * PopulateBonusText calls SetupButtons(false), so that path never opens the leaderboard panel. The
 * instance is published through the static inst field, and UIScore reads showBonus and bonusText
 * from it every frame to pulse the bonus text.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public sealed class UINextHole : UIContainer_Fade
{
    /// <summary>
    /// Assigned in Awake; if more than one instance wakes, the last one replaces the earlier.
    /// </summary>
    public static UINextHole inst;
    
    public AnimationCurve offsetX = new AnimationCurve();
    public AnimationCurve offset_Y = new AnimationCurve(new Keyframe(9.5f, 13), new Keyframe(10, 12));
    [Header("General")]
    public Vector3 pos;
    public Vector2 offset;
    
    
    public RectTransform rootrect;
    public RectTransform offsetrect;
    public RectTransform sharerect;
    public RectTransform nextRect;
    public RectTransform leaderboardRect;
    public RectTransform leaderboardRect_Android;
    public RectTransform rateRect;
    public UIPosition uiPosition;
    public CanvasGroup canvasGroup;
    public CanvasGroup canvasGroupShare;
    public CanvasGroup canvasRate;
    public GameObject imageRateBounce;
    public RectTransform mainMover;

    public CanvasGroup canvasGroupNext;
    public CanvasGroup canvasGroupLeaderboard;
    public CanvasGroup canvasGroupLeaderboard_Android;
    public CanvasGroup canvasGroupBonus;
    public SlideUI mainShare;

    public UIKey buttonReplay;
    public UIKey buttonNext;
    public UIKey buttonShare;
    public UIKey buttonLeaderboard;
    public UIKey buttonSettings;

    public GameObject imagePlayBounce;
    public UIBounce shareUIBounce;

    public Image imageSettings;
    public Image imageLeaderboards;
    public Image imageShare;

    public Text bonusText;

    public bool settingsOpen;
    /// <summary>
    /// Toggled by OnClickedShare: true while the share prompt is up, and decides whether the next
    /// click opens or closes it.
    /// </summary>
    public bool shareOpen;
    
    public GameObject debugGifShareButton;
    /// <summary>
    /// Set by PopulateBonusText from a non-empty message. It is public because UIScore.Update
    /// rewrites bonusText's alpha every frame while it is true.
    /// </summary>
    public bool showBonus;
    /// <summary>
    /// Cached by SetRateUs and read by SetupButtons; calling SetupButtons first uses whatever value
    /// was stored last time.
    /// </summary>
    private bool shouldRate;

    private void Awake()
    {
        inst = this;
    }

    /// <summary>
    /// A null or empty string hides the bonus group (alpha to 0 over 0.5 s) and clears the text. A
    /// non-empty string shows the group, sets the text to full alpha and plays the unfold sound 1.5
    /// s later.
    /// </summary>
    public void PopulateBonusText(string s)
    {
        this.showBonus = !string.IsNullOrEmpty(s);

        // Unlimited players get one of three random congratulation strings in place of the given
        // message; integer Random.Range excludes its upper bound, so ranNum is 1, 2 or 3.
        if (GM.inst.saveData.hasUnlimited && showBonus)
        {
            int ranNum = UnityEngine.Random.Range(1, 4); // 1 - 3
            s = LM.inst.GetLocalizedStringRaw(string.Format("DAILY_CONGRATS_{0}", ranNum));
        }

        if (showBonus)
        {
            // UIScore.Update rewrites this alpha every frame while showBonus is true, so the text
            // starts each showing from a known full alpha.
            bonusText.color = new Color(bonusText.color.r, bonusText.color.g, bonusText.color.b, 1f);
        }

        this.bonusText.text = s;
        this.canvasGroupBonus.alphaTo(0.5f, showBonus ? 1f : 0f);

        if (showBonus)
        {
            StartCoroutine(PlayBonusSoundDelayed(1.5f));
        }

        SetupButtons(false);
    }

    /// <summary>
    /// Runs as a coroutine on this component, so deactivating the GameObject before the delay ends
    /// stops it and the sound never plays.
    /// </summary>
    private IEnumerator PlayBonusSoundDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        SM.inst.PlaySFX(SFXType.UNFOLD_BONUS, false);
    }

    public void OnClickedDebugGifShare()
    {
        Debug.Log("Initialising gif share");
        // The caption is the localized SHARE_PROGRESS format string with the saved hole number as
        // {0}; the attachment is the file at LM's GIF save path.
        GM.inst.ShareScreenshot(string.Format(LM.inst.GetLocalizedStringRaw("SHARE_PROGRESS"), GM.inst.saveData.hole), LM.inst.gifSavePath);
    }

    public void OnClickedLeaderboard()
    {
        GM.inst.TryOpenGoogleLeaderboards(GM.GooglePlayLeaderboardType.Campaign);
    }

    public void OnClickedAchievements()
    {
        GM.inst.TryOpenGoogleAchievements();
    }

    public void Open()
    {
        // SetupButtons assigns mainMover in every branch, so after this pair only the rateRect
        // position, rate alpha, interactivity and bounce from SetRateUs survive.
        this.SetRateUs();
        SetupButtons();
        FocusOnThis();
    }

    public void OnClickedShare()
    {            
        // The base-class blockFade flag is raised on every click and cleared only in the closing
        // branch, so it stays true while the share prompt is open.
        blockFade = true;

        if (!shareOpen)
        {
            // Close Leaderboards panel
            Panel_Leaderboard.inst.Hide(true);
            
            // The GIF is saved at most once while gifSaved stays true. The first open marks it
            // saved, sets processingGifSave and starts recorder2.Save. Later opens skip the save
            // and show the prompt with its progress already at 1.
            if (!LM.inst.gifSaved)
            {
                LM.inst.gifSaved = true;
                LM.inst.processingGifSave = true;

                // Open share panel
                Panel_SharePrompt.inst.ShowSharePrompt();
                LM.inst.recorder2.Save(); 
            }
            else
            {
                // Open share panel
                Panel_SharePrompt.inst.ShowSharePrompt();
                Panel_SharePrompt.inst.SetSaveProgress(1);
            }

            SM.inst.PlaySFX(SFXType.UI_SETTINGS_OPEN, false);
            shareOpen = true;
        }
        else
        {
            // Closing reverses the opening steps: the leaderboard panel comes back, focus returns
            // to this container and the close sound plays.
            Panel_Leaderboard.inst.Hide(false);
            FocusOnThis();
            blockFade = false;
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_CLOSE, false);
            shareOpen = false;
        }
    }

    /// <summary>
    /// Has a GoTween-callback signature; the tween argument is not used. It lifts the global input
    /// block, re-enables next and share, and from hole 2 on snaps the Android leaderboard and share
    /// groups to full alpha at once, with no fade.
    /// </summary>
    public void PanelHasClosed(AbstractGoTween tween)
    {
        SprocketInputModule.inst.blockInput = false;

        this.canvasGroupShare.interactable = true;
        this.canvasGroupNext.interactable = true;
        this.buttonNext.SetDisabled(false);
        this.buttonShare.SetDisabled(false);
        this.imagePlayBounce.SetActive(false);

        if (LM.inst.currentHole.hole > 1)
        {
            if (this.canvasGroupLeaderboard_Android.alpha < 1f)
            {
                this.canvasGroupLeaderboard_Android.alpha = 1f;
                this.canvasGroupLeaderboard_Android.interactable = true;
                this.canvasGroupLeaderboard_Android.blocksRaycasts = true;
            }

            if (this.canvasGroupShare.alpha < 1f)
            {
                this.canvasGroupShare.alpha = 1f;
                this.canvasGroupShare.interactable = true;
            }
        }
    }

    protected override void OnGainedFocus()
    {
        // Passes false to LM.DisableBottomButtons whenever this container takes focus.
        LM.inst.DisableBottomButtons(false);
    }

    /// <summary>
    /// Cancel input leaves the results open; the game closes them with ForceGoBack.
    /// </summary>
    public override void CancelInput()
    {
    }

    /// <summary>
    /// The GIF test matches the one in SetupButtons. Example: hole 8 with a recording and a rate
    /// prompt puts rateRect at y -290 and mainMover at y 42. Hole 5 with a prompt gives -280 and
    /// 70. No prompt leaves mainMover at zero and hides the rate group, stopping its clicks and
    /// raycasts.
    /// </summary>
    public void SetRateUs()
    {
        shouldRate = GM.inst.ShouldWeShowRateUs();
        // GIFs apply only from hole 7 on, and only when the hole was recorded.
        bool haveGifs = (LM.inst.currentHole.hole > 6 && LM.inst.HasGifRecording());
        rateRect.anchoredPosition = new Vector2(0, haveGifs ? -290 : -280);
        mainMover.anchoredPosition = shouldRate ? new Vector2(0, haveGifs ? 42 : 70) : Vector2.zero;
        canvasRate.alpha = shouldRate ? 1 : 0;
        canvasRate.interactable = canvasRate.blocksRaycasts = shouldRate;
        imageRateBounce.SetActive(shouldRate);
    }

    /// <summary>
    /// There are three layout tiers. Holes 1–3 move only next (y -72) and zero mainMover. Holes
    /// 4–6, or any hole without a recording, put next at -140 and both leaderboard rects at -30.
    /// Hole 7 on with a recording uses -180 and -70. A rate prompt lifts mainMover to y 55 in
    /// either of the upper tiers. Example: hole 9 without a recording takes the middle tier.
    /// </summary>
    public void SetupButtons(bool doLeaderboards = true)
    {
        bool haveGifs = (LM.inst.currentHole.hole > 6 && LM.inst.HasGifRecording());
        // The share button is disabled unless the hole is 7 or later and a recording exists.
        buttonShare.SetDisabled(!haveGifs);
        imagePlayBounce.SetActive(LM.inst.currentHole.hole < 3);
        // The share bounce plays its sound only on hole 7, the first hole where sharing can be
        // enabled.
        shareUIBounce.playSound = (haveGifs && LM.inst.currentHole.hole == 7);
        sharerect.anchoredPosition = new Vector2(0, 135);
        if (LM.inst.currentHole.hole < 4)
        {
            nextRect.anchoredPosition = new Vector2(0, -72);
            mainMover.anchoredPosition = Vector3.zero;
        }
        else if (LM.inst.currentHole.hole < 7 || !haveGifs)
        {
            nextRect.anchoredPosition = new Vector2(0, -140);
            leaderboardRect.anchoredPosition = new Vector2(0, -30);
            leaderboardRect_Android.anchoredPosition = new Vector2(0, -30);
            mainMover.anchoredPosition = shouldRate ? new Vector2(0, 55) : new Vector2(0, -40);
        }
        else
        {
            nextRect.anchoredPosition = new Vector2(0, -180);
            leaderboardRect.anchoredPosition = new Vector2(0, -70f);
            leaderboardRect_Android.anchoredPosition = new Vector2(0, -70f);
            mainMover.anchoredPosition = shouldRate ? new Vector2(0, 55) : new Vector2(0, -55);
        }

        // From hole 4 on, the Android leaderboard group fades in over 1 s if not already fully
        // visible. Share fades in only when a recording exists and the rate prompt is not shown;
        // otherwise it is hidden at once.
        if (LM.inst.currentHole.hole > 3)
        {
            if (this.canvasGroupLeaderboard_Android.alpha < 1f)
            {
                // Interactivity is switched on immediately, before the 1 s fade finishes.
                this.canvasGroupLeaderboard_Android.interactable = true;
                this.canvasGroupLeaderboard_Android.blocksRaycasts = true;
                this.canvasGroupLeaderboard_Android.alphaTo(1f, 1f);
            }

            if (haveGifs && !shouldRate)
            {
                if (this.canvasGroupShare.alpha < 1f)
                {
                    this.canvasGroupShare.alphaTo(1f, 1f);
                    this.canvasGroupShare.interactable = true;
                }
            }
            else
            {
                this.canvasGroupShare.alpha = 0f;
                this.canvasGroupShare.interactable = false;
            }

            if (doLeaderboards)
            {
                // Auto-opens the leaderboard panel only when the hole is complete, no switch is in
                // progress, and the player either has unlimited or has no daily bonus hints left
                // to award.
                if ((GM.inst.saveData.hasUnlimited || GM.inst.saveData.dailyBonusHintsToAward <= 0)
                    && !LM.inst.isSwitching && LM.inst.currentHole.complete)
                {

                    Panel_Leaderboard.inst.Open();
                }
            }
        }
        else
        {
            // Holes 1–3 hide both groups instantly and make them non-interactive; only the Android
            // group also stops blocking raycasts.
            this.canvasGroupLeaderboard_Android.alpha = 0f;
            this.canvasGroupLeaderboard_Android.interactable = false;
            this.canvasGroupLeaderboard_Android.blocksRaycasts = false;
            this.canvasGroupShare.alpha = 0f;
            this.canvasGroupShare.interactable = false;
        }
    }

    /// <summary>
    /// Shows the play bounce and instantly hides the Android leaderboard and share groups.
    /// PanelHasClosed or SetupButtons can bring them back.
    /// </summary>
    public void FlashPlayImage()
    {
        if (!this.imagePlayBounce.activeSelf)
        {
            this.imagePlayBounce.SetActive(true);
        }

        if (this.canvasGroupLeaderboard_Android.alpha > 0f)
        {
            this.canvasGroupLeaderboard_Android.alpha = 0f;
            this.canvasGroupLeaderboard_Android.interactable = false;
            this.canvasGroupLeaderboard_Android.blocksRaycasts = false;
        }

        if (this.canvasGroupShare.alpha > 0f)
        {
            this.canvasGroupShare.alpha = 0f;
            this.canvasGroupShare.interactable = false;
        }
    }
}

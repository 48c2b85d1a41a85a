/*
 * Runs the "more games" button and its panel. Show slides and fades the button group in or out,
 * and keeps it hidden while pieces are on display. The first time the button is shown, its icon
 * gets full colour and a bounce. OnClickedSettings opens or closes the panel, cross-fades the two
 * button visuals, and hides the leaderboard for a completed Campaign hole while open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public sealed class Panel_MoreGames : UIContainer_Fade
{
    public static Panel_MoreGames inst = null;
    public bool moreGamesOpen = false;
    public CanvasGroup settingButtonnCanvasGroup;
    public RectTransform settingsButtonRect;
    public UIKey settingsButtonKey;
    public UIBounce iconBounce;
    public Image icon3S;
    public RectTransform buttonRoot;
	public CanvasGroup[] gamesButtonVisuals;

    /// <summary>
    /// Last value applied by Show; the fade and slide run only when it changes.
    /// </summary>
    private bool currentShow = false;

	#region LIFECYCLE

    private void OnEnable()
    {
        LM.onChangedLanguage += LanguageChanged;
    }

    private void OnDisable()
    {
        LM.onChangedLanguage -= LanguageChanged;
    }

    private void Awake()
	{
		inst = this;
        settingButtonnCanvasGroup.alpha = 0f;
        settingButtonnCanvasGroup.interactable = false;
	}

    private void LanguageChanged()
    {

    }

    public void Show(bool show)
    {
        // Forced to hide while LM.inst.showingPieces is set.
        if (show && LM.inst.showingPieces)
        {
            show = false;
        }
        if (currentShow != show)
        {
            currentShow = show;
            settingButtonnCanvasGroup.alphaTo(0.5f, show ? 1f : 0f);
            settingButtonnCanvasGroup.interactable = show;
            settingButtonnCanvasGroup.blocksRaycasts = show;

            // Slides over 1 s to y -10 when shown and to y -100 when hidden.
            Go.to(buttonRoot, 1f, new GoTweenConfig().anchoredPosition(show ? new Vector2(0f, -10f) : new Vector2(0f, -100f)).setEaseType(GoEaseType.QuadOut));
        }
        if (show)
        {
            // A count below 1 means this is the first showing: the icon is highlighted and
            // bounces, and the count becomes 1, so later showings dim it to half alpha.
            if(GM.inst.saveData.showGamesCount < 1)
            {
                GM.inst.saveData.showGamesCount = 1;
                icon3S.color = Color.white;
                iconBounce.gameObject.SetActive(true);
            }
            else
            {
                icon3S.color = new Color(1f, 1f, 1f, 0.5f);
            }
        }
    }

    /// <summary>
    /// Unlike Show, this leaves currentShow and the slide position unchanged.
    /// </summary>
    public void ShowMoreGamesButton(bool show)
    {
        settingButtonnCanvasGroup.alphaTo(0.5f, show ? 1f : 0f);
        settingButtonnCanvasGroup.interactable = show;
        settingButtonnCanvasGroup.blocksRaycasts = show;
    }

    #endregion

    #region INPUT

    public void OnClickedSettings()
    {
        if (!moreGamesOpen)
        {
            FocusOnThis();

            if (iconBounce.gameObject.activeSelf)
            {
                iconBounce.gameObject.SetActive(false);
            }
            icon3S.color = new Color(1f, 1f, 1f, 0.5f);
            // Cross-fades the two visuals, so the array needs at least two entries.
            gamesButtonVisuals[0].alphaTo(0.5f, 0f);
            gamesButtonVisuals[1].alphaTo(0.5f, 1f);
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_OPEN);
            moreGamesOpen = true;
        }
        else
        {
            // Clears blockFade on the base class before ForceGoBack closes the panel.
            blockFade = false;
            gamesButtonVisuals[0].alphaTo(0.5f, 1f);
            gamesButtonVisuals[1].alphaTo(0.5f, 0f);

            SM.inst.PlaySFX(SFXType.UI_SETTINGS_CLOSE);
            moreGamesOpen = false;
            ForceGoBack();
        }

        // The leaderboard is hidden only for a completed Campaign hole, and only while this panel
        // is open.
        if (LM.inst.currentGameType == GameType.Campaign && LM.inst.currentHole.complete)
        {
            Panel_Leaderboard.inst.Hide(moreGamesOpen);
        }
    }

    public void OnClicked_Digby()
    {
        // Opens a fixed store page through Application.OpenURL.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.velbetix.digbyforever");
    }

    /// <summary>
    /// The empty body makes CancelInput do nothing here; the panel closes only through ForceGoBack
    /// in OnClickedSettings.
    /// </summary>
    public override void CancelInput()
    {
    }
	#endregion

	protected override void OnGainedFocus()
	{
		base.OnGainedFocus();
	}
}

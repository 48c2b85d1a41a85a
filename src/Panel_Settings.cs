using System;
using UnityEngine;

/// <summary>
/// Settings panel, opened and closed by the settings button. While it is open the campaign/daily
/// button is hidden; closing shows it again in the state of the game type being played.
/// </summary>
public sealed class Panel_Settings : UIContainer_Fade
{
    public static Panel_Settings inst = null;
    public bool settingsOpen = false;
    /// <summary>The settings button's group (the shop dims it while open from here).</summary>
    public CanvasGroup settingButtonnCanvasGroup;
    public CanvasGroup campaignButtonCanvasGroup;
    public GameObject iconCampaign;
    public GameObject iconDaily;
    public LanguageCode[] languages = { LanguageCode.EN, LanguageCode.RU };

    private void Awake()
    {
        inst = this;
    }

    public void SetCampaignButtonState(CampaignButtonVisualState state, bool animate)
    {
        bool show = state != CampaignButtonVisualState.None;
        Go.killAllTweensWithTarget(campaignButtonCanvasGroup);
        if (animate)
            campaignButtonCanvasGroup.alphaTo(0.3f, show ? 1f : 0f);
        else
            campaignButtonCanvasGroup.alpha = show ? 1f : 0f;
        campaignButtonCanvasGroup.interactable = campaignButtonCanvasGroup.blocksRaycasts = show;
        if (show)
        {
            iconCampaign.SetActive(state == CampaignButtonVisualState.Campaign);
            iconDaily.SetActive(state == CampaignButtonVisualState.Daily);
        }
    }

    CampaignButtonVisualState PlayedState()
    {
        if (!LM.inst.CanShowDaily)
            return CampaignButtonVisualState.None;
        return LM.inst.currentGameType == GameType.Daily ? CampaignButtonVisualState.Daily : CampaignButtonVisualState.Campaign;
    }

    public void OnClicked_Settings()
    {
        if (!settingsOpen)
        {
            settingsOpen = true;
            FocusOnThis();
            SetCampaignButtonState(CampaignButtonVisualState.None, true);
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_OPEN);
        }
        else
        {
            settingsOpen = false;
            ForceGoBack();
            SetCampaignButtonState(PlayedState(), true);
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_CLOSE);
        }
    }

    /// <summary>Escape closes the panel the same way as its button.</summary>
    public override void CancelInput()
    {
        if (settingsOpen)
            OnClicked_Settings();
        else
            base.CancelInput();
    }

    public void OnClicked_CampaignDaily()
    {
        LM.inst.SwitchGameType();
    }

    public void OnClicked_Shop()
    {
        Panel_BuyUndos.inst.OpenFromSettings();
    }

    public void OnClicked_Themes()
    {
        Panel_Themes.inst.Open();
    }

    /// <summary>Switches to the language after the current one in languages, wrapping round.</summary>
    public void OnClicked_Language()
    {
        int i = Array.IndexOf(languages, Language.CurrentLanguage());
        LM.inst.SetLanguage(languages[(i + 1) % languages.Length]);
    }
}

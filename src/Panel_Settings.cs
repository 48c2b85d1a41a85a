using System;
using UnityEngine;

/// <summary>
/// Settings panel, opened and closed by the settings button. Its campaign/daily button shows the
/// game type played (UIScore keeps it current while the panel is closed) and is hidden until the
/// daily unlocks.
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

    public void OnClicked_Settings()
    {
        if (!settingsOpen)
        {
            settingsOpen = true;
            FocusOnThis();
            SM.inst.PlaySFX(SFXType.UI_SETTINGS_OPEN);
        }
        else
        {
            settingsOpen = false;
            if (Panel_Themes.inst.root.activeSelf)
                Panel_Themes.inst.Close();
            ForceGoBack();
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

/*
 * Runs the shop panel where the player gets undos and hints, either by watching rewarded ads or
 * through the two store products "boostundo" and "unlimitedundo". ShowToBuyHint, ShowToBuyUndo and
 * OpenFromSettings set the heading or the button set and then take focus. While the panel is
 * visible, Update polls ad availability and enables or disables the ad keys. Each ad or purchase
 * starts through GM or Purchaser with a callback defined here. On success, the callback updates
 * save data and the score display and then closes the panel with CancelInput. OpenFromSettings and
 * the focus handlers dim and lock the settings button, and OnLostFocus unlocks it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public sealed class Panel_BuyUndos : UIContainer_Fade
{
    /// <summary>
    /// Assigned in Awake, so other scripts reach the panel through this field; it points to the
    /// last instance that woke.
    /// </summary>
    public static Panel_BuyUndos inst = null;

    public Text watchAdUndoLabel;
    public UIKey watchAdUndoKey;
    public RectTransform undoRect;

    public Text watchAdHintsLabel;
    public UIKey watchAdHintsKey;
    public RectTransform hintRect;

    public UIKey keyBuyBoost;
    public UIKey keyBuyUnlimited;

    public Text priceBoost;
    public RectTransform boostRect;

    public Text priceUnlimited;
    public RectTransform unlimitedRect;

    public Text heading;

    /// <summary>
    /// Unscaled time before which Update does nothing; it limits the ad-availability poll to once
    /// every 0.1 s.
    /// </summary>
    private float nextUpdate = 0f;

    /// <summary>
    /// Set only by OpenFromSettings and cleared in OnLostFocus; it tells OnLostFocus to fade the
    /// settings button back in.
    /// </summary>
    private bool showSettings = false;

    /// <summary>
    /// Chooses which watch-ad keys SetButtonState shows; the two purchase keys are active in every
    /// state.
    /// </summary>
    public enum ShowButtonsState
    {
        Undo,
        Hint,
        Both
    }

    /// <summary>
    /// The requested mode; SetButtonState may widen it to Both before applying it.
    /// </summary>
    private ShowButtonsState state = ShowButtonsState.Both;

	#region LIFECYCLE

	private void Awake()
	{
		inst = this;
	}

    /// <summary>
    /// Prices are read from Purchaser each time the panel opens, before the base fade runs, so the
    /// labels show the store's current strings.
    /// </summary>
    public override void OnSelectStateChanged(bool state)
    {
        if (state)
        {
            priceBoost.text = Purchaser.inst.GetPriceString("boostundo");
            priceUnlimited.text = Purchaser.inst.GetPriceString("unlimitedundo");
        }
        base.OnSelectStateChanged(state);
        SM.inst.PlaySFX(state ? SFXType.UI_MENU_OPEN : SFXType.UI_MENU_CLOSE);
    }


    private void Update()
    {
        if (!root.activeInHierarchy)
            return;

        if (nextUpdate > Time.unscaledTime)
            return;

        // Uses unscaled time, so polling continues even when Time.timeScale is 0.
        nextUpdate = Time.unscaledTime + 0.1f;

        // Ad availability can change while the panel is open, so keys and focus are reset on every
        // tick: focus goes to the undo ad key when an ad can play, otherwise to the boost purchase
        // key.
        if (GM.inst.IsAdAvailable())
        {
            watchAdHintsLabel.text = LM.inst.GetLocalizedString("WATCHAD", watchAdHintsLabel);
            watchAdUndoKey.SetDisabled(false);
            watchAdHintsKey.SetDisabled(false);
            watchAdUndoKey.FocusOnThis();
        }
        else
        {
            watchAdHintsLabel.text = LM.inst.GetLocalizedString("WATCHAD_NONE", watchAdHintsLabel);
            watchAdUndoKey.SetDisabled(true);
            watchAdHintsKey.SetDisabled(true);
            keyBuyBoost.FocusOnThis();
        }
    }

    /// <summary>
    /// ContextMenu adds this method to the component's menu in the Unity Inspector, so it can be
    /// triggered in the editor.
    /// </summary>
    [ContextMenu("Open Shop")]
    public void ShowToBuyHint()
    {
        // SetButtonState reads state, so state must be assigned first.
        state = ShowButtonsState.Hint;
        SetButtonState();
        heading.text = LM.inst.GetLocalizedString("OUT OF HINTS", heading);
        GM.inst.LogAnalytics("Open_Shop", new Dictionary<string, object>()
        {
            { "From", "Hints" },
            { "Type", LM.inst.currentGameType.ToString() },
            { "Complete", LM.inst.currentHole.complete}
        });
        FocusOnThis();
    }

    public void ShowToBuyUndo()
    {
        state = ShowButtonsState.Undo;
        SetButtonState();
        FocusOnThis();
    }

    /// <summary>
    /// Worked cases: Undo with saveData.hints at 0 becomes Both, so both ad keys show; Hint with
    /// saveData.undoes at 0 also becomes Both. In every other case only the ad key that matches the
    /// state is shown.
    /// </summary>
    private void SetButtonState()
    {
        if (state == ShowButtonsState.Undo && GM.inst.saveData.hints == 0)
        {
            state = ShowButtonsState.Both;
        }
        else if (state == ShowButtonsState.Hint && GM.inst.saveData.undoes == 0)
        {
            state = ShowButtonsState.Both;
        }

        if (state == ShowButtonsState.Both)
        {
            watchAdUndoKey.gameObject.SetActive(true);
            watchAdHintsKey.gameObject.SetActive(true);
            keyBuyBoost.gameObject.SetActive(true);
            keyBuyUnlimited.gameObject.SetActive(true);
        }
        else if (state == ShowButtonsState.Undo)
        {
            watchAdUndoKey.gameObject.SetActive(true);
            watchAdHintsKey.gameObject.SetActive(false);
            keyBuyBoost.gameObject.SetActive(true);
            keyBuyUnlimited.gameObject.SetActive(true);
        }
        else if (state == ShowButtonsState.Hint)
        {
            watchAdUndoKey.gameObject.SetActive(false);
            watchAdHintsKey.gameObject.SetActive(true);
            keyBuyBoost.gameObject.SetActive(true);
            keyBuyUnlimited.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Does not touch state, so the ad keys keep whatever set SetButtonState last applied.
    /// </summary>
    public void OpenFromSettings()
    {
        showSettings = true;
        Panel_Settings.inst.settingButtonnCanvasGroup.alphaTo(0.3f, 0f);
        Panel_Settings.inst.settingButtonnCanvasGroup.interactable = false;
        Panel_Settings.inst.settingButtonnCanvasGroup.blocksRaycasts = false;
        heading.text = LM.inst.GetLocalizedString("SHOP", heading);
        GM.inst.LogAnalytics("Open_Shop", new Dictionary<string, object>()
        {
            { "From", "Settings" },
            { "Type", LM.inst.currentGameType.ToString() },
            { "Complete", LM.inst.currentHole.complete}
        });
        FocusOnThis();
    }

    /// <summary>
    /// Applies the ad check at once instead of waiting for Update's first tick. The settings button
    /// stays locked while this panel has focus.
    /// </summary>
    protected override void OnGainedFocus()
    {
        if (GM.inst.IsAdAvailable())
        {
            watchAdUndoKey.SetDisabled(false);
            watchAdUndoKey.FocusOnThis();
        }
        else
        {
            watchAdUndoKey.SetDisabled(true);
            watchAdHintsKey.SetDisabled(true);
            keyBuyBoost.FocusOnThis();
        }

        Panel_Settings.inst.settingButtonnCanvasGroup.interactable = false;
        Panel_Settings.inst.settingButtonnCanvasGroup.blocksRaycasts = false;
    }

    /// <summary>
    /// Input to the settings button is always restored, but its alpha fades back only when the
    /// panel was opened from settings.
    /// </summary>
    protected override void OnLostFocus()
    {
        if (showSettings)
        {
            showSettings = false;
            Panel_Settings.inst.settingButtonnCanvasGroup.alphaTo(0.3f, 1f);
        }

        Panel_Settings.inst.settingButtonnCanvasGroup.interactable = true;
        Panel_Settings.inst.settingButtonnCanvasGroup.blocksRaycasts = true;
    }

    #endregion

    #region REWARDED ADS

    public void OnClicked_WatchAd()
    {
        Debug.Log("Watch ad");
        // GM.inst.PlayAd reports the result through the callback; the panel stays open until that
        // callback succeeds.
        GM.inst.PlayAd(WatchAd_Complete);
    }

    /// <summary>
    /// On failure nothing changes. On success it grants 40 undos, closes the panel, counts the ad,
    /// logs 40 as the amount, saves and shows a 4 s notification formatted with 40.
    /// </summary>
    public void WatchAd_Complete(bool success)
    {
        Debug.Log("Watch ad undoes complete! " + success);
        if (success)
        {
            GM.inst.AddUndo(40);
            UIScore.inst.UpdateScore(false);
            CancelInput();
            GM.inst.saveData.adCountUndo++;
            GM.inst.LogAnalytics("Currency_In", new Dictionary<string, object>()
            {
                { "HintCount", GM.inst.saveData.hintCount },
                { "CurrencyType", "Undo" },
                { "Amount", 40 },
                { "Source", "AD" }
            });
            // Runs after the counter increment, so the saved data includes this ad.
            GM.inst.SaveGame(true, true);
            Panel_Notification.inst.ShowNotificationFormat("BONUS_UNDOS", 4f, 40);
        }
    }

    public void OnClicked_WatchAd_Hints()
    {
        GM.inst.PlayAd(WatchAd_Hints_Complete);
    }

    public void WatchAd_Hints_Complete(bool success)
    {
        Debug.Log("Watch ad hint complete! " + success);
        if (success)
        {
            // One value feeds AddHints, the analytics Amount and the notification, so all three
            // report 6.
            int amount = 6;
            GM.inst.AddHints(amount);
            CancelInput();
            GM.inst.saveData.adCountHint++;
            GM.inst.LogAnalytics("Currency_In", new Dictionary<string, object>()
            {
                { "HintCount", GM.inst.saveData.hintCount },
                { "CurrencyType", "Hint" },
                { "Amount", amount },
                { "Source", "AD" }
            });
            UIScore.inst.UpdateScore(false);
            GM.inst.SaveGame(true, true);
            Panel_Notification.inst.ShowNotificationFormat("BONUS_HINTS", 3f, amount);
        }
    }

    public void OnClicked_WatchAd_Skip()
    {
        GM.inst.PlayAd(WatchAd_Skip_Complete);
    }

    public void WatchAd_Skip_Complete(bool success)
    {
        Debug.Log("Watch ad skip complete! " + success);
        if (success)
        {
            CancelInput();
            GM.inst.saveData.adCountSkip++;
            // Sets usedSkip and the skip time before saving, then calls LM.inst.SkipLevel only
            // after the save.
            GM.inst.saveData.usedSkip = true;
            GM.inst.LogAnalytics("Currency_In", new Dictionary<string, object>()
            {
                { "HintCount", GM.inst.saveData.hintCount },
                { "CurrencyType", "Skip" },
                { "Amount", 1 },
                { "Source", "AD" }
            });
            UIScore.inst.UpdateScore(false);

            // Local time, stored both as a DateTime and as its ToBinary long; DateTime.FromBinary
            // turns that long back into the same local value.
            var now = System.DateTime.Now;
            GM.inst.saveData.lastSkipTime = now;
            GM.inst.saveData.serialisedLastSkipTime = now.ToBinary();
            GM.inst.SaveGame(true, true);

            LM.inst.SkipLevel();
            Panel_Notification.inst.ShowNotificationFormat("BONUS_SKIP", 2f, 15);
        }
    }

    #endregion

    #region BUY CONSUMABLES

    public void OnClicked_BuyUndoConsumable()
    {
        Debug.Log("buy undo consumable");
        // The wait overlay blocks input for a fixed 5 s plus its fade. It closes on that timer and
        // not on the purchase result.
        Panel_PleaseWait.inst.ShowWait(5f);
        Purchaser.inst.BuyProductID("boostundo", OnPurchase_Boost_Complete);
    }

    /// <summary>
    /// Adds no undos itself; on Success it only refreshes the hints text and closes. Any other
    /// result leaves the panel open.
    /// </summary>
    public void OnPurchase_Boost_Complete(IAPResults result)
    {
        if (result == IAPResults.Success)
        {
            UIScore.inst.UpdateText_Hints();
            CancelInput();
        }
    }

    public void OnClicked_BuyUnlimited()
    {
        Debug.Log("buy unlimited undo");
        Panel_PleaseWait.inst.ShowWait(5f);
        Purchaser.inst.BuyProductID("unlimitedundo", OnPurchase_Unlimited_Complete);
    }

    public void OnPurchase_Unlimited_Complete(IAPResults result)
    {
        Debug.Log(string.Format("OnPurchase_Unlimited_Complete - {0}", result));
        if (result == IAPResults.Success)
        {
            UIScore.inst.UpdateText_Hints();
            CancelInput();
        }
    }

    #endregion
}

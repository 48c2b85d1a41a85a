/*
 * Runs the in-game HUD: the hole or daily heading, the undo, hint and skip buttons, and three
 * tutorial overlays. UpdateScore is the main entry point. It syncs the settings panel's campaign
 * button and sizes and fills the heading and skip label per language. It then either refreshes the
 * undo and hint buttons or, while the HUD is below full alpha, fades the HUD in without that
 * refresh. It also sets ready, which gates Update. Language changes arrive through
 * LM.onChangedLanguage while enabled and re-run UpdateScore without the fade. Update pulses
 * UINextHole's bonus text and the hint and undo flashers.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public sealed class UIScore : UIContainer
{
    /// <summary>
    /// Assigned in Awake; UINextHole and other code reach the HUD through it, and the last instance
    /// to wake wins.
    /// </summary>
    public static UIScore inst;
    
    /// <summary>
    /// Slides between (200,200), set in Awake as the hidden offset, and (-40,-40) when ShowUI shows
    /// the HUD.
    /// </summary>
    public RectTransform _offsetRect;
    public Text level;
    public Text undoes;
    public Text hints;
    public Text timer;
    public Text skips;

    public CanvasGroup canvasGroup;
    public GameObject dailyButton;
    public GameObject campaignButton;

    public CanvasGroup canvasUndo;
    public CanvasGroup canvasHint;
    public CanvasGroup canvasSkip;
    public CanvasGroup buttonUndoFlahser;
    public CanvasGroup buttonHintFlahser;
    public CanvasGroup undoTutorial;
    public CanvasGroup hintTutorial;
    public CanvasGroup resetTutorial;
    public LocalizationLabel resetLabel;

    public GameObject iconCampaign;
    public GameObject iconDaily;

    private int mPoints;
    private int mHole;

    /// <summary>
    /// Undo label colour captured in Awake; FlashUndoText tweens back to it.
    /// </summary>
    private Color defaultUndoCol;
    /// <summary>
    /// False until the first UpdateScore; Update returns immediately before then, so no pulsing
    /// happens.
    /// </summary>
    private bool ready;
    private float nextUpdate;
    private int lastEnergy;
    private int lastMin = 100;

    private void Awake()
    {
        inst = this;
        // The HUD starts at alpha 0 and at the hidden offset; UpdateScore's FadeUp and ShowUI
        // bring it in.
        this.canvasGroup.alpha = 0f;
        this.defaultUndoCol = undoes.color;
        _offsetRect.anchoredPosition = new Vector2(200f, 200f);
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled HUD receives no language callbacks
        // and the static event keeps no handler for it.
        LM.onChangedLanguage += LanguageChanged;
    }
    private void OnDisable()
    {
        LM.onChangedLanguage -= LanguageChanged;
    }

    public void SetIcon()
    {
        iconCampaign.SetActive(LM.inst.currentGameType == GameType.Campaign);
        iconDaily.SetActive(LM.inst.currentGameType == GameType.Daily);
    }

    public void ShowUI(bool state)
    {
        // Kills running tweens on the rect first, so a quick show-then-hide does not leave two
        // tweens fighting over its position.
        Go.killAllTweensWithTarget(_offsetRect);
        if (state)
        {
            UpdateScore();
            // Showing refreshes the score, then slides in over 1 s with QuadOut; hiding slides
            // back out with QuadIn.
            Go.to(_offsetRect, 1f, new GoTweenConfig().anchoredPosition(new Vector2(-40f, -40f)).setEaseType(GoEaseType.QuadOut));
            return;
        }
        else
        {
            Go.to(_offsetRect, 1f, new GoTweenConfig().anchoredPosition(new Vector2(200f, 200f)).setEaseType(GoEaseType.QuadIn));
        }
    }

    public void UpdateScore(bool lanChanged = false)
    {
        // Update settings panel campaign button if needed
        if (!Panel_Settings.inst.settingsOpen)
        {
            if (!LM.inst.CanShowDaily)
            {
                Panel_Settings.inst.SetCampaignButtonState(CampaignButtonVisualState.None, false);
            }
            else
            {
                if (LM.inst.currentGameType == GameType.Campaign)
                {
                    Panel_Settings.inst.SetCampaignButtonState(CampaignButtonVisualState.Campaign, false);
                }
                else if (LM.inst.currentGameType == GameType.Daily)
                {
                    Panel_Settings.inst.SetCampaignButtonState(CampaignButtonVisualState.Daily, false);
                }
                else
                {
                    Panel_Settings.inst.SetCampaignButtonState(CampaignButtonVisualState.None, false);
                }
            }
        }

        if (LM.inst.currentGameType == GameType.Campaign)
        {
            level.horizontalOverflow = HorizontalWrapMode.Overflow;
            // Example: campaign hole 3 in French shows the SS_HEADING_CAMPAIGN format with 3 at
            // size 32. Hole 12 shows just "12" at size 55 in every language.
            if (GM.inst.saveData.hole < 5)
            {
                level.text = string.Format(LM.inst.GetLocalizedStringRaw("SS_HEADING_CAMPAIGN"), GM.inst.saveData.hole);
                if (Language.CurrentLanguage() == LanguageCode.RU)
                {
                    level.fontSize = 28;
                }
                else if (Language.CurrentLanguage() == LanguageCode.FR || Language.CurrentLanguage() == LanguageCode.IT || Language.CurrentLanguage() == LanguageCode.JA)
                {
                    level.fontSize = 32;
                }
                else
                {
                    level.fontSize = 40;
                }
            }
            else
            {
                level.text = GM.inst.saveData.hole.ToString();
                level.fontSize = 55;
            }
        }
        else
        {
            level.text = LM.inst.GetLocalizedStringRaw("DAILY");
            // Daily headings wrap, while campaign headings overflow horizontally; the daily font
            // size is picked per language.
            level.horizontalOverflow = HorizontalWrapMode.Wrap;
            if (Language.CurrentLanguage() == LanguageCode.RU)
            {
                level.fontSize = 27;
            }
            else if (Language.CurrentLanguage() == LanguageCode.FR)
            {
                level.fontSize = 32;
            }
            else if (Language.CurrentLanguage() == LanguageCode.IT || Language.CurrentLanguage() == LanguageCode.JA || Language.CurrentLanguage() == LanguageCode.ZH_CN || Language.CurrentLanguage() == LanguageCode.ZH_TW)
            {
                level.fontSize = 30;
            }
            else
            {
                level.fontSize = 40;
            }
        }

        // Set skip text
        if (Language.CurrentLanguage() == LanguageCode.KO || Language.CurrentLanguage() == LanguageCode.RU)
        {
            skips.fontSize = 16;
        }
        else if (Language.CurrentLanguage() == LanguageCode.JA)
        {
            skips.fontSize = 20;
        }
        else if (Language.CurrentLanguage() == LanguageCode.DE || Language.CurrentLanguage() == LanguageCode.FR)
        {
            skips.fontSize = 22;
        }
        else if (Language.CurrentLanguage() == LanguageCode.IT || Language.CurrentLanguage() == LanguageCode.ES)
        {
            skips.fontSize = 24;
        }
        else
        {
            skips.fontSize = 28;
        }
        skips.text = LM.inst.GetLocalizedStringRaw("SKIP");

        // A language change forces an immediate refresh. Otherwise a HUD below full alpha fades in
        // through FadeUp, which does not call UpdateText, and a fully visible HUD refreshes and
        // calls FlashScore.
        if (lanChanged)
        {
            UpdateText();
        }
        else if (this.canvasGroup.alpha < 1f)
        {
            StartCoroutine(FadeUp());
        }
        else
        {
            UpdateText();
            FlashScore();
        }
        // Set on every call, so Update starts running after the first one.
        ready = true;
    }

    private void LanguageChanged()
    {
        UpdateScore(true);
    }

    private void UpdateText()
    {
        UpdateText_Undos();
        UpdateText_Hints();
    }

    /// <summary>
    /// Sets the palette's undo colour instantly, then tweens back to the captured default over 0.5
    /// s.
    /// </summary>
    public void FlashUndoText()
    {
        this.undoes.color = ColorPalette.inst.current.colUndo;
        this.undoes.colorTo(0.5f, defaultUndoCol);
    }

    /// <summary>
    /// Acts only if undo is visible; input is cut at once while the alpha fades.
    /// </summary>
    public void FadeOut_Undo()
    {
        if (this.canvasUndo.alpha > 0f)
        {
            this.canvasUndo.alphaTo(0.5f, 0f);
            this.canvasUndo.interactable = this.canvasUndo.blocksRaycasts = false;
        }
    }

    /// <summary>
    /// Hides skip if it shows. Only when skip is already hidden does it fall back to hiding the
    /// hint button.
    /// </summary>
    public void FadeOut_Skip()
    {
        if (this.canvasSkip.alpha > 0f)
        {
            this.canvasSkip.alphaTo(0.5f, 0f);
            this.canvasSkip.interactable = this.canvasSkip.blocksRaycasts = false;
        }
        else
        {
            if (this.canvasHint.alpha > 0f)
            {
                this.canvasHint.alphaTo(0.5f, 0f);
                this.canvasHint.interactable = this.canvasHint.blocksRaycasts = false;
            }
        }
    }

    public void UpdateText_Undos()
    {
        // The early return leaves the button in whatever state it had.
        if (LM.inst.clearingPuzzle || LM.inst.rebuildingLevel || LM.inst.isSkipping)
        {
            // Dont display undo during new piece intro generation
            return;
        }
        this.undoes.text = LM.inst.GetLocalizedString("UNDO", undoes);
        if (Language.CurrentLanguage() == LanguageCode.RU)
        {
            this.undoes.fontSize = 22;
        }
        else if (Language.CurrentLanguage() == LanguageCode.DE)
        {
            this.undoes.fontSize = 21;
        }
        else
        {
            this.undoes.fontSize = 28;
        }

        // Daily hides undo once the daily is done, there are no moves, or the current daily is
        // complete, and re-tweens on every call. Campaign shows it with at least one move on an
        // incomplete hole, and tweens only when the alpha has to change.
        if (LM.inst.currentGameType == GameType.Daily)
        {
            if (GM.inst.saveData.dailyComplete 
                || LM.inst.moves.Count < 1 
                || (LM.inst.currentDaily != null && LM.inst.currentDaily.complete))
            {
                this.canvasUndo.alphaTo(0.5f, 0f);
                this.canvasUndo.interactable = this.canvasUndo.blocksRaycasts = false;
            }
            else
            {
                this.canvasUndo.alphaTo(0.5f, 1f);
                this.canvasUndo.interactable = this.canvasUndo.blocksRaycasts = true;
            }
        }
        else
        {
            if (LM.inst.moves.Count > 0 && !LM.inst.currentHole.complete)
            {
                if (this.canvasUndo.alpha < 1f)
                {
                    this.canvasUndo.alphaTo(0.5f, 1f);
                    this.canvasUndo.interactable = this.canvasUndo.blocksRaycasts = true;
                }
            }
            else
            {
                if (this.canvasUndo.alpha > 0f)
                {
                    this.canvasUndo.alphaTo(0.5f, 0f);
                    this.canvasUndo.interactable = this.canvasUndo.blocksRaycasts = false;
                }
            }
        }
    }

    /// <summary>
    /// Daily hides hint and skip. Campaign holes 1–3 deactivate both objects. From hole 4, a
    /// hintCount of 0–2 shows hint, hides skip and picks the hint label. A hintCount above 2 fades
    /// hint out and, from hole 5, manages skip. On hole 4 with hintCount above 2 nothing changes.
    /// </summary>
    public void UpdateText_Hints()
    {
        if (LM.inst.clearingPuzzle || LM.inst.rebuildingLevel || LM.inst.isSkipping)
        {
            // Dont display hints during new piece intro generation
            return;
        }

        if (LM.inst.currentGameType == GameType.Daily)
        {
            this.canvasHint.alphaTo(0.5f, 0f);
            this.canvasHint.interactable = this.canvasHint.blocksRaycasts = false;
            this.canvasSkip.alphaTo(0.5f, 0f);
            this.canvasSkip.interactable = this.canvasSkip.blocksRaycasts = false;
        }
        else
        {
            if (GM.inst.saveData.hole < 4)
            {
                this.canvasHint.gameObject.SetActive(false);
                this.canvasHint.alpha = 0f;
                this.canvasSkip.gameObject.SetActive(false);
                this.canvasSkip.alpha = 0f;
            }
            else
            {
                if (GM.inst.saveData.hintCount > 2)
                {
                    if (GM.inst.saveData.hole > 4)
                    {
                        this.canvasHint.alphaTo(0.5f, 0f);
                        this.canvasHint.interactable = this.canvasHint.blocksRaycasts = false;
                        
                        // Skip is offered only while the hole is unfinished, pieces aren't
                        // flashing and an ad is available. If just the ad is missing during play,
                        // neither branch runs and skip keeps its state.
                        if (!LM.inst.currentHole.complete && !LM.inst.isFlashingPieces && GM.inst.IsAdAvailable())
                        {
                            if (!this.canvasSkip.gameObject.activeSelf)
                            {
                                this.canvasSkip.gameObject.SetActive(true);
                            }
                            if (this.canvasSkip.alpha == 0f)
                            {
                                this.canvasSkip.alphaTo(0.5f, 1f);
                            }
                            this.canvasSkip.interactable = this.canvasSkip.blocksRaycasts = true;
                        }
                        else if (LM.inst.currentHole.complete || LM.inst.isFlashingPieces)
                        {
                            if (this.canvasSkip.alpha > 0f)
                            {
                                this.canvasSkip.alphaTo(0.5f, 0f);
                            }
                            this.canvasSkip.interactable = this.canvasSkip.blocksRaycasts = false;
                        }
                    }
                }
                else
                {
                    if (this.canvasHint.alpha == 0f)
                    {
                        // The first reactivation of the hint object also starts the hint tutorial.
                        if (!this.canvasHint.gameObject.activeSelf)
                        {
                            this.canvasHint.gameObject.SetActive(true);
                            ToggleHintTutorial(true);
                        }
                        this.canvasHint.alphaTo(0.5f, 1f);
                        this.canvasHint.interactable = this.canvasHint.blocksRaycasts = true;
                    }

                    if (this.canvasSkip.alpha > 0f)
                    {
                        this.canvasSkip.alphaTo(0.5f, 0f);
                    }
                    this.canvasSkip.interactable = this.canvasSkip.blocksRaycasts = false;

                    // && binds tighter than ||, so the word HINT shows before hole 5, when no hint
                    // was ever used and exactly 5 remain, or with unlimited. Otherwise the
                    // remaining count shows (3 gives "3" at size 36), or the MOREUNDO string at
                    // zero.
                    if (GM.inst.saveData.hole < 5 || !GM.inst.saveData.usedHint && GM.inst.saveData.hints == 5 || GM.inst.saveData.hasUnlimited)
                    {
                        this.hints.text = LM.inst.GetLocalizedString("HINT", undoes);
                        if (Language.CurrentLanguage() == LanguageCode.RU)
                        {
                            this.hints.fontSize = 20;
                        }
                        else if (Language.CurrentLanguage() == LanguageCode.DE)
                        {
                            this.hints.fontSize = 25;
                        }
                        else
                        {
                            this.hints.fontSize = 28;
                        }
                    }
                    else
                    {
                        if (GM.inst.saveData.hints > 0)
                        {
                            this.hints.text = GM.inst.saveData.hints.ToString();
                            this.hints.fontSize = 36;
                        }
                        else
                        {
                            this.hints.text = LM.inst.GetLocalizedString("MOREUNDO", undoes);
                            if (Language.CurrentLanguage() == LanguageCode.ZH_TW)
                            {
                                this.hints.fontSize = 16;
                            }
                            else if (Language.CurrentLanguage() == LanguageCode.KO || Language.CurrentLanguage() == LanguageCode.JA)
                            {
                                this.hints.fontSize = 13;
                            }
                            else if (Language.CurrentLanguage() == LanguageCode.DE || Language.CurrentLanguage() == LanguageCode.IT || Language.CurrentLanguage() == LanguageCode.ES)
                            {
                                this.hints.fontSize = 24;
                            }
                            else
                            {
                                this.hints.fontSize = 28;
                            }
                        }
                    }
                }
            }
        }
    }

    public void TurnOffForSwitch()
    {
        // Instant hide with no tween; blocksRaycasts is left as it was.
        this.canvasUndo.alpha = this.canvasHint.alpha = 0f;
        this.canvasUndo.interactable = this.canvasHint.interactable = false;
    }

    /// <summary>
    /// Refreshes undo first, then sets hint alpha instantly on the main menu and tweens it over 0.5
    /// s elsewhere; interactivity follows state either way.
    /// </summary>
    public void ShowButtons(bool state)
    {
        if (LM.inst.clearingPuzzle || LM.inst.rebuildingLevel)
        {
            return;
        }
        UpdateText_Undos();
        
        if (LM.inst == null || LM.inst.state == LM.LMState.MainMenu)
        {
            this.canvasHint.alpha = state ? 1f : 0f;
        }
        else
        {
            this.canvasHint.alphaTo(0.5f, state ? 1f : 0f);
        }
        this.canvasHint.interactable = state;
    }

    /// <summary>
    /// Same alpha rule as ShowButtons without the undo refresh. Hiding outside the menu also fades
    /// out a visible skip button and makes it non-interactive.
    /// </summary>
    public void ShowHintButton(bool state)
    {
        if (LM.inst == null || LM.inst.state == LM.LMState.MainMenu)
        {
            this.canvasHint.alpha = state ? 1f : 0f;
        }
        else
        {
            this.canvasHint.alphaTo(0.5f, state ? 1f : 0f);
            if (!state && this.canvasSkip.alpha > 0f)
            {
                this.canvasSkip.alphaTo(0.5f, 0f);
                this.canvasSkip.interactable = false;
            }
        }
        this.canvasHint.interactable = state;
    }

    private void FlashScore()
    {
    }

    /// <summary>
    /// Adds deltaTime each frame, so a fade from 0 takes about 1 s; the final assignment sets any
    /// overshoot to exactly 1.
    /// </summary>
    private IEnumerator FadeUp()
    {
        while (this.canvasGroup.alpha < 1f)
        {
            this.canvasGroup.alpha += Time.deltaTime;
            yield return null;
        }
        this.canvasGroup.alpha = 1f;
        FlashScore();
    }

    /// <summary>
    /// Mirror of FadeUp: about 1 s from full alpha to 0, ending at exactly 0.
    /// </summary>
    private IEnumerator FadeDown()
    {
        while (this.canvasGroup.alpha > 0f)
        {
            this.canvasGroup.alpha -= Time.deltaTime;
            yield return null;
        }
        this.canvasGroup.alpha = 0f;
        yield break;
    }

    public void Show(bool state)
    {
        if (state)
        {
            StartCoroutine(FadeDown());
        }
    }

    public void ToggleUndoTutorial(bool state)
    {
        // Returns when the overlay already sits at the requested end alpha; one caught mid-fade is
        // retargeted.
        if (state && this.undoTutorial.alpha == 1f || !state && this.undoTutorial.alpha == 0f)
        {
            return;
        }

        StartCoroutine(ToggleUndoTutorial_Now(state));
    }

    /// <summary>
    /// Showing an inactive overlay waits 0.5 s, then activates it and plays TUTORIAL_4. Hiding only
    /// fades the alpha and leaves the object active.
    /// </summary>
    private IEnumerator ToggleUndoTutorial_Now(bool state)
    {
        Go.killAllTweensWithTarget(undoTutorial);

        if (state && !this.undoTutorial.gameObject.activeInHierarchy)
        {
            yield return new WaitForSeconds(0.5f);
            this.undoTutorial.gameObject.SetActive(true);
            SM.inst.PlaySFX(SFXType.TUTORIAL_4, true);
        }

        this.undoTutorial.alphaTo(0.5f, state ? 1f : 0f);
    }

    /// <summary>
    /// Same pattern as the undo tutorial, but it activates immediately, with the recurring tutorial
    /// sound.
    /// </summary>
    public void ToggleHintTutorial(bool state)
    {
        if (state && this.hintTutorial.alpha == 1f || !state && this.hintTutorial.alpha == 0f)
        {
            return;
        }

        if (state && !this.hintTutorial.gameObject.activeInHierarchy)
        {
            this.hintTutorial.gameObject.SetActive(true);
            SM.inst.PlaySFX(SFXType.TUTORIAL_RECURRING, true);
        }

        
        Go.killAllTweensWithTarget(hintTutorial);
        this.hintTutorial.alphaTo(0.5f, state ? 1f : 0f);
    }

    public void ToggleResetTutorial(bool state)
    {
        if (state && this.resetTutorial.alpha == 1f || !state && this.resetTutorial.alpha == 0f)
        {
            return;
        }

        // The wording is chosen only when the overlay is first activated: devices reporting touch
        // pressure get the 3D Touch string, others the long-press one.
        if (state && !this.resetTutorial.gameObject.activeInHierarchy)
        {
            if (Input.touchPressureSupported)
            {
                resetLabel.stringID = "MANY_UNDO_3DTOUCH";
            }
            else
            {
                resetLabel.stringID = "MANY_UNDO_LONG";
            }
            this.resetTutorial.gameObject.SetActive(true);
            SM.inst.PlaySFX(SFXType.TUTORIAL_RECURRING, true);
        }

        Go.killAllTweensWithTarget(resetTutorial);
        this.resetTutorial.alphaTo(0.5f, state ? 1f : 0f);
    }

    /// <summary>
    /// The bonus alpha PingPong(t*1.5, 1)+0.3 swings between 0.3 and 1.3, one full cycle about
    /// every 1.33 s. The flashers use a 2.5 rate, a cycle of 0.8 s.
    /// </summary>
    private void Update()
    {
        if (!ready)
        {
            return;
        }

        if (UINextHole.inst.showBonus)
        {
            float tA = (Mathf.PingPong(Time.time * 1.5f, 1f) + 0.3f);
            UINextHole.inst.bonusText.color = new Color(UINextHole.inst.bonusText.color.r,
                                                        UINextHole.inst.bonusText.color.g,
                                                        UINextHole.inst.bonusText.color.b,
                                                        tA);
        }

        // Button flash
        if (hintTutorial.alpha >= 0.1f && hintTutorial.gameObject.activeSelf)
        {
            // Pulses only while the hint tutorial is active with alpha at least 0.1; otherwise the
            // flasher is set back to 1 once.
            buttonHintFlahser.alpha = Mathf.PingPong(Time.time * 2.5f, 1f) + 0.3f;
        }
        else
        {
            if (buttonHintFlahser.alpha < 1f)
            {
                buttonHintFlahser.alpha = 1f;
            }
        }

        if (undoTutorial.alpha >= 0.1f && undoTutorial.gameObject.activeSelf)
        {
            // Same rule for the undo flasher, tied to the undo tutorial's visibility.
            buttonUndoFlahser.alpha = Mathf.PingPong(Time.time * 2.5f, 1f) + 0.3f;
        }
        else
        {
            if (buttonUndoFlahser.alpha < 1f)
            {
                buttonUndoFlahser.alpha = 1f;
            }
        }
    }
}

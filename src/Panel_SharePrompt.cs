using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the GIF being saved and shares it once saved. Opened by the results panels' share buttons.
/// </summary>
public class Panel_SharePrompt : UIContainer_Fade
{
    public static Panel_SharePrompt inst;

    public Text progressText;
    public Image progressBar;
    public UIKey shareKey;

    void Awake()
    {
        inst = this;
    }

    public void ShowSharePrompt()
    {
        if (LM.inst.processingGifSave)
            SetSaveProgress(0);
        FocusOnThis();
    }

    /// <summary>0..1; at 1 the GIF is saved and the share button is enabled.</summary>
    public void SetSaveProgress(float progress)
    {
        progress = Mathf.Clamp01(progress);
        progressBar.fillAmount = progress;
        progressText.text = progress >= 1f
            ? LM.inst.GetLocalizedStringRaw("SHARE_READY")
            : string.Format(LM.inst.GetLocalizedStringRaw("SHARE_SAVING"), Mathf.RoundToInt(progress * 100));
        shareKey.SetDisabled(progress < 1f);
    }

    protected override void OnGainedFocus()
    {
        shareKey.FocusOnThis();
    }

    /// <summary>Another container taking focus (e.g. the share button toggled again) closes the prompt.</summary>
    protected override void OnLostFocus()
    {
        ForceGoBack();
    }

    public void OnClicked_Share()
    {
        if (LM.inst.processingGifSave)
            return;
        GM.inst.ShareScreenshot(string.Format(LM.inst.GetLocalizedStringRaw("SHARE_PROGRESS"), GM.inst.saveData.hole), LM.inst.gifSavePath);
    }

    public void OnClicked_Close()
    {
        CancelInput();
    }

    /// <summary>Closes and tells the panel that opened the prompt.</summary>
    public override void CancelInput()
    {
        base.CancelInput();
        if (UINextHole.inst != null && UINextHole.inst.shareOpen)
            UINextHole.inst.OnClickedShare();
        else if (UIDailyHole.inst != null && UIDailyHole.inst.shareOpen)
            UIDailyHole.inst.OnClickedShare();
    }
}

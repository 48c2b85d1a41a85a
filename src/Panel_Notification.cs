/*
 * Shows a short text notification. Each call sets localized text, fades the group in, waits the
 * given seconds, fades out over 0.5 s and hides the root. Every call starts its own coroutine, and
 * overlapping calls share the same text and group.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class Panel_Notification : MonoBehaviour
{
    public static Panel_Notification inst = null;

    public Text notificationText;
    public CanvasGroup group;
    public GameObject root;

	#region LIFECYCLE

	private void Awake()
	{
		inst = this;
	}

    public void ShowNotification(string localizeKey, float time, int fontSize = 30)
    {
        // Font size is set only here; ShowNotificationFormat keeps whatever size was used last.
        notificationText.fontSize = fontSize;
        notificationText.text = LM.inst.GetLocalizedString(localizeKey, notificationText);
        StartCoroutine(WaitAndClose(time));
    }

    public void ShowNotificationFormat(string localizeKey, float time, params object[] formatParams)
    {
        // Example: ("BONUS_UNDOS", 4f, 40) puts 40 into the localized format and shows it for 4 s.
        notificationText.text = string.Format(LM.inst.GetLocalizedString(localizeKey, notificationText), formatParams);
        StartCoroutine(WaitAndClose(time));
    }

    IEnumerator WaitAndClose(float time)
    {
        group.alphaTo(0.5f, 1f);
        root.SetActive(true);
        yield return new WaitForSeconds(time);
        group.alphaTo(0.5f, 0f);
        yield return new WaitForSeconds(0.5f);
        root.SetActive(false);
    }

	#endregion
}

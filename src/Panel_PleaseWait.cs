/*
 * Shows a "please wait" overlay that blocks all input through SprocketInputModule.blockInput for a
 * fixed time, then fades out and unblocks. It is not tied to any operation's result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class Panel_PleaseWait : MonoBehaviour
{
    public static Panel_PleaseWait inst = null;
    public CanvasGroup group;
    public GameObject root;

	#region LIFECYCLE

	private void Awake()
	{
		inst = this;
	}

    public void ShowWait(float time)
    {
        StartCoroutine(WaitAndClose(time));
    }

    /// <summary>
    /// For time 5 input is blocked for about 5.5 s. If two waits overlap, whichever ends first sets
    /// blockInput back to false.
    /// </summary>
    IEnumerator WaitAndClose(float time)
    {
        SprocketInputModule.inst.blockInput = true;
        group.alphaTo(0.5f, 1f);
        root.SetActive(true);
        yield return new WaitForSeconds(time);
        group.alphaTo(0.5f, 0f);
        yield return new WaitForSeconds(0.5f);
        root.SetActive(false);
        SprocketInputModule.inst.blockInput = false;
    }

	#endregion
}

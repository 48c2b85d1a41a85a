/*
 * Plays the intro sequence. Begin shows the root and starts a coroutine that fades the canvas in.
 * The coroutine then reveals four messages in order, each with a tutorial sound, and waits for a
 * press. After that it clears saveData.showIntro, fades out and hides. isOpen is true for the
 * whole sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class Panel_Intro : MonoBehaviour
{
    public static Panel_Intro inst = null;

    public bool isOpen = false;
    public GameObject root;
    public CanvasGroup canvas;
    /// <summary>
    /// Must hold at least four entries, because ShowIntro uses indexes 0 to 3.
    /// </summary>
    public CanvasGroup[] canvasMessages;

	#region LIFECYCLE

	/// <summary>
	/// Starts hidden and fully transparent, so Begin's fades start from 0.
	/// </summary>
	private void Awake()
	{
		inst = this;
        canvas.alpha = 0f;
        root.SetActive(false);
        for (int i = 0; i < canvasMessages.Length; i++)
        {
            canvasMessages[i].alpha = 0f;
        }
	}

    #endregion

    #region ACTIONS

    public void Begin()
    {
        root.SetActive(true);
        isOpen = true;
        StartCoroutine(ShowIntro());
    }

    /// <summary>
    /// Each wait counts down Time.deltaTime, so the waits follow scaled game time.
    /// </summary>
    IEnumerator ShowIntro()
    {
        canvas.alphaTo(1f, 1f);
        float t = 1.5f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        canvasMessages[0].alphaTo(1.5f, 1f);
        SM.inst.PlaySFX(SFXType.TUTORIAL_4, true);
        LM.inst._logo.alpha = 0;
        t = 2f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        canvasMessages[1].alphaTo(1.5f, 1f);
        SM.inst.PlaySFX(SFXType.TUTORIAL_5, true);
        t = 2f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        canvasMessages[2].alphaTo(1.5f, 1f);
        SM.inst.PlaySFX(SFXType.TUTORIAL_6, true);
        t = 2f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        canvasMessages[3].alphaTo(1f, 1f);
        SM.inst.PlaySFX(SFXType.TUTORIAL_FINAL, true);

        // Input.GetMouseButton is true while the button is held, so a button already down lets the
        // sequence continue on the next frame.
        bool tap = false;
        while(!tap)
        {
            yield return null;
            tap = Input.GetMouseButton(0);
        }

        GM.inst.saveData.showIntro = false;
        canvas.alphaTo(1f, 0f);
        t = 1f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            yield return null;
        }
        root.SetActive(false);
        isOpen = false;
    }

    #endregion
}

/*
 * Keeps UI images, land materials and board hint visuals matched to the active colour palette.
 * Awake publishes the instance, and OnEnable subscribes SetColours to
 * ColorPalette.onChangedPallete. OnDisable or OnReset remove that handler, and the subscribed flag
 * stops a second removal. Start waits for a palette before the first SetColours. SetColours
 * assigns colours at once while LM.inst is missing or in the Hole state, and passes them through
 * colorTo otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIColorPaletteSwitcher : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one stored here.
	/// </summary>
	public static UIColorPaletteSwitcher inst;
	public Image[] corners;
	public Image[] backs;
	public Image[] tutorial_backs;
	public Image[] buyButton_backs;
	public Image nextHole_back;
	public Image dailyHole_back;
	public Image[] bonus_back;
	public Image[] score_middle;
	public Image[] back_blockers;
	public Material[] landMaterials;
	public Material landMaterialComplete;

	/// <summary>
	/// True between OnEnable and the next OnReset or OnDisable, so the handler is removed at most
	/// once per subscription.
	/// </summary>
	private bool subscribed = false;
	
	void Awake()
	{
		inst = this;
	}
	
	void OnEnable()
	{
		ColorPalette.onChangedPallete += SetColours;
		subscribed = true;
	}
	
	/// <summary>
	/// Detaches from palette changes without disabling the component; OnEnable is the only place
	/// that subscribes again.
	/// </summary>
	public void OnReset()
	{
		if(subscribed) ColorPalette.onChangedPallete -= SetColours;
		subscribed = false;
	}
	
	void OnDisable()
	{
		if(subscribed) ColorPalette.onChangedPallete -= SetColours;
		subscribed = false;
	}
	
	/// <summary>
	/// Checks once per frame until both the palette singleton and its current palette exist, so the
	/// first SetColours does not read a null palette.
	/// </summary>
	IEnumerator Start () {
		while(ColorPalette.inst == null || ColorPalette.inst.current == null) yield return null;
		SetColours();
	}

    void SetColours()
    {
		// Hole
		if(LM.inst == null || LM.inst.state == LM.LMState.Hole) {
			for(int i = 0; i < corners.Length; i++) {
				corners[i].color = ColorPalette.inst.current.colUIBack_Corners;
			}
			
			for(int i = 0; i < backs.Length; i++) {
				backs[i].color = ColorPalette.inst.current.colUIBack_Settings;
			}
				
			for(int i = 0; i < tutorial_backs.Length; i++) {
				tutorial_backs[i].color = ColorPalette.inst.current.colUIBack_Tutorials;
			}
			
			for(int i = 0; i < back_blockers.Length; i++) {
				back_blockers[i].color = ColorPalette.inst.current.colUIBack_BackBlocker;
			}
					
			// Only the first two bonus backgrounds are coloured, so bonus_back needs at least two
			// entries.
			bonus_back[0].color = ColorPalette.inst.current.colUIBack_Bonus;
			bonus_back[1].color = ColorPalette.inst.current.colUIBack_Bonus;
			nextHole_back.color = dailyHole_back.color = ColorPalette.inst.current.colUIBack_NextHole;
			
			if(LM.inst != null) {
				LM.inst.possibleMoveColor = ColorPalette.inst.current.colPlacement;
				LM.inst.possibleDestinationColor = ColorPalette.inst.current.colDestination;
			}
			for(int i = 0; i < score_middle.Length; i++) {
				// Keeps the start colour's RGB but fixes alpha at 0.8, e.g. colStart (0.2, 0.4,
				// 0.6, 1) becomes (0.2, 0.4, 0.6, 0.8).
				score_middle[i].color = new Color(ColorPalette.inst.current.colStart.r, ColorPalette.inst.current.colStart.g, ColorPalette.inst.current.colStart.b, 0.8f);
			}
			
			// This branch also runs when LM.inst is null; then there are no holes to recolour.
			for(int i = 0; LM.inst != null && i < LM.inst.currentHoles.Count; i++) {
				LM.inst.currentHoles[i].SetStartEndColours();
			}
			
			// Land uses the gradient top as its main colour and the gradient bottom as _FogColor;
			// landMaterialComplete gets its own main colour but the same fog.
			for(int i = 0; i < landMaterials.Length; i++) {
				landMaterials[i].color = ColorPalette.inst.current.colGradientTop;
				landMaterials[i].SetColor("_FogColor", ColorPalette.inst.current.colGradientBottom);
			}
			
			landMaterialComplete.color = ColorPalette.inst.current.colLandComplete;
			landMaterialComplete.SetColor("_FogColor", ColorPalette.inst.current.colGradientBottom);
		}else {
			// Animated path: each image colour is handed to colorTo with 0.5 instead of being
			// assigned directly.
			for(int i = 0; i < corners.Length; i++) {
				corners[i].colorTo(0.5f, ColorPalette.inst.current.colUIBack_Corners);
			}
			
			for(int i = 0; i < backs.Length; i++) {
				backs[i].colorTo(0.5f, ColorPalette.inst.current.colUIBack_Settings);
			}
				
			for(int i = 0; i < tutorial_backs.Length; i++) {
				tutorial_backs[i].colorTo(0.5f, ColorPalette.inst.current.colUIBack_Tutorials);
			}
			
			for(int i = 0; i < back_blockers.Length; i++) {
				back_blockers[i].colorTo(0.5f, ColorPalette.inst.current.colUIBack_BackBlocker);
			}
					
			bonus_back[0].colorTo(0.5f, ColorPalette.inst.current.colUIBack_Bonus);
			bonus_back[1].colorTo(0.5f, ColorPalette.inst.current.colUIBack_Bonus);
			nextHole_back.colorTo(0.5f, ColorPalette.inst.current.colUIBack_NextHole);
			dailyHole_back.colorTo(0.5f, ColorPalette.inst.current.colUIBack_NextHole);
			
			LM.inst.possibleMoveColor = ColorPalette.inst.current.colPlacement;
			LM.inst.possibleDestinationColor = ColorPalette.inst.current.colDestination;
			for(int i = 0; i < score_middle.Length; i++) {
				score_middle[i].colorTo(0.5f, new Color(ColorPalette.inst.current.colStart.r, ColorPalette.inst.current.colStart.g, ColorPalette.inst.current.colStart.b, 0.8f));
			}
			
			for(int i = 0; i < LM.inst.currentHoles.Count; i++) {
				LM.inst.currentHoles[i].SetStartEndColours();
			}
			
			for(int i = 0; i < landMaterials.Length; i++) {
				// Only _Color goes through colorTo; _FogColor is set at once in both branches.
				landMaterials[i].colorTo(0.5f, ColorPalette.inst.current.colGradientTop, "_Color");
				landMaterials[i].SetColor("_FogColor", ColorPalette.inst.current.colGradientBottom);
			}
			
			landMaterialComplete.colorTo(0.5f, ColorPalette.inst.current.colLandComplete, "_Color");
			landMaterialComplete.SetColor("_FogColor", ColorPalette.inst.current.colGradientBottom);
		}
		
		// Buy buttons take the tutorial background colour. Index 2 gets alpha 0.85 and the rest
		// 0.5, so four buttons get alphas 0.5, 0.5, 0.85, 0.5. This runs in both branches without
		// colorTo.
		Color c = ColorPalette.inst.current.colUIBack_Tutorials;
		for(int i = 0; i < buyButton_backs.Length; i++) {
			if(i == 2) {
				c.a = 0.85f;
		 		buyButton_backs[i].color = c;
			}else {
				c.a = 0.5f;
				buyButton_backs[i].color = c;
			}
		}
		
		// Hint tiles and slot numbers are read from the level manager and its current hole, so
		// this block is skipped when either is missing.
		if(LM.inst != null && LM.inst.currentHole != null) {
			foreach(KeyValuePair<int, List<HintTile>> item in LM.inst.currentHole.shapeHints) {
				for(int i = 0; i < item.Value.Count; i++) {
					item.Value[i].Recolor();
				}
			}
			
			for(int i = 0; i < LM.inst.hintSlotNumbers.Length; i++) {
				LM.inst.hintSlotNumbers[i].back.material.SetColor("_Color", ColorPalette.inst.current.colUIBack_Corners);
			}
		}
    }
}

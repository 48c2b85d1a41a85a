/*
 * Shows and hides a hint marker, tinted with the palette's corner colour at an opacity chosen by
 * the shape number. Show drops the marker in from one unit above while fading it in from
 * transparent. Recolor re-tweens the colour to the current palette. SetRotation stores the shape
 * number that both of them use.
 */
using UnityEngine;

public class HintTile : MonoBehaviour
{
	public Transform _transform;

	public Renderer hintVisual;
	public Transform hintTransform;

	private Color hintColor;
	private Color hintColorOff;

	private int shapeNum;

	public void Show(bool state)
	{
		if(!state)
		{
			hintTransform.gameObject.SetActive(false);
		}
		else
		{
			Color c = ColorPalette.inst.current.colUIBack_Corners;
			// Shape 0 gets alpha 0.3, shape 1 gets 0.4, and any other number gets 0.5.
			if(shapeNum == 0)
			{
				c.a = 0.3f;
			}
			else if(shapeNum == 1)
			{
				c.a = 0.4f;
			}
			else 
			{
				c.a = 0.5f;
			}

			hintColor = hintColorOff = c;
			hintColorOff.a = 0.0f;

			hintTransform.localPosition = new Vector3(0, 1, 0);

			hintVisual.material.SetColor("_Color", hintColorOff);
			hintTransform.gameObject.SetActive(true);
			hintVisual.material.colorTo(0.5f, hintColor, "_Color");
			Go.to(hintTransform, 0.5f, new GoTweenConfig().localPosition(Vector3.zero).setEaseType(GoEaseType.QuadOut));
		}
	}

	public void Recolor()
	{
		Color c = ColorPalette.inst.current.colUIBack_Corners;
		if(shapeNum == 0)
		{
			c.a = 0.3f;
		}
		else if(shapeNum == 1)
		{
			c.a = 0.4f;
		}
		else 
		{
			c.a = 0.5f;
		}

		hintColor = hintColorOff = c;
		hintColorOff.a = 0.0f;

		hintVisual.material.colorTo(0.5f, hintColor, "_Color");
	}

	public void SetRotation(int sNum)
	{
		shapeNum = sNum;
		// Each shape step is a quarter turn about y, so shape 2 faces 180 degrees.
		hintTransform.localEulerAngles = new Vector3(0, shapeNum * 90, 0);
	}

	public bool IsVisible()
	{
		return hintTransform.gameObject.activeSelf;
	}

	[ContextMenu("Show")]
	public void ShowNow()
	{
		Show(true);
	}
}

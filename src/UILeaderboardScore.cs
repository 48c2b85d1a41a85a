/*
 * One leaderboard row. Populate sets the rank as r+1, the score clamped to 0..999999, the name and
 * the avatar, then fades the row in while sliding it from x -50 to 0. Close fades the row out and
 * slides it back. On the last row, the tween calls Panel_Leaderboard.TurnOff when it completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILeaderboardScore : MonoBehaviour {

	public Text rank;
	public Text name;
	public Text score;
	public RawImage avatar;
	public Image back;
	public RectTransform _tansform;
	public CanvasGroup canvas;

	/// <summary>
	/// Cached so SetColours can repaint the row after a palette change.
	/// </summary>
	bool cachedOwn = false;
	int cachedR = -1;

	void OnEnable () {
		ColorPalette.onChangedPallete += SetColours;
	}
	
	void OnDisable () {
		ColorPalette.onChangedPallete -= SetColours;
	}
	
	void SetColours()
    {
		Color c = ColorPalette.inst.current.colUIBack_NextHole;
		c.a = 0.85f;
        // The player's own row uses the next-hole colour at alpha 0.85; other rows alternate colOn
        // for even r and colOff for odd r.
        back.color = cachedOwn ? c : cachedR % 2 == 0 ? Panel_Leaderboard.inst.colOn : Panel_Leaderboard.inst.colOff;
    }

	public void Populate(int r, string n, int s, Texture2D a, bool own, int posY) {
		cachedOwn = own;
		cachedR = r;

		canvas.alpha = 0;
		rank.text = (r + 1).ToString();
		score.text = Mathf.Clamp(s, 0, 999999).ToString();
		name.text = n;
		Color c = ColorPalette.inst.current.colUIBack_NextHole;
		c.a = 0.85f;
		back.color = own ? c : r % 2 == 0 ? Panel_Leaderboard.inst.colOn : Panel_Leaderboard.inst.colOff;

		// Without an avatar, the image object is hidden rather than left showing no texture.
		if(a != null) {
			avatar.texture = a;
			avatar.gameObject.SetActive(true);
		}else {
			avatar.texture = null;
			avatar.gameObject.SetActive(false);
		}

		if(!gameObject.activeSelf) gameObject.SetActive(true);

		_tansform.anchoredPosition = new Vector2(-50, posY);

		canvas.alphaTo(0.5f, 1f);
		Go.to(_tansform, 0.5f, new GoTweenConfig().anchoredPosition(new Vector2(0, posY), false).setEaseType(GoEaseType.QuadOut));
	}

	public void Close(bool last) {
		canvas.alphaTo(1f, 0f);
		
		if(last) {
			Go.to(_tansform, 1f, new GoTweenConfig().anchoredPosition(new Vector2(-50, _tansform.anchoredPosition.y), false).setEaseType(GoEaseType.QuadOut).onComplete(Panel_Leaderboard.inst.TurnOff));
		}else {
			Go.to(_tansform, 1f, new GoTweenConfig().anchoredPosition(new Vector2(-50, _tansform.anchoredPosition.y), false).setEaseType(GoEaseType.QuadOut));
		}
	}
}

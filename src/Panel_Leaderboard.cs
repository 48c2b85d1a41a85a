using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// The in-game leaderboard beside the results panel: rows slide in on Open and out on Close.
/// </summary>
public class Panel_Leaderboard : MonoBehaviour
{
    public static Panel_Leaderboard inst;

    public GameObject root;
    public CanvasGroup canvasGroup;
    public UILeaderboardScore rowPrefab;
    public RectTransform rowRoot;
    public Color colOn = new Color(1f, 1f, 1f, 0.25f);
    public Color colOff = new Color(1f, 1f, 1f, 0.1f);
    public int maxRows = 10;
    public int rowHeight = 60;

    public bool isOpen;
    bool hidden;
    readonly List<UILeaderboardScore> rows = new List<UILeaderboardScore>();
    int shown;

    void Awake()
    {
        inst = this;
    }

    /// <summary>Loads the current game type's scores and fills the rows.</summary>
    public void Open()
    {
        isOpen = true;
        root.SetActive(true);
        ApplyHidden(0f);
        GM.GooglePlayLeaderboardType type = LM.inst.currentGameType == GameType.Daily
            ? GM.GooglePlayLeaderboardType.Daily : GM.GooglePlayLeaderboardType.Campaign;
        GM.inst.LoadScores(type, Fill);
    }

    void Fill(IScore[] scores)
    {
        if (!isOpen)
            return;
        if (scores == null)
            scores = new IScore[0];
        string me = Social.localUser.id;
        shown = Mathf.Min(scores.Length, maxRows);
        for (int i = 0; i < shown; i++)
        {
            if (i == rows.Count)
                rows.Add(Instantiate(rowPrefab, rowRoot));
            IScore s = scores[i];
            bool own = s.userID == me;
            int rank = s.rank > 0 ? s.rank - 1 : i;
            rows[i].Populate(rank, own ? Social.localUser.userName : s.userID, (int)s.value, null, own, -i * rowHeight);
        }
        for (int i = shown; i < rows.Count; i++)
            rows[i].gameObject.SetActive(false);
    }

    /// <summary>Hides the board while another panel (share, more games) is over it.</summary>
    public void Hide(bool hide)
    {
        hidden = hide;
        if (isOpen)
            ApplyHidden(0.3f);
    }

    void ApplyHidden(float time)
    {
        float a = hidden ? 0f : 1f;
        if (time > 0f) canvasGroup.alphaTo(time, a);
        else canvasGroup.alpha = a;
        canvasGroup.interactable = canvasGroup.blocksRaycasts = !hidden;
    }

    /// <summary>Slides the rows out; the last row's tween turns the board off.</summary>
    public void Close()
    {
        if (!isOpen)
            return;
        isOpen = false;
        if (shown == 0)
        {
            root.SetActive(false);
            return;
        }
        for (int i = 0; i < shown; i++)
            rows[i].Close(i == shown - 1);
    }

    public void TurnOff(AbstractGoTween tween)
    {
        // Reopened while the rows slid out: stay on.
        if (!isOpen)
            root.SetActive(false);
    }
}

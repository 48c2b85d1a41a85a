// The host: plays Unity's part. It builds the scene, steps frames at a fixed 1/60 s, passes the
// player's input on (keys, drags, taps on the board, clicks on the UI) and reports what the player
// would see: the Debug.Log lines (printed by the engine stand-in), the texts that changed and a
// board line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    public const float Frame = 1f / 60f;
    static Dictionary<Component, string> texts = new Dictionary<Component, string>();

    public static void Start()
    {
        StubHost.ResetWorld();
        StubHost.LoadLevelHandler = name => { Debug.Log("Loading scene " + name); Scene.Build(); };
        Scene.Build();
        Idle();
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            StubHost.Step(Frame);
    }

    public static void Wait(float seconds) => Frames(Mathf.CeilToInt(seconds / Frame));

    static bool Busy()
    {
        LM lm = LM.inst;
        if (lm == null)
            return false;
        Shape s = lm.pieceInPlay;
        // The hole is built once the intro (if any) has closed.
        return lm.state == LM.LMState.MainMenu && !(Panel_Intro.inst.isOpen && GM.inst.saveData.showIntro) || lm.state == LM.LMState.Reset || lm.rebuildingLevel || lm.undoing || lm.isSkipping || lm.isSwitching
            || (s != null && (s.isMoving || s.isRolling));
    }

    /// <summary>Runs frames until the game is idle: nothing rolling or building, tweens settled (at most 20 s).</summary>
    public static void Idle()
    {
        Frames(40);
        for (int i = 0; i < 1200 && Busy(); i++)
            StubHost.Step(Frame);
        Frames(20);
    }

    public static void Key(KeyCode k)
    {
        StubHost.SetKey(k, true);
        StubHost.Step(Frame);
        StubHost.SetKey(k, false);
        Idle();
    }

    static Vector3 ScreenOf(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    public static void Drag(float dx, float dy)
    {
        Shape s = LM.inst.pieceInPlay;
        Vector3 p = ScreenOf(s != null ? s._transform.position : Vector3.zero);
        StubHost.SetMouse(p, true);
        StubHost.Step(Frame);
        for (int i = 1; i <= 10; i++)
        {
            StubHost.SetMouse(p + new Vector3(dx * i / 10f, dy * i / 10f, 0f), true);
            StubHost.Step(Frame);
        }
        StubHost.SetMouse(p + new Vector3(dx, dy, 0f), false);
        Idle();
    }

    public static GameObject Find(string name)
    {
        if (Scene.Clickables.TryGetValue(name, out GameObject go) && go != null)
            return go;
        return GameObject.Find(name) ?? Scene.Root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
    }

    /// <summary>A press and release at the object's screen point (a tap on the board).</summary>
    public static void Tap(GameObject go) => TapScreen(ScreenOf(go.transform.position));

    public static void TapScreen(Vector3 p)
    {
        StubHost.SetMouse(p, true);
        StubHost.Step(Frame);
        StubHost.SetMouse(p, false);
        Idle();
    }

    /// <summary>A UI press held for the given time, then released, through the input module.</summary>
    public static void Click(GameObject go, float hold = 0f)
    {
        StubHost.PointerTarget = go;
        StubHost.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), true);
        StubHost.Step(Frame);
        Wait(hold);
        StubHost.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0f), false);
        StubHost.Step(Frame);
        StubHost.PointerTarget = null;
        Idle();
    }

    public static string Board()
    {
        LM lm = LM.inst;
        if (lm == null || lm.currentHole == null)
            return "board: no hole";
        Shape s = lm.pieceInPlay;
        string piece = s == null ? "none" : string.Format(CultureInfo.InvariantCulture, "({0:0.#}, {1:0.#}) up {2}",
            s._transform.position.x, s._transform.position.z, s.currentUp);
        SaveData d = GM.inst.saveData;
        Vector3 end = lm.currentHole.endPosition.position;
        return string.Format("board: {0} hole {1}, piece {2}, end ({8:0}, {9:0}), tiles laid {3}, moves {4}, hints {5}, undos {6}, theme {10}{7}",
            lm.currentGameType, lm.currentHole.hole, piece, lm.placedItemsRenderers.Count, lm.moves.Count, d.hints,
            d.hasUnlimited ? "unlimited" : d.undoes.ToString(), lm.currentHole.complete ? ", complete" : "", end.x, end.z, ColorPalette.inst.selected);
    }

    static UIContainer focused;
    static string hintLine;
    static Dictionary<AudioSource, int> heard = new Dictionary<AudioSource, int>();

    /// <summary>The panel that took focus, the sounds, the hints shown and the texts whose value changed since the last call, one line each.</summary>
    public static List<string> ChangedTexts()
    {
        List<string> lines = new List<string>();
        if (Scene.Root == null)
            return lines;
        if (focused != UIContainer.focused)
            lines.Add("focus: " + (UIContainer.focused == null ? "game" : UIContainer.focused.name));
        focused = UIContainer.focused;
        // The hint tiles the player sees, in path order.
        string hint = LM.inst == null || LM.inst.currentHole == null ? "" : string.Join(" ", LM.inst.currentHole.hintPieces
            .Where(h => h != null && h.IsVisible()).Select(h => string.Format("({0:0}, {1:0})", h.transform.position.x, h.transform.position.z)));
        if (hint != hintLine && hint != "")
            lines.Add("hints shown: " + hint);
        hintLine = hint;
        foreach (AudioSource a in Scene.Root.GetComponentsInChildren<AudioSource>(true))
        {
            heard.TryGetValue(a, out int n);
            for (int i = n; i < a.played.Count; i++)
                lines.Add("sound: " + a.played[i].name);
            heard[a] = a.played.Count;
        }
        // UI texts and the text meshes in the world (the slots' hint numbers).
        Dictionary<Component, string> now = new Dictionary<Component, string>();
        foreach (Component t in Scene.Root.GetComponentsInChildren<Text>(true).Concat<Component>(Scene.Root.GetComponentsInChildren<TextMesh>(true)))
        {
            string s = t is Text ui ? ui.text : ((TextMesh)t).text;
            now[t] = s;
            if (!string.IsNullOrEmpty(s) && (!texts.TryGetValue(t, out string old) || old != s) && t.gameObject.activeInHierarchy)
                lines.Add("text " + Path(t.transform) + ": " + s.Replace("\n", " "));
        }
        texts = now;
        return lines;
    }

    static string Path(Transform t)
    {
        string p = t.name;
        for (Transform q = t.parent; q != null && q != Scene.Root.transform; q = q.parent)
            p = q.name + "/" + p;
        return p;
    }
}

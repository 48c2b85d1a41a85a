using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

// The game and the engine stand-in are one world of statics: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game through the example host's scene and plays it as a person would.</summary>
static class Game
{
    public static string Dir;

    /// <summary>Starts with a saved player at the given hole (no intro), or a new player when save is false.</summary>
    public static void Start(int hole = 1, Action<SaveData> edit = null, bool save = true)
    {
        Dir = Path.Combine(Path.GetTempPath(), "unfold-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Dir);
        if (save)
        {
            SaveData d = new SaveData { hole = hole, showIntro = false };
            edit?.Invoke(d);
            File.WriteAllText(Path.Combine(Dir, "save.json"), JsonUtility.ToJson(d));
        }
        Advertisement.StubSetReady(true);
        StubStore.SetPays(false);
        Language.SwitchLanguage(LanguageCode.EN);
        Host.Start();
    }

    public static SaveData Save => GM.inst.saveData;
    public static Shape Piece => LM.inst.pieceInPlay;

    public static void Click(string name) => Host.Click(Host.Find(name));

    public static void Roll(ShapeMoveDirection d)
    {
        Host.Key(d == ShapeMoveDirection.Forward ? KeyCode.UpArrow : d == ShapeMoveDirection.Back ? KeyCode.DownArrow
            : d == ShapeMoveDirection.Right ? KeyCode.RightArrow : KeyCode.LeftArrow);
    }

    public static ShapeMoveDirection Toward(Vector3 from, Vector3 to)
    {
        Vector3 d = to - from;
        if (Mathf.Abs(d.x) > Mathf.Abs(d.z))
            return d.x > 0 ? ShapeMoveDirection.Right : ShapeMoveDirection.Left;
        return d.z > 0 ? ShapeMoveDirection.Forward : ShapeMoveDirection.Back;
    }

    /// <summary>Rolls piece i along its hint path (the par path the hole was built from).</summary>
    public static void PlayPiece(int i)
    {
        Vector3 at = LM.inst.currentHole.unfoldPlaces[i];
        foreach (HintTile t in LM.inst.currentHole.shapeHints[i])
        {
            Vector3 next = t.transform.position;
            Roll(Toward(at, next));
            at = next;
        }
    }

    /// <summary>Plays the whole hole: each piece along its path, the next tapped from the palette.</summary>
    public static void Win()
    {
        for (int i = 0; i < LM.inst.pieces.Count; i++)
        {
            if (i > 0)
                Host.Tap(LM.inst.pieces[i].gameObject);
            PlayPiece(i);
        }
    }

    public static Vector3 Cell(Transform t) => new Vector3(Mathf.Round(t.position.x), 0, Mathf.Round(t.position.z));

    public static string[] Cells() => LM.inst.placedItemsRenderers.Select(r => Cell(r.transform).ToString()).OrderBy(s => s).ToArray();
}

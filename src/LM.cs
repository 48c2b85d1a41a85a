/*
 * Builds each hole from a seed, the saved hole number for the campaign or a number made from
 * today's date for the daily, then runs play on it. Arrow keys and pointer drags roll the piece in
 * play, and taps on the slot row put a waiting piece in play. Every roll or placement is pushed
 * onto a move list that undo takes from the end. BuildHole clears the previous hole and waits a
 * frame, then simulates the par path with IsLocationClear switched to that path, and only then
 * lays ground, hint and bonus tiles and places the pieces. Winning, skipping, replaying and
 * switching between campaign and daily all rebuild through BuildHole, with flags such as
 * rebuildingLevel, undoing and isSwitching holding input off meanwhile; undos and hints are spent
 * from GM's save data, which is saved after each spend.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Level manager: builds each hole from a seed, passes the player's input to the piece in play,
/// keeps the moves for undo, and runs hints, the win, the next hole and the daily challenge.
/// </summary>
public class LM : MonoBehaviour
{
    public static LM inst;
    /// <summary>
    /// Raised after SetLanguage switches the language.
    /// </summary>
    public static event Action onChangedLanguage;

    /// <summary>
    /// Hole is normal play and Reset is set while BuildHole runs; Update ignores input in any state
    /// but Hole.
    /// </summary>
    public enum LMState { MainMenu, Hole, Reset }
    public enum MoveColorState { FadeUp, FadeDown }

    public LMState state = LMState.MainMenu;
    public GameType currentGameType = GameType.Campaign;

    [Header("Hole building")]
    public List<Shape> shapePrefabs = new List<Shape>();
    public GroundPiece groundPrefab;
    public HintTile hintTilePrefab;
    public BonusPointsTile bonusTilePrefab;
    /// <summary>Optional; a bare Hole with its own start and end markers is made without it.</summary>
    public Hole holePrefab;
    /// <summary>
    /// The slots that waiting pieces sit in. A hole gets at most one more piece than there are
    /// slots, since the first piece starts in play.
    /// </summary>
    public Slot[] paletteSlots;
    /// <summary>
    /// The saved campaign hole must reach this before the daily can be chosen.
    /// </summary>
    public int dailyUnlockHole = 4;
    /// <summary>
    /// Campaign holes from this number on, and every daily, may get bonus tiles.
    /// </summary>
    public int bonusFromHole = 5;
    /// <summary>
    /// World distance between neighbouring slots, and also the gap between the board's near edge
    /// and the slot row.
    /// </summary>
    public float slotSpacing = 2.5f;

    [Header("Board")]
    public List<Transform> possibleMoves = new List<Transform>();
    public Transform worldPivot;
    public ParticleSystem unusedPiecesParticle;
    public LayerMask groundMask;
    public Material possibleDestinationMaterial;
    public Material detachMaterial;
    public Color possibleMoveColor = Color.white;
    public Color possibleDestinationColor = Color.white;
    public UITextPosition scoreText;

    [Header("UI")]
    public CanvasGroup _logo;
    public UIHintNumber[] hintSlotNumbers = new UIHintNumber[0];
    public GifRecorder recorder2;
    public string gifSavePath;

    [Header("Input")]
    public float dragPixelsFor90 = 300f;
    /// <summary>
    /// Pixels a press must move before the drag picks a direction; a release before that counts as
    /// a tap.
    /// </summary>
    public float dragDeadZone = 20f;

    [Header("Play")]
    public Hole currentHole;
    public Hole currentDaily;
    public List<Hole> currentHoles = new List<Hole>();
    public Shape pieceInPlay;
    public List<Shape> pieces = new List<Shape>();
    /// <summary>
    /// Every roll and placement of this hole in order; undo takes from the end.
    /// </summary>
    public List<ShapeMove> moves = new List<ShapeMove>();
    /// <summary>
    /// Tiles laid so far; IsLocationClear treats their cells as taken.
    /// </summary>
    public List<Renderer> placedItemsRenderers = new List<Renderer>();
    public List<Renderer> placedItemsAllRenderers = new List<Renderer>();
    /// <summary>
    /// Where the next piece is stood; PlacePiece reads it.
    /// </summary>
    public Vector3 nextPos;

    public bool rebuildingLevel, clearingPuzzle, isSkipping, isSwitching, undoing;
    public bool showingPieces, isFlashingPieces, deepPress, processingGifSave, gifSaved;
    public float undoPressTimer;

    public Transform startPosition { get { return currentHole != null ? currentHole.startPosition : null; } }
    public Transform endPosition { get { return currentHole != null ? currentHole.endPosition : null; } }
    /// <summary>
    /// With dailyUnlockHole at 4, saved holes 1 to 3 can't open the daily.
    /// </summary>
    public bool CanShowDaily { get { return GM.inst.saveData.hole >= dailyUnlockHole; } }

    /// <summary>
    /// While simulating, IsLocationClear tests cells against simPath, the par path built so far,
    /// instead of ground and tiles.
    /// </summary>
    bool simulating;
    List<Vector3> simPath;
    /// <summary>
    /// Undos since the last new move; three in a row show the reset tutorial.
    /// </summary>
    int undosInRow;
    /// <summary>
    /// Latched once the game-over panel shows; ClearHole resets it.
    /// </summary>
    bool gameOverShown;
    /// <summary>
    /// pressed is a press that began while input was free; rolled means the drag leaned the piece;
    /// refused means the piece turned the lean down, so the rest of that drag is ignored.
    /// </summary>
    bool pressed, rolled, refused;
    Vector3 pressPos;
    ShapeMoveDirection dragDir;

    void Awake()
    {
        inst = this;
        if (string.IsNullOrEmpty(gifSavePath))
        {
            gifSavePath = Path.Combine(Application.persistentDataPath, "unfold.gif");
        }
    }

    /// <summary>
    /// A coroutine, so it can wait for the intro panel to close and for BuildHole to finish before
    /// the score bar is shown.
    /// </summary>
    IEnumerator Start()
    {
        state = LMState.MainMenu;
        _logo.gameObject.SetActive(true);
        _logo.alpha = 1f;
        // The bottom buttons stay off until BuildHole turns them back on.
        DisableBottomButtons(true);

        if (GM.inst.saveData.showIntro)
        {
            Panel_Intro.inst.Begin();
            while (Panel_Intro.inst.isOpen)
            {
                yield return null;
            }
            GM.inst.SaveGame(true);
        }

        SM.inst.TransitionMusic(currentGameType);
        yield return BuildHole();
        _logo.alphaTo(1f, 0f);
        UIScore.inst.ShowUI(true);
        // The score bar still fades in, so UpdateScore left the hint button as it was.
        UIScore.inst.UpdateText_Hints();
    }

    #region BUILDING

    /// <summary>
    /// Builds the current game type's hole: campaign from the hole number, daily from the date.
    /// </summary>
    IEnumerator BuildHole()
    {
        state = LMState.Reset;
        rebuildingLevel = true;
        DisableBottomButtons(true);
        ClearHole();
        // The old hole's objects go at the end of this frame.
        yield return null;

        bool daily = currentGameType == GameType.Daily;
        SaveData sd = GM.inst.saveData;
        // For the daily this is still the saved campaign hole; it becomes the hole's number but
        // not its seed.
        int number = sd.hole;
        DateTime today = DateTime.Today;
        // Every random choice below draws from this one generator in a fixed order (shapes, slots,
        // sequences, bonus tiles), so adding or moving a draw changes every draw after it for the
        // same seed.
        SeedRandom rnd = new SeedRandom(daily ? DailySeed(today) : number);

        // Without a prefab, a bare GameObject gets a Hole component, and its start and end markers
        // are made just below.
        Hole h = holePrefab != null ? Instantiate(holePrefab) : new GameObject("Hole").AddComponent<Hole>();
        h.gameObject.SetActive(true);
        h.name = daily ? "Daily" : "Hole " + number;
        h.hole = h.holeIndex = number;
        h.holeType = currentGameType;
        h.root = h.gameObject;
        h._transform = h.transform;
        if (h.startPosition == null) h.startPosition = new GameObject("Start").transform;
        if (h.endPosition == null) h.endPosition = new GameObject("End").transform;
        h.startPosition.SetParent(h._transform, true);
        h.endPosition.SetParent(h._transform, true);
        currentHole = h;
        currentHoles.Add(h);
        currentDaily = daily ? h : null;

        // Hole N uses min(N, 3) pieces allowed from N; the daily uses 3 of any.
        List<Shape> allowed = shapePrefabs.FindAll(s => daily || s.minimumHole <= number);
        // Hole 1 gets one piece, hole 2 two, and hole 3 and later three; the daily always gets
        // three. Either way the count is capped at the slot count plus one, since the first piece
        // is in play rather than in a slot.
        int count = Mathf.Min(daily ? 3 : Mathf.Min(number, 3), paletteSlots.Length + 1);
        for (int i = 0; i < count; i++)
        {
            // Pieces may repeat, since each draw picks from all the allowed prefabs.
            Shape s = Instantiate(allowed[rnd.GetRandom(0, allowed.Count, RandomReason.Shape)]);
            s.gameObject.SetActive(true);
            s.name = "Piece " + i;
            s._transform.localScale = Vector3.one;
            s._transform.rotation = Quaternion.identity;
            s.currentUp = s.RecalculateUp(s._transform);
            h.shapeOrder.Add(s.shapeType);
            pieces.Add(s);
        }

        // The first piece starts in play; the others wait in the slots in a shuffled order.
        List<int> free = new List<int>();
        // With three pieces, free starts as {0, 1}. Pieces 1 and 2 each take one at random and
        // remove it, so hintSlotOrder becomes -1 followed by those two slots, with -1 standing for
        // the piece that starts in play.
        for (int i = 0; i < count - 1; i++) free.Add(i);
        h.hintSlotOrder.Add(-1);
        for (int i = 1; i < count; i++)
        {
            int slot = free[rnd.GetRandom(0, free.Count, RandomReason.Slot)];
            free.Remove(slot);
            h.hintSlotOrder.Add(slot);
            pieces[i]._slot = paletteSlots[slot];
            paletteSlots[slot].shape = pieces[i];
        }

        // The par path: each piece plays one of its sequences from where the one before ended.
        Vector3 start = Vector3.zero;
        List<Vector3> path = new List<Vector3>();
        List<Vector3> bridges = new List<Vector3>();
        // From here IsLocationClear tests cells against path, the same list Simulate fills by ref.
        simulating = true;
        simPath = path;
        for (int i = 0; i < count; i++)
        {
            Shape s = pieces[i];
            int q = rnd.GetRandom(0, s.unfoldSequences.Count, RandomReason.Sequence);
            List<Vector3> hpath = new List<Vector3>();
            int par;
            h.parUnfoldSequence.Add(q);
            // Where this piece starts; the next piece starts where Simulate reports this one
            // ended.
            h.unfoldPlaces.Add(start);
            start = s.Simulate(s.unfoldSequences[q], start, rnd, out par, ref hpath, ref path, ref bridges);

            h.shapeHints[i] = new List<HintTile>();
            for (int j = 0; j < hpath.Count; j++)
            {
                HintTile t = Spawn(hintTilePrefab, hpath[j], h);
                // Each piece's markers are turned by its index and start hidden; the hint button
                // or the tutorial reveals them.
                t.SetRotation(i);
                t.Show(false);
                h.shapeHints[i].Add(t);
                h.hintPieces.Add(t);
            }
        }
        // Switched off before ground is laid, so later checks use the real board.
        simulating = false;
        simPath = null;
        h.parPath = path;

        // Ground over the path's area.
        Bounds b = new Bounds(path[0], Vector3.zero);
        for (int i = 1; i < path.Count; i++) b.Encapsulate(path[i]);
        h.hintBounds = b;
        h.hintCorners = new Vector3[] { b.min, new Vector3(b.min.x, 0, b.max.z), b.max, new Vector3(b.max.x, 0, b.min.z) };
        int ground = LayerMask.NameToLayer("Ground");
        // One ground piece for each whole cell inside the bounds, both ends included; the 0.01
        // lets a maximum that falls a hair short of a whole number still get its row. A path
        // spanning x 0 to 2 and z -1 to 1 gets 3 by 3 = 9 pieces.
        for (float x = b.min.x; x <= b.max.x + 0.01f; x++)
        {
            for (float z = b.min.z; z <= b.max.z + 0.01f; z++)
            {
                GroundPiece g = Spawn(groundPrefab, new Vector3(x, 0, z), h);
                g.gameObject.layer = ground;
                g.ResetToDefault();
                h.groundPieces.Add(g);
            }
        }

        // Bonus tiles on some of the cells where one piece hands over to the next.
        if (bonusTilePrefab != null && (daily || number >= bonusFromHole))
        {
            for (int i = 0; i < bridges.Count; i++)
            {
                // Rounded to its cell, with the height dropped.
                Vector3 p = new Vector3(Mathf.Round(bridges[i].x), 0, Mathf.Round(bridges[i].z));
                // Never on the starting cell, and at most one tile per cell.
                if (SameCell(p, h.unfoldPlaces[0]) || h.bonusTiles.Exists(t => SameCell(t.transform.position, p)))
                {
                    continue;
                }
                // Each remaining cell gets a tile only when this draw comes out 0.
                if (rnd.GetRandom(0, 2, RandomReason.Bonus) == 0)
                {
                    h.bonusTiles.Add(Spawn(bonusTilePrefab, p, h));
                }
            }
        }

        h.startPosition.position = h.unfoldPlaces[0];
        // The end marker sits where the last piece's simulation ended; distance is the straight
        // line from the start cell to that point.
        h.endPosition.position = new Vector3(start.x, 0, start.z);
        h.distance = Vector3.Distance(h.unfoldPlaces[0], start);
        h.ToggleStartEnd(true);
        h.SetStartEndColours();

        FrameBoard(b);
        Shape first = pieces[0];
        // Raised by half its collider height so it stands on the ground, plus its placement offset
        // for index 0.
        first._transform.position = new Vector3(h.unfoldPlaces[0].x, first._collider.extents.y, h.unfoldPlaces[0].z) + first.GetPlacementOffset(0);
        for (int i = 1; i < count; i++)
        {
            ToSlot(pieces[i]);
        }

        // The new pieces run their Start (still waiting) before the first one goes in play.
        yield return null;
        pieceInPlay = first;
        first.SetInPlay();
        ShowPalette(false);

        // Holes 1 to 3 show the par path as a tutorial. Later campaign holes show it again only if
        // hints were already bought on this hole, such as before a replay.
        if (!daily && number <= 3)
        {
            h.ToggleHintPiecesTutorial(true);
        }
        else if (!daily && sd.hintCount > 0)
        {
            h.ToggleHintPieces(true);
        }
        // A daily already won today is built finished, so it can't be played again.
        if (daily && sd.dailyComplete)
        {
            CompleteHole();
        }
        h.ready = true;

        gifSaved = false;
        // Recording restarts for the new hole and drops the previous hole's snapshots.
        recorder2.Clear();
        recorder2.Record(true);
        state = LMState.Hole;
        rebuildingLevel = false;
        DisableBottomButtons(false);
        SetMoves();
        UIScore.inst.SetIcon();
        UIScore.inst.UpdateScore();
    }

    /// <summary>The daily's seed: the same all day, another the next.</summary>
    public static int DailySeed(DateTime day)
    {
        // Year, month and day packed in decimal: month 3 and day 7 add 307 to the year times
        // 10000. Since month*100 + day stays below 10000, no two days share a seed.
        return day.Year * 10000 + day.Month * 100 + day.Day;
    }

    T Spawn<T>(T prefab, Vector3 pos, Hole h) where T : Component
    {
        T c = Instantiate(prefab, pos, Quaternion.identity);
        // Parented to the hole with its world position kept, so destroying the hole in ClearHole
        // also removes the spawned object.
        c.transform.SetParent(h._transform, true);
        c.gameObject.SetActive(true);
        return c;
    }

    void ClearHole()
    {
        clearingPuzzle = true;
        ResetPossibleMoves(false);
        for (int i = 0; i < pieces.Count; i++)
        {
            // Destroy takes effect at the end of the frame, which is why BuildHole waits a frame
            // after calling this.
            if (pieces[i] != null) Destroy(pieces[i].gameObject);
        }
        for (int i = 0; i < placedItemsAllRenderers.Count; i++)
        {
            if (placedItemsAllRenderers[i] != null) Destroy(placedItemsAllRenderers[i].gameObject);
        }
        for (int i = 0; i < currentHoles.Count; i++)
        {
            // Hint, ground and bonus tiles are children of the hole and go with it.
            if (currentHoles[i] != null) Destroy(currentHoles[i].gameObject);
        }
        for (int i = 0; i < paletteSlots.Length; i++)
        {
            paletteSlots[i].shape = null;
        }
        for (int i = 0; i < hintSlotNumbers.Length; i++)
        {
            hintSlotNumbers[i].Hide();
        }
        pieces.Clear();
        moves.Clear();
        placedItemsRenderers.Clear();
        placedItemsAllRenderers.Clear();
        currentHoles.Clear();
        // Emptied here, because the tiles remove themselves in OnDisable only once the deferred
        // Destroy runs.
        BonusPointsTile.bonuses.Clear();
        pieceInPlay = null;
        // Clears the game-over latch and the undo state so the new hole starts playable.
        showingPieces = undoing = gameOverShown = false;
        undosInRow = 0;
        if (scoreText != null) scoreText.gameObject.SetActive(false);
        Panel_Tutorial.inst.ShowTutoral_Hole2_End(false, null);
        UIScore.inst.ToggleUndoTutorial(false);
        clearingPuzzle = false;
    }

    /// <summary>
    /// Lines the slots up under the board and points the camera at board and slots.
    /// </summary>
    void FrameBoard(Bounds b)
    {
        // The slot row lies slotSpacing below the board's near edge (lowest z), centred on the
        // board. With three slots half is 1, so at the default spacing the slots sit at the
        // centre's x minus 2.5, at the centre, and plus 2.5.
        float z = b.min.z - slotSpacing;
        float half = (paletteSlots.Length - 1) * 0.5f;
        for (int i = 0; i < paletteSlots.Length; i++)
        {
            paletteSlots[i].transform.position = new Vector3(b.center.x + (i - half) * slotSpacing, 0, z);
        }
        // The bounds grow to take in the slot row plus a one-unit margin, so the camera frames the
        // board and the slots together.
        b.Encapsulate(new Vector3(b.center.x - half * slotSpacing - 1, 0, z - 1));
        b.Encapsulate(new Vector3(b.center.x + half * slotSpacing + 1, 0, z - 1));

        Camera cam = Camera.main;
        if (cam != null)
        {
            cam.transform.position = new Vector3(b.center.x, cam.transform.position.y, b.center.z);
            // Orthographic size is half the view's height, so it must cover the z extent or the x
            // extent scaled by height over width, whichever is larger, plus 1.5 of margin. On a
            // 1080 by 1920 portrait screen, an x extent of 3 needs 3 * 1920 / 1080 ≈ 5.33.
            cam.orthographicSize = Mathf.Max(b.extents.z, b.extents.x * Screen.height / Screen.width) + 1.5f;
        }
    }

    void ToSlot(Shape s)
    {
        s.inPlay = false;
        s._transform.rotation = Quaternion.identity;
        // Raised by half its collider height so it rests on top of the slot.
        s._transform.position = s._slot.transform.position + new Vector3(0, s._collider.extents.y, 0);
        // The Palette layer is what TapPalette's raycast looks for.
        s.SetLayer(LayerMask.NameToLayer("Palette"));
        if (s.paletteCollider != null) s.paletteCollider.enabled = true;
        s.internalFacesRoot.gameObject.SetActive(false);
    }

    #endregion

    #region BOARD

    static bool SameCell(Vector3 a, Vector3 b)
    {
        // Compares x and z after rounding and ignores height: 1.4 and 0.6 both round to 1 and
        // count as one cell.
        return Mathf.Round(a.x) == Mathf.Round(b.x) && Mathf.Round(a.z) == Mathf.Round(b.z);
    }

    /// <summary>
    /// The cell has ground of the current hole, no laid tile and no obstacle. While a hole is being
    /// simulated there is no ground yet; the cells of the path so far count as taken.
    /// </summary>
    public bool IsLocationClear(Vector3 pos, ref DirectionState ds)
    {
        DirectionStateType st = DirectionStateType.Valid;
        if (simulating)
        {
            // The par path under construction counts as blocked. Ground isn't checked here, since
            // none exists yet.
            if (simPath.Exists(p => SameCell(p, pos))) st = DirectionStateType.Blocked;
        }
        else if (currentHole == null || !currentHole.groundPieces.Exists(g => g != null && SameCell(g.transform.position, pos)))
        {
            st = DirectionStateType.NoGround;
        }

        if (st == DirectionStateType.Valid)
        {
            // Checked only when the cell passed the first test, so NoGround takes precedence over
            // Blocked.
            if (placedItemsRenderers.Exists(r => r != null && SameCell(r.transform.position, pos))
                || Obstacle.obstacles.Exists(o => o.IsOnCell(pos)))
            {
                st = DirectionStateType.Blocked;
            }
        }

        // ds is optional; when given, it records Valid or the reason the cell failed.
        if (ds != null) ds.currentState = st;
        return st == DirectionStateType.Valid;
    }

    /// <summary>
    /// Every cell the side lands on when the piece rolls its way: each inner face's height turns
    /// into distance along the roll, as the hint markers are placed.
    /// </summary>
    public bool IsLocationClear(Side s, ref DirectionState ds)
    {
        // Stops at the first face that fails, leaving ds with that face's reason.
        for (int i = 0; i < s.reverseFaces.Count; i++)
        {
            Transform r = s.reverseFaces[i];
            Vector3 dir = -r.forward;
            dir.y = 0;
            // The face's height becomes distance along its flattened -forward: a face 2 high whose
            // -forward points along +x lands two cells along x from the point below it.
            if (!IsLocationClear(new Vector3(r.position.x, 0, r.position.z) + dir.normalized * r.position.y, ref ds))
            {
                return false;
            }
        }
        if (ds != null) ds.currentState = DirectionStateType.Valid;
        return true;
    }

    /// <summary>
    /// Hides the hint markers at once, or fades them out (fade).
    /// </summary>
    public void ResetPossibleMoves(bool fade)
    {
        if (fade)
        {
            SetPossibleMoveState(MoveColorState.FadeDown);
            return;
        }
        for (int i = 0; i < possibleMoves.Count; i++)
        {
            possibleMoves[i].gameObject.SetActive(false);
        }
    }

    public void SetPossibleMoveState(MoveColorState s)
    {
        Color c = possibleMoveColor;
        // FadeDown fades to the same colour at zero alpha, which leaves the markers active but
        // invisible.
        if (s == MoveColorState.FadeDown) c.a = 0f;
        for (int i = 0; i < possibleMoves.Count; i++)
        {
            Renderer r = possibleMoves[i].GetComponentInChildren<Renderer>();
            // Only markers that are currently active are faded.
            if (r != null && possibleMoves[i].gameObject.activeSelf)
            {
                Go.killAllTweensWithTarget(r.material);
                r.material.colorTo(0.3f, c, "_Color");
            }
        }
        // The destination material only fades up here; FadeDown leaves it unchanged.
        if (s == MoveColorState.FadeUp && possibleDestinationMaterial != null)
        {
            Go.killAllTweensWithTarget(possibleDestinationMaterial);
            possibleDestinationMaterial.colorTo(0.3f, possibleDestinationColor, "_Color");
        }
    }

    public int GetNumberOfShapesInPallette()
    {
        // Waiting pieces are those not yet in play; destroyed entries are skipped.
        return pieces.FindAll(p => p != null && !p.inPlay).Count;
    }

    /// <summary>
    /// Shows or hides the waiting pieces in their slots; the more-games button takes their place.
    /// </summary>
    public void ShowPalette(bool state)
    {
        showingPieces = state;
        for (int i = 0; i < pieces.Count; i++)
        {
            // The piece in play is skipped even before its inPlay flag is set, which PlacePiece
            // relies on by assigning pieceInPlay before calling this.
            if (pieces[i] != null && !pieces[i].inPlay && pieces[i] != pieceInPlay)
            {
                pieces[i].gameObject.SetActive(state);
            }
        }
        Panel_MoreGames.inst.Show(!state);
    }

    #endregion

    #region INPUT

    bool InputBlocked()
    {
        // Input waits while the input module blocks it, the intro is open, game over is showing,
        // or any UI container other than the score bar has focus.
        return SprocketInputModule.inst.blockInput || Panel_Intro.inst.isOpen || gameOverShown
            || (UIContainer.focused != null && UIContainer.focused != UIScore.inst);
    }

    bool Busy()
    {
        // Also true while a roll or move animation runs. pieceInPlay must not be null here, which
        // Update checks first.
        return rebuildingLevel || isSwitching || undoing || currentHole == null || currentHole.complete
            || pieceInPlay.isMoving || pieceInPlay.isRolling;
    }

    void Update()
    {
        // Outside a hole a held press is dropped, so a drag can't carry over into the next hole.
        if (state != LMState.Hole || pieceInPlay == null)
        {
            pressed = false;
            return;
        }

        bool free = !InputBlocked() && !Busy();
        if (free)
        {
            // Only one arrow is taken per frame, in this order of priority.
            if (Input.GetKeyDown(KeyCode.UpArrow)) pieceInPlay.Unfold(ShapeMoveDirection.Forward);
            else if (Input.GetKeyDown(KeyCode.DownArrow)) pieceInPlay.Unfold(ShapeMoveDirection.Back);
            else if (Input.GetKeyDown(KeyCode.LeftArrow)) pieceInPlay.Unfold(ShapeMoveDirection.Left);
            else if (Input.GetKeyDown(KeyCode.RightArrow)) pieceInPlay.Unfold(ShapeMoveDirection.Right);
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A press counts only when input is free and RaycastPointer finds nothing under the
            // pointer; the other drag fields reset for each new press.
            pressed = free && SprocketInputModule.inst.RaycastPointer() == null;
            pressPos = Input.mousePosition;
            rolled = refused = false;
            dragDir = ShapeMoveDirection.None;
        }
        else if (pressed && Input.GetMouseButton(0))
        {
            Drag();
        }
        else if (pressed && Input.GetMouseButtonUp(0))
        {
            pressed = false;
            // A drag that leaned the piece is finished by LetgoRealtimeRotate, and a release
            // inside the dead zone is a tap. A drag the piece refused ends with nothing.
            if (rolled) pieceInPlay.LetgoRealtimeRotate();
            else if (dragDir == ShapeMoveDirection.None) TapPalette();
        }

        // Checked every frame during a hole, whether or not anything is pressed.
        CheckGameOver();
    }

    /// <summary>
    /// The drag's main axis picks the roll (screen up is Forward) once past the dead zone; its
    /// length over dragPixelsFor90 leans the piece from 0 to 90 degrees.
    /// </summary>
    void Drag()
    {
        Vector3 d = Input.mousePosition - pressPos;
        if (dragDir == ShapeMoveDirection.None)
        {
            // Once chosen, the direction holds until release, even if the drag turns.
            if (d.magnitude < dragDeadZone) return;
            // Ties go to the vertical: a drag of 30 px right and 30 px up is Forward.
            if (Mathf.Abs(d.y) >= Mathf.Abs(d.x)) dragDir = d.y > 0 ? ShapeMoveDirection.Forward : ShapeMoveDirection.Back;
            else dragDir = d.x > 0 ? ShapeMoveDirection.Right : ShapeMoveDirection.Left;
        }
        // After one refusal the rest of the drag is ignored.
        if (refused) return;

        // The drag measured along the chosen direction. Moving back past the press point goes
        // negative and clamps to 0; with 300 px for 90 degrees, 150 px passes 0.5.
        float along = dragDir == ShapeMoveDirection.Forward ? d.y : dragDir == ShapeMoveDirection.Back ? -d.y : dragDir == ShapeMoveDirection.Right ? d.x : -d.x;
        if (pieceInPlay.RealTimeRotate(dragDir, Mathf.Clamp01(along / dragPixelsFor90))) rolled = true;
        else refused = true;
    }

    void TapPalette()
    {
        // Only while the waiting pieces are shown.
        if (!showingPieces || Camera.main == null) return;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        // Hits only the Palette layer, triggers included, up to 1000 units away.
        if (!Physics.Raycast(ray.origin, ray.direction, out hit, 1000f, 1 << LayerMask.NameToLayer("Palette"), QueryTriggerInteraction.Collide))
        {
            return;
        }
        // The hit may be either the slot's collider or the piece's own.
        Shape s = pieces.Find(p => p != null && !p.inPlay && (hit.collider == p.paletteCollider || hit.collider == p._collider));
        if (s != null) PlacePiece(s);
    }

    /// <summary>
    /// Stands a waiting piece on nextPos (the end of the last trail) and puts it in play.
    /// </summary>
    void PlacePiece(Shape s)
    {
        Vector3 offset = Vector3.zero;
        // CheckPlacement hands back the shift to apply in offset; a refusal leaves every piece
        // where it was.
        if (!s.CheckPlacement(nextPos, nextPos, ref offset))
        {
            SM.inst.PlaySFX(SFXType.PIECE_ERROR);
            return;
        }
        // The previous piece's destination renderers turn off as it stops being the piece in play.
        pieceInPlay.SetDestinationRenderers(false);
        s._transform.rotation = Quaternion.identity;
        // Half the collider's height so the piece stands on the ground.
        s._transform.position = new Vector3(nextPos.x + offset.x, s._collider.extents.y, nextPos.z + offset.z);
        // Assigned before ShowPalette(false), which skips pieceInPlay, so the new piece isn't
        // hidden with the others.
        pieceInPlay = s;
        ShowPalette(false);
        Panel_Tutorial.inst.ShowTutoral_Hole2_End(false, null);
        UIScore.inst.ToggleUndoTutorial(false);
        s.SetInPlay();
        UIScore.inst.UpdateText_Undos();
    }

    void CheckGameOver()
    {
        SaveData sd = GM.inst.saveData;
        // Game over needs every way on to be gone: no legal roll, no waiting piece, and no undo to
        // spend, with unlimited counting as one.
        if (gameOverShown || Busy() || pieceInPlay.HasValidMove() || GetNumberOfShapesInPallette() > 0 || sd.hasUnlimited || sd.undoes > 0)
        {
            return;
        }
        gameOverShown = true;
        UIGameOver.inst.Show(true);
    }

    #endregion

    #region MOVES AND UNDO

    /// <summary>
    /// Records a roll or a placement. The first piece's placement while a hole is built belongs
    /// to the hole and is not undone.
    /// </summary>
    public void AddMove(Shape shape, ShapeMoveDirection direction, FaceType face, Vector3 pivot, Vector3 amount)
    {
        if (rebuildingLevel) return;
        // Direction None marks a placement; UndoOne and RollCount rely on this.
        moves.Add(new ShapeMove { shape = shape, direction = direction, face = face, pivot = pivot, amount = amount });
        // A new move breaks the run of undos.
        undosInRow = 0;
        UIScore.inst.ToggleResetTutorial(false);
    }

    int RollCount()
    {
        // Placements don't count, so a hole with 7 rolls and 2 placements shows 7.
        return moves.FindAll(m => m.direction != ShapeMoveDirection.None).Count;
    }

    /// <summary>
    /// Shows the hole's roll count over the last tiles of the piece in play.
    /// </summary>
    public void SetMoves()
    {
        if (scoreText == null) return;
        int n = RollCount();
        // Hidden until the first roll.
        if (n == 0 || pieceInPlay == null)
        {
            scoreText.gameObject.SetActive(false);
            return;
        }
        pieceInPlay.MakeCentralPos();
        scoreText.ShowScore(pieceInPlay.GetCentralPos(), n.ToString(), 40);
    }

    /// <summary>
    /// The undo button's click: one move back. The click that ends a hold (which undid all) is
    /// ignored.
    /// </summary>
    public void OnClicked_Undo()
    {
        // A timer past 0.95 s or a deep press means the hold already ran Undo, so this click only
        // resets both.
        if (undoPressTimer > 0.95f || deepPress)
        {
            undoPressTimer = 0;
            deepPress = false;
            return;
        }
        undoPressTimer = 0;
        UndoOne();
    }

    /// <summary>
    /// A hold or deep press of the undo button: every move of the hole back.
    /// </summary>
    public void Undo()
    {
        if (CanUndo() && !isFlashingPieces) StartCoroutine(UndoAll());
    }

    IEnumerator UndoAll()
    {
        // Set for the whole run; it blocks a second UndoAll and keeps UndoOne from showing the
        // reset tutorial.
        isFlashingPieces = true;
        // Stops when the moves run out or UndoOne refuses, for example when undos run out and the
        // buy panel opens.
        while (moves.Count > 0 && UndoOne())
        {
            while (undoing || pieceInPlay.isMoving) yield return null;
        }
        isFlashingPieces = false;
        undosInRow = 0;
        UIScore.inst.ToggleResetTutorial(false);
        UIScore.inst.UpdateText_Hints();
    }

    bool CanUndo()
    {
        return state == LMState.Hole && moves.Count > 0 && pieceInPlay != null && !rebuildingLevel && !undoing
            && !pieceInPlay.isMoving && !pieceInPlay.isRolling && !currentHole.complete;
    }

    bool UndoOne()
    {
        if (!CanUndo()) return false;
        SaveData sd = GM.inst.saveData;
        // Each undo costs one unless unlimited; with none left, the buy panel opens and nothing is
        // undone.
        if (!sd.hasUnlimited && sd.undoes <= 0)
        {
            Panel_BuyUndos.inst.ShowToBuyUndo();
            return false;
        }
        if (!sd.hasUnlimited) sd.undoes--;
        sd.usedUndo = true;

        // Moves are undone last first.
        ShapeMove m = moves[moves.Count - 1];
        moves.RemoveAt(moves.Count - 1);
        Shape s = m.shape;
        UIScore.inst.ToggleUndoTutorial(false);

        if (m.direction == ShapeMoveDirection.None)
        {
            // A placement: the piece goes back to its slot and the one before is at its end again.
            s.ReAttatchSide(m.face);
            ToSlot(s);
            s.lastDetatched.Clear();
            s.directionStates.Clear();
            s.unfolds = 0;
            ResetPossibleMoves(false);
            // The previous piece is the owner of the last remaining move, or the first piece when
            // no moves remain.
            pieceInPlay = moves.Count > 0 ? moves[moves.Count - 1].shape : pieces[0];
            pieceInPlay.SetDestinationRenderers(true);
            ShowPalette(true);
            if (currentHole.hole == 2 && currentGameType == GameType.Campaign)
            {
                // On campaign hole 2, the tutorial points at the first lastDetatched entry of the
                // restored piece.
                Panel_Tutorial.inst.ShowTutoral_Hole2_End(true, pieceInPlay.lastDetatched[0]);
            }
        }
        else
        {
            // Holds input and further undos off while true.
            undoing = true;
            if (showingPieces) ShowPalette(false);
            Panel_Tutorial.inst.ShowTutoral_Hole2_End(false, null);
            s.UndoRotate(m.pivot, m.amount, m.direction, m.face);
            // unfolds never drops below 0.
            s.unfolds = Mathf.Max(0, s.unfolds - 1);
        }

        s.FlashUndoDirection();
        UIScore.inst.FlashUndoText();
        SM.inst.PlaySFX(SFXType.UNDO);
        // Three undos in a row, not counting those in an UndoAll run, show the reset tutorial;
        // AddMove and UndoAll reset the count.
        if (++undosInRow >= 3 && !isFlashingPieces)
        {
            UIScore.inst.ToggleResetTutorial(true);
        }
        SetMoves();
        UIScore.inst.UpdateText_Undos();
        // Saved at the end of the frame, since the undo count and the usedUndo flag changed.
        GM.inst.SaveGame();
        return true;
    }

    #endregion

    #region HINTS, WIN, NEXT

    /// <summary>
    /// The hint button: reveals the next piece's par path.
    /// </summary>
    public void OnClicked_Hint()
    {
        if (state != LMState.Hole || rebuildingLevel || currentHole.complete) return;
        SaveData sd = GM.inst.saveData;
        // hintCount is the number of pieces whose paths are shown; once all are shown, further
        // clicks do nothing and cost nothing.
        if (sd.hintCount >= currentHole.shapeHints.Count) return;
        if (!sd.hasUnlimited && sd.hints <= 0)
        {
            Panel_BuyUndos.inst.ShowToBuyHint();
            return;
        }

        sd.hintCount++;
        // One hint is spent per piece revealed, unless unlimited.
        if (!sd.hasUnlimited) sd.hints--;
        sd.usedHint = true;
        currentHole.ToggleHintPieces(true);
        SM.inst.PlaySFX(SFXType.HINT);
        UIScore.inst.UpdateText_Hints();
        UIScore.inst.ToggleHintTutorial(false);
        // Written at once, unlike the deferred save after an undo.
        GM.inst.SaveGame(true);
    }

    public void SetSlotHints(int slot, int number)
    {
        // Slots out of range, -1 included, are ignored.
        if (slot >= 0 && slot < hintSlotNumbers.Length)
        {
            hintSlotNumbers[slot].Show(number);
        }
    }

    void CompleteHole()
    {
        // Once complete, Busy is true and CanUndo false, so the board takes no more input.
        currentHole.complete = true;
        for (int i = 0; i < currentHole.groundPieces.Count; i++)
        {
            currentHole.groundPieces[i].Complete();
        }
    }

    public void WinLevel()
    {
        // Runs once per hole: a second call finds the hole already complete.
        if (currentHole == null || currentHole.complete) return;
        CompleteHole();
        ResetPossibleMoves(true);
        // Also shows the more-games button beside the results.
        ShowPalette(false);
        Panel_Tutorial.inst.ShowTutoral_Hole2_End(false, null);
        UIScore.inst.ToggleUndoTutorial(false);
        // Recording stops so the GIF ends on the finished board.
        recorder2.Record(false);

        SaveData sd = GM.inst.saveData;
        if (currentGameType == GameType.Daily)
        {
            sd.WinDaily(DateTime.Today);
            // The daily board gets the current streak; the campaign board gets the saved hole
            // number.
            GM.inst.ReportScore(GM.GooglePlayLeaderboardType.Daily, sd.GetCurrentDailyStreak());
            GM.inst.SaveGame(true);
            Panel_Daily_Complete.inst.Toggle(true);
        }
        else
        {
            GM.inst.ReportScore(GM.GooglePlayLeaderboardType.Campaign, sd.hole);
            // Opened while daily bonus hints still wait, so the leaderboard leaves room for the text.
            UINextHole.inst.Open();
            int bonus = 0;
            // Counted once per hole. The hints for these tiles were already added as each one was
            // earned, so here they only go into the text, whereas daily bonus hints are added just
            // below.
            if (currentHole.hadBonusTile && !currentHole.holeBonusesAwarded)
            {
                currentHole.holeBonusesAwarded = true;
                bonus += currentHole.bonusTiles.FindAll(t => t.earned).Count;
            }
            if (sd.dailyBonusHintsToAward > 0)
            {
                GM.inst.AddHints(sd.dailyBonusHintsToAward);
                bonus += sd.dailyBonusHintsToAward;
                sd.dailyBonusHintsToAward = 0;
            }
            GM.inst.SaveGame(true);
            // An empty text when no bonus was counted.
            UINextHole.inst.PopulateBonusText(bonus > 0 ? string.Format(GetLocalizedStringRaw("BONUS_HINTS"), bonus) : "");
        }
        UIScore.inst.UpdateText_Undos();
        UIScore.inst.UpdateText_Hints();
    }

    bool CanLeaveResults()
    {
        // Only a finished campaign hole; the daily has no Next or Replay here.
        return state == LMState.Hole && !rebuildingLevel && currentGameType == GameType.Campaign && currentHole.complete;
    }

    /// <summary>
    /// The results panel's Next: the next campaign hole.
    /// </summary>
    public void NextHole()
    {
        if (!CanLeaveResults()) return;
        // The hole number rises and the hint count resets before the immediate save, so a restart
        // after this lands on the new hole with no hints shown.
        GM.inst.saveData.hole++;
        GM.inst.saveData.hintCount = 0;
        GM.inst.SaveGame(true);
        CloseResults();
        StartCoroutine(BuildHole());
    }

    /// <summary>
    /// The results panel's Replay: the same hole again.
    /// </summary>
    public void ReplayHole()
    {
        if (!CanLeaveResults()) return;
        // hintCount is kept, so BuildHole shows again the hints bought on this hole.
        CloseResults();
        StartCoroutine(BuildHole());
    }

    /// <summary>
    /// Slides the results panel away; input is held until its tween ends in PanelHasClosed.
    /// </summary>
    void CloseResults()
    {
        UINextHole u = UINextHole.inst;
        SprocketInputModule.inst.blockInput = true;
        Panel_Leaderboard.inst.Close();
        u.blockFade = u.shareOpen = false;
        u.ForceGoBack();
        Vector2 p = u.offsetrect.anchoredPosition;
        // On completion the panel's anchored position is put back to p before PanelHasClosed runs,
        // so the -200 offset doesn't carry into its next opening.
        Go.to(u.offsetrect, 0.5f, new GoTweenConfig().anchoredPosition(p + new Vector2(0f, -200f)).setEaseType(GoEaseType.QuadIn)
            .onComplete(t => { u.offsetrect.anchoredPosition = p; u.PanelHasClosed(t); }));
    }

    /// <summary>
    /// The shop's ad skip: the next campaign hole without finishing this one.
    /// </summary>
    public void SkipLevel()
    {
        // Campaign only, and not while a hole is being built.
        if (currentGameType != GameType.Campaign || rebuildingLevel) return;
        // Stays set until SkipNow's rebuild finishes.
        isSkipping = true;
        GM.inst.saveData.hole++;
        GM.inst.saveData.hintCount = 0;
        // Saved at once, so the skip holds even if the game closes during the rebuild.
        GM.inst.SaveGame(true);
        StartCoroutine(SkipNow());
    }

    IEnumerator SkipNow()
    {
        yield return BuildHole();
        isSkipping = false;
        UIScore.inst.UpdateScore();
    }

    #endregion

    #region DAILY, LANGUAGE, STRINGS

    /// <summary>
    /// The settings panel's campaign/daily button.
    /// </summary>
    public void SwitchGameType()
    {
        if (isSwitching || rebuildingLevel || state != LMState.Hole) return;
        // The daily needs the campaign to reach dailyUnlockHole; going back to the campaign is
        // always allowed.
        if (currentGameType == GameType.Campaign && !CanShowDaily) return;
        StartCoroutine(SwitchNow());
    }

    IEnumerator SwitchNow()
    {
        isSwitching = true;
        if (Panel_Settings.inst.settingsOpen) Panel_Settings.inst.OnClicked_Settings();
        if (UINextHole.inst.root.activeSelf)
        {
            Panel_Leaderboard.inst.Close();
            UINextHole.inst.blockFade = false;
            UINextHole.inst.ForceGoBack();
        }
        UIScore.inst.TurnOffForSwitch();
        currentGameType = currentGameType == GameType.Daily ? GameType.Campaign : GameType.Daily;
        SM.inst.TransitionMusic(currentGameType);
        SaveData sd = GM.inst.saveData;
        // Refreshed before the build, so a change of day is seen before the hole is built and
        // before the panels below read dailyComplete and the streak.
        sd.RefreshDaily(DateTime.Today);

        yield return BuildHole();

        if (currentGameType == GameType.Daily)
        {
            // Won today shows the complete panel, a running streak shows the next panel, and
            // otherwise the intro opens.
            if (sd.dailyComplete) Panel_Daily_Complete.inst.Toggle();
            else if (sd.GetCurrentDailyStreak() > 0) Panel_Daily_Next.inst.Toggle();
            else Panel_Daily_Intro.inst.Toggle();
        }
        else
        {
            // The daily's panels close on the way back.
            if (Panel_Daily_Intro.inst.infoOpen) Panel_Daily_Intro.inst.Toggle();
            if (Panel_Daily_Next.inst.infoOpen) Panel_Daily_Next.inst.Toggle();
            if (Panel_Daily_Complete.inst.root.activeSelf) Panel_Daily_Complete.inst.Close();
            if (UIDailyHole.inst.root.activeSelf) UIDailyHole.inst.Show(false);
        }
        isSwitching = false;
        UIScore.inst.UpdateText_Undos();
        UIScore.inst.UpdateText_Hints();
    }

    /// <summary>
    /// The settings and more-games buttons at the bottom of the screen: off while a hole is built.
    /// </summary>
    public void DisableBottomButtons(bool state)
    {
        CanvasGroup g = Panel_Settings.inst.settingButtonnCanvasGroup;
        // true turns them off: the settings button stops taking clicks and the more-games button
        // is hidden.
        g.interactable = g.blocksRaycasts = !state;
        Panel_MoreGames.inst.ShowMoreGamesButton(!state);
    }

    public void SetLanguage(LanguageCode code)
    {
        Language.SwitchLanguage(code);
        if (onChangedLanguage != null) onChangedLanguage();
    }

    public string GetLocalizedString(string key, Text label)
    {
        return Language.Get(key);
    }

    public string GetLocalizedStringRaw(string key)
    {
        return Language.Get(key);
    }

    /// <summary>
    /// Whether this hole was recorded, so a GIF can be shared.
    /// </summary>
    public bool HasGifRecording()
    {
        // True once at least one snapshot of this hole exists; BuildHole clears the recorder, so
        // earlier holes don't count.
        return recorder2 != null && recorder2.snapshots.Count > 0;
    }

    #endregion
}

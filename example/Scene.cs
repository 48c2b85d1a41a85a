// The host's scene: builds, as Unity would load it, every object of the game's one scene under an
// inactive root, fills the serialized references, builds the cube piece from data, wires each
// button's click to its handler, then activates the root so Awake/OnEnable/Start run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Host calls Build once at start and again for each scene load it is asked for. Root and
/// Clickables are read only after Build has run.
/// </summary>
public static class Scene
{
    public static GameObject Root;
    /// <summary>
    /// One component per exact type; Add overwrites, so the last one added of a type is the one
    /// Make hands out for fields of that type.
    /// </summary>
    static readonly Dictionary<Type, Component> singles = new Dictionary<Type, Component>();
    /// <summary>
    /// Components already filled; it stops Fill from running twice on one component and from
    /// looping through references that lead back. It is cleared on each Build.
    /// </summary>
    static readonly HashSet<Component> filled = new HashSet<Component>();

    /// <summary>Clickable objects by name, for the host's click and hold commands.</summary>
    public static readonly Dictionary<string, GameObject> Clickables = new Dictionary<string, GameObject>();

    /// <summary>
    /// Order matters here. The managers must exist before the builders look them up in singles. The
    /// builders set their fields before Fill, because Fill only fills what is still empty. Buttons
    /// are wired after Fill because they use the keys and canvas groups Fill makes. The root is
    /// activated last so lifecycle calls see every reference in place.
    /// </summary>
    public static GameObject Build()
    {
        singles.Clear();
        filled.Clear();
        Clickables.Clear();
        Root = new GameObject("Scene");
        // With the root inactive, nothing added below it runs Awake or OnEnable until Build
        // switches it on at the end.
        Root.SetActive(false);

        Camera cam = Add<Camera>("Main Camera");
        cam.tag = "MainCamera";
        // The camera sits 20 units up and looks straight down (90° about x), showing a
        // 16-unit-tall slice of the board, so world x and z map to screen x and y.
        cam.orthographic = true;
        cam.orthographicSize = 8f;
        cam.transform.position = new Vector3(0f, 20f, 0f);
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        // Registered under the input module's type, so any serialized field of that type receives
        // this instance.
        singles[typeof(SprocketInputModule)] = Add<EventSystem>("EventSystem").gameObject.AddComponent<SprocketInputModule>();

        ColorPalette palette = Add<ColorPalette>("ColorPalette");
        // The three palettes use v = 0.2, 0.6 and 0.9.
        palette.palettes = new List<Palette> { MakePalette(0.2f), MakePalette(0.6f), MakePalette(0.9f) };

        foreach (Type t in new[] { typeof(GM), typeof(SM), typeof(SemitoneHandler), typeof(Purchaser), typeof(LM),
            typeof(UIScore), typeof(UINextHole), typeof(UIDailyHole), typeof(UIGameOver), typeof(Panel_Intro),
            typeof(Panel_Daily_Intro), typeof(Panel_Daily_Next), typeof(Panel_Daily_Complete), typeof(Panel_BuyUndos),
            typeof(Panel_MoreGames), typeof(Panel_PleaseWait), typeof(Panel_Notification), typeof(Panel_Settings),
            typeof(Panel_Themes), typeof(Panel_Tutorial), typeof(Panel_Leaderboard), typeof(Panel_SharePrompt),
            typeof(Panel_FrameCounter), typeof(UIColorPaletteSwitcher), typeof(GifRecorder), typeof(UIHelpFlasher) })
            Add(t, t.Name);

        BuildLevel();
        BuildMusic();
        BuildPanels();

        // This fills every registered component at depth 0. Components already filled by
        // BuildPanels are skipped through the filled set.
        foreach (Component c in singles.Values.ToList())
            Fill(c, 0);
        WireButtons();

        Root.SetActive(true);
        return Root;
    }

    static T Add<T>(string name) where T : Component => (T)Add(typeof(T), name);

    static Component Add(Type t, string name)
    {
        Component c = Child(Root.transform, name).AddComponent(t);
        singles[t] = c;
        return c;
    }

    static Material Mat(string name)
    {
        Material m = new Material(Shader.Find("Standard"));
        m.name = name;
        return m;
    }

    static Palette MakePalette(float v)
    {
        Palette p = new Palette();
        // Only Palette's public fields of type Color are set; any other field keeps its default.
        foreach (FieldInfo f in typeof(Palette).GetFields().Where(f => f.FieldType == typeof(Color)))
        {
            // Each colour of a palette differs, and each palette differs from the others.
            float k = Math.Abs(f.Name.GetHashCode() % 100) / 100f;
            // With v = 0.6 and k = 0.25 the colour is (0.6, 0.25, 0.85, 1); k stays in 0..0.99
            // because Math.Abs is taken after the % 100.
            f.SetValue(p, new Color(v, k, 1f - v * k, 1f));
        }
        return p;
    }

    static GameObject Child(Component parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        // With worldPositionStays false the child starts at its parent's origin, with no rotation
        // and unit scale.
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>The level's prefabs: the cube piece, ground, hint tile, bonus tile, hole, slots, markers.</summary>
    static void BuildLevel()
    {
        // Needs LM, UIColorPaletteSwitcher and GifRecorder already in singles, so it must follow
        // the type loop in Build.
        LM lm = (LM)singles[typeof(LM)];
        // An inactive parent keeps these templates from showing or running; only the copies made
        // from them are live.
        GameObject prefabs = Child(lm, "Prefabs", false);

        lm.shapePrefabs = new List<Shape> { Cube(prefabs) };

        GroundPiece ground = Child(prefabs.transform, "Ground").AddComponent<GroundPiece>();
        ground._transform = ground.transform;
        // The ground collider sits on the layer named Ground; groundMask below is built from the
        // same name, so casts against it hit these tiles.
        ground.gameObject.layer = LayerMask.NameToLayer("Ground");
        BoxCollider gc = ground.gameObject.AddComponent<BoxCollider>();
        // The 0.2-high box centred at y -0.1 puts the tile's top face at y 0.
        gc.size = new Vector3(1f, 0.2f, 1f);
        gc.center = new Vector3(0f, -0.1f, 0f);
        ground.groundRenderer = ground.gameObject.AddComponent<MeshRenderer>();
        ground.groundMaterial = Mat("Ground");
        ground.groundMaterialComplete = Mat("Ground Complete");
        ground.groundMesh = ground.gameObject.AddComponent<MeshFilter>();
        ground.landMeshes = new[] { new Mesh(), new Mesh() };
        lm.groundPrefab = ground;
        // The themes recolour the ground's own materials.
        UIColorPaletteSwitcher colours = (UIColorPaletteSwitcher)singles[typeof(UIColorPaletteSwitcher)];
        colours.landMaterials = new[] { ground.groundMaterial };
        colours.landMaterialComplete = ground.groundMaterialComplete;

        HintTile hint = Child(prefabs.transform, "HintTile").AddComponent<HintTile>();
        hint._transform = hint.transform;
        GameObject visual = Child(hint, "Visual", false);
        hint.hintTransform = visual.transform;
        hint.hintVisual = visual.AddComponent<MeshRenderer>();
        hint.hintVisual.material = Mat("Hint");
        lm.hintTilePrefab = hint;

        BonusPointsTile bonus = Child(prefabs.transform, "BonusTile").AddComponent<BonusPointsTile>();
        lm.bonusTilePrefab = bonus;

        Hole hole = Child(prefabs.transform, "Hole").AddComponent<Hole>();
        hole._transform = hole.transform;
        hole.root = hole.gameObject;
        hole.startPosition = Tile(hole, "Start");
        hole.endPosition = Tile(hole, "End");
        lm.holePrefab = hole;

        GameObject marker = Child(lm, "Possible Move", false);
        marker.AddComponent<MeshRenderer>().material = Mat("Possible Move");
        lm.possibleMoves = new List<Transform> { marker.transform };

        GameObject slots = Child(lm, "Slots");
        lm.paletteSlots = new Slot[3];
        lm.hintSlotNumbers = new UIHintNumber[3];
        for (int i = 0; i < 3; i++)
        {
            Slot s = Child(slots.transform, "Slot " + (i + 1)).AddComponent<Slot>();
            // Slots stand at x = -3, 0 and 3 in a row at z -6; for i = 2 the x is -3 + 6 = 3.
            s.transform.position = new Vector3(-3f + 3f * i, 0f, -6f);
            lm.paletteSlots[i] = s;
            UIHintNumber n = Child(s, "Hint Number").AddComponent<UIHintNumber>();
            n.back = n.gameObject.AddComponent<MeshRenderer>();
            n.back.material = Mat("Hint Number");
            n.number = n.gameObject.AddComponent<TextMesh>();
            lm.hintSlotNumbers[i] = n;
        }

        lm.worldPivot = Child(lm, "World Pivot").transform;
        lm.groundMask = LayerMask.GetMask("Ground");
        lm.recorder2 = (GifRecorder)singles[typeof(GifRecorder)];
    }

    static Transform Tile(Component parent, string name)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<MeshRenderer>().material = Mat(name);
        return go.transform;
    }

    /// <summary>
    /// Each face with its outward direction; this order is the order of the cube's sides.
    /// </summary>
    static readonly (FaceType face, Vector3 dir)[] Faces =
    {
        (FaceType.Top, Vector3.up), (FaceType.Bottom, Vector3.down), (FaceType.Forward, Vector3.forward),
        (FaceType.Back, Vector3.back), (FaceType.Right, Vector3.right), (FaceType.Left, Vector3.left),
    };

    /// <summary>
    /// The cube piece from data: six sides, each with its outer tile (detach face) lying on the
    /// face, its inner face (reverse face, forward pointing into the piece) and its placement point.
    /// </summary>
    static Shape Cube(GameObject parent)
    {
        GameObject go = Child(parent.transform, "Cube");
        Shape s = go.AddComponent<Shape>();
        s._transform = go.transform;
        s._collider = go.AddComponent<BoxCollider>();
        s._collider.size = Vector3.one;
        s.paletteCollider = s._collider;
        s.internalFacesRoot = Child(go.transform, "Inner").transform;
        s.externalFacesRoot = Child(go.transform, "Outer").transform;
        s.internalMaterial = Mat("Piece Inner");
        s.externalMaterial = Mat("Piece Outer");
        s.minimumHole = 1;
        List<Side> sides = new List<Side>();
        foreach ((FaceType face, Vector3 dir) in Faces)
        {
            Side side = new Side { face = face, attached = true };
            GameObject tile = Child(s.externalFacesRoot, "Tile " + face);
            // Half a unit along the direction puts the tile on that face of the unit cube.
            tile.transform.localPosition = dir * 0.5f;
            tile.AddComponent<MeshRenderer>().material = s.externalMaterial;
            GameObject inner = Child(s.internalFacesRoot, "Inner " + face);
            inner.transform.localPosition = dir * 0.5f;
            // Looking along -dir turns the inner face inward. Top and bottom use forward as their
            // up hint because an up hint parallel to the look direction gives no defined rotation.
            inner.transform.localRotation = Quaternion.LookRotation(-dir, dir == Vector3.up || dir == Vector3.down ? Vector3.forward : Vector3.up);
            inner.AddComponent<MeshRenderer>().material = s.internalMaterial;
            GameObject place = Child(go.transform, "Place " + face);
            place.transform.localPosition = dir * 0.5f;
            side.detachFaces = new List<Transform> { tile.transform };
            side.reverseFaces = new List<Transform> { inner.transform };
            side.placement = new List<Transform> { place.transform };
            sides.Add(side);
        }
        s.sides = sides.ToArray();
        // Three unfold sequences, each of four moves.
        s.unfoldSequences = new List<ShapeUnfoldSequence>
        {
            Sequence(ShapeMoveDirection.Forward, ShapeMoveDirection.Forward, ShapeMoveDirection.Right, ShapeMoveDirection.Forward),
            Sequence(ShapeMoveDirection.Right, ShapeMoveDirection.Forward, ShapeMoveDirection.Forward, ShapeMoveDirection.Left),
            Sequence(ShapeMoveDirection.Forward, ShapeMoveDirection.Left, ShapeMoveDirection.Forward, ShapeMoveDirection.Forward),
        };
        return s;
    }

    static ShapeUnfoldSequence Sequence(params ShapeMoveDirection[] moves)
    {
        return new ShapeUnfoldSequence { moves = moves.ToList() };
    }

    static void BuildMusic()
    {
        SM sm = (SM)singles[typeof(SM)];
        sm.campaignMusic = Group(sm, "Music Campaign");
        sm.dailyMusic = Group(sm, "Music Daily");
        // One silent 1-second mono clip at 44100 Hz per SFXType name, in the order Enum.GetNames
        // returns them (by the enum's values).
        sm.sfxClips = Enum.GetNames(typeof(SFXType)).Select(n => AudioClip.Create(n, 44100, 1, 44100, false)).ToArray();
    }

    /// <summary>
    /// Two semitone players, each filled at depth 1, are handed to the group player with its fade
    /// settings through its fields.
    /// </summary>
    static GroupTransitionPlayer Group(Component parent, string name)
    {
        GameObject go = Child(parent, name);
        GroupTransitionPlayer g = go.AddComponent<GroupTransitionPlayer>();
        SemitoneVariationPlayer[] players = new SemitoneVariationPlayer[2];
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = Child(g, name + " " + i).AddComponent<SemitoneVariationPlayer>();
            Fill(players[i], 1);
        }
        Set(g, "_semitonePlayers", players);
        Set(g, "_onTransitionStopNewSemitones", true);
        Set(g, "_fadeOutTime", 1f);
        Set(g, "_fadeInAfter", 0.5f);
        Set(g, "_fadeInTime", 1f);
        return g;
    }

    static void Set(object o, string field, object value)
    {
        // The named field must exist on the object's runtime type; GetField returns null otherwise
        // and SetValue then throws.
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
    }

    static void BuildPanels()
    {
        Panel_Themes themes = (Panel_Themes)singles[typeof(Panel_Themes)];
        // Themes unlock at holes 0, 5 and 10, one per button.
        themes.themeHoleUnlocks = new[] { 0, 5, 10 };
        themes.root = Child(themes, "root", false);
        themes.buttons = new UIThemeButton[3];
        for (int i = 0; i < 3; i++)
        {
            themes.buttons[i] = Child(themes.root.transform, "Theme " + i).AddComponent<UIThemeButton>();
            // Filling each button at depth 1 is what creates its key before the listener is added
            // to it.
            Fill(themes.buttons[i], 1);
            // A per-iteration copy; capturing i itself would leave every button calling
            // OnClicked_Theme(3) once the loop ends.
            int index = i;
            themes.buttons[i].key.click.AddListener(() => themes.OnClicked_Theme(index));
            Clickables["Theme " + i] = themes.buttons[i].key.gameObject;
        }

        Panel_Leaderboard board = (Panel_Leaderboard)singles[typeof(Panel_Leaderboard)];
        board.root = Child(board, "root", false);
        board.canvasGroup = board.root.AddComponent<CanvasGroup>();
        board.rowRoot = Child(board.root.transform, "Rows").AddComponent<RectTransform>();
        GameObject rowGo = Child(board, "Row Prefab", false);
        board.rowPrefab = rowGo.AddComponent<UILeaderboardScore>();
        Fill(board.rowPrefab, 1);

        // The intro's four messages.
        Panel_Intro intro = (Panel_Intro)singles[typeof(Panel_Intro)];
        // Filled first so canvasMessages exists (four new elements if it was empty). Each message
        // then gets a Text and a label whose id runs INTRO_1, INTRO_2 and on by index.
        Fill(intro, 0);
        for (int i = 0; i < intro.canvasMessages.Length; i++)
        {
            intro.canvasMessages[i].gameObject.AddComponent<Text>();
            intro.canvasMessages[i].gameObject.AddComponent<LocalizationLabel>().stringID = "INTRO_" + (i + 1);
        }

        // What the score bar shows itself starts hidden; the reset text sits in its tutorial.
        UIScore score = (UIScore)singles[typeof(UIScore)];
        // These are set before the final Fill, which leaves them as they are because they are no
        // longer empty.
        score.undoTutorial = Hidden(score, "undoTutorial");
        score.hintTutorial = Hidden(score, "hintTutorial");
        score.resetTutorial = Hidden(score, "resetTutorial");
        score.canvasHint = Hidden(score, "canvasHint");
        // Placed under resetTutorial, so the reset label shows only when that tutorial group does.
        GameObject resetLabel = Child(score.resetTutorial, "resetLabel");
        resetLabel.AddComponent<Text>();
        score.resetLabel = resetLabel.AddComponent<LocalizationLabel>();

        // Results and game over: the group the code switches sits on the panel's root.
        UIDailyHole daily = (UIDailyHole)singles[typeof(UIDailyHole)];
        daily.root = Child(daily, "root", false);
        daily._canvasGroup = daily.root.AddComponent<CanvasGroup>();
        UIGameOver over = (UIGameOver)singles[typeof(UIGameOver)];
        over.canvasGroup = over.gameObject.AddComponent<CanvasGroup>();

        Panel_SharePrompt share = (Panel_SharePrompt)singles[typeof(Panel_SharePrompt)];
        // Filling the share prompt at depth 0 creates its root, which the preview is then placed
        // under.
        Fill(share, 0);
        Fill(Child(share.root.transform, "Preview").AddComponent<UIPreviewGIF>(), 1);
    }

    static CanvasGroup Hidden(Component parent, string name)
    {
        // Starts both inactive and fully transparent.
        CanvasGroup g = Child(parent, name, false).AddComponent<CanvasGroup>();
        g.alpha = 0f;
        return g;
    }

    /// <summary>
    /// Types of board objects, which Make never creates as filler.
    /// </summary>
    static readonly HashSet<Type> Board = new HashSet<Type> { typeof(Shape), typeof(Hole), typeof(Slot), typeof(GroundPiece),
        typeof(HintTile), typeof(BonusPointsTile), typeof(Obstacle) };

    /// <summary>
    /// Fills each empty serialized reference of c the way a scene would: a manager type with its
    /// one instance, anything else with a new child object holding that component (filled in turn).
    /// </summary>
    public static void Fill(Component c, int depth)
    {
        // Null and already-filled components return at once; filled.Add is false for a repeat.
        if (c == null || !filled.Add(c))
            return;
        // A panel's parts sit under its root (so they show with it), but for its opening button.
        Component under = c;
        // A public GameObject field named root marks a panel. If it is empty, a hidden root is
        // created, and the other created parts go beneath it.
        FieldInfo rootField = c.GetType().GetField("root");
        if (rootField != null && rootField.FieldType == typeof(GameObject))
        {
            if (!(rootField.GetValue(c) is GameObject r && r != null))
                rootField.SetValue(c, Child(c, "root", false)); // panels start hidden
            under = ((GameObject)rootField.GetValue(c)).transform;
        }
        // Walks from the runtime type up to MonoBehaviour with DeclaredOnly, so each inherited
        // field is visited once, at its declaring type.
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Follows Unity's serialization rule: public or marked SerializeField, and not
                // marked NonSerialized.
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    continue;
                if (f.GetCustomAttribute<NonSerializedAttribute>() != null)
                    continue;
                object v = f.GetValue(c);
                Type ft = f.FieldType;
                // Fields named in Outside are parented on the component itself, so they stay
                // visible while the panel's root is hidden.
                Component parent = Outside.Contains(f.Name) ? c : under;
                // Arrays of Unity objects that are null or empty get four new elements named
                // "field 0" to "field 3". List fields match neither branch and are left as they
                // are.
                if (ft.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType()))
                {
                    if (v != null && ((Array)v).Length > 0)
                        continue;
                    Array a = Array.CreateInstance(ft.GetElementType(), 4);
                    for (int i = 0; i < a.Length; i++)
                        a.SetValue(Make(parent, ft.GetElementType(), f.Name + " " + i, depth), i);
                    f.SetValue(c, a);
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(ft))
                {
                    // The == null check uses Unity's object equality, so a destroyed reference
                    // also counts as empty.
                    if (v is UnityEngine.Object o && o != null)
                        continue;
                    f.SetValue(c, Make(parent, ft, f.Name, depth));
                }
            }
        }
    }

    static readonly HashSet<string> Outside = new HashSet<string> { "settingButtonnCanvasGroup", "settingsButtonRect",
        "settingsButtonKey", "buttonRoot", "iconBounce", "icon3S", "gamesButtonVisuals", "campaignButtonCanvasGroup",
        "iconCampaign", "iconDaily" };

    static object Make(Component owner, Type t, string name, int depth)
    {
        if (singles.TryGetValue(t, out Component single))
            return single;
        if (t == typeof(Camera))
            return singles[typeof(Camera)];
        if (t == typeof(Material))
            return Mat(owner.name + "." + name);
        if (t == typeof(Mesh))
            return new Mesh();
        if (t == typeof(Sprite))
            return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        if (t == typeof(Texture2D) || t == typeof(Texture))
            return new Texture2D(4, 4);
        if (t == typeof(AudioClip))
            return AudioClip.Create(owner.name + "." + name, 44100, 1, 44100, false);
        if (t == typeof(Font))
            return new Font(name);
        if (t == typeof(GameObject))
            return Child(owner, name);
        if (!typeof(Component).IsAssignableFrom(t))
            return null;
        // Board objects and panels are made by the game or the scene itself, never as filler.
        if (depth > 3 || typeof(UIContainer).IsAssignableFrom(t) && t != typeof(UIContainer) || Board.Contains(t))
            return null;
        GameObject go = Child(owner, name);
        if (t == typeof(Transform))
            return go.transform;
        // Abstract field types become concrete ones: Collider gives BoxCollider, Renderer gives
        // MeshRenderer and Graphic gives Image.
        Type make = t == typeof(Collider) ? typeof(BoxCollider) : t == typeof(Renderer) ? typeof(MeshRenderer)
            : t == typeof(Graphic) ? typeof(Image) : t;
        Component c = go.AddComponent(make);
        if (c is Renderer r)
            r.material = Mat(owner.name + "." + name);
        // Only scripts are filled in turn; built-in components such as Text or Image are left with
        // their defaults.
        if (c is MonoBehaviour)
            Fill(c, depth + 1);
        return c;
    }

    /// <summary>
    /// Every button of the scene: each OnClicked* / Toggle handler of a panel gets a key, and the
    /// keys the panels hold are wired to what they stand for.
    /// </summary>
    static void WireButtons()
    {
        // Each manager looked up here must already be in singles, so this runs after Fill.
        LM lm = (LM)singles[typeof(LM)];
        UIScore score = (UIScore)singles[typeof(UIScore)];
        UINextHole next = (UINextHole)singles[typeof(UINextHole)];
        Panel_BuyUndos shop = (Panel_BuyUndos)singles[typeof(Panel_BuyUndos)];
        Panel_MoreGames more = (Panel_MoreGames)singles[typeof(Panel_MoreGames)];
        Panel_Settings settings = (Panel_Settings)singles[typeof(Panel_Settings)];
        UIDailyHole daily = (UIDailyHole)singles[typeof(UIDailyHole)];

        // Each key sits in the group that the code switches for it.
        Dictionary<string, Component> groups = new Dictionary<string, Component>
        {
            ["Next"] = next.canvasGroupNext, ["Share"] = next.canvasGroupShare,
            ["Leaderboard"] = next.canvasGroupLeaderboard_Android, ["More Games"] = more.settingButtonnCanvasGroup,
            ["Panel_Settings.OnClicked_Settings"] = settings.settingButtonnCanvasGroup,
            ["Panel_Settings.OnClicked_CampaignDaily"] = settings.campaignButtonCanvasGroup,
            ["UIDailyHole.OnClickedShare"] = daily.canvasGroupShare,
            ["UIDailyHole.OnClickedLeaderboard"] = daily.canvasGroupLeaderboard_Android,
        };
        // The same button under its handler's name.
        Clickables["UINextHole.OnClickedShare"] = next.buttonShare.gameObject;
        // Registering the handler names up front makes the reflection loop below skip these
        // handlers, so it makes no second key for them.
        Clickables["UINextHole.OnClickedLeaderboard"] = next.buttonLeaderboard.gameObject;
        Clickables["Panel_MoreGames.OnClickedSettings"] = more.settingsButtonKey.gameObject;

        // Key renames the key object to the command name and registers it; a later registration
        // under the same name replaces the earlier one.
        Key(next.buttonNext, "Next", lm.NextHole);
        Key(next.buttonReplay, "Replay", lm.ReplayHole);
        Key(next.buttonShare, "Share", next.OnClickedShare);
        Key(next.buttonLeaderboard, "Leaderboard", next.OnClickedLeaderboard);
        Key(shop.watchAdUndoKey, "Shop Ad Undos", shop.OnClicked_WatchAd);
        Key(shop.watchAdHintsKey, "Shop Ad Hints", shop.OnClicked_WatchAd_Hints);
        Key(shop.keyBuyBoost, "Shop Buy Boost", shop.OnClicked_BuyUndoConsumable);
        Key(shop.keyBuyUnlimited, "Shop Buy Unlimited", shop.OnClicked_BuyUnlimited);
        Key(more.settingsButtonKey, "More Games", more.OnClickedSettings);

        // Hint and Skip get new keys inside the score bar's groups, so they show only when those
        // groups do.
        Key(NewKey(score.canvasHint, "Hint"), "Hint", lm.OnClicked_Hint);
        Key(NewKey(score.canvasSkip, "Skip"), "Skip", shop.OnClicked_WatchAd_Skip);
        // Undo is a long-press button rather than a UIKey, registered directly and keeping the
        // name "Undo".
        GameObject undo = Child(score.canvasUndo, "Undo");
        UILongPressButton press = undo.AddComponent<UILongPressButton>();
        press.onClick.AddListener(lm.OnClicked_Undo);
        Clickables["Undo"] = undo;

        // LM is left out, so its public methods get no keys here; its hint, undo, next and replay
        // handlers are wired above.
        foreach (Component c in singles.Values.Where(c => !(c is LM)).ToList())
        {
            foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // Only public parameterless methods declared on the type itself count, named
                // OnClicked… or Toggle.
                if (m.GetParameters().Length > 0 || !(m.Name.StartsWith("OnClicked") || m.Name == "Toggle" && m.GetParameters().Length == 0))
                    continue;
                string name = c.GetType().Name + "." + m.Name;
                if (Clickables.ContainsKey(name))
                    continue;
                // A panel's own buttons sit under its root, so they are only clickable while it shows.
                Component parent = c.GetType().GetField("root")?.GetValue(c) is GameObject r && r != null ? r.transform : c;
                // The foreach variable m is fresh in each iteration, so each key invokes its own
                // method on its own component.
                Key(NewKey(parent, name), name, () => m.Invoke(c, null));
            }
        }
        // Moves each grouped key into its canvas group once every key exists. Each name in groups
        // must already be in Clickables, or the lookup throws.
        foreach (KeyValuePair<string, Component> g in groups)
            Clickables[g.Key].transform.SetParent(g.Value.transform, false);
    }

    static UIKey NewKey(Component parent, string name)
    {
        // The new key's object is active and named after the handler until Key renames it.
        return Child(parent, name).AddComponent<UIKey>();
    }

    static void Key(UIKey key, string name, UnityEngine.Events.UnityAction action)
    {
        // Listeners add up, so wiring a key twice runs its action twice per click.
        key.click.AddListener(action);
        key.gameObject.name = name;
        Clickables[name] = key.gameObject;
    }
}

/*
 * Makes a placed piece roll 90 degrees at a time over a bottom edge, in one of four ground
 * directions, and leave the face that lands on the ground behind as tiles through its Side. A roll
 * starts from Unfold as a timed coroutine, or from drag input through RealTimeRotate and then
 * LetgoRealtimeRotate, which runs CompleteRotation or CancelRotation. Each roll parents _transform
 * to LM.inst.worldPivot, turns that pivot about its local X axis, unparents, snaps the transform,
 * finds the new upward face, passes the detached face to LM.inst.AddMove and rebuilds
 * directionStates and the move markers. The level is won when a detached tile rounds onto
 * LM.inst.endPosition; a shape with no valid direction hides and caches its unused faces so the
 * undo paths can restore them. The coroutines share pivotSet, currentAngle, cachedF, rotAmount and
 * lastDetatched, so only one roll should run at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using System;

public class Shape : MonoBehaviour
{
    public Slot _slot;

    /// <summary>
    /// The transform that every roll reparents, rotates and snaps; Simulate works on the clone's
    /// own _transform.
    /// </summary>
    public Transform _transform;
    public int maxPerPallette = 5;

    /// <summary>
    /// Its world-space extents set how far from the centre the roll pivot sits, and feed
    /// GetMaxBoundsExtents.
    /// </summary>
    public BoxCollider _collider;
    public Transform internalFacesRoot;
    public Transform externalFacesRoot;

    public Material internalMaterial;
    public Material externalMaterial;

    /// <summary>
    /// Rebuilt by CalculateValidMoves_Height with one entry per direction, added in the order
    /// Forward, Back, Left, Right; GetDirectionState and HasValidMove read it.
    /// </summary>
    public List<DirectionState> directionStates = new List<DirectionState>();

    /// <summary>
    /// Code here reads reverseFaces[0] on every side and indexes reverseFaces with detachFaces'
    /// positions, so both lists must be non-empty and line up by index.
    /// </summary>
    public Side[] sides;

    public bool canRotate = true;
    public int minimumHole = 1;
    public ShapeType shapeType;
    public ShapeDifficulty difficulty;

    /// <summary>
    /// The face pointing to world up; its opposite is the face on the ground, and that is the one
    /// each roll detaches.
    /// </summary>
    public FaceType currentUp;

    /// <summary>
    /// Turned off once the shape goes into play.
    /// </summary>
    public Collider paletteCollider;

    /// <summary>
    /// Start registers the first move only when this is true; SetInPlay sets it before calling
    /// Start.
    /// </summary>
    public bool inPlay = false;
    /// <summary>
    /// Transforms returned by the most recent Side.Detach; CheckWin, MakeCentralPos,
    /// CheckBonusTiles, marker bounds and the destination highlight all read it.
    /// </summary>
    public List<Transform> lastDetatched = new List<Transform>();
    /// <summary>
    /// Renderers of lastDetatched, captured when the shape runs out of moves, so
    /// SetDestinationRenderers can swap their material and undo can swap it back.
    /// </summary>
    List<Renderer> lastRenderers = new List<Renderer>();

    /// <summary>
    /// Count of completed rolls, passed to SM.inst.PlayUfold; reset to 0 by Start for an in-play
    /// shape and not decremented by undo.
    /// </summary>
    public int unfolds = 0;

    /// <summary>
    /// Set while a flash tween runs, so a second flash cannot capture the error colour as the
    /// colour to return to.
    /// </summary>
    bool isFlashing = false;

    /// <summary>
    /// GameObjects of still-attached faces hidden when the shape ran out of moves; both undo
    /// coroutines reactivate and then clear them.
    /// </summary>
    public List<GameObject> cachedLastMoveRemoved = new List<GameObject>();

    public List<ShapeUnfoldSequence> unfoldSequences = new List<ShapeUnfoldSequence>();

    /// <summary>
    /// Average position of lastDetatched, set by MakeCentralPos and read through GetCentralPos.
    /// </summary>
    Vector3 _centralPos;

    /// <summary>
    /// Subscribes to palette changes and applies the current colours at once, so a shape enabled
    /// after a palette change is still tinted correctly; OnDisable removes the same handler.
    /// </summary>
    void OnEnable()
    {
        ColorPalette.onChangedPallete += SetColours;
        SetColours();

        for (int i = 0; i < sides.Length; i++)
        {
            // Each side caches its renderers here, before any Detach or Attach runs on it.
            sides[i].LoadRenderers();
        }
    }

    void OnDisable()
    {
        ColorPalette.onChangedPallete -= SetColours;
    }

    /// <summary>
    /// Sets the colours instantly when LM.inst is missing or in its Reset state, and otherwise
    /// fades both materials to the palette colours over 0.5 seconds through colorTo on "_Color".
    /// </summary>
    void SetColours()
    {
        if(LM.inst == null || LM.inst.state == LM.LMState.Reset)
        {
            internalMaterial.color = ColorPalette.inst.current.colPieceInner;
            externalMaterial.color = ColorPalette.inst.current.colPieceOuter;
        }
        else
        {
            internalMaterial.colorTo(0.5f, ColorPalette.inst.current.colPieceInner, "_Color");
            externalMaterial.colorTo(0.5f, ColorPalette.inst.current.colPieceOuter, "_Color");

        }
    }

    // Use this for initialization
    void Start()
    {
        // Start is run by Unity and called again from SetInPlay; only an in-play shape records an
        // opening move with direction None, detaching the face opposite currentUp so its starting
        // footprint becomes tiles, and then computes which directions can roll.
        if (inPlay)
        {
            unfolds = 0;
            LM.inst.AddMove(this, ShapeMoveDirection.None, DetachFace(GetOpposite(currentUp)), Vector3.zero, Vector3.zero);

            CalculateValidMoves_Height();

        }
    }

    /// <summary>
    /// Linear search by direction; when none matches it returns a fresh DirectionState, which
    /// callers such as Unfold treat as not Valid unless its default state is Valid.
    /// </summary>
    public DirectionState GetDirectionState(ShapeMoveDirection moveDirection)
    {
        for (int i = 0; i < directionStates.Count; i++)
        {
            if (directionStates[i].moveDirection == moveDirection)
            {
                return directionStates[i];
            }
        }

        return new DirectionState();

    }

    /// <summary>
    /// True as soon as any direction is Valid; an empty list, as before the first
    /// CalculateValidMoves_Height, gives false.
    /// </summary>
    public bool HasValidMove()
    {
        for (int i = 0; i < directionStates.Count; i++)
        {
            if (directionStates[i].currentState == DirectionStateType.Valid)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets both materials to the error colour at once and tweens each back to the colour captured
    /// just before; only the internal tween's onComplete clears isFlashing, so a repeat call during
    /// the 0.5 seconds is ignored.
    /// </summary>
    void FlashInvalidDirection()
    {
        if (!isFlashing)
        {
            isFlashing = true;
            Color c = externalMaterial.color;
            externalMaterial.color = ColorPalette.inst.current.colError;
            Go.to(externalMaterial, 0.5f, new GoTweenConfig().materialColor(c, "_Color", false));

            Color c2 = internalMaterial.color;
            internalMaterial.color = ColorPalette.inst.current.colError;
            Go.to(internalMaterial, 0.5f, new GoTweenConfig().materialColor(c2, "_Color", false).onComplete(o => isFlashing = false));

        }

    }

    /// <summary>
    /// Same flash as FlashInvalidDirection, using the palette's undo colour.
    /// </summary>
    public void FlashUndoDirection()
    {
        if (!isFlashing)
        {
            isFlashing = true;
            Color c = externalMaterial.color;
            externalMaterial.color = ColorPalette.inst.current.colUndo;
            Go.to(externalMaterial, 0.5f, new GoTweenConfig().materialColor(c, "_Color", false));

            Color c2 = internalMaterial.color;
            internalMaterial.color = ColorPalette.inst.current.colUndo;
            Go.to(internalMaterial, 0.5f, new GoTweenConfig().materialColor(c2, "_Color", false).onComplete(o => isFlashing = false));

        }

    }

    /// <summary>
    /// Resets the rotation to identity, moves the whole hierarchy to the "Shapes" layer, turns off
    /// the palette collider and shows the inner faces, then runs Start so the ground face detaches
    /// at once.
    /// </summary>
    public void SetInPlay()
    {
        _transform.eulerAngles = Vector3.zero;
        inPlay = true;
        SetLayer(LayerMask.NameToLayer("Shapes"));
        if (paletteCollider != null)
        {
            paletteCollider.enabled = false;
        }
        internalFacesRoot.gameObject.SetActive(true);

        Start();
        // A placement that already covers the end tile wins straight away: the remaining attached
        // faces are hidden with a particle burst at each tile.
        if (CheckWin())
        {
            Color c = ColorPalette.inst.current.colPieceInner;
            // Particles use the inner piece colour at 70 percent alpha, the same tint every burst
            // in this class uses.
            c.a = 0.7f;

            LM.inst.unusedPiecesParticle.startColor = c;

            for (int f = 0; f < sides.Length; f++)
            {
                if (sides[f].attached)
                {
                    sides[f].ShowFaces(false);
                    for (int k = 0; k < sides[f].detachFaces.Count; k++)
                    {
                        LM.inst.unusedPiecesParticle.Emit(sides[f].detachFaces[k].position, Vector3.up * 2, 0.5f, 2f, c);
                    }
                }
            }

            SetDestinationRenderers(false);
            LM.inst.SetPossibleMoveState(LM.MoveColorState.FadeDown);
            LM.inst.WinLevel();
        }



    }

    /// <summary>
    /// Detaches the first side whose face equals f, storing the returned transforms in
    /// lastDetatched and echoing f back for the move record; with no match it returns FaceType.None
    /// and leaves lastDetatched as it was.
    /// </summary>
    public FaceType DetachFace(FaceType f, bool simulate = false)
    {
        for (int i = 0; i < sides.Length; i++)
        {
            if (sides[i].face == f)
            {
                lastDetatched = sides[i].Detach(simulate);
                return f;
            }
        }

        return FaceType.None;

    }

    /// <summary>
    /// Checks the direction against the states from the last CalculateValidMoves_Height; true means
    /// only that the roll coroutine started, not that it has finished.
    /// </summary>
    public bool Unfold(ShapeMoveDirection f, float inTime = 0.33f)
    {
        if (GetDirectionState(f).currentState != DirectionStateType.Valid)
        {
            FlashInvalidDirection();
            SM.inst.PlaySFX(SFXType.PIECE_ERROR);
            return false;
        }

        StartCoroutine(RotateInSeconds(f, inTime));
        return true;

    }

    /// <summary>
    /// Rolls the shape 90 degrees in a single step, with no animation, pivot object or move record,
    /// then detaches in simulate mode and recomputes directions without showing markers.
    /// </summary>
    public void SimulateUnfold(ShapeMoveDirection f)
    {
        Vector3 rotAmount = GetRotateAmount(f);

        // The 0.5 default is always replaced, since one of the two branches below runs for every
        // direction.
        float extants = 0.5f;

        if (f == ShapeMoveDirection.Forward || f == ShapeMoveDirection.Back)
        {
            extants = _collider.bounds.extents.z;
        }
        else
        {
            extants = _collider.bounds.extents.x;
        }

        // Pivot is on the ground at the leading edge: for Forward with the shape at (2, y, 3) and
        // extents.z of 0.5 it is (2, 0, 3.5).
        Vector3 extendPivot = new Vector3(_transform.position.x, 0, _transform.position.z) + GetDirection(f) * extants;

        _transform.RotateAround(extendPivot, rotAmount, 90);
        currentUp = RecalculateUp(_transform);
        
        DetachFace(GetOpposite(currentUp), true);
        CalculateValidMoves_Height(true, false);
    }

    public Vector3 GetCentralPos()
    {
        return _centralPos;
    }

    /// <summary>
    /// With tiles at (1,0,0) and (3,0,0) the result is (2,0,0); an empty list leaves the previous
    /// value in place.
    /// </summary>
    public void MakeCentralPos()
    {
        if (lastDetatched.Count > 0)
        {
            _centralPos = lastDetatched[0].position;

            if (lastDetatched.Count > 1)
            {
                for (int i = 1; i < lastDetatched.Count; i++)
                {
                    _centralPos += lastDetatched[i].position;
                }
            }

            _centralPos /= lastDetatched.Count;
        }
    }

    /// <summary>
    /// Direction and axis from the latest RealTimeRotate, used by CompleteRotation to record the
    /// move after a drag.
    /// </summary>
    ShapeMoveDirection cachedF;
    Vector3 rotAmount;

    /// <summary>
    /// Roll angle in degrees about the pivot's local X axis, from 0 (not rolled) to 90 (fully
    /// rolled).
    /// </summary>
    public float currentAngle = 0;

    /// <summary>
    /// Maps magnitude 0..1 to 0..90 degrees. The first call of a roll, while pivotSet is false,
    /// places LM.inst.worldPivot at the leading bottom edge facing the roll direction and reparents
    /// the shape with its world pose kept; later calls only change the angle, so the pivot stays
    /// fixed for the rest of the roll. Undo passes checkDir false to roll in a direction that may
    /// not be marked Valid.
    /// </summary>
    public bool RealTimeRotate(ShapeMoveDirection f, float magnitude, bool checkDir = true)
    {
        if (checkDir)
        {
            if (GetDirectionState(f).currentState != DirectionStateType.Valid)
            {
                FlashInvalidDirection();
                SM.inst.PlaySFX(SFXType.PIECE_ERROR);
                return false;
            }
        }

        cachedF = f;

        rotAmount = GetRotateAmount(f);

        float extants = 0.5f;

        if (f == ShapeMoveDirection.Forward || f == ShapeMoveDirection.Back)
        {
            extants = _collider.bounds.extents.z;
        }
        else
        {
            extants = _collider.bounds.extents.x;
        }

        if(!pivotSet)
        {
            pivotSet = true;
            pivot = new Vector3(_transform.position.x, 0, _transform.position.z) + GetDirection(f) * extants;

            LM.inst.worldPivot.position = pivot;
            LM.inst.worldPivot.rotation = Quaternion.LookRotation(GetDirection(f));

            LM.inst.SetPossibleMoveState(LM.MoveColorState.FadeDown);

            _transform.SetParent(LM.inst.worldPivot, true);
            isRolling = true;
        }

        // For example, a magnitude of 0.5 gives 45 degrees.
        currentAngle = (90 * magnitude);

        // Only X changes; the yaw from LookRotation is kept so the roll stays aligned with its
        // direction.
        LM.inst.worldPivot.localEulerAngles = new Vector3(currentAngle, LM.inst.worldPivot.localEulerAngles.y, 0);
        return true;

    }


    /// <summary>
    /// isMoving covers any animation, including undo; isRolling is set only while the shape is
    /// parented to the pivot.
    /// </summary>
    public bool isMoving = false;
    public bool isRolling = false;
    bool pivotSet = false;
    Vector3 pivot;

    Vector3 startpos;

    /// <summary>
    /// Advances magnitude by deltaTime/time each frame, so at 60 fps and time 0.33 it takes about
    /// 20 frames; the loop stops before magnitude passes 1, and the call after it lands the roll on
    /// exactly 90 degrees.
    /// </summary>
    public IEnumerator RotateInSeconds(ShapeMoveDirection f, float time)
    {
        isMoving = true;

        float mag = 0;
        while (mag <= 1)
        {
            RealTimeRotate(f, mag);

            mag += Time.deltaTime / time;

            yield return 0;
        }
        unfolds++;

        RealTimeRotate(f, 1);
        // Cleared so the next roll builds a new pivot at its own leading edge.
        pivotSet = false;

        _transform.SetParent(null);
        // Unparenting leaves float drift in position and rotation, and CleanTransform snaps it off
        // before the up face is tested.
        CleanTransform();



        currentUp = RecalculateUp(_transform);
        // The face opposite the new up face is now on the ground; it is detached and its face, the
        // pivot position and the rotation axis go to AddMove with the direction.
        LM.inst.AddMove(this, f, DetachFace(GetOpposite(currentUp)), LM.inst.worldPivot.position, GetRotateAmount(f));
        LM.inst.SetMoves();

        SM.inst.PlayUfold(unfolds);

        UIScore.inst.UpdateText_Undos();

        if (!CheckWin())
        {

            // Markers and states are rebuilt only when the roll did not win.
            CalculateValidMoves_Height();

            // No direction is Valid, so the shape is finished: its last tiles are highlighted and
            // its unused faces removed.
            if (!HasValidMove())
            {
                lastRenderers.Clear();
                for (int i = 0; i < lastDetatched.Count; i++)
                {
                    lastRenderers.Add(lastDetatched[i].GetComponent<Renderer>());
                }

                // Highlighting is skipped while the level is being rebuilt.
                if (!LM.inst.rebuildingLevel)
                {
                    // Show the last unfold as a detach block
                    SetDestinationRenderers(true);
                }


                GameObject go = null;
                cachedLastMoveRemoved.Clear();
                
                List<GameObject> moveRemoved = new List<GameObject>();

                for (int i = 0; i < sides.Length; i++)
                {
                    if (sides[i].attached)
                    {
                        for (int j = 0; j < sides[i].detachFaces.Count; j++)
                        {
                            go = sides[i].detachFaces[j].gameObject;

                            // Objects whose name contains "HIDE" are skipped, and each object is
                            // cached once; detach faces also get a particle, while reverse faces
                            // are only cached so undo can show them again.
                            if (!go.name.Contains("HIDE") && !cachedLastMoveRemoved.Contains(go))
                            {
                                cachedLastMoveRemoved.Add(go);
                                moveRemoved.Add(go);
                            }

                            go = sides[i].reverseFaces[j].gameObject;

                            if (!go.name.Contains("HIDE") && !cachedLastMoveRemoved.Contains(go))
                            {
                                cachedLastMoveRemoved.Add(go);
                            }
                        }

                        sides[i].ShowFaces(false);
                    }
                }

                if (moveRemoved.Count > 0)
                {
                    Color c = ColorPalette.inst.current.colPieceInner;
                    c.a = 0.7f;

                    LM.inst.unusedPiecesParticle.startColor = c;

                    SM.inst.PlaySFX(SFXType.EXTRA_PIECES);
                    for (int i = 0; i < moveRemoved.Count; i++)
                    {
                        LM.inst.unusedPiecesParticle.Emit(moveRemoved[i].transform.position, Vector3.up * 2, 0.5f, 2f, c);
                    }
                }

                // When the palette still holds shapes it is shown again, except while rebuilding
                // the level.
                bool hasMorePiecesToPlace = LM.inst.GetNumberOfShapesInPallette() > 0;

                SM.inst.PlaySFX(SFXType.PIECE_FINISHED);

                if (!hasMorePiecesToPlace)
                {
                }
                else
                {
                    if (!LM.inst.rebuildingLevel)
                    {
                        LM.inst.ShowPalette(true);
                    }
                }

            }
            else
            {
                // Moves remain, so nothing was hidden, and clearing here keeps undo from
                // reactivating faces cached by an earlier stuck state.
                cachedLastMoveRemoved.Clear();
            }


        }
        else
        {
            // Win: every still-attached face is hidden with a particle at each of its detach tiles
            // before WinLevel.
            Color c = ColorPalette.inst.current.colPieceInner;
            c.a = 0.7f;

            LM.inst.unusedPiecesParticle.startColor = c;

            for (int i = 0; i < sides.Length; i++)
            {
                if (sides[i].attached)
                {
                    sides[i].ShowFaces(false);

                    for (int j = 0; j < sides[i].detachFaces.Count; j++)
                    {
                        LM.inst.unusedPiecesParticle.Emit(sides[i].detachFaces[j].position, Vector3.up * 2, 0.5f, 2f, c);
                    }
                }
            }

            LM.inst.WinLevel();
        }

        isMoving = false;
        isRolling = false;


        // The undo count is refreshed a second time once the bookkeeping above has run, and only
        // when the move list is not empty.
        if (LM.inst.moves.Count > 0 )
        {
            UIScore.inst.UpdateText_Undos();
        }
    }

    /// <summary>
    /// Compares rounded X and Z only, so height does not matter: a tile at (4.49, 0, 2.6) matches
    /// an end at (4.2, 0, 3.1) because both round to (4, 3).
    /// </summary>
    bool CheckWin()
    {

        for (int i = 0; i < lastDetatched.Count; i++)
        {
            Vector3 pos = lastDetatched[i].position;

            if (Mathf.Round(pos.x) == Mathf.Round(LM.inst.endPosition.position.x))
            {
                if (Mathf.Round(pos.z) == Mathf.Round(LM.inst.endPosition.position.z))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Finish 0 decides by angle, completing past 40 degrees and cancelling otherwise; 1 always
    /// completes and 2 always cancels; any other value starts no coroutine.
    /// </summary>
    public void LetgoRealtimeRotate(int finish = 0)
    {
        isMoving = true;

        if (finish == 0)
        {
            if (currentAngle > 40)
            {
                StartCoroutine(CompleteRotation());
            }
            else
            {
                StartCoroutine(CancelRotation());
            }
        }
        else if (finish == 1)
        {
            StartCoroutine(CompleteRotation());
        }
        else if (finish == 2)
        {
            StartCoroutine(CancelRotation());
        }

    }

    /// <summary>
    /// Steps back 3 degrees per frame, so 30 degrees takes 10 frames; at 3 degrees or less it snaps
    /// at once. Nothing is detached or recorded, and the shape returns to its starting pose with
    /// markers rebuilt.
    /// </summary>
    IEnumerator CancelRotation()
    {
        if (currentAngle > 3)
        {
            while (currentAngle > 0)
            {
                currentAngle = Mathf.Clamp(currentAngle - 3, 0, 90);
                LM.inst.worldPivot.localEulerAngles = new Vector3(currentAngle, LM.inst.worldPivot.localEulerAngles.y, 0);
                yield return 0;
            }
        }



        currentAngle = 0;
        LM.inst.worldPivot.localEulerAngles = new Vector3(0, LM.inst.worldPivot.localEulerAngles.y, 0);

        _transform.SetParent(null);
        CleanTransform();
        currentUp = RecalculateUp(_transform);
        CalculateValidMoves_Height();

        isMoving = false;
        pivotSet = false;
        isRolling = false;
    }

    /// <summary>
    /// An unearned bonus is earned when its blocking bounds contain any detached tile; the earned
    /// check inside the loop keeps one bonus from being earned twice for several tiles.
    /// </summary>
    public void CheckBonusTiles()
    {

        for (int i = 0; i < lastDetatched.Count; i++)
        {
            for (int j = 0; j < BonusPointsTile.bonuses.Count; j++)
            {
                if (!BonusPointsTile.bonuses[j].earned)
                {
                    if(BonusPointsTile.bonuses[j].GetBlockingBounds().Contains(lastDetatched[i].position))
                    {
                        BonusPointsTile.bonuses[j].Earn();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finishes a dragged roll at 190 degrees per second, so from 50 degrees it needs about 0.21
    /// seconds; at 87 degrees or more it snaps straight to 90. The bookkeeping after it matches
    /// RotateInSeconds, using the cachedF and rotAmount saved during the drag.
    /// </summary>
    IEnumerator CompleteRotation()
    {

       
        if(currentAngle < 87)
        {
            while (currentAngle < 90)
            {
                currentAngle = Mathf.Clamp(currentAngle + 190 * Time.deltaTime, 0, 90);
                LM.inst.worldPivot.localEulerAngles = new Vector3(currentAngle, LM.inst.worldPivot.localEulerAngles.y, 0);
                yield return 0;
            }
        }
        unfolds++;
        currentAngle = 90;
        LM.inst.worldPivot.localEulerAngles = new Vector3(currentAngle, LM.inst.worldPivot.localEulerAngles.y, 0);

        _transform.SetParent(null);
        CleanTransform();

        currentUp = RecalculateUp(_transform);
        LM.inst.AddMove(this, cachedF, DetachFace(GetOpposite(currentUp)), LM.inst.worldPivot.position, rotAmount);
        LM.inst.SetMoves();

        // Bonus tiles and the hint counter are checked only when the save does not have unlimited.
        if (!GM.inst.saveData.hasUnlimited)
        {
            CheckBonusTiles();
            UIScore.inst.UpdateText_Hints();
        }

        SM.inst.PlayUfold(unfolds);

        if (!CheckWin())
        {
           
            CalculateValidMoves_Height();
            

            if (!HasValidMove())
            {
                // The undo tutorial appears only when the player has never used undo and no shapes
                // remain in the palette.
                if(!GM.inst.saveData.usedUndo && LM.inst.GetNumberOfShapesInPallette() == 0)
                {
                    UIScore.inst.ToggleUndoTutorial(true);
                }

                lastRenderers.Clear();

                for (int i = 0; i < lastDetatched.Count; i++)
                {
                    lastRenderers.Add(lastDetatched[i].GetComponent<Renderer>());
                }

                // Show the last unfold as a detach block
                SetDestinationRenderers(true);

                GameObject go = null;
                cachedLastMoveRemoved.Clear();

                List<GameObject> moveRemoved = new List<GameObject>();

                for (int i = 0; i < sides.Length; i++)
                {
                    if (sides[i].attached)
                    {


                        for (int j = 0; j < sides[i].detachFaces.Count; j++)
                        {
                            go = sides[i].detachFaces[j].gameObject;

                            if (!go.name.Contains("HIDE") && !cachedLastMoveRemoved.Contains(go))
                            {
                                cachedLastMoveRemoved.Add(go);
                                moveRemoved.Add(go);
                            }

                            go = sides[i].reverseFaces[j].gameObject;

                            if (!go.name.Contains("HIDE") && !cachedLastMoveRemoved.Contains(go))
                            {
                                cachedLastMoveRemoved.Add(go);
                            }

                        }

                        sides[i].ShowFaces(false);
                    }

                }

                if (moveRemoved.Count > 0)
                {

                    Color c = ColorPalette.inst.current.colPieceInner;
                    c.a = 0.7f;

                    LM.inst.unusedPiecesParticle.startColor = c;

                    SM.inst.PlaySFX(SFXType.EXTRA_PIECES);
                    for (int i = 0; i < moveRemoved.Count; i++)
                    {
                        LM.inst.unusedPiecesParticle.Emit(moveRemoved[i].transform.position, Vector3.up * 2, 0.5f, 2f, c);
                    }
                }

                bool hasMorePiecesToPlace = LM.inst.GetNumberOfShapesInPallette() > 0;

                SM.inst.PlaySFX(SFXType.PIECE_FINISHED);

                if (!hasMorePiecesToPlace)
                {
                }
                else
                {
                    LM.inst.ShowPalette(true);

                    // This path reads lastDetatched[0], so the last detach must have produced at
                    // least one tile.
                    if(LM.inst.currentHole.hole == 2)
                    {
                        Panel_Tutorial.inst.ShowTutoral_Hole2_End(true, lastDetatched[0]);
                    }
                }

            }
            else
            {
                cachedLastMoveRemoved.Clear();
            }

        }
        else
        {
            Color c = ColorPalette.inst.current.colPieceInner;
            c.a = 0.7f;

            LM.inst.unusedPiecesParticle.startColor = c;

            for (int i = 0; i < sides.Length; i++)
            {
                if (sides[i].attached)
                {
                    sides[i].ShowFaces(false);

                    for (int j = 0; j < sides[i].detachFaces.Count; j++)
                    {
                        LM.inst.unusedPiecesParticle.Emit(sides[i].detachFaces[j].position, Vector3.up * 2, 0.5f, 2f, c);
                    }
                }
            }

            LM.inst.WinLevel();
        }

        isMoving = false;
        pivotSet = false;
        isRolling = false;
        
    }

    /// <summary>
    /// Resets scale to one, rounds position to 0.1 units and each Euler angle to whole degrees, so
    /// 2.04999 becomes 2.0 and 89.9997 becomes 90; RecalculateUp compares axes with Unity's
    /// tolerant == operator, and this brings them back within that tolerance.
    /// </summary>
    void CleanTransform()
    {
        _transform.localScale = Vector3.one;
        _transform.position = new Vector3(Mathf.Round(_transform.position.x * 10) / 10f, Mathf.Round(_transform.position.y  * 10)/ 10f, Mathf.Round(_transform.position.z * 10) / 10f);
        _transform.localEulerAngles = new Vector3(Mathf.Round(_transform.localEulerAngles.x), Mathf.Round(_transform.localEulerAngles.y), Mathf.Round(_transform.localEulerAngles.z));
    }

    /// <summary>
    /// Puts the detached face back, returns the highlighted tiles to the detach material and
    /// forgets them, then rolls in the reverse direction over time.
    /// </summary>
    public void UndoRotateTime(float time, ShapeMoveDirection dir, FaceType f)
    {
        ReAttatchSide(f);
        SetDestinationRenderers(false);
        lastRenderers.Clear();

        StartCoroutine(UndoInSeconds(GetReverseDirection(dir), time));
    }

    /// <summary>
    /// Shows the faces hidden when the shape got stuck, then repeats the timed roll with direction
    /// checks off; nothing is detached or recorded, and LM.inst.undoing is cleared at the end.
    /// </summary>
    public IEnumerator UndoInSeconds(ShapeMoveDirection f, float time)
    {
        isMoving = true;
        LM.inst.SetPossibleMoveState(LM.MoveColorState.FadeDown);

        for (int i = 0; i < cachedLastMoveRemoved.Count; i++)
        {
            cachedLastMoveRemoved[i].SetActive(true);
        }

        cachedLastMoveRemoved.Clear();

        float mag = 0;
        while (mag <= 1)
        {
            RealTimeRotate(f, mag, false);

            mag += Time.deltaTime / time;

            yield return 0;
        }

        RealTimeRotate(f, 1, false);

        pivotSet = false;

        _transform.SetParent(null);
        CleanTransform();

        currentUp = RecalculateUp(_transform);

        CalculateValidMoves_Height(false);

        isMoving = false;
        isRolling = false;
        LM.inst.undoing = false;
    }

    /// <summary>
    /// Turns back around the recorded pivot using the negated axis, so the rotation runs the other
    /// way.
    /// </summary>
    public void UndoRotate(Vector3 pnt, Vector3 amount, ShapeMoveDirection dir, FaceType f)
    {
        ReAttatchSide(f);
        SetDestinationRenderers(false);
        lastRenderers.Clear();
        StartCoroutine(UndoRotateNow(pnt, -amount, dir, f));

    }

    /// <summary>
    /// Shows the side's faces again only if its first detach face is inactive, then reattaches it
    /// to this transform; f must name one of the sides, as DetachFace returns it.
    /// </summary>
    public void ReAttatchSide(FaceType f)
    {
        Side s = GetSideFromFace(f);

        for (int i = 0; i < sides.Length; i++)
        {
            if(sides[i].face == f && !sides[i].detachFaces[0].gameObject.activeInHierarchy)
            {
                sides[i].ShowFaces(true);
            }
        }

        s.Attach(_transform);
    }

    /// <summary>
    /// Fifteen frames of 6 degrees each make the 90-degree turn about pnt without using the world
    /// pivot.
    /// </summary>
    IEnumerator UndoRotateNow(Vector3 pnt, Vector3 amount, ShapeMoveDirection dir, FaceType f)
    {
        isMoving = true;
        LM.inst.SetPossibleMoveState(LM.MoveColorState.FadeDown);
        for (int i = 0; i < cachedLastMoveRemoved.Count; i++)
        {
            cachedLastMoveRemoved[i].SetActive(true);
        }

        cachedLastMoveRemoved.Clear();

        int counter = 15;

        while (counter > 0)
        {
            _transform.RotateAround(pnt, amount, 6);

            counter--;
            yield return 0;
        }

        currentUp = RecalculateUp(_transform);

        CalculateValidMoves_Height(false);

        isMoving = false;
        LM.inst.undoing = false;
    }

    /// <summary>
    /// Swaps lastRenderers between the destination and detach materials. When showing, it fades the
    /// markers up and sets LM.inst.nextPos to the detached tile nearest the end: tiles at distances
    /// 3 and 1.4 give the 1.4 one, and an empty list leaves the start position.
    /// </summary>
    public void SetDestinationRenderers(bool show)
    {
        for (int i = 0; i < lastRenderers.Count; i++)
        {
            lastRenderers[i].material = show ? LM.inst.possibleDestinationMaterial : LM.inst.detachMaterial;
        }


        if(show)
        {
            LM.inst.SetPossibleMoveState(LM.MoveColorState.FadeUp);
            Vector3 bestPos = LM.inst.startPosition.position;

            float d = 9999;

            for (int i = 0; i < lastDetatched.Count; i++)
            {
                float tempD = Vector3.Distance(LM.inst.endPosition.position, lastDetatched[i].position);
                if(tempD < d)
                {
                    d = tempD;
                    bestPos = lastDetatched[i].position;
                }
            }

            LM.inst.nextPos = bestPos;
        }


    }

    /// <summary>
    /// Reads _transform's axes and returns the face whose signed local axis matches world up; a
    /// tilted pose matches none and gives FaceType.None.
    /// </summary>
    public FaceType RecalculateUp(Transform t)
    {
        if (Vector3.up == _transform.up)
        {
            return FaceType.Top;
        }
        else if (Vector3.up == -_transform.up)
        {
            return FaceType.Bottom;
        }
        else if (Vector3.up == _transform.forward)
        {
            return FaceType.Forward;
        }
        else if (Vector3.up == -_transform.forward)
        {
            return FaceType.Back;
        }
        else if (Vector3.up == _transform.right)
        {
            return FaceType.Right;
        }
        else if (Vector3.up == -_transform.right)
        {
            return FaceType.Left;
        }
        else
        {
            return FaceType.None;
        }
    }

    /// <summary>
    /// Hides the existing markers, clears directionStates, then for each direction checks that the
    /// side facing the other way is attached and that LM.inst.IsLocationClear accepts it. Each
    /// active detach face at that side places a marker where its reverse face would land after a
    /// 90-degree roll.
    /// </summary>
    public void CalculateValidMoves_Height(bool encap = true, bool showPossibleMoves = true)
    {
        if(LM.inst.possibleMoves[0].gameObject.activeInHierarchy && showPossibleMoves)
        {
            LM.inst.ResetPossibleMoves(false);

        }
        directionStates.Clear();

        Bounds shapeBounds = new Bounds();

  
        // The ground box starts as a 0.5 cube at the shape's centre and grows to cover every
        // detached tile, so markers on the shape's own footprint or tiles are rejected.
        shapeBounds.center = new Vector3(_transform.position.x, 0, _transform.position.z);
        shapeBounds.size = new Vector3(.5f, .5f, .5f);

        

        for (int i = 0; i < lastDetatched.Count; i++)
        {
            shapeBounds.Encapsulate(lastDetatched[i].position);
           
        }

        MakeCentralPos();

        int index = 0; //starting index of how many possible moves we have


        //  FORWARDS ----------------------
        DirectionState forwardState = new DirectionState();
        forwardState.moveDirection = ShapeMoveDirection.Forward;

        directionStates.Add(forwardState);
        // GetSide matches the side whose reverseFaces[0] points against the given direction.
        Side s = GetSide(Vector3.forward);
        if (s != null && s.attached)
        {
            if (LM.inst.IsLocationClear(s, ref forwardState))
            {
                for (int i = 0; i < s.reverseFaces.Count; i++)
                {
                    if (s.detachFaces[i].gameObject.activeInHierarchy)
                    {
                        // The marker pool grows by cloning element 0 whenever index runs past its
                        // current count.
                        if (LM.inst.possibleMoves.Count == index)
                        {
                            LM.inst.possibleMoves.Add(Instantiate(LM.inst.possibleMoves[0], LM.inst.possibleMoves[0].position, LM.inst.possibleMoves[0].rotation));
                        }
                        // Rolling turns height into ground distance: a reverse face at (2, 1.5, 3)
                        // puts the Forward marker at (2, 0.01, 4.5).
                        LM.inst.possibleMoves[index].position = new Vector3(s.reverseFaces[i].position.x, .01f, s.reverseFaces[i].position.z) + Vector3.forward * s.reverseFaces[i].position.y;
                        // A marker is shown and counted only outside the ground box, and only when
                        // markers are requested.
                        if (!shapeBounds.Contains(LM.inst.possibleMoves[index].position) && showPossibleMoves)
                        {
                            LM.inst.possibleMoves[index].name = "Possible Move Forward";
                            LM.inst.possibleMoves[index].gameObject.SetActive(true);
                            index++;
                            forwardState.currentState = DirectionStateType.Valid;
                        }
                    }
                }
            }
        }
        else
        {
            forwardState.currentState = DirectionStateType.NotAttached;
        }
        //  END FORWARDS ----------------------

        //  BACK ----------------------
        DirectionState backState = new DirectionState();
        backState.moveDirection = ShapeMoveDirection.Back;

        directionStates.Add(backState);
        s = GetSide(-Vector3.forward);
        if (s != null && s.attached)
        {
            if (LM.inst.IsLocationClear(s, ref backState))
            {
                for (int i = 0; i < s.reverseFaces.Count; i++)
                {
                    if (s.detachFaces[i].gameObject.activeInHierarchy)
                    {
                        if (LM.inst.possibleMoves.Count == index)
                        {
                            LM.inst.possibleMoves.Add(Instantiate(LM.inst.possibleMoves[0], LM.inst.possibleMoves[0].position, LM.inst.possibleMoves[0].rotation));
                        }
                        LM.inst.possibleMoves[index].position = new Vector3(s.reverseFaces[i].position.x, .01f, s.reverseFaces[i].position.z) - Vector3.forward * s.reverseFaces[i].position.y;
                        if (!shapeBounds.Contains(LM.inst.possibleMoves[index].position) && showPossibleMoves)
                        {
                            LM.inst.possibleMoves[index].name = "Possible Move Back";
                            LM.inst.possibleMoves[index].gameObject.SetActive(true);
                            index++;
                        }
                    }

                }
            }
        }
        else
        {
            backState.currentState = DirectionStateType.NotAttached;
        }
        //  END BACK ----------------------

        //  LEFT ----------------------
        DirectionState leftState = new DirectionState();
        leftState.moveDirection = ShapeMoveDirection.Left;

        directionStates.Add(leftState);
        s = GetSide(-Vector3.right);
        if (s != null && s.attached)
        {
            if (LM.inst.IsLocationClear(s, ref leftState))
            {
                for (int i = 0; i < s.reverseFaces.Count; i++)
                {
                    if (s.detachFaces[i].gameObject.activeInHierarchy)
                    {
                        if (LM.inst.possibleMoves.Count == index)
                        {
                            LM.inst.possibleMoves.Add(Instantiate(LM.inst.possibleMoves[0], LM.inst.possibleMoves[0].position, LM.inst.possibleMoves[0].rotation));
                        }
                        LM.inst.possibleMoves[index].position = new Vector3(s.reverseFaces[i].position.x, .01f, s.reverseFaces[i].position.z) - Vector3.right * s.reverseFaces[i].position.y;
                        if (!shapeBounds.Contains(LM.inst.possibleMoves[index].position) && showPossibleMoves)
                        {
                            LM.inst.possibleMoves[index].name = "Possible Move Left";
                            LM.inst.possibleMoves[index].gameObject.SetActive(true);
                            index++;
                        }
                    }

                }
            }
        }
        else
        {
            leftState.currentState = DirectionStateType.NotAttached;
        }
        //  END LEFT ----------------------

        //  RIGHT ----------------------
        DirectionState rightState = new DirectionState();
        rightState.moveDirection = ShapeMoveDirection.Right;

        directionStates.Add(rightState);
        s = GetSide(Vector3.right);
        if (s != null && s.attached)
        {
            if (LM.inst.IsLocationClear(s, ref rightState))
            {
                for (int i = 0; i < s.reverseFaces.Count; i++)
                {
                    if (s.detachFaces[i].gameObject.activeInHierarchy)
                    {
                        if (LM.inst.possibleMoves.Count == index)
                        {
                            LM.inst.possibleMoves.Add(Instantiate(LM.inst.possibleMoves[0], LM.inst.possibleMoves[0].position, LM.inst.possibleMoves[0].rotation));
                        }
                        LM.inst.possibleMoves[index].position = new Vector3(s.reverseFaces[i].position.x, .01f, s.reverseFaces[i].position.z) + Vector3.right * s.reverseFaces[i].position.y;
                        if (!shapeBounds.Contains(LM.inst.possibleMoves[index].position) && showPossibleMoves)
                        {
                            LM.inst.possibleMoves[index].name = "Possible Move Right";
                            LM.inst.possibleMoves[index].gameObject.SetActive(true);
                            index++;
                        }
                    }

                }
            }
        }
        else
        {
            rightState.currentState = DirectionStateType.NotAttached;
        }
        //  END RIGHT ----------------------

        if(showPossibleMoves)
        {
            LM.inst.SetPossibleMoveState(LM.MoveColorState.FadeUp);
        }

       
    }



    /// <summary>
    /// FaceType.None and any value not listed give Forward.
    /// </summary>
    FaceType GetOpposite(FaceType f)
    {
        switch (f)
        {
            case FaceType.Top:
                {
                    return FaceType.Bottom;
                }
            case FaceType.Left:
                {
                    return FaceType.Right;
                }
            case FaceType.Right:
                {
                    return FaceType.Left;
                }
            case FaceType.Bottom:
                {
                    return FaceType.Top;
                }
            case FaceType.Forward:
                {
                    return FaceType.Back;
                }
            case FaceType.Back:
                {
                    return FaceType.Forward;
                }
        }

        return FaceType.Forward;
    }

    /// <summary>
    /// Ground direction of a roll; None gives the zero vector.
    /// </summary>
    public Vector3 GetDirection(ShapeMoveDirection sm)
    {
        switch (sm)
        {
            case ShapeMoveDirection.Forward:
                {
                    return Vector3.forward;
                }
            case ShapeMoveDirection.Back:
                {
                    return -Vector3.forward;
                }
            case ShapeMoveDirection.Left:
                {
                    return Vector3.left;
                }
            case ShapeMoveDirection.Right:
                {
                    return Vector3.right;
                }
        }

        return Vector3.zero;

    }

    /// <summary>
    /// None and unlisted values give ShapeMoveDirection.None.
    /// </summary>
    public ShapeMoveDirection GetReverseDirection(ShapeMoveDirection sm)
    {
        switch (sm)
        {
            case ShapeMoveDirection.Forward:
                {
                    return ShapeMoveDirection.Back;
                }
            case ShapeMoveDirection.Back:
                {
                    return ShapeMoveDirection.Forward;
                }
            case ShapeMoveDirection.Right:
                {
                    return ShapeMoveDirection.Left;
                }
            case ShapeMoveDirection.Left:
                {
                    return ShapeMoveDirection.Right;
                }
        }

        return ShapeMoveDirection.None;

    }

    /// <summary>
    /// Forward and Back turn about the X axis, Left and Right about the Z axis.
    /// </summary>
    public Vector3 GetWorldRotation(ShapeMoveDirection sm)
    {
        switch (sm)
        {
            case ShapeMoveDirection.Forward:
                {
                    return Vector3.right;
                }
            case ShapeMoveDirection.Back:
                {
                    return Vector3.right;
                }
            case ShapeMoveDirection.Left:
                {
                    return Vector3.forward;
                }
            case ShapeMoveDirection.Right:
                {
                    return Vector3.forward;
                }
        }

        return Vector3.zero;
    }


    /// <summary>
    /// The sign sets which way the shape turns about the axis; callers pass it to RotateAround only
    /// as an axis, and undo negates it to turn back.
    /// </summary>
    public Vector3 GetRotateAmount(ShapeMoveDirection sm)
    {
        switch (sm)
        {
            case ShapeMoveDirection.Forward:
                {
                    return Vector3.right * 90;
                }
            case ShapeMoveDirection.Back:
                {
                    return Vector3.left * 90;
                }
            case ShapeMoveDirection.Left:
                {
                    return Vector3.forward * 90;
                }
            case ShapeMoveDirection.Right:
                {
                    return Vector3.back * 90;
                }
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Picks by the distance of each side's first reverse face; null only when sides is empty.
    /// </summary>
    public Side GetClosestFace(Vector3 pos)
    {
        float dist = 99999;
        Side closestSide = null;
        for (int i = 0; i < sides.Length; i++)
        {
            float d = Vector3.Distance(sides[i].reverseFaces[0].position, pos);
            if (d < dist)
            {
                dist = d;
                closestSide = sides[i];
            }
        }


        return closestSide;
    }

    /// <summary>
    /// Matches with Vector3 ==, which tolerates small drift; null when no side faces that way.
    /// </summary>
    public Side GetSide(Vector3 direction)
    {
        for (int i = 0; i < sides.Length; i++)
        {
            if (sides[i].reverseFaces[0].forward == -direction)
            {
                return sides[i];
            }
        }
        return null;
    }

    public Side GetSideFromFace(FaceType f)
    {
        for (int i = 0; i < sides.Length; i++)
        {
            if (sides[i].face == f)
            {
                return sides[i];
            }
        }

        return null;


    }
    /// <summary>
    /// Recursively sets the layer on every descendant; each recursive call also sets this object's
    /// layer again.
    /// </summary>
    public void SetLayer(int newLayer, Transform t = null)
    {
        this.gameObject.layer = newLayer;
        
        if(t == null)
        {
            t = _transform;
        }

        foreach (Transform child in t)
        {
            child.gameObject.layer = newLayer;

            if (child.childCount > 0)
            {
                SetLayer(newLayer, child.transform);
            }
        }
    }

    /// <summary>
    /// Clones this shape at the ground position, lifts it by half its height plus the first
    /// placement offset, and lets the sequence roll the clone. The returned position is one of the
    /// clone's final tiles, picked with the seed and rounded in X and Z, before the clone's tiles
    /// and object are destroyed.
    /// </summary>
    public Vector3 Simulate(ShapeUnfoldSequence sequence, Vector3 startPos, SeedRandom seed, out int par,ref List<Vector3> hpath,  ref List<Vector3> path, ref List<Vector3> bonusBridgePoints)
    {
        par = 0;

        Shape shapeTest = Instantiate(this, new Vector3(startPos.x, 0, startPos.z), Quaternion.identity);
        shapeTest._transform.localScale = Vector3.one;

        shapeTest._transform.position += new Vector3(0,shapeTest._collider.extents.y, 0) +  shapeTest.GetPlacementOffset(0);

        shapeTest.CalculateValidMoves_Height(true, false);

        Side s = shapeTest.GetSideFromFace(FaceType.Bottom);

        for (int i = 0; i < s.placement.Count; i++)
        {
            // Only X is rounded here; Z keeps the placement point's exact value.
            bonusBridgePoints.Add(new Vector3(Mathf.Round( s.placement[i].position.x), 0, s.placement[i].position.z));
        }

        sequence.Simulate(this, shapeTest, out par, ref hpath, ref path);

        // Requires the sequence to leave at least one detached tile on the clone.
        Vector3 pos = shapeTest.lastDetatched[seed.GetRandom(0, shapeTest.lastDetatched.Count, RandomReason.Unfold)].position;
        pos.x = Mathf.Round(pos.x);
        pos.z = Mathf.Round(pos.z);

        shapeTest.CleanupShape();

        Destroy(shapeTest.gameObject);

        return pos;
    }

    /// <summary>
    /// Removes each detach face's renderer from both placed-renderer lists before destroying that
    /// face object.
    /// </summary>
    public void CleanupShape()
    {
        for (int j = 0; j < sides.Length; j++)
        {
            for (int i = 0; i < sides[j].detachFaces.Count; i++)
            {
                if (LM.inst.placedItemsRenderers.Contains(sides[j].detachRenderers[i]))
                {
                    LM.inst.placedItemsRenderers.Remove(sides[j].detachRenderers[i]);
                }

                if (LM.inst.placedItemsAllRenderers.Contains(sides[j].detachRenderers[i]))
                {
                    LM.inst.placedItemsAllRenderers.Remove(sides[j].detachRenderers[i]);
                }
                Destroy(sides[j].detachFaces[i].gameObject);
            }
        }
    }

    /// <summary>
    /// Offset from a ground-side placement point to the shape's centre, flattened: a shape at
    /// (5,1,5) with the point at (4.5,0,5) gives (0.5,0,0). A missing index or null entry gives
    /// zero.
    /// </summary>
    public Vector3 GetPlacementOffset(int index)
    {
        if (GetSideFromFace(GetOpposite(currentUp)).placement.Count == 0)
        {
            return Vector3.zero;
        }

        Vector3 offset = Vector3.zero;
        if (GetSideFromFace(GetOpposite(currentUp)).placement.Count > index)
        {
            if (GetSideFromFace(GetOpposite(currentUp)).placement[index] != null)
            {
                offset = _transform.position - GetSideFromFace(GetOpposite(currentUp)).placement[index].position;
            }
        }
        offset.y = 0;
        return offset;

    }
    /// <summary>
    /// Working state for CheckPlacement: the ground side's placement points and the one chosen as
    /// anchor.
    /// </summary>
    List<Transform> checks;

    Transform focus;
    /// <summary>
    /// Chooses as anchor the placement point that, set on groundPos, puts the shape's centre
    /// nearest distancePoint; every other point, shifted by the same amount, must be clear. The
    /// offset is written only on success, and the method returns true unchanged when there are no
    /// usable points.
    /// </summary>
    public bool CheckPlacement(Vector3 groundPos, Vector3 distancePoint, ref Vector3 offset)
    {
        checks = GetSideFromFace(GetOpposite(currentUp)).placement;

        if (checks == null || checks.Count == 0)
        {
            return true;
        }

        //find the closest check point

        float dist = 999;
        focus = null;

        for (int i = 0; i < checks.Count; i++)
        {
            if(checks[i] == null)
            {
                continue;
            }
            Vector3 pos = groundPos + (_transform.position - checks[i].position);
            pos.y = 0;
            float d = Vector3.Distance(distancePoint, pos);
            if (d < dist)
            {
                dist = d;
                focus = checks[i];
            }
        }


        if(focus == null)
        {
            return true;
        }

        for (int i = 0; i < checks.Count; i++)
        {
            if (checks[i] != focus)
            {
                Vector3 checkPos = groundPos + (checks[i].position - focus.position);

                DirectionState ds = new DirectionState();
                if(!LM.inst.IsLocationClear(checkPos, ref ds))
                {
                    return false;
                }
            }
        }

        offset = _transform.position - focus.position;
        offset.y = 0;

        return true;
    }

    /// <summary>
    /// Larger horizontal half-size of the collider; height is ignored.
    /// </summary>
    public float GetMaxBoundsExtents()
    {
        return Mathf.Max(_collider.bounds.extents.x, _collider.bounds.extents.z);
    }

    /// <summary>
    /// Rotate turns in local space by default, so this flips t 180 degrees about its own X axis.
    /// </summary>
    void Flip(Transform t)
    {
        t.Rotate(new Vector3(180, 0, 0));
    }
}

/*
 * Lets the player slide one block along its axis by touch and commits where it lands to the shared
 * board in GameControllerBase. A touch start works out the allowed world-space range, touch-down
 * moves the block by the finger's travel inside that range, and touch-up snaps it to a cell with
 * an iTween; a drag end instead flings it with a spring coroutine. Each commit replaces thisBlock
 * with the result of AddNewValue and records the earlier block when it changed, then checks for a
 * level clear and dispatches BlockMoveEnd. In hint mode only the flagged hint block reacts, drags
 * are ignored, and touch-up lands on the hint block's cell. Init must run before any touch,
 * because the handlers registered in OnEnable use the cached controller.
 */
using System.Collections;
using System.Collections.Generic;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class BlockMovement : MonoBehaviour
{
    /// <summary>
    /// The values index the states list, so their order must match the order of the list in the
    /// inspector.
    /// </summary>
    private enum StateType
    {
        init,
        move,
        released
    }
    /// <summary>
    /// One entry per StateType, looked up by enum value; an empty or null list turns ChangeState
    /// into a no-op.
    /// </summary>
    [SerializeField]
    private List<BlockState> states = null;

    /// <summary>
    /// Spring strength for DragBlock after an ordinary fling.
    /// </summary>
    private readonly float DRAG_STRENGTH = 20.0f;
    /// <summary>
    /// Spring strength used instead when the player block is sent to the exit.
    /// </summary>
    private readonly float DRAG_STRENGTH_CLEAR = 17.0f;

    /// <summary>
    /// Replaced by each AddNewValue result; supplies the orientation, row or column and length used
    /// in every calculation.
    /// </summary>
    [HideInInspector]
    public Block thisBlock;
    /// <summary>
    /// Snapshot taken at a fresh touch start; if it differs from thisBlock once the move ends, the
    /// move is recorded.
    /// </summary>
    [HideInInspector]
    public Block previousBlock;
    [HideInInspector]
    public int thisblockId;
    /// <summary>
    /// In hint mode, touch start, touch-down and touch-up are ignored unless this is set.
    /// </summary>
    public bool isthiscurrHintObj = false;
    /// <summary>
    /// World-space limits set by SetRange; IsInRange checks only the pair for the block's axis.
    /// </summary>
    private float Left, Right, Up, Down;
    /// <summary>
    /// Origin for GetTargetRow and GetTargetCol: a cell index is the distance from this point in
    /// cell units.
    /// </summary>
    public Vector2 startPos;
    /// <summary>
    /// Handle to the running DragBlock so that StopDrag can cancel it.
    /// </summary>
    Coroutine coroutineDragBlock = null;

    private GameControllerBase gameController;
    private Renderer bodyRenderer;
    /// <summary>
    /// Non-null from touch start until StopTouch; CheckNoTouchStart treats null as "no touch
    /// started".
    /// </summary>
    private GameObject touchTarget;
    /// <summary>
    /// Non-null from drag start until StopDrag, which makes On_TouchUp step aside for the fling.
    /// </summary>
    private GameObject dragTarget;
    /// <summary>
    /// Last touch position; On_TouchDown moves the block by the change since this point.
    /// </summary>
    private Vector3 touchPosOld = Vector3.zero;

    /// <summary>
    /// Set on the first hint-mode touch start so that later touch starts are ignored until
    /// OnEndTouchUpTween clears it.
    /// </summary>
    private bool touchStartInHintMode;
    /// <summary>
    /// Keeps a second hint-mode touch-up from committing the move again before the tween ends.
    /// </summary>
    private bool touchUpInHintMode;
    /// <summary>
    /// Sequence number for this move, used to sort blockpositionList.
    /// </summary>
    private int touchOrder;

    public void Init(GameControllerBase _gameController)
    {
        gameController = _gameController;
        // Expects a child named "_" with a Renderer; if Find returns null, GetComponent throws a
        // NullReferenceException.
        bodyRenderer = transform.Find("_").GetComponent<Renderer>();
        isthiscurrHintObj = false;
        touchStartInHintMode = false;
        touchUpInHintMode = false;

        touchTarget = null;
        dragTarget = null;
        ChangeState(StateType.init);
    }

    public Vector3 GetBodyCenterPos()
    {
        // World-space center of the child body's bounds, not the transform pivot.
        return bodyRenderer.bounds.center;
    }

    private void OnEnable()
    {
        // Handlers are keyed by this gameObject, so OnDisable removes them by the same key.
        TouchChecker.instance.AddCallback_TouchStart(gameObject, On_TouchStart);
        TouchChecker.instance.AddCallback_TouchDown(gameObject, On_TouchDown);
        TouchChecker.instance.AddCallback_TouchUp(gameObject, On_TouchUp);
        TouchChecker.instance.AddCallback_DragStart(gameObject, On_DragStart);
        TouchChecker.instance.AddCallback_DragEnd(gameObject, On_DragEnd);

    }

    private void OnDisable()
    {
        TouchChecker.instance.RemoveCallback_TouchStart(gameObject);
        TouchChecker.instance.RemoveCallback_TouchDown(gameObject);
        TouchChecker.instance.RemoveCallback_TouchUp(gameObject);
        TouchChecker.instance.RemoveCallback_DragStart(gameObject);
        TouchChecker.instance.RemoveCallback_DragEnd(gameObject);
    }

    /// <summary>
    /// Only the coordinate along the block's axis is tested; the other one is ignored.
    /// </summary>
    private bool IsInRange(Vector3 _pos)
    {
        if (thisBlock.Orientation == BlockOrientation.Orientation.Horizontal)
        {
            return Left <= _pos.x && _pos.x <= Right;
        }
        else
        {
            return Down <= _pos.y && _pos.y <= Up;
        }
    }

    private void SavePrev(Block _block)
    {
        // Holds the block as it was before the move, with the controller's TotalMove at this
        // point.
        GameControllerBase.blockdata blockdata = new GameControllerBase.blockdata(thisblockId, touchOrder, _block, gameController.TotalMove);
        GameControllerBase.blockpositionList.Add(blockdata);
        // Keeps the list in ascending touch order, e.g. orders 3, 1, 2 become 1, 2, 3; List.Sort
        // is not stable, so entries with equal order may swap.
        GameControllerBase.blockpositionList.Sort(delegate (GameControllerBase.blockdata _a, GameControllerBase.blockdata _b)
        {
            return _a.order - _b.order;
        });
    }

    /// <summary>
    /// Called by iTween through the "oncomplete" name when the touch-up snap ends.
    /// </summary>
    private void OnEndTouchUpTween()
    {
        // The clear check comes first, so the move sound plays only when the level is not cleared.
        bool isCleared = gameController.IsCleared();
        if (!isCleared)
        {
            PlayMoveEndFX();
        }
        if (isCleared)
        {
            gameController.LevelClear();
        }
        else if (GameControllerBase.HintMode)
        {
            touchStartInHintMode = false;
            touchUpInHintMode = false;
            isthiscurrHintObj = false;
            gameController.UpdateHintMove();
            gameController.SetHint();
        }
        ChangeState(StateType.released);
        // Clears touchTarget, so later touch-down and touch-up events are ignored until a new
        // touch start.
        StopTouch();

        EventBus.Dispatch(GameEventType.BlockMoveEnd);
    }

    private bool IsPositionChanged()
    {
        // Depends on Block's Equals, so the result is only as exact as that comparison.
        return !previousBlock.Equals(thisBlock);
    }

    private bool IsPlayer()
    {
        // The block at index 0 of the board's _blocks counts as the player block.
        return GameControllerBase.GameBoard._blocks[0].Equals(thisBlock);
    }

    private int GetTargetRow(float _start, float _target)
    {
        // Clamps the target into [Down, Up], takes its distance from the start, divides by the
        // cell size in world units (BoxSize/100), rounds and caps at 5. E.g. BoxSize 100, start 0,
        // target -2.4 within [-3, 0] gives 2.4, then 2; Mathf.RoundToInt sends .5 to the even
        // number, so 2.5 also gives 2.
        int retValue = Mathf.RoundToInt(Mathf.Abs(_start - Mathf.Clamp(_target, Down, Up)) / (GameControllerBase.BoxSize / 100f));
        return retValue > 5 ? 5 : retValue;
    }

    private int GetTargetCol(float _start, float _target)
    {
        // Same as GetTargetRow but along x, clamped into [Left, Right].
        int retValue = Mathf.RoundToInt(Mathf.Abs(_start - Mathf.Clamp(_target, Left, Right)) / (GameControllerBase.BoxSize / 100f));
        return retValue > 5 ? 5 : retValue;
    }

    /// <summary>
    /// Eases the block toward _targetPos one frame at a time, moving only the coordinate along
    /// _orientation, then calls _onEnd.
    /// </summary>
    IEnumerator DragBlock(float _targetPos, BlockOrientation.Orientation _orientation, float _strength, System.Action _onEnd)
    {
        float curPos = 0;
        if (_orientation == BlockOrientation.Orientation.Horizontal)
        {
            curPos = transform.position.x;
        }
        else
        {
            curPos = transform.position.y;
        }
        float nextPos = 0;
        while (true)
        {
            // SpringLerp closes part of the remaining gap each frame, scaled by strength and frame
            // time, so it only approaches the target.
            nextPos = NGUIMath.SpringLerp(curPos, _targetPos, _strength, Time.deltaTime);
            // Snapping within 0.01 lets the loop end rather than creep toward the target forever.
            if (Mathf.Abs(_targetPos - nextPos) < 0.01f)
            {
                nextPos = _targetPos;
            }
            SetBlockPos(_orientation, nextPos);

            float deltaPos = (nextPos - curPos);
            // Same as setting curPos to nextPos; the next frame starts from where the block was
            // just placed.
            curPos += deltaPos;
            if (Mathf.Abs(curPos - _targetPos) < 0.01f)
            {
                SetBlockPos(_orientation, _targetPos);
                break;
            }
            yield return null;
        }
        _onEnd();
        coroutineDragBlock = null;
    }

    private void SetBlockPos(BlockOrientation.Orientation _orientation, float _targetValue)
    {
        // Copies the position so that only the chosen axis changes and the other two are kept.
        Vector3 currentPos = this.transform.position;
        if (_orientation == BlockOrientation.Orientation.Horizontal)
        {
            currentPos.x = _targetValue;
        }
        else
        {
            currentPos.y = _targetValue;
        }
        this.transform.position = currentPos;
    }

    private void ChangeState(StateType _type)
    {
        if (states == null || states.Count == 0)
        {
            return;
        }
        // Turns all states off first so that exactly one stays active; an enum value past the
        // list's end throws.
        for (int i = 0; i < states.Count; i++)
        {
            states[i].gameObject.SetActive(false);
        }
        states[(int)_type].gameObject.SetActive(true);
        states[(int)_type].Play();
    }

    private void StopTouch()
    {
        // Cancels the snap tween by name, so OnEndTouchUpTween does not run for an interrupted
        // snap.
        iTween.StopByName("TouchUpTween");
        touchTarget = null;
    }

    private void StopDrag()
    {
        if (coroutineDragBlock != null)
        {
            StopCoroutine(coroutineDragBlock);
            coroutineDragBlock = null;
        }
        dragTarget = null;
    }

    private bool IsMoving()
    {
        return null != touchTarget || null != dragTarget;
    }

    /// <summary>
    /// Used when a new touch catches the block mid-snap or mid-fling: it commits the cell nearest
    /// the block's current position so the board matches what is shown.
    /// </summary>
    private void UpdateGameBoard()
    {
        if (thisBlock.Orientation == BlockOrientation.Orientation.Horizontal)
        {
            int col = GetTargetCol(startPos.x, transform.position.x);
            thisBlock = GameControllerBase.GameBoard.AddNewValue(thisblockId, col);
        }
        else
        {
            int row = GetTargetRow(startPos.y, transform.position.y);
            thisBlock = GameControllerBase.GameBoard.AddNewValue(thisblockId, row);            
        }
    }

    private void SetRange()
    {
        // CalculateMovement gives free cells in each direction; each count is turned into a world
        // distance from the current position.
        int bodyEdgeLeft = GameControllerBase.GameBoard.CalculateMovement(thisblockId).Left;
        int bodyEdgeRight = GameControllerBase.GameBoard.CalculateMovement(thisblockId).Right;
        int bodyEdgeUp = GameControllerBase.GameBoard.CalculateMovement(thisblockId).Up;
        int bodyEdgeDown = GameControllerBase.GameBoard.CalculateMovement(thisblockId).Down;

        Vector3 currentPos = transform.position;
        Vector2 leftTopPos = GameControllerBase.LeftTopPosition;
        if (thisBlock.Orientation == BlockOrientation.Orientation.Horizontal)
        {
            // Up and Down are set for horizontal blocks too, but IsInRange checks only x for them.
            Up = currentPos.y + (bodyEdgeUp * GameControllerBase.BoxSize / 100f);
            Down = currentPos.y - (bodyEdgeDown * GameControllerBase.BoxSize / 100f);
            if (bodyEdgeLeft == 0)
            {
                // With no free cell to the left, the limit is the block's own column on the board,
                // which lets a block caught off its cell slide back onto it.
                Left = leftTopPos.x + (thisBlock.Column * GameControllerBase.BoxSize / 100f);
            }
            else
            {
                Left = currentPos.x - (bodyEdgeLeft * GameControllerBase.BoxSize / 100f);
            }
            if (bodyEdgeRight == 0)
            {
                float posRightFromBoard = leftTopPos.x + ((thisBlock.Column + thisBlock.Length) * GameControllerBase.BoxSize / 100f);
                float posRightFromBlock = currentPos.x + (thisBlock.Length * GameControllerBase.BoxSize / 100f);
                // The difference works out to the column's x minus the current x, so Right =
                // max(column x, current x). E.g. column x 1.0 with the block at 0.8 gives Right
                // 1.0; with the block at 1.2, Right stays 1.2.
                Right = currentPos.x + Mathf.Max(posRightFromBoard - posRightFromBlock, 0);
            }
            else
            {
                Right = currentPos.x + (bodyEdgeRight * GameControllerBase.BoxSize / 100f);
            }
        }
        else
        {
            Left = currentPos.x - (bodyEdgeLeft * GameControllerBase.BoxSize / 100f);
            Right = currentPos.x + (bodyEdgeRight * GameControllerBase.BoxSize / 100f);

            if (bodyEdgeUp == 0)
            {
                // Rows count downward from the board's top-left, so the y of a row is leftTopPos.y
                // minus rows times cell size.
                Up = leftTopPos.y - (thisBlock.Row * GameControllerBase.BoxSize / 100f);
            }
            else
            {
                Up = currentPos.y + (bodyEdgeUp * GameControllerBase.BoxSize / 100f);
            }
            if (bodyEdgeDown == 0)
            {
                float posDownFromBoard = leftTopPos.y - ((thisBlock.Row + thisBlock.Length) * GameControllerBase.BoxSize / 100f);
                float posDownFromBlock = currentPos.y - (thisBlock.Length * GameControllerBase.BoxSize / 100f);
                // Works out to min(row y, current y), the vertical match of the Right case: the
                // block may go back down to its row but no further.
                Down = currentPos.y - Mathf.Max(posDownFromBlock - posDownFromBoard, 0);
            }
            else
            {
                Down = currentPos.y - (bodyEdgeDown * GameControllerBase.BoxSize / 100f);
            }
        }
    }

    private bool CheckNoTouchStart()
    {
        // True when no touch is active; every later touch and drag handler uses it as a guard.
        return null == touchTarget;
    }

    private bool IsDragging()
    {
        return null != dragTarget;
    }

    private void PlayClearFX()
    {
        GameManager.instance.PlaySound("SFX_Exit");
        TapticManager.Success();
    }

    /// <summary>
    /// Handles a finger landing on the block, possibly while it is still snapping or flinging.
    /// </summary>
    private void On_TouchStart(Vector3 _touchPos)
    {
        if (GameControllerBase.HintMode && !isthiscurrHintObj)
        {
            return;
        }
        if (touchStartInHintMode)
        {
            return;
        }
        // If the block is still moving, the animation is cancelled and the current spot committed;
        // previousBlock and touchOrder are kept, so the chain of touches counts as one move.
        if (IsMoving())
        {
            StopTouch();
            StopDrag();
            UpdateGameBoard();
        } else
        {
            previousBlock = thisBlock;
            // Post-increment: this move takes the controller's current counter, then the counter
            // is raised for the next fresh touch.
            touchOrder = gameController.touchOrder++;
        }
        // The range is rebuilt from where the block is now, so it must follow any commit above.
        SetRange();
        ChangeState(StateType.move);
        touchTarget = this.gameObject;
        touchPosOld = _touchPos;

        if(GameControllerBase.HintMode) {
            touchStartInHintMode = true;
        }

        EventBus.Dispatch(GameEventType.BlockMoveStart);
        TapticManager.Selection();
    }

    /// <summary>
    /// Follows the finger along the block's axis during a touch.
    /// </summary>
    private void On_TouchDown(Vector3 _touchPos)
    {
        if (CheckNoTouchStart())
        {
            return;
        }
        if (GameControllerBase.HintMode && !isthiscurrHintObj)
        {
            return;
        }
        Vector3 targetPos = Vector3.zero;
        if (thisBlock.Orientation == BlockOrientation.Orientation.Horizontal)
        {
            float x = transform.position.x + (_touchPos.x - touchPosOld.x);
            targetPos = new Vector3(x, transform.position.y, transform.position.z);
        }
        else
        {
            float y = transform.position.y + (_touchPos.y - touchPosOld.y);
            targetPos = new Vector3(transform.position.x, y, transform.position.z);
        }
        // A step that would leave the range is dropped, but touchPosOld still moves on, so a
        // finger that overshoots does not build up a hidden offset. E.g. Right 2, block at 1.9,
        // finger +0.3: the block stays at 1.9.
        if (IsInRange(targetPos))
        {
            transform.position = targetPos;
        }
        touchPosOld = _touchPos;
    }

    /// <summary>
    /// Commits the cell nearest the released position and tweens the block onto it.
    /// </summary>
    private void On_TouchUp(Vector3 _touchPos)
    {
        if (CheckNoTouchStart())
        {
            return;
        }
        if (IsDragging())
        {
            return;
        }
        // Tween lengths in seconds: 0.01 normally, 0.05 for a hint move, 0.1 when the player block
        // goes to the exit in hint mode.
        float endTweenTime = 0.01f;
        if (GameControllerBase.HintMode)
        {
            if (!isthiscurrHintObj || !touchStartInHintMode || touchUpInHintMode)
            {
                return;
            }
            touchUpInHintMode = true;
        }
        if (thisBlock.Orientation == BlockOrientation.Orientation.Horizontal)
        {
            int boardNewValue = GetTargetCol(startPos.x, transform.position.x);
            thisBlock = GameControllerBase.GameBoard.AddNewValue(thisblockId, boardNewValue > 5 ? 5 : boardNewValue);
            if (GameControllerBase.HintMode)
            {
                endTweenTime = 0.05f;
                // In hint mode the finger's cell is replaced by the cell of the hint block that
                // has this block's length.
                int hintBoardValue = GetTargetCol(startPos.x, GameControllerBase.hintBlock.Get(thisBlock.Length).transform.position.x);
                thisBlock = GameControllerBase.GameBoard.AddNewValue(thisblockId, hintBoardValue);
            }
        }
        else
        {
            int boardNewValue = GetTargetRow(startPos.y, transform.position.y);
            thisBlock = GameControllerBase.GameBoard.AddNewValue(thisblockId, boardNewValue > 5 ? 5 : boardNewValue);
            if (GameControllerBase.HintMode)
            {
                endTweenTime = 0.05f;
                int hintBoardValue = GetTargetRow(startPos.y, GameControllerBase.hintBlock.Get(thisBlock.Length).transform.position.y);
                thisBlock = GameControllerBase.GameBoard.AddNewValue(thisblockId, hintBoardValue);
            }
        }
        Vector3 targetPos = GameControllerBase.GetBlockPosition(thisBlock);
        if (GameControllerBase.HintMode)
        {
            // If the player block's column lets it leave, the tween targets the exit's x and keeps
            // y and z.
            if (IsPlayer() && gameController.IsCleared(thisBlock.col))
            {
                endTweenTime = 0.1f;
                targetPos = new Vector3(GameControllerBase.GetExitPosition().x, targetPos.y, targetPos.z);
                PlayClearFX();
            }
        }
        // The move is recorded before the tween, so it counts even if a new touch interrupts the
        // snap.
        if (IsPositionChanged())
        {
            SavePrev(previousBlock);
            gameController.SetCurrMove();
        }
        iTween.MoveTo(this.gameObject,
            iTween.Hash(
                "name", "TouchUpTween",
                "position", targetPos,
                "time", endTweenTime,
                "easetype", iTween.EaseType.linear,
                "oncomplete", "OnEndTouchUpTween"
            )
        );
    }

    /// <summary>
    /// A drag cancels the touch-up snap so the fling can take over; hint mode never flings.
    /// </summary>
    private void On_DragStart()
    {
        if (CheckNoTouchStart())
        {
            return;
        }
        if (GameControllerBase.HintMode)
        {
            return;
        }
        iTween.StopByName("TouchUpTween");
        dragTarget = this.gameObject;
    }

    /// <summary>
    /// Projects the landing cell from the current position plus the drag force scaled by
    /// DragFactor, then springs the block there.
    /// </summary>
    private void On_DragEnd(Vector2 _dragForce)
    {
        if (CheckNoTouchStart())
        {
            return;
        }
        if (GameControllerBase.HintMode)
        {
            return;
        }

        float dragTargetPos = 0;

        // E.g. a drag force x of 2 with DragFactor 0.5 adds 1 world unit to x before the cell is
        // chosen.
        Vector2 mulDragForce = _dragForce * gameController.DragFactor;
        if (thisBlock.Orientation == BlockOrientation.Orientation.Horizontal)
        {
            int col = GetTargetCol(startPos.x, transform.position.x + mulDragForce.x);
            thisBlock = GameControllerBase.GameBoard.AddNewValue(thisblockId, col > 5 ? 5 : col);
            dragTargetPos = GameControllerBase.GetBlockPosition(thisBlock).x;
        }
        else
        {
            int row = GetTargetRow(startPos.y, transform.position.y + mulDragForce.y);
            thisBlock = GameControllerBase.GameBoard.AddNewValue(thisblockId, row > 5 ? 5 : row);
            dragTargetPos = GameControllerBase.GetBlockPosition(thisBlock).y;
        }

        float strength = DRAG_STRENGTH;
        // When the player block can leave from its column, the board is set to its exit value and
        // the block springs to the exit's x with the softer strength.
        if (IsPlayer() && GameControllerBase.GameBoard.IsCleared(thisBlock.col))
        {
            thisBlock = GameControllerBase.GameBoard.SetExitValue();
            dragTargetPos = GameControllerBase.GetExitPosition().x;
            strength = DRAG_STRENGTH_CLEAR;
            PlayClearFX();
        }

        // The completion callback records the move, checks for a clear, and clears both touch and
        // drag so the next touch starts a fresh move.
        coroutineDragBlock = StartCoroutine(DragBlock(dragTargetPos, thisBlock.Orientation, strength, delegate ()
        {
            ChangeState(StateType.released);
            if (IsPositionChanged())
            {
                SavePrev(previousBlock);
                gameController.SetCurrMove();
            }
            if (gameController.IsCleared())
            {
                gameController.LevelClear();
            }
            else
            {
                PlayMoveEndFX();
            }
            StopTouch();
            StopDrag();

            EventBus.Dispatch(GameEventType.BlockMoveEnd);
        }));
    }

    private void PlayMoveEndFX()
    {
        // Played through AudioController, while PlayClearFX uses GameManager.
        AudioController.Play("SFX_Move");
    }
}

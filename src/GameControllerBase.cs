/*
 * Runs one puzzle session of a sliding-block board: it lays out block objects from a Board, keeps
 * the move counter and its rating, undoes moves and drives hint mode. Board state lives in static
 * fields (GameBoard, gameObjs, blockpositionList, solution) that share indexes, with index 0
 * always the player block. Init must run first to copy the grid geometry into the statics.
 * SetPuzzle then builds the board and dispatches CreatePuzzle, and Enter and Exit pair the
 * event-bus subscriptions. A hint runs a breadth-first search in a coroutine and points an arrow
 * at the block to move for the current step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;

public abstract class GameControllerBase : MonoBehaviour {
	#region Static
	/// <summary>
	/// Shared by every instance; it becomes true only after GetSolution finishes, and false again
	/// on a hint pause or stage clear.
	/// </summary>
	public static bool HintMode = false;
	public static Vector2 LeftTopPosition;
	public static float BoxSize;
	/// <summary>
	/// GameBoard._blocks and gameObjs are parallel: gameObjs[i] shows GameBoard._blocks[i], and
	/// index 0 is the player block.
	/// </summary>
	public static Board GameBoard;
	public static GameObject[] gameObjs;
	/// <summary>
	/// Undo stack: Undo pops the last entry, and ClearStage empties it.
	/// </summary>
	public static List<blockdata> blockpositionList = new List<blockdata>();
	/// <summary>
	/// Stays null until GetSolution's search returns; SetHint reads it, so hint steps can only be
	/// drawn after that.
	/// </summary>
	public static BoardSolution solution = null;
	public static HintBlock hintBlock = null;
	#endregion

	#region Variable
	/// <summary>
	/// One undo entry: the block's board state before a move, keyed by its index in gameObjs, plus
	/// the move count before it, restored in hint mode.
	/// </summary>
	public struct blockdata {
		public int index;
		public int order;
		public Block block;
		public int moveCount;

		public blockdata( int _index, int _order, Block _block, int _moveCount ) {
			index = _index;
			order = _order;
			block = _block;
			moveCount = _moveCount;
		}
	}

    /// <summary>
    /// Starts at the serialized value and is shifted by InitDragFactor and the two drag-factor
    /// buttons; DragFactor exposes it read-only.
    /// </summary>
    [SerializeField]
    private float dragFactor = 0.1f;
    public float boxSize = 77.0f;
	public Vector2 LeftTopPos = new Vector2( -2.35f, 2.05f );

	[SerializeField] UIButton btnDragFactorDown;
	[SerializeField]  UIButton btnDragFactorUp;
	[SerializeField] UILabel lblDragFactor;

	[SerializeField]  UIButton btnPause;
	[SerializeField]  UIButton btnRetry;
	[SerializeField]  UIButton btnUnDo;
	[SerializeField] HintButton btnHint;
	[SerializeField]  GameObject transObj;
	[SerializeField] InGameRewardAdButton rewardButton;

	[SerializeField] HintChecker hintChecker;
	[SerializeField] GameObject hintButtonGuide;

	public GameObject HintArrow;
	public GameObject Solvingobj;

	public int touchOrder = 0;
	protected Qualetro.GameClearResult clearResult;

	private int totalMove;
	/// <summary>
	/// Every assignment clamps the count at 0 and recolours and rewrites the move label from the
	/// new rating. It enables Retry and Undo only when at least one move is counted. It raises
	/// OverBestMoves on each assignment while the count is above the stage minimum and the board is
	/// not cleared.
	/// </summary>
	public int TotalMove {
		get {
			return totalMove;
		}

		set {
			totalMove = value;
			if( totalMove < 0 ) {
				totalMove = 0;
			}
            GameClearResult result = CalcClearResult();
            // Default colour, kept for the perfect and wonderful ratings.
            Color cl = new Color( 0.30588236f, 0.56078434f, 0.0627451f );
            switch( result ) {
                case Qualetro.GameClearResult.@great:
                    cl = new Color( 0.8392157f, 0.5176471f, 0f );
                    break;
                case Qualetro.GameClearResult.good:
                    cl = new Color( 0.9882353f, 0.3529412f, 0.15686275f );
                    break;
			}
            lblCurrentMoves.color = cl;
			lblCurrentMoves.text = TotalMove.ToString();
			bool clickable = ( 0 < TotalMove );
			btnRetry.isEnabled = clickable;
			btnUnDo.isEnabled = clickable;

			if( bestMoves < TotalMove && !IsCleared() ) {
				EventBus.Dispatch<GameEventType>( GameEventType.OverBestMoves );
			}
		}
	}

    public float DragFactor {
        get {
            return dragFactor;
        }
    }

    /// <summary>
    /// Index into the solution's board sequence of the step to show; 1 is the first move because
    /// index 0 is the starting board.
    /// </summary>
    private int hintMove;
	/// <summary>
	/// Set once a hint is requested in this stage; from then on the perfect rating is out of reach,
	/// except on the first stage of the first level.
	/// </summary>
	private bool useHint;

	/// <summary>
	/// Guards LevelClear against running twice; SetPuzzle resets it.
	/// </summary>
	private bool levelClear = false;
	/// <summary>
	/// True while an undo tween runs; UndoDone, called by the tween's oncomplete, clears it so
	/// undos never overlap.
	/// </summary>
	private bool isUndoing = false;
    private Coroutine crtPuzzleSolver = null;

    private UILabel lblCurrentMoves;

    /// <summary>
    /// Stage minimum from GetStageMinMove, used by the ratings and by the OverBestMoves check.
    /// </summary>
    private int bestMoves;
	#endregion

	#region Dispatch Method
	/// <summary>
	/// Pairs with Exit, which removes these same two handlers and hides the overlay.
	/// </summary>
	public virtual void Enter() {
		EventBus.Subscribe<GameEventType>( OnGameEvent );
		EventBus.Subscribe<GameEventType>( OnGameEvent_NoParam );

        if( null != hintChecker ) {
			hintChecker.Enter();
		}
	}

	public virtual void Exit() {
		EventBus.Unsubscribe<GameEventType>( OnGameEvent );
		EventBus.Unsubscribe<GameEventType>( OnGameEvent_NoParam );

		HideTransObj();

        if( null != hintChecker ) {
            hintChecker.Exit();
		}
	}

	/// <summary>
	/// Must run before any puzzle is laid out, because block placement and coin positions read the
	/// static BoxSize and LeftTopPosition copied here.
	/// </summary>
	public virtual void Init() {
		BoxSize = boxSize;
		LeftTopPosition = LeftTopPos;
		InitDragFactor();

		// The hint button calls OnUseHint to start a solution search and OnPauseHint to leave hint
		// mode.
		btnHint.Init( OnUseHint, OnPauseHint );

		rewardButton.Init();
		// HintBlock fetches its two ghost objects from GameManager, so GameManager.instance must
		// already exist here.
		hintBlock = new HintBlock();

        // Cached for SetHintObjArrows, which restarts the arrow animation on every hint.
        hintArrowAnim = HintArrow.GetComponent<Animation>();

        EventDelegate.Set( btnPause.onClick, () => OpenPausePanel() );
		EventDelegate.Set( btnRetry.onClick, () => GameManager.instance.OpenPopup( PopupType.retryConfirm ) );
		// The click is reported before Undo runs, so the event fires even when Undo returns early.
		EventDelegate.Set( btnUnDo.onClick, () => {
			EventBus.Dispatch( GameEventType.ClickIngameButton, "UnDo" );
			Undo();
		} );
    }

    /// <summary>
    /// Stops every coroutine on this component, including a running solution search, before the
    /// subclass lays out a new level.
    /// </summary>
    protected void Replay() {
		StopAllCoroutines();
		SetNewLevel();
	}

    private void InitDragFactor() {
        // SetDragFactor adds rather than assigns, so this offsets the serialized value: 0.1
        // becomes 0.103.
        this.SetDragFactor( 0.003f );
        EventDelegate.Set( btnDragFactorDown.onClick, () => {
            // The down button only steps while the factor is above zero.
            if( 0.0f < dragFactor ) {
                this.SetDragFactor( -0.001f );
            }
		});
		EventDelegate.Set( btnDragFactorUp.onClick, () => {
            this.SetDragFactor( 0.001f );
		});
    }

    private void SetDragFactor( float _addValue ) {
        dragFactor += _addValue;
        lblDragFactor.text = string.Format( "{0: 0.000}", dragFactor );
    }
    #endregion

    #region abstract method
    public abstract void SetResultUI();
	public abstract void OpenPausePanel();
	public abstract void OpenClearPopup( Action _onEnd );
	public abstract void HandleRewardStageClearAct( Action _onEnd );
	public abstract void SetBlockTheme();
	protected abstract void SetEnterAct();
	protected abstract void SetTutorial();
	protected abstract void SetNewLevel();
	protected abstract int GetStageMinMove();
	protected abstract Board GetPuzzle();
	protected abstract void HandleClearStage( GameClearResult _gameResult );
	#endregion

	/// <summary>
	/// The order matters. The board comes from the subclass before any object is built, and blocks
	/// are built in index order. bestMoves is set before the UI and intro steps run, and
	/// CreatePuzzle goes out last, once the board is complete.
	/// </summary>
	protected void SetPuzzle() {
		// Clears the previous level's block objects before gameObjs is replaced.
		GameManager.instance.ClearBlocks();

		GameBoard = GetPuzzle();

		SetBlockTheme();

		ModeType mode = ( ModeType )UserStorage.CurStageType;

		gameObjs = new GameObject[GameBoard._blocks.Length];
		for( int i = 0; i < GameBoard._blocks.Length; ++i ) {
			GameObject blockObj;

			// Index 0 is always the player block and gets the Player tag; every other index is
			// built from its orientation, type and length for the current mode.
			if( i == 0 ) {
				blockObj = GameManager.instance.GetPlayerBlock();
				InitPlayer( blockObj, gameObjs, i );
			} else {
				blockObj = GameManager.instance.GetBlock(
					mode,
					GameBoard._blocks[i].Orientation,
					GameBoard._blocks[i].BlockType,
					GameBoard._blocks[i].Length
				);
				InitBlock( blockObj, gameObjs, i );
			}
		}

		touchOrder = 0;
		levelClear = false;
		useHint = false;

		bestMoves = GetStageMinMove();

		SetStageInfo();

		SetUI();

		SetEnterAct();
		SetTutorial();

		EventBus.Dispatch<GameEventType>( GameEventType.CreatePuzzle );
	}

	protected virtual void SetStageInfo() {
	}

	protected virtual void SetTheme() {
		UserStorage.CurStageType = UserStorage.CurStageType;
		// lblCurrentMoves is only assigned here, and the TotalMove setter writes to it, so
		// SetTheme has to run before any move is counted.
		lblCurrentMoves = GameManager.instance.GetLabel_CurMove();
	}

	protected virtual bool IsFirstStageInFirstLevel() {
		return false;
	}

	protected virtual void SetUI() {
		SetBestMovesUI();
		SetResultUI();
		btnHint.Set();
	}

	protected virtual void SetBestMovesUI() {
	}

	protected void UseHint() {
		btnHint.UseHint();
	}

    protected void InitPlayer( GameObject _block, GameObject[] _gameObjs, int _index ) {
        InitBlock( _block, _gameObjs, _index, "Player" );
    }

    protected void InitBlock( GameObject _block, GameObject[] _gameObjs, int _index ) {
        InitBlock( _block, _gameObjs, _index, "Game" );
    }

    /// <summary>
    /// Places the object and binds its BlockMovement to this controller and to the board block at
    /// the same index. It then stores the object in its slot; the name ends up as the index because
    /// it is set after SetTransformBlock's sprite name.
    /// </summary>
    protected void InitBlock( GameObject _block, GameObject[] _gameObjs, int _index, string _tag ) {
        SetTransformBlock( _block, GameBoard._blocks[_index] );

        var blockMove = _block.GetComponent<BlockMovement>();
        blockMove.Init( this );
        blockMove.thisBlock = GameBoard.Blocks[_index];
        blockMove.thisblockId = _index;
        blockMove.startPos = LeftTopPos;

        _block.name = _index.ToString();
        _block.tag = _tag;

        _gameObjs[_index] = _block;
    }

    /// <summary>
    /// BoxSize divided by 100 gives the cell size in world units; columns grow rightward and rows
    /// downward. With BoxSize 77 and LeftTopPosition (-2.35, 2.05), column 2, row 1 sits at (-0.81,
    /// 1.28, 0).
    /// </summary>
    public static Vector3 GetBlockPosition( Block _block ) {
        return new Vector3( LeftTopPosition.x + _block.Column * ( BoxSize / 100f ), LeftTopPosition.y - _block.Row * ( BoxSize / 100f ), 0 );
    }

    /// <summary>
    /// Three cells right of the board's clear column, at y 0.
    /// </summary>
    public static Vector3 GetExitPosition() {
        return new Vector3( LeftTopPosition.x + ( Board.GetClearCol() + 3 ) * ( BoxSize / 100f ), 0, 0 );
    }
        
    /// <summary>
    /// Horizontal blocks keep zero rotation, while vertical ones get -90 degrees on z and 180 on y.
    /// </summary>
    private void SetTransformBlock( GameObject _block, Block _blockInfo ) {
        var spr = _block.GetComponent<SpriteRenderer>();

        if( _blockInfo.Orientation == BlockOrientation.Orientation.Horizontal ) {
            _block.transform.localRotation = Quaternion.Euler( Vector3.zero );
        } else {
            _block.transform.localRotation = Quaternion.Euler( new Vector3( 0f, 180.0f, -90f ) );
        }

        _block.name = spr.sprite.name;

        _block.transform.position = GetBlockPosition( _blockInfo );
    }
    /// <summary>
    /// For the ghost block: when the current board's player column already counts as cleared, the
    /// ghost goes to the exit position instead of its cell.
    /// </summary>
    private void SetTransformHintBlock(GameObject _block, Block _blockInfo)
    {
        SetTransformBlock(_block, _blockInfo);
        if (IsCleared(GameBoard._blocks[0].col))
        {
            _block.transform.position = GetExitPosition();
        }
    }

    /// <summary>
    /// Waits two frames so the solving popup can draw before the blocking search runs on the main
    /// thread. If the search finds no solution, solution stays null and SetHint will throw.
    /// </summary>
    public IEnumerator GetSolution()
	{
		yield return null;
		yield return null;
        solution = Puzzle.FindSolutionBFS( GameBoard );
		
		Solvingobj.SetActive(false);
		HideTransObj();
		// SetHint runs before HintMode is set and reads hintMove, which OnUseHint set to 1.
		SetHint();
		HintMode = true;

		GameManager.instance.ClosePopupWithoutTween( PopupType.solve );
    }

	#region in-game logic
	/// <summary>
	/// Called per finished move; it also raises the persistent push counter, which Undo never
	/// lowers.
	/// </summary>
	public void SetCurrMove() {
		TotalMove++;
		UserStorage.PushTimes++;
	}

	public void UpdateHintMove()
	{
		// Advances to the next solution step; Undo steps it back in hint mode.
		hintMove++;
	}

	#endregion

	#region HintMode
	/// <summary>
	/// Returns the arrow to this controller so it stops following a block.
	/// </summary>
	public void DetachHintArrow()
	{
		HintArrow.transform.parent = transform;
	}

	/// <summary>
	/// Leaves hint mode and empties the undo stack; setting TotalMove to 0 also disables Retry and
	/// Undo through the setter.
	/// </summary>
	protected void ClearStage()
	{
		HintMode = false;
		DetachHintArrow();
		HideArrow();
		blockpositionList.Clear();
		TotalMove = 0;
	}

	private void AttachHintArrow(Transform _parent)
	{
		HintArrow.transform.parent = _parent;
	}

	private void HideArrow()
	{
		// The arrow is never deactivated; it is parked at (500, 500) to hide it.
		HintArrow.transform.position = new Vector3( 500f, 500f, 1 );
	}
	#endregion

	private void Undo() {
		if( isUndoing ) {
			return;
		}

		// With an empty stack nothing happens.
		if( 0 < blockpositionList.Count ) {
            isUndoing = true;

            var blockBefore = blockpositionList[blockpositionList.Count - 1];

            // The duration keeps a constant speed of 20 units per second: a 1.54-unit trip takes
            // 0.077 s.
            float tweenTime = Vector3.Distance( gameObjs[blockBefore.index].transform.position, GetBlockPosition(blockBefore.block) ) / 20f;

            // oncomplete names UndoDone by string, so renaming that method would leave isUndoing
            // true and block every later undo.
            iTween.MoveTo( gameObjs[blockBefore.index], iTween.Hash(
                "name", "UndoTween",
                "position",  GetBlockPosition( blockBefore.block ),
                "time", tweenTime,
                "easetype", iTween.EaseType.linear,
                "oncompletetarget", gameObject,
                "oncomplete", "UndoDone" ) );

			// The board and BlockMovement are restored at once, not after the tween, so the
			// logical state is already back while the object slides.
			GameBoard._blocks[blockBefore.index] = blockBefore.block;
			gameObjs[blockBefore.index].GetComponent<BlockMovement>().thisBlock = blockBefore.block;

			blockpositionList.RemoveAt( blockpositionList.Count - 1 );
            // In hint mode the move count is set back to the one stored with the entry, the hint
            // goes back one solution step, and the arrow is recomputed for it.
            if( HintMode ) {
                TotalMove = blockBefore.moveCount;
                hintMove--;
                SetHint();
                btnHint.SetPause();
            } else {
                
                // Outside hint mode the count drops by one.
                if(0 < TotalMove)
                {
                    TotalMove--;
                }
            }
        }
	}

    private void UndoDone() {
        isUndoing = false;
    }

    public void LevelClear() {
		if( levelClear ) {
			return;
		}
		levelClear = true;
		// Lets IngameCoinControl place coins when the next CreatePuzzle arrives.
		GlobalData.CanPutCoin = true;

		ShowTransObj();
		DetachHintArrow();

		// clearResult is computed here, while TotalMove still holds the final count, and
		// HandleClearStage reads it below.
		UpdateClearRecord();

		UserStorage.TotalPlayingGames++;
		UserStorage.ClearNum++;
		EventBus.Dispatch<GameEventType>( GameEventType.ClearLevel );

		HandleClearStage( clearResult );
	}

	/// <summary>
	/// Updates the clear record.
	/// </summary>
	protected virtual void UpdateClearRecord() {
		// Overrides must still set clearResult, since LevelClear passes it to HandleClearStage
		// right after.
		clearResult = CalcClearResult();
	}

	#region Show And Hide TransObj
	protected void ShowTransObj() {
		transObj.SetActive(true);
	}

	protected void HideTransObj() {
		transObj.SetActive(false);
	}
	#endregion

	#region Result
	/// <summary>
	/// With bestMoves 10 and no hint, 10 or fewer moves is perfect, 11 to 13 wonderful, 14 to 17
	/// great and 18 or more good. After a hint, 10 drops to wonderful. Past the wonderful band
	/// TotalMove is always above bestMoves, so the difference is at least 4.
	/// </summary>
	private GameClearResult CalcClearResult() {
		if( IsFirstStageInFirstLevel() || !useHint ) {

			if( TotalMove <= bestMoves ) {
				return Qualetro.GameClearResult.perfect;
			}
		}

		if( TotalMove <= bestMoves + 3 ) {
			return Qualetro.GameClearResult.wonderful;
		}

		int interval = Mathf.Abs( TotalMove - bestMoves );
		if( 4 <= interval && interval <= 7 ) {
			return Qualetro.GameClearResult.great;
		} else {
			return Qualetro.GameClearResult.good;
		}
	}
	#endregion

	#region Blocks Color and Hint
	public void SetHint()
	{
		SetHint( solution, hintMove );
	}

	/// <summary>
	/// Finds the block that differs between the board at this solution step and the current board.
	/// The step's version tells where the block should go, and the current one tells where it is
	/// now. When the boards match, nothing is drawn.
	/// </summary>
	private void SetHint( BoardSolution _solution, int _hintMove )
	{
		Block newBlockSolution, oldBlockSolution;

		// Stack.ToArray lists from the top, so index 0 is the starting board and index 1 the first
		// move.
		List<Block> changedBlocks = ListUtil.Except( _solution.Moves.ToArray()[_hintMove]._blocks, GameBoard._blocks );
		if( 0 < changedBlocks.Count ) {
			newBlockSolution = changedBlocks[0];
			oldBlockSolution = ListUtil.Except( GameBoard._blocks, _solution.Moves.ToArray()[_hintMove]._blocks )[0];
			SetHintObjArrows( newBlockSolution, oldBlockSolution );
		}
	}

	/// <summary>
	/// A fixed column test, matching the solver's goal of column 5 or more, unlike the overload
	/// below, which asks the board.
	/// </summary>
	public bool IsCleared() {
		return GameBoard._blocks[0].col > 4;
	}

	public bool IsCleared( int _playerCol ) {
		return GameBoard.IsCleared( _playerCol );
	}

    private Animation hintArrowAnim;

    private void SetHintObjArrows(Block _newBlock, Block _oldBlock)
	{
		// The object to move is found by the world position of the old block, not by index.
		List<GameObject> gos = ListUtil.Where( gameObjs, g => g.transform.position == GetBlockPosition(_oldBlock));

		if( 0 < gos.Count ) {
			GameObject go = gos[0];

			// Only one block at a time carries the hint flag.
			foreach( GameObject obj in gameObjs ) {
				obj.GetComponent<BlockMovement>().isthiscurrHintObj = false;
			}

			BlockMovement blockMove = go.GetComponent<BlockMovement>();
			blockMove.isthiscurrHintObj = true;
			SetTransformHintBlock( hintBlock.Get( _newBlock.Length ), _newBlock );

            hintArrowAnim.Stop();
            hintArrowAnim.Play();

            HintArrow.transform.position = blockMove.GetBodyCenterPos();
			// Unparented first, so the rotation and scale below apply in world space; the arrow is
			// then attached to the block so it follows it.
			HintArrow.transform.parent = null;

			// The direction comes from comparing x for horizontal blocks and y for vertical ones.
			if( _newBlock.Orientation == BlockOrientation.Orientation.Horizontal ) {
				if( GetBlockPosition( _newBlock ).x > GetBlockPosition( _oldBlock ).x )
					HintArrow.transform.localRotation = Quaternion.Euler( Vector3.zero );
				else
					HintArrow.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 180.0f );
			} else {
				if( GetBlockPosition( _newBlock ).y > GetBlockPosition( _oldBlock ).y )
					HintArrow.transform.localRotation = Quaternion.Euler( 0.0f, 0.0f, 90.0f );
				else
					HintArrow.transform.localRotation = Quaternion.Euler( 0.0f, 180.0f, 270.0f );
			}

			HintArrow.transform.localScale = Vector3.one;

			AttachHintArrow( go.transform );
		}
	}
	#endregion

	#region on events
	/// <summary>
	/// Counts as hint use for the rating from this point; hintMove 1 is the first move after the
	/// starting board.
	/// </summary>
	private void OnUseHint() {
		GameManager.instance.OpenPopup( PopupType.solve );
		useHint = true;
		Solvingobj.SetActive( true );
		ShowTransObj();
		hintMove = 1;
		StartCoroutine( GetSolution() );

		EventBus.Dispatch<GameEventType>( GameEventType.StartHintMode );
	}

	private void OnPauseHint() {
		HintMode = false;
		hintBlock.HideAll();
		HideArrow();
	}

	/// <summary>
	/// MoveReward gives moves back, clamped at zero by the setter. ShowHint draws the first move of
	/// a supplied solution without touching hintMove.
	/// </summary>
	private void OnGameEvent( GameEventType _e, object _param ) {
		switch( _e ) {
			case GameEventType.MoveReward:
				int rewardMoves = ( int )_param;
				TotalMove -= rewardMoves;
				break;
			case GameEventType.ShowHint:
				BoardSolution solutionHint = ( BoardSolution )_param;
				SetHint( solutionHint, 1 );
				break;
		}
	}

	private void OnGameEvent_NoParam( GameEventType _e ) {
		if( _e == GameEventType.BlockMoveStart ) {
			GameManager.instance.OpenBlock();
		} else if( _e == GameEventType.BlockMoveEnd ) {
			GameManager.instance.CloseBlock();
		} else if( _e == GameEventType.ChangeHintCount ) {
			btnHint.UpdateHintCount();
		} else if( _e == GameEventType.ApplicationResume ) {
			// On resume, the game pauses only when no popup is open and the board is not cleared.
			if( GameManager.instance.GetTopPopupType() == PopupType.none && !IsCleared() ) {
				OpenPausePanel();
			}
		} else if( _e == GameEventType.TryRetry ) {
			// Replay runs only inside the interstitial's callback.
			SingletonMB<HeyzapControl>.instance.ShowInterstitial(() => {
				HideTransObj();
				Replay();
			});
		} else if( _e == GameEventType.TryMoveReward ) {
			PanelMoveReward panel = GameManager.instance.OpenPopup( PopupType.moveReward ) as PanelMoveReward;
			panel.Set( TotalMove );
		} else if( _e == GameEventType.ChangePlayer ) {
			OnChangePlayer();
		} else if( _e == GameEventType.HideHint ) {
			hintBlock.HideAll();
			HideArrow();
		} else if( _e == GameEventType.ShowHintButtonGuide ) {
			hintButtonGuide.SetActive( true );
		} else if( _e == GameEventType.HideHintButtonGuide ) {
			hintButtonGuide.SetActive( false );
		}
	}

    private void OnChangePlayer() {
		// Rebuilds slot 0 with a fresh player object; the board block itself is unchanged.
		InitPlayer( GameManager.instance.GetPlayerBlock(), gameObjs, 0 );
    }
	#endregion

	#region subClass
	/// <summary>
	/// Two reusable ghost objects: one for length-2 blocks and one for every other length. Get
	/// hides both before showing one, so at most one is visible.
	/// </summary>
	public class HintBlock {
		public GameObject hintObj_2;
		public GameObject hintObj_3;
		public HintBlock() {
			hintObj_2 = GameManager.instance.GetHintBlock_2();
			hintObj_3 = GameManager.instance.GetHintBlock_3();
        }

        public GameObject Get( int _length ) {
			hintObj_2.SetActive( false );
			hintObj_3.SetActive( false );
			GameObject go = _length == 2 ? hintObj_2 : hintObj_3;
			go.SetActive( true );
			return go;
		}

		public void HideAll() {
			hintObj_2.SetActive( false );
			hintObj_3.SetActive( false );
		}
	}
	#endregion
}

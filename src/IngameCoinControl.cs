/*
 * Keeps a pool of three coins and places them on the cells of a 6 by 6 grid after a new puzzle is
 * created. The grid is computed once from GameControllerBase's static geometry, so
 * GameControllerBase.Init must run before Init here. On CreatePuzzle all coins are hidden. Only
 * when the GlobalData.CanPutCoin flag is set is the flag consumed and a random number of coins
 * placed, and FinishPuttingCoinStep is dispatched either way. Tapping a coin adds one to the
 * stored total and plays a plus effect.
 */
using System;
using System.Collections.Generic;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;

public class IngameCoinControl : MonoBehaviour {
    private readonly int COIN_PLUS_COUNT = 1;
    private readonly int COIN_MAX = 3;
    private readonly int ROW_COUNT = 6;
    private readonly int COL_COUNT = 6;

    [SerializeField] private GameObject coinPrefab;

    [SerializeField] private List<IngameCoinPlus> coinPlusList;

    private List<IngameCoin> coins;

    private List<Vector2> coinPosList;
    private List<int> coinPosIndexList;

	public void Init() {
        InitCoinInstance();
        InitCoinPosList();
		InitCoinPlusList();

		EventBus.Subscribe<GameEventType>( OnGameEvent );
		EventBus.Subscribe<GameEventType>( OnGameEvent_NoParam );
	}

    public void Clear() {
        for( int i = 0; i < coins.Count; ++i ) {
			coins[i].Hide();
        }
    }

	#region Init

	private void InitCoinInstance() {
        coins = new List<IngameCoin>();

        for( int i = 0; i < COIN_MAX; ++i ) {
            IngameCoin coin = Instantiate( coinPrefab ).GetComponent<IngameCoin>();
            coin.Init( this, OnClickCoin );
            coin.Hide();

            coins.Add( coin );
        }
	}

    private void InitCoinPosList() {
        float boxSize = GameControllerBase.BoxSize * 0.01f;

        Vector2 tl = GameControllerBase.LeftTopPosition;
        // Cell centres: with BoxSize 77 and LeftTopPosition (-2.35, 2.05), the first centre is
        // (-1.965, 1.665). Each column then adds 0.77 to x and each row subtracts 0.77 from y.
        Vector2 br = tl + new Vector2( boxSize, -boxSize );
        Vector2 center = ( tl + br ) / 2.0f;

        coinPosList = new List<Vector2>();
        Vector2 pos = center;
        for( int row = 0; row < ROW_COUNT; ++row ) {
            pos.x = center.x;

            for( int col = 0; col < COL_COUNT; ++col ) {
                // Row-major, so index = row * 6 + col; index 7 is row 1, column 1.
                coinPosList.Add( pos );

                pos.x += boxSize;
            }

            pos.y -= boxSize;
        }

        coinPosIndexList = new List<int>();
        for( int i = 0; i < coinPosList.Count; ++i ) {
            coinPosIndexList.Add( i );
        }
	}

	private void InitCoinPlusList() {
        for( int i = 0; i < coinPlusList.Count; ++i ) {
			coinPlusList[i].Init();
        }
	}
    #endregion

    #region CoinPlus
    private void PlayCoinPlus( IngameCoin _coin ) {
        // Uses the first idle effect; if all are busy no effect plays, but the coin has already
        // been credited.
        int inactiveIndex = coinPlusList.FindIndex( e => !e.IsActing() );

        if( inactiveIndex == -1 ) {
			return;
        }

        coinPlusList[inactiveIndex].Play( _coin.transform, COIN_PLUS_COUNT );
	}
	#endregion

	#region In game Logic
    private void OnClickCoin( IngameCoin _coin ) {
		UserStorage.Coin += COIN_PLUS_COUNT;

		PlayCoinPlus( _coin );
		TapticManager.Selection();
	}
	#endregion

	#region Put coin
	private void PutCoins() {
        if( TutorialBase.IsTutorialStage() ) {
			return;
        }

        // Four weights; the value MathUtil returns is used directly as the coin count. coins[i] is
        // read for every index below that count, so the count must stay within the three pooled
        // coins.
        int[] coinProbability = {
            50, 20, 20, 10
		};

		int putCoinCount = MathUtil.GetRandom( new List<int>(coinProbability), 0 );

        // Each chosen index is removed from a copy, so no two coins share a cell and the full list
        // stays intact for the next stage.
        var posIndexList = new List<int>( coinPosIndexList );
        var posList = new List<Vector2>();
        for( int i = 0; i < putCoinCount; ++i ) {
            int rand = MathUtil.GetRandom( 0, posIndexList.Count );
            posList.Add( coinPosList[posIndexList[rand]] );

            posIndexList.RemoveAt( rand );
        }

        for( int i = 0; i < putCoinCount; ++i ) {
            PutCoin( coins[i], posList[i] );
        }
    }

    private void PutCoin( IngameCoin _coin, Vector3 _pos ) {
        _coin.Show( _pos );
    }
    #endregion

	#region Dispatch Method
	private void OnGameEvent( GameEventType _e, object _param ) {
		switch( _e ) {
            case GameEventType.RequestPutCoin:
                {
                    // The parameter indexes the 36 grid cells; the first pooled coin is always
                    // used, which moves it if it is already shown.
                    int posIndex = ( int )_param;

					PutCoin( coins[0], coinPosList[posIndex] );
				}
                break;
        }
    }

    private void OnGameEvent_NoParam( GameEventType _e ) {
        switch( _e ) {
            case GameEventType.CreatePuzzle:
                Clear();

                if( GlobalData.CanPutCoin ) {
                    GlobalData.CanPutCoin = false;

					PutCoins();
                }

                EventBus.Dispatch( GameEventType.FinishPuttingCoinStep );
                break;
		}
	}
	#endregion
}

/*
 * Holds per-mode settings set in the inspector, turns the current mode's scene objects and
 * background music on, and picks block themes for stages. Init subscribes to game events, builds
 * an empty theme cache for each stage type, then applies the stored stage type; later
 * ChangeStageType events switch modes through the same SetMode path. Every per-mode lookup goes
 * through GetModeInfo, a linear search over modeInfos. Stage themes are picked once per mode and
 * stage ID and then served from the cache.
 */
using System.Collections.Generic;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;
#pragma warning disable 0168 // variable declared but not used.

public class GameModeControl : MonoBehaviour
{
	[System.Serializable]
    class ModeInfo 
    {
		public ModeType				modeType;
        public string               imgNamePlate;
        public string               name;
        public string               bgmName;
        public int                  price;
		public List<GameObject>     objs;

		public UILabel				lblBestMove;
		public UILabel				lblCurMove;

		public List<BlockTheme>		blockThemes;
		public BlockTheme			firstStageBlock						= BlockTheme.none;

		public ObstacleFixedType	obstacleFixed						= ObstacleFixedType.none;
    }

    [SerializeField] List<ModeInfo> modeInfos;

	string								oldBGM;
    string								curBGM;

    /// <summary>
    /// Outer key is a mode's int value and the inner map goes from stage ID to the picked theme;
    /// GetBlockTheme needs Init to have run and the mode to be among those from GetAllStageType, or
    /// the outer indexer throws KeyNotFoundException.
    /// </summary>
    Dictionary<int, Dictionary<int, BlockTheme> > stageThemeInfos;
	ModeType							modeType;


    public void Init()
    {
        EventBus.Subscribe<GameEventType>(OnGameEvent);

        // 모드에 맞는 스테이지 테마 정보 초기화.
        stageThemeInfos = new Dictionary<int, Dictionary<int, BlockTheme>>();

        List<ModeType> modeTypes = EnumUtil.GetAllStageType();
        for(int i=0; i<modeTypes.Count; ++i)
        {
            stageThemeInfos.Add((int)modeTypes[i], new Dictionary<int, BlockTheme>() );
        }

        // Restores the mode saved in user storage, showing its objects and starting its music.
        SetMode((ModeType)(UserStorage.CurStageType));
    }

    public string GetSpriteName_Plate(ModeType _modeType)
    {
        return GetModeInfo(_modeType).imgNamePlate;
    }

    public string GetModeName(ModeType _modeType)
    {
        return Localization.Get( GetModeInfo(_modeType).name );
    }

    public int GetModePrice(ModeType _modeType)
    {
        return GetModeInfo(_modeType).price;
    }

	/// <summary>
	/// Both label getters read the mode last set by SetMode, not a passed-in mode.
	/// </summary>
	public UILabel GetLabel_BestMove()
	{
		return GetModeInfo(modeType).lblBestMove;
	}

	public UILabel GetLabel_CurMove()
	{
		return GetModeInfo(modeType).lblCurMove;
	}

	public ObstacleFixedType GetObstacleFixedType(ModeType _modeType)
	{
		return GetModeInfo(_modeType).obstacleFixed;
	}

	public BlockTheme GetBlockTheme(ModeType _modeType, int _stageID)
	{
        // A repeat request for the same stage returns the earlier pick, so a random theme stays
        // fixed for that stage.
        if( stageThemeInfos[(int)_modeType].ContainsKey(_stageID) )
        {
            return stageThemeInfos[(int)_modeType][_stageID];
        }
        
        BlockTheme result = BlockTheme.none;

		ModeInfo info = GetModeInfo(_modeType);
		// The start stage gets the fixed theme only when one is configured; otherwise it falls
		// through to a random pick like any other stage.
		if( info.firstStageBlock != BlockTheme.none && IsFirstStage(_modeType, _stageID) == true )
		{
			result = info.firstStageBlock;
		}
		else
		{
			int idx = MathUtil.GetRandom(0, info.blockThemes.Count);
			result = info.blockThemes[idx];
		}
        stageThemeInfos[(int)_modeType].Add(_stageID, result);

		return result;
	}

	/// <summary>
	/// Not cached, so each call may return a different theme.
	/// </summary>
	public BlockTheme GetBlockTheme_DailyPuzzle()
	{
		ModeInfo info = GetModeInfo(ModeType.daily);

		int idx = MathUtil.GetRandom(0, info.blockThemes.Count);
		return info.blockThemes[idx];
	}

	public bool IsLevelMode(ModeType _modeType)
	{
		// Counts as a level mode every value from 0 up to ultimate inclusive, so it depends on the
		// enum's declaration order.
		return (0 <= (int)_modeType) && ((int)_modeType <= (int)ModeType.ultimate);
	}

    bool IsFirstStage(ModeType _modeType, int _stageID)
    {
        return (SingletonMB<TablePuzzle>.instance.GetStartStageId(_modeType) == _stageID);
    }

    void SetMode(ModeType _modeType)
    {
        modeType = _modeType;

        // All modes' objects are turned off before the chosen mode's are turned on, so an object
        // listed under several modes ends up active when any of them is chosen.
        for(int i=0; i<modeInfos.Count; ++i)
        {
            for(int j=0; j<modeInfos[i].objs.Count; ++j)
            {
                modeInfos[i].objs[j].SetActive(false);
            }
        }

        ModeInfo modeInfo = GetModeInfo(modeType);
        
        for(int i=0; i<modeInfo.objs.Count; ++i)
        {
            modeInfo.objs[i].SetActive(true);
        }

        SetBGM(_modeType);
    }

    void SetBGM(ModeType _modeType)
    {
        SetBGM( GetModeInfo(_modeType).bgmName );
    }

    void SetBGM(string _bgmName)
    {
        // Passing the track already playing does nothing, so switching between modes that share
        // music does not restart it.
        if( _bgmName == curBGM )
        {
            return;
        }
        else
        {
            oldBGM = curBGM;
            curBGM = _bgmName;
            AudioController.PlayMusic( curBGM );
        }
    }

    ModeInfo GetModeInfo(ModeType _modeType)
    {
        // The first matching entry wins; with no match FindIndex gives -1 and the list indexer
        // throws ArgumentOutOfRangeException.
        int foundIdx = modeInfos.FindIndex( (ModeInfo e) => 
        {
            return e.modeType == _modeType;
        } );

        return modeInfos[foundIdx];
    }

    void OnGameEvent(GameEventType _e, object _param)
    {
        switch( _e )
        {
            case GameEventType.ChangeStageType:
                // The event parameter is unboxed to ModeType here.
                SetMode( (ModeType)_param );
                break;

            case GameEventType.OpenPanel:
            {
                PopupType popupType = (PopupType)_param;
                if( popupType == PopupType.starReward )
                {
                }
            }
            break;

            case GameEventType.ClosePanel:
            {
                PopupType popupType = (PopupType)_param;
                if( popupType == PopupType.starReward )
                {
                }
            }
            break;
        }
    }
}

/*
 * Acts as the single scene-wide entry point that other code reaches through the static instance,
 * forwarding most calls to serialized helper components for scenes, popups, player data, block
 * pooling, purchases, ads and cloud storage. Start runs Init, which wires event handlers and
 * starts every subsystem in a fixed order, and then switches to the title scene. Purchase setup is
 * asynchronous: ad setup waits for the store's product list, so stored no-ads and membership flags
 * are settled before ads start. Clearing a stage runs a chain of popups and checks, each step
 * starting only from the previous step's completion callback. Game events from the event bus keep
 * the banner position, daily counters, back-button scene and purchase retries up to date.
 */
using System;
using UnityEngine;
using Qualetro;
using UnityEngine.Purchasing;
using Qualetro.EventBusSystem;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Only one instance is expected; Awake overwrites the static instance, so a second copy would
/// replace the first as the target of every GameManager.instance call.
/// </summary>
public class GameManager : MonoBehaviour {

	#region Field

	private readonly int AD_REWARD_MINUTE = 3;

	/// <summary>
	/// Build number set on the component; it is compared with the stored BundleVersion to detect a
	/// first run or an upgrade and is then written to storage at the very end of Init.
	/// </summary>
	[SerializeField]
	private int bundleVersion;
	[SerializeField]
	private SceneChanger sceneChanger;
	[SerializeField]
	private PopupControl popupControl;
	[SerializeField]
	private PlayerInfos playerInfos;
	[SerializeField]
	private BlockThemeInfos blockThemeInfos;
	[SerializeField]
	private PlayerGetChecker playerGetChecker;
	[SerializeField]
	private GameBlockPool gameBlockPool;
	[SerializeField]
	private IAPControl iapControl;
	[SerializeField]
	private AdsPlayControl adsPlayControl;
	[SerializeField]
	private CrossPromotePlayControl crossPromotePlayControl;
	[SerializeField]
	private GameControllerBase gameController;
	[SerializeField]
	private DailyPuzzleController dailyPuzzleController;
	[SerializeField]
	private ReviewControl reviewControl;
	/// <summary>
	/// Star thresholds by level: entry i is the total star count needed to open ModeType value i +
	/// 1.
	/// </summary>
	[SerializeField]
	private List<int> starCountForLevelup;
	[SerializeField]
	private GameStorage gameStorage;
	[SerializeField]
	private DailyPuzzleChecker dailyPuzzleChecker;
	[SerializeField]
	private BannerCheck bannerCheck;
	[SerializeField]
	private IngameCoinControl coinControl;
	[SerializeField]
	private GameModeControl gameModeControl;
	[SerializeField]
	private BankOpener bankOpener;
	[SerializeField]
	private IapInitializer iapInitializer;
	private Action<bool> onInterstitialComplete;
	/// <summary>
	/// Added as a component near the end of Init, so ChangeScene handling checks it for null before
	/// use.
	/// </summary>
	private BackButtonControl backButtonControl;

	#endregion

	#region Propert
	public GameManager() {
	}

	/// <summary>
	/// Assigned in Awake, so it can be read from other components' Start but not reliably from
	/// their Awake.
	/// </summary>
	public static GameManager instance {
		get;
		private set;
	}
	#endregion

	#region Public Method

	public void ChangeTo(SceneType _type) {
		sceneChanger.ChangeTo(_type);
	}

	public void ChangeToPrev() {
		sceneChanger.ChangeToPrev();
	}

	public void ChangeToSelectStage(ModeType _stageType) {
		sceneChanger.ChangeToSelectStage(_stageType);
	}

	public void ChangeToGame(int _stageID) {
		sceneChanger.ChangeToGame(_stageID);
	}

	public void ChangeToDailyPuzzle() {
		sceneChanger.ChangeToDailyPuzzle();
	}

	/// <summary>
	/// Supplies an empty close callback so callers that don't care about closing can use a
	/// one-argument form.
	/// </summary>
	public PopupBase OpenPopup(PopupType _type) {
		return this.popupControl.Open(_type, delegate() {
		});
	}

	public PopupBase OpenPopup(PopupType _type, Action _onClose) {
        return popupControl.Open(_type, _onClose);
	}

	public PopupType GetTopPopupType() {
		return this.popupControl.GetTopPopupType();
	}

	public PopupBase GetOpeningPopup(PopupType _type) {
		return this.popupControl.GetOpeningPopup(_type);
	}

	public bool IsScreenBlocked() {
		return this.popupControl.IsBlocked();
	}

	public bool IsPopupOpening() {
		return this.popupControl.IsPopupOpening();
	}

	public void ClosePopupWithoutTween(PopupType _type) {
		this.popupControl.Close(_type, false);
	}

	public void ClosePopup(PopupType _type) {
		this.popupControl.Close(_type, true);
	}

	public void OpenBlock() {
		this.popupControl.OpenBlock();
	}

	public void CloseBlock() {
		this.popupControl.CloseBlock();
	}

	public void OpenLoading() {
		this.popupControl.OpenLoading();
	}

	public void CloseLoading() {
		this.popupControl.CloseLoading();
	}

	public void OpenLoading_DataSave() {
		this.popupControl.OpenLoading_Save();
	}

	public void CloseLoading_DataSave() {
		this.popupControl.CloseLoading_Save();
	}

	public void OpenLoading_DataLoad() {
		this.popupControl.OpenLoading_Load();
	}

	public void CloseLoading_DataLoad() {
		this.popupControl.CloseLoading_Load();
	}

	public void OpenNotice(string _msg) {
		// Goes through the static instance and casts with as; if the opened notice popup is not a
		// PanelNotice the result is null and Set is not reached safely, so the notice popup prefab
		// must derive from PanelNotice.
		PanelNotice panelNotice = (GameManager.instance.OpenPopup(PopupType.notice) as PanelNotice);
		panelNotice.Set(_msg);
	}

	public Texture GetPlayerTexture(int _id) {
		return this.playerInfos.GetPlayerTexture(_id);
	}

	public string GetSpriteName_Plate(ModeType _modeType) {
		return this.gameModeControl.GetSpriteName_Plate(_modeType);
	}

	public bool IsLevelMode(ModeType _modeType) {
		return this.gameModeControl.IsLevelMode(_modeType);
	}

	public string GetPlayerOpenEyeSpriteName(int _id) {
		return this.playerInfos.GetPlayerOpenEyeSpriteName(_id);
	}

	public string GetPlayerCloseEyeSpriteName(int _id) {
		return this.playerInfos.GetPlayerCloseEyeSpriteName(_id);
	}

	public Sprite GetPlayerSprite(int _id) {
		return this.playerInfos.GetPlayerSprite(_id);
	}

    public GameObject GetPlayerPrefab(int _id) {
        return this.playerInfos.GetPlayerPrefab(_id);
	}

	public List<int> GetPlayerIdListForSelectOrder() {
		return this.playerInfos.GetPlayerIdListForSelectOrder();
	}

	public bool HasPlayer(int _id) {
		return this.playerInfos.HasPlayer(_id);
	}

	public List<int> GetRewardPlayerIdList() {
		return this.playerInfos.GetRewardPlayerIdList();
	}

	public string GetPlayerRewardCondition(int _playerID) {
		return this.playerInfos.GetCondition(_playerID);
	}

	public string GetModeName(ModeType _modeType) {
		return this.gameModeControl.GetModeName(_modeType);
	}

	/// <summary>
	/// Level values start at 1 in this mapping, so level value 2 reads entry 1; a level below 1 or
	/// past the list length throws ArgumentOutOfRangeException.
	/// </summary>
	public int GetNeededStarCountForLevelOpen(ModeType _level) {
		int index = (int)_level - 1;
		return this.starCountForLevelup[index];
	}

	/// <summary>
	/// Unlocks every level whose star threshold is met and that is above the stored open level,
	/// then shows a single level-up popup; _onEnd runs either at once or when that popup closes, so
	/// callers can chain the next step on it.
	/// </summary>
	public void HandleLevelOpen(Action _onEnd) {
		int openLevel = UserStorage.OpenLevel;
		// Returns early once the open level has reached the last level index, so no thresholds are
		// scanned.
		if (EnumUtil.GetLevelCount() - 1 <= openLevel) {
			_onEnd();
			return;
		}
		int totalStar = UserStorage.TotalStar;
		List<ModeType> openedLevels = new List<ModeType>();
		// Example with thresholds [10, 30, 60], 35 total stars and open level 1: entry 0 maps to
		// level 1, which is not above 1 and is skipped; entry 1 maps to level 2 and is unlocked;
		// entry 2 needs 60 stars and fails.
		for (int i = 0; i < this.starCountForLevelup.Count; i++) {
			if (this.starCountForLevelup[i] <= totalStar) {
				ModeType modeType = (ModeType)(i + 1);
				if (openLevel < (int)modeType) {
					SingletonMB<TableStage>.instance.UnlockLevel(modeType);
					openedLevels.Add(modeType);
				}
			}
		}
		if (0 != openedLevels.Count) {
			PanelLevelup panelLevelup = (OpenPopup(PopupType.levelUp, delegate {
				_onEnd();
			}) as PanelLevelup);
			// When several levels open at once, the popup shows only the last one added, which is
			// the highest because the loop runs in ascending order.
			panelLevelup.Set(openedLevels[openedLevels.Count - 1]);
		} else {
			_onEnd();
		}
	}

	public void OpenPanel_NewPlayer(Action<int> _onEnd) {
		LogWrapper.Log("[dev] - GameManager.OpenPanel_NewPlayer()");
        playerGetChecker.OpenPanel_NewPlayer(_onEnd);
	}

	/// <summary>
	/// Shows the bank popup only while a reward is waiting, in the close mode that takes no action,
	/// and continues with _onEnd when it closes.
	/// </summary>
	public void HandleBankRewardToReceive(Action _onEnd) {
		if (!UserStorage.BankRewardToReceive) {
			_onEnd();
			return;
		}
		PanelBank panelBank = (OpenPopup(PopupType.bank, delegate {
			_onEnd();
		}) as PanelBank);
		panelBank.SetCloseMode(PanelBank.CloseMode.noAct);
	}

	public void HandleReview(int _rewardCount) {
		reviewControl.HandleReview(_rewardCount, delegate {
		});
	}

	public float GetPlayerRewardProcessRate(int _playerID) {
		return this.playerInfos.GetPlayerRewardProcessRate(_playerID);
	}

	public PlayerGetType GetPlayerGetType(int _playerID) {
		return this.playerInfos.GetPlayerGetType(_playerID);
	}

    /// <summary>
    /// Gives a plate sprite name only for players earned by clearing stages in a mode; every other
    /// kind of player yields an empty string.
    /// </summary>
    public string GetPlayerGetMarkName(int _playerID) {
        string markName = string.Empty;
		if (GetPlayerGetType(_playerID) == PlayerGetType.modeStageClear) {
			ModeType mode = this.playerInfos.GetPlayerGetType_Mode(_playerID);
			markName = gameModeControl.GetSpriteName_Plate(mode);
		}
		return markName;
	}

	public List<int> GetBuyablePlayerIdList() {
		return this.playerInfos.GetBuyablePlayerIdList();
	}

	public List<int> GetSubscriptionPlayerIdList() {
		return this.playerInfos.GetSubscriptionPlayerIdList();
	}

	public int GetPlayerGetValue(int _playerID) {
		return this.playerInfos.GetPlayerGetValue(_playerID);
	}

	/// <summary>
	/// Progress toward earning a player: for mode-stage-clear players it is the number of cleared
	/// stages in that player's mode, otherwise the stored game-event counter for the player's get
	/// type.
	/// </summary>
	public int GetPlayerCurGetValue(int _playerID) {
		PlayerGetType playerGetType = this.playerInfos.GetPlayerGetType(_playerID);
		if (playerGetType == PlayerGetType.modeStageClear) {
			return SingletonMB<TableStage>.instance.GetClearStageNum(this.playerInfos.GetPlayerGetType_Mode(_playerID));
		}
		return UserStorage.GetGameEventValue(playerGetType);
	}

	public int GetThemePrice(ModeType _stageType) {
		return this.gameModeControl.GetModePrice(_stageType);
	}

	public GameObject GetBlockPrefab(BlockTheme _blockTheme, BlockOrientation.Orientation _orientation, BlockType _blockType, int _length) {
		return this.blockThemeInfos.GetBlockPrefab(_blockTheme, _orientation, _blockType, _length);
	}

	/// <summary>
	/// When CurPlayer holds -1 and more than one player is owned, the pool refreshes its player
	/// block before it is handed out.
	/// </summary>
	public GameObject GetPlayerBlock() {
		if (UserStorage.CurPlayer == -1 && 1 < UserStorage.GetMyPlayerCount()) {
			gameBlockPool.UpdatePlayer();
		}
		return this.gameBlockPool.GetPlayerBlock();
	}

	public GameObject GetHintBlock_2() {
		return this.gameBlockPool.GetHintBlock_2();
	}

	public GameObject GetHintBlock_3() {
		return this.gameBlockPool.GetHintBlock_3();
	}

	/// <summary>
	/// Fixed obstacles are chosen by the mode's obstacle type and ignore orientation and length;
	/// every other block comes from the pool by orientation, type and length.
	/// </summary>
	public GameObject GetBlock(ModeType _modeType, BlockOrientation.Orientation _orientation, BlockType _blockType, int _length) {
		if (_blockType == BlockType.obstacleFixed) {
			return this.gameBlockPool.GetObstacleFixedBlock(this.GetObstacleFixedType(_modeType));
		}
		return this.gameBlockPool.GetBlock(_orientation, _blockType, _length);
	}

	public Qualetro.ObstacleFixedType GetObstacleFixedType(ModeType _modeType) {
		return this.gameModeControl.GetObstacleFixedType(_modeType);
	}

	public void ClearBlocks() {
		this.gameBlockPool.Clear();
	}

	/// <summary>
	/// Detaches the hint arrow and refreshes the pooled player block before dispatching
	/// ChangePlayer, so listeners see the pool already updated.
	/// </summary>
	public void OnChangePlayer() {
		gameController.DetachHintArrow();
		gameBlockPool.UpdatePlayer();
		EventBus.Dispatch<GameEventType>(GameEventType.ChangePlayer);
	}

	public void Purchase(String _id, Action<String> _onSuccess) {
		iapControl.Purchase(_id, _onSuccess);
	}

	public void RestorePurchases() {
		iapControl.RestorePurchases();
	}

	public string GetProductLocalizedPrice(string _id) {
		return iapControl.GetLocalizedPrice(_id);
	}

	public void ShowBanner() {
		SingletonMB<HeyzapControl>.instance.ShowBanner();
	}

	public void HideBanner() {
		SingletonMB<HeyzapControl>.instance.HideBanner();
	}

	public SceneType GetCurSceneType() {
		return sceneChanger.GetCurSceneType();
	}

	public void TurnDailyPuzzle(bool _on) {
		if (_on) {
			dailyPuzzleChecker.TurnOn();
            return;
		}
		dailyPuzzleChecker.TurnOff();
	}

	/// <summary>
	/// Only the five level modes map to a localization key; any other mode passes the key unchanged
	/// to Localization.Get.
	/// </summary>
	public string GetLevelString(ModeType _level) {
		string key = string.Empty;
		switch (_level) {
		case ModeType.beginner: {
			key = "PS_UI_0011";
			break;
		}
		case ModeType.advanced: {
			key = "PS_UI_0012";
			break;
		}
		case ModeType.master: {
			key = "PS_UI_0013";
			break;
		}
		case ModeType.super: {
			key = "PS_UI_0014";
			break;
		}
		case ModeType.ultimate: {
			key = "PS_UI_0015";
			break;
		}
		}
		return Localization.Get(key, true);
	}

	/// <summary>
	/// The daily puzzle scene uses its own controller; every other scene uses the regular game
	/// controller.
	/// </summary>
	public void OpenPausePanel() {
		GameControllerBase controller = gameController;
		if (sceneChanger.GetCurSceneType() == SceneType.DailyPuzzle) {
			controller = dailyPuzzleController;
		}
		controller.OpenPausePanel();
	}

	/// <summary>
	/// Post-clear sequence, each step started from the previous one's callback: level unlocks,
	/// new-player panel, stage reward animation, review prompt using the reward count from the
	/// new-player panel, notifications, subscription offer, clear popup, result UI, and finally the
	/// bank opener with the clear result.
	/// </summary>
	public void HandleClearStage(GameClearResult _gameResult) {
		HandleLevelOpen(() => {
			OpenPanel_NewPlayer((int _rewardCount) => {
            	gameController.HandleRewardStageClearAct(() => {
                    reviewControl.HandleReview(_rewardCount, () => {
                        SingletonMB<NotificationControl>.instance.HandleNotification(delegate {
                            OpenPanel_Subscription(delegate {
                                gameController.OpenClearPopup(delegate {
                                    gameController.SetResultUI();
		                    		bankOpener.Open(_gameResult, delegate {
                                    });
                                });
                            });
						});
                    });
                });
            });
		});
	}

	/// <summary>
	/// Offers the subscription popup only to non-members, only when no interstitial can play, and
	/// only once the TimeUtil.Diff between now and the stored last-open date reaches 3600; every
	/// skipped case calls _onClose at once so the clear chain keeps going.
	/// </summary>
	void OpenPanel_Subscription(Action _onClose) {
		if (UserStorage.IsMembership) {
			_onClose();
			return;
		}
		if (adsPlayControl.CanInterstitialPlay()) {
			_onClose();
			return;
		}
		DateTime lastOpenDate = Convert.ToDateTime(UserStorage.SubsPopupOpenDate);
		if (TimeUtil.Diff(TimeUtil.Now, lastOpenDate) < 3600f) {
			_onClose();
			return;
		}
		OpenPopup(PopupType.subscription, delegate {
			_onClose();
		});
	}

	/// <summary>
	/// Shorter chain than HandleClearStage: no level unlocks, review, notifications, subscription
	/// offer or bank step.
	/// </summary>
	public void HandleClearDailyPuzzle() {
		OpenPanel_NewPlayer((int _rewardCount) => {
			dailyPuzzleController.HandleRewardStageClearAct(() => {
			dailyPuzzleController.OpenClearPopup(() => {
					dailyPuzzleController.SetResultUI();
                });
            });
		});
	}

	public bool IsCrossPromotionShowing() {
		return crossPromotePlayControl.IsCrossPromotionShowing();
	}

	public void ShowCrossPromotion(Vector2 _pos) {
        crossPromotePlayControl.ShowCrossPromotion(_pos);
	}

	public void HandleCrossPromotion(Vector2 _pos) {
		crossPromotePlayControl.HandleCrossPromotion(_pos);
	}

	public void HideCrossPromotion() {
        crossPromotePlayControl.HideCrossPromotion();
	}

	public void PauseCrossPromotion() {
        crossPromotePlayControl.Pause();
	}

	public void ResumeCrossPromotion() {
        crossPromotePlayControl.Resume();
	}

	public int GetHintCountForUseInCurrentStage() {
		return 1;
	}

	/// <summary>
	/// The very first coin reward is fixed at 25 and sets a stored flag, so later coin rewards are
	/// random.
	/// </summary>
	public int GetRewardNumRandomly(PuzzleRewardType _rewardType) {
		if (_rewardType == PuzzleRewardType.Coin) {
			if (!UserStorage.AdCoinFirst) {
				UserStorage.AdCoinFirst = true;
				return 25;
			}
		}
		var minValue = 0;
		var probabilities = new List<int>();
		// Hint weights 60, 30 and 10 give 1, 2 or 3 hints with those percentages out of a
		// 100-entry pool.
		if (_rewardType == PuzzleRewardType.Hint) {
			minValue = 1;
			probabilities.AddRange(new int[] {
				60,
				30,
				10
			});
		} else {
			// Coin weights also sum to 100 and cover values 15 to 25; for example entries 4 and 5
			// carry weight 19, so 19 and 20 coins each come up 19 times in 100.
			minValue = 15;
			probabilities.AddRange(new int[] {
				3,
				5,
				9,
				14,
				19,
				19,
				14,
				8,
				4,
				3,
				2
			});
		}
		// Each value is added to the pool as many times as its weight, so a uniform pick over the
		// pool follows the weights; the index from MathUtil.GetRandom must stay below pool.Count.
		List<int> pool = new List<int>();
		for (int i = 0; i < probabilities.Count; i++) {
			for (int j = 0; j < probabilities[i]; j++) {
				pool.Add(i + minValue);
			}
		}
		int index = MathUtil.GetRandom(0, pool.Count);
		return pool[index];
	}

	public BlockTheme GetBlockTheme(ModeType _modeType, int _stageID) {
		return gameModeControl.GetBlockTheme(_modeType, _stageID);
	}

	public BlockTheme GetBlockTheme_DailyPuzzle() {
		return gameModeControl.GetBlockTheme_DailyPuzzle();
	}

	public List<int> GetAllPlayerID() {
		return this.playerInfos.GetAllPlayerID();
	}

	/// <summary>
	/// Saving and loading to the cloud are both skipped, with a notice shown, unless CanUseCloud
	/// passes.
	/// </summary>
	public void SaveData() {
        if (CanUseCloud()) {
            gameStorage.Save();
        }
	}

	public void LoadData() {
		if (CanUseCloud()) {
            gameStorage.Load();
        }
	}

	public bool IsSavedDataInCloud() {
		return gameStorage.IsMyPlayersInCloud();
	}

	public void HandleInterstitial(Action _onEnd) {
		adsPlayControl.HandleInterstitial(delegate {
			_onEnd();
		});
	}

	/// <summary>
	/// Checks the network first and sign-in second; each failure opens its own localized notice and
	/// returns false, so callers only decide whether to go on.
	/// </summary>
	private bool CanUseCloud() {
		if (Application.internetReachability == NetworkReachability.NotReachable) {
			OpenNotice(Localization.Get("PS_UI_0087", true));
			return false;
		}
		if (!SingletonMB<SocialControl>.instance.IsAuthenticated()) {
			OpenNotice(Localization.Get("PS_UI_0086", true));
			return false;
		}
		return true;
	}

	public void ClearCoins() {
		coinControl.Clear();
	}

	public UILabel GetLabel_CurMove() {
		return gameModeControl.GetLabel_CurMove();
	}

	public UILabel GetLabel_BestMove() {
		return gameModeControl.GetLabel_BestMove();
	}

	public bool IsIapInitialized() {
		return iapControl.IsInitialized();
	}

	/// <summary>
	/// Purchases need both a reachable network and a finished IAP setup; when either is missing,
	/// OnGameEvent retries setup as the shop popups open.
	/// </summary>
	public bool CanPurchase() {
		return Application.internetReachability != NetworkReachability.NotReachable && instance.IsIapInitialized();
	}

	/// <summary>
	/// Registers 16 products (one non-consumable no-ads item, twelve consumables and three
	/// subscriptions), each with a shared id plus separate Google and Apple store ids; _retry is
	/// passed through unchanged to the initializer.
	/// </summary>
	void InitIAP(bool _retry) {
		List<IAPControl.ProductRequestInfo> pia = new List<IAPControl.ProductRequestInfo>();
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.NonConsumable, Constants.PID_NO_ADS, Constants.PID_NO_ADS_GOOGLE, Constants.PID_NO_ADS_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_CASH_001, Constants.PID_CASH_001_GOOGLE, Constants.PID_CASH_001_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_CASH_002, Constants.PID_CASH_002_GOOGLE, Constants.PID_CASH_002_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_CASH_003, Constants.PID_CASH_003_GOOGLE, Constants.PID_CASH_003_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_CASH_004, Constants.PID_CASH_004_GOOGLE, Constants.PID_CASH_004_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_CASH_005, Constants.PID_CASH_005_GOOGLE, Constants.PID_CASH_005_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_CASH_006, Constants.PID_CASH_006_GOOGLE, Constants.PID_CASH_006_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_COIN_001, Constants.PID_COIN_001_GOOGLE, Constants.PID_COIN_001_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_COIN_002, Constants.PID_COIN_002_GOOGLE, Constants.PID_COIN_002_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_COIN_003, Constants.PID_COIN_003_GOOGLE, Constants.PID_COIN_003_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_COIN_004, Constants.PID_COIN_004_GOOGLE, Constants.PID_COIN_004_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_COIN_005, Constants.PID_COIN_005_GOOGLE, Constants.PID_COIN_005_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Consumable, Constants.PID_COIN_006, Constants.PID_COIN_006_GOOGLE, Constants.PID_COIN_006_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Subscription, Constants.PID_SUBS_W_1, Constants.PID_SUBS_W_1_GOOGLE, Constants.PID_SUBS_W_1_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Subscription, Constants.PID_SUBS_M_1, Constants.PID_SUBS_M_1_GOOGLE, Constants.PID_SUBS_M_1_APPLE));
		pia.Add(IAPControl.CreateProductRequestInfo(ProductType.Subscription, Constants.PID_SUBS_Y_1, Constants.PID_SUBS_Y_1_GOOGLE, Constants.PID_SUBS_Y_1_APPLE));
		// The store's product list goes to OnInitializedIAPControl, each completed purchase to
		// OnProcessPurchase and restore results to OnRestorePurchase.
		iapInitializer.StartIapInitializer(iapControl, pia, new Action<List<Product>>(this.OnInitializedIAPControl), new Action<Product>(this.OnProcessPurchase), new Action<bool>(this.OnRestorePurchase), _retry);
	}

	/// <summary>
	/// Sets the static instance before any Start runs, so Init and other components can use
	/// GameManager.instance.
	/// </summary>
	private void Awake() {
		GameManager.instance = this;
	}

	/// <summary>
	/// Init must finish before the first scene change, since scene and popup components are set up
	/// inside it.
	/// </summary>
	private void Start() {
		Init();
        ChangeTo(SceneType.title);
	}

	/// <summary>
	/// Coming back from the background tells the game, so a running puzzle opens its pause popup.
	/// </summary>
	private void OnApplicationPause(bool _pause) {
		if (!_pause) {
			EventBus.Dispatch(GameEventType.ApplicationResume);
		}
	}

	/// <summary>
	/// Order matters here: the puzzle table and CheckNewModes read the stored bundle version before
	/// InitBundleVersion overwrites it last, and the block pool uses the theme set just above it.
	/// </summary>
	private void Init() {
        // Two subscriptions on the same event type: one gets events without a parameter and one
        // gets events that carry a parameter.
        EventBus.Subscribe<GameEventType>(new Action<GameEventType>(this.OnGameEvent_NoParam));
		EventBus.Subscribe<GameEventType>(new Action<GameEventType, object>(this.OnGameEvent));
		StartCoroutine(CheckDateSynchronized());
		InitAttendance();
		InitIAP(false);
		InitLanguage();
		GlobalData.BlockTheme = BlockTheme.theme_001;
		InitPuzzleTable();
		SingletonMB<TableStage>.instance.Set();
		UserStorage.Init();
		this.popupControl.Init();
		this.playerInfos.Init();
		this.blockThemeInfos.Init();
		this.gameBlockPool.Init(GlobalData.BlockTheme);
		this.crossPromotePlayControl.Init();
		this.sceneChanger.Init();
		SingletonMB<AchievementControl>.instance.Init();
		SingletonMB<FlurryControl>.instance.Init();
		SingletonMB<AppsFlyerControl>.instance.Init();
		SingletonMB<HeyzapControl>.instance.Init();
		G.InitUnitySetting();
		G.SetupFonts(UserStorage.Language);
		InitDailyPuzzle();
		this.bannerCheck.Init();
		SingletonMB<NotificationControl>.instance.Init();
		this.coinControl.Init();
		this.gameModeControl.Init();
		InitSound();
        LoginCheckSocial();
        InitBackButtonControl();
		CheckNewModes();
		InitBundleVersion();
	}

	/// <summary>
	/// Assigning each stored value to itself runs the property setter with the current value;
	/// ResumeSound repeats this after MuteAllSound has set the category volumes to zero.
	/// </summary>
	private void InitSound() {
		UserStorage.Bgm = UserStorage.Bgm;
		UserStorage.SFX = UserStorage.SFX;
	}

	/// <summary>
	/// Runs only from the product-list callback, once NoAds is known; for non-no-ads users ads
	/// start and the banner is shown 30 seconds later.
	/// </summary>
	private void InitAds() {
		if (!UserStorage.NoAds) {
            adsPlayControl.Init();
            StartCoroutine(DoAfterDelay(30f, () => {
                this.ShowBanner();
            }));
		}
        // Loading, mute and resume callbacks are registered even when ads are off, so every ad
        // shown through that control covers the screen while it loads and mutes sound while it
        // plays.
        SingletonMB<HeyzapControl>.instance.SetCallback_TryShowingAD(() => {
			OpenLoading();
        });
        SingletonMB<HeyzapControl>.instance.SetCallback_ShowingAD(() => {
			MuteAllSound();
			CloseLoading();
		});
        SingletonMB<HeyzapControl>.instance.SetCallback_HandleADEnd(new Action(() => {
			Debug.Log("[dev] SetCallback_HandleADEnd");
			ResumeSound();
		}));
	}

	void InitLanguage() {
		UserStorage.Language = UserStorage.Language;
	}

	void InitPuzzleTable() {
		// The puzzle table is asked to update whenever the stored build number differs from this
		// build's, which includes a first run where nothing was stored yet.
		bool update = !(this.bundleVersion == UserStorage.BundleVersion);
		SingletonMB<TablePuzzle>.instance.Init("puzzles.db", update);
	}

	void InitDailyPuzzle() {
		dailyPuzzleChecker.Init();
	}

	void InitBackButtonControl() {
		backButtonControl = base.gameObject.AddComponent<BackButtonControl>();
	}

	/// <summary>
	/// Runs before InitBundleVersion so the stored value still holds the previous build; when the
	/// versions match, or an old-mode list already exists, nothing changes.
	/// </summary>
	void CheckNewModes() {
		// A stored version of 0 marks a first run, and every current stage type is recorded as
		// already known.
		if (UserStorage.BundleVersion == 0) { //first time
			UserStorage.OldModes = EnumUtil.ConvertToNumberArray(EnumUtil.GetAllStageType());
			return;
		}

		// On an upgrade from a build that stored no old-mode list, a fixed set is recorded
		// instead: all level modes, the listed city and holiday modes, and hard modes 1001 to
		// 1009.
		if (UserStorage.BundleVersion != this.bundleVersion) {
			if (UserStorage.OldModes.Length == 0) {
				List<ModeType> oldModes = new List<ModeType> {
					ModeType.paris,
					ModeType.seoul,
					ModeType.newYork,
					ModeType.beijing,
					ModeType.munich,
					ModeType.halloween,
					ModeType.bangkok,
					ModeType.christmas,
					ModeType.rio
				};

				List<ModeType> hardModes = new List<ModeType>();
				// The inclusive loop relies on the hard mode enum values being consecutive.
				for (int i = (int)ModeType.hard_001; i <= (int)ModeType.hard_009; i++) {
					hardModes.Add((ModeType)i);
				}

				List<ModeType> modeTypes = new List<ModeType>();
				modeTypes.AddRange(EnumUtil.GetAllLevelType());
				modeTypes.AddRange(oldModes);
				modeTypes.AddRange(hardModes);

				UserStorage.OldModes = EnumUtil.ConvertToNumberArray(modeTypes);

				return;
			}
    	}
	}

	void InitBundleVersion() {
		UserStorage.BundleVersion = bundleVersion;
	}

	/// <summary>
	/// Membership is taken from any subscription with a receipt; NoAds is set from the no-ads
	/// receipt or membership and otherwise cleared, so stored values follow the store each launch
	/// before ads start.
	/// </summary>
	private void OnInitializedIAPControl(List<Product> _products) {
		UserStorage.IsMembership = HasSubscriptionItem(_products);
		if (HasNoAds(_products) || UserStorage.IsMembership) {
			UserStorage.NoAds = true;
		} else {
			UserStorage.NoAds = false;
		}
		InitAds();
	}

	bool HasNoAds(List<Product> _products) {
		// FindIndex returns -1 when no product has both the matching id and a receipt.
		if (-1 == _products.FindIndex((Product e) => e.definition.id == Constants.PID_NO_ADS && e.hasReceipt)) {
			return false;
		}
		return true;
	}

	bool HasSubscriptionItem(List<Product> _products) {
		if (-1 == _products.FindIndex((Product e) => e.definition.type == ProductType.Subscription && e.hasReceipt)) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Only the no-ads item and the three subscriptions change state here; a subscription without a
	/// receipt clears membership but leaves NoAds as it was.
	/// </summary>
	private void OnProcessPurchase(Product _product) {
		string productId = _product.definition.id;
		if (string.Equals(productId, Constants.PID_NO_ADS)) {
			UserStorage.NoAds = true;
			HideBanner();
		} else if (string.Equals(productId, Constants.PID_SUBS_W_1) || string.Equals(productId, Constants.PID_SUBS_M_1) || string.Equals(productId, Constants.PID_SUBS_Y_1)) {
			UserStorage.IsMembership = _product.hasReceipt;
			if (UserStorage.IsMembership) {
				UserStorage.NoAds = true;
				HideBanner();
			}
		}
	}

	/// <summary>
	/// A failed restore opens nothing.
	/// </summary>
	private void OnRestorePurchase(bool _result) {
		if (_result) {
			this.OpenPopup(PopupType.RestoreDone);
		}
	}

	public void LoginSocial(Action<bool> _onResult) {
		SingletonMB<SocialControl>.instance.Login(delegate(bool success) {
			_onResult(success);
		});
	}

	/// <summary>
	/// Requires a GameServiceMgr on the same GameObject; the registered login handlers are empty,
	/// and cloud storage is set up only after a successful sign-in check.
	/// </summary>
	private void LoginCheckSocial() {
		GameServiceMgr gsm = base.GetComponent<GameServiceMgr>();
		SingletonMB<SocialControl>.instance.Init(gsm);
		SingletonMB<SocialControl>.instance.RegisterLoginHandle(delegate {
		}, delegate(bool success) {
		});
		SingletonMB<SocialControl>.instance.Check(delegate(bool _success) {
			if (_success) {
				SingletonMB<CloudControl>.instance.Init(delegate(bool _init) {
				});
			}
		});
	}

	public bool IsSocialLoggedIn()
    {
        return SingletonMB<SocialControl>.instance.IsAuthenticated();
    }

	public void LogoutSocial(Action<bool> _onEnd) {
		SingletonMB<SocialControl>.instance.Logout(_onEnd);
	}

	/// <summary>
	/// Sets category volumes to zero without changing stored settings, so ResumeSound can restore
	/// them from storage.
	/// </summary>
	public void MuteAllSound() {
		AudioController.GetCategory("BGM").Volume = 0f;
		AudioController.GetCategory("SFX").Volume = 0f;
	}

	public void ResumeSound() {
		UserStorage.Bgm = UserStorage.Bgm;
		UserStorage.SFX = UserStorage.SFX;
	}

    public void PauseBgm(float _fadeOutDuration) {
        AudioController.PauseCategory("BGM", _fadeOutDuration);
    }

	public void UnpauseBgm(float _fadeInDuration) {
        AudioController.UnpauseCategory("BGM", _fadeInDuration);
    }

	public void PlaySound(string _soundID) {
		AudioController.Play(_soundID);
	}

	public void StopSound(string _soundID) {
		AudioController.Stop(_soundID);
	}

	/// <summary>
	/// Only takes effect if network time is already synchronized when Init runs and this is the
	/// first attendance; it then sets attendance once and clears the first-attendance flag.
	/// </summary>
	void InitAttendance() {
		if (SingletonMB<NtpDateTime>.instance.DateSynchronized && UserStorage.FirstAttendance) {
			UserStorage.FirstAttendance = false;
			UserStorage.Attendance = true;
		}
	}

	void OnInterstitialComplete(bool _success) {
		onInterstitialComplete(_success);
	}

	/// <summary>
	/// Waits on scaled game time with WaitForSeconds and then runs the action once; it depends on
	/// this component staying active.
	/// </summary>
	private IEnumerator DoAfterDelay(float _delay, Action _do) {
		yield return new WaitForSeconds(_delay);
		_do();
		yield break;
	}

	/// <summary>
	/// Polls every 0.1 s until network time is synchronized. It then starts the next-day checker
	/// once, which compares the stored run date with today, records the run year and day, and the
	/// coroutine ends.
	/// </summary>
	IEnumerator CheckDateSynchronized() {
		while (true) {
			if (SingletonMB<NtpDateTime>.instance.DateSynchronized) {
				SingletonMB<NextDayChecker>.instance.Init();
				UserStorage.RunTimeYear = TimeUtil.Now.Year;
				UserStorage.RunTimeDay = TimeUtil.Now.DayOfYear;
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
        yield break;
    }

	/// <summary>
	/// Scene changes and banner loads both move the banner; NextDay marks attendance, adds a play
	/// day and stores the new year and day, the same fields CheckDateSynchronized sets at start.
	/// </summary>
	void OnGameEvent_NoParam(GameEventType _e) {
		if (_e == GameEventType.ChangeScene || _e == GameEventType.BannerLoaded) {
			LogWrapper.Log(string.Format("[dev] Event: {0}", _e));
			bannerCheck.UpdateBannerPosition();
            return;
        }

		if (_e == GameEventType.NextDay) {
				UserStorage.Attendance = true;
				UserStorage.PlayDays++;
				UserStorage.RunTimeYear = TimeUtil.Now.Year;
				UserStorage.RunTimeDay = TimeUtil.Now.DayOfYear;
			return;
		}
	}

	/// <summary>
	/// _param must be a boxed SceneType for ChangeScene and a boxed PopupType for panel events, or
	/// the casts throw InvalidCastException.
	/// </summary>
	void OnGameEvent(GameEventType _e, object _param) {
		switch (_e) {
		case GameEventType.ChangeScene: {
			if (null != backButtonControl) {
				backButtonControl.Init((SceneType)_param);
			}
			break;
		}
		case GameEventType.OpenPanel: {
			if (PopupType.starReward == (PopupType)_param || PopupType.subscription == (PopupType)_param) {
				// Opening the star reward or subscription popup retries IAP setup when purchases
				// are unavailable; closing either popup stops that retry.
				if (!CanPurchase()) {
					InitIAP(true);
				}
			}
			break;
		}
		case GameEventType.ClosePanel: {
			if (PopupType.starReward == (PopupType)_param || PopupType.subscription == (PopupType)_param) {
				iapInitializer.StopIapInitializer();
			}
			break;
		}
		}
	}

	/// <summary>
	/// Uses the same 60, 30 and 10 weighting as the hint branch of GetRewardNumRandomly, returning
	/// 1, 2 or 3.
	/// </summary>
	int GetRewardHintNum() {
		int[] probabilities = {
			60,
			30,
			10
		};
		List<int> pool = new List<int>();
		for (int i = 0; i < probabilities.Length; i++) {
			for (int j = 0; j < probabilities[i]; j++) {
				pool.Add(i + 1);
			}
		}
		int index = MathUtil.GetRandom(0, pool.Count);
		return pool[index];
	}

	/// <summary>
	/// Pressing 1 opens the star reward popup and pressing 2 closes it, in every scene.
	/// </summary>
	private void Update() {
		if (Input.GetKeyDown(KeyCode.Alpha1)) {
			OpenPopup(PopupType.starReward);
		}
		if (Input.GetKeyDown(KeyCode.Alpha2)) {
			ClosePopup(PopupType.starReward);
		}
	}

	#endregion

}

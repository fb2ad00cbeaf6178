using UnityEngine;
using VoxelBusters.NativePlugins;
using System.Collections.Generic;

/// <summary>
/// ソーシャル機能の管理
/// </summary>
public sealed class SocialControl : SingletonMB<SocialControl>
{
	const string ACCESSED = "_SOCIAL_ACCESSED";
	const string LOGGED_IN = "_SOCIAL_LOGGED_IN";

	/// <summary>
	/// Gets a value indicating whether this is first access.
	/// </summary>
	/// <value><c>true</c> if this is first access; otherwise, <c>false</c>.</value>
	public bool isFirstAccess {
		get {
			return EncryptedPlayerPrefs.GetInt (ACCESSED, 0) != 1;
		}
	}

	/// <summary>
	/// Gets a value indicating whether this game is logged in to social services.
	/// </summary>
	/// <value><c>true</c> if this is log in succeeded; otherwise, <c>false</c>.</value>
	public bool isLogInSucceeded {
		get {
			return EncryptedPlayerPrefs.GetInt (LOGGED_IN, 0) == 1;
		}
	}

	// ゲームサービス管理
	GameServiceMgr gameServiceMgr;

	// ログイン開始時ハンドラ
	System.Action onStartLogin;

	// ログイン終了時ハンドラ
	System.Action<bool> onFinishLogin;

	// 達成info
	Dictionary<string,bool> achievementCompletedInfos = new Dictionary<string, bool>();

	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init(GameServiceMgr _gameServiceMgr)
	{
		this.gameServiceMgr = _gameServiceMgr;
	}

	/// <summary>
	/// Registers the login handler.
	/// </summary>
	/// <param name="onStartLogin">On start login.</param>
	/// <param name="onFinishLogin">On finish login.</param>
	public void RegisterLoginHandle(System.Action onStartLogin, System.Action<bool> onFinishLogin)
	{
		this.onStartLogin = onStartLogin;
		this.onFinishLogin = onFinishLogin;
	}

	/// <summary>
	/// Clears the login handle.
	/// </summary>
	public void ClearLoginHandle()
	{
		this.onStartLogin = null;
		this.onFinishLogin = null;
	}

	/// <summary>
	/// Check this instance.
	/// </summary>
	/// <param name="callback"></param>
	public void Check(System.Action<bool> callback)
	{
		// First launch marks the access flag before trying to sign in, so later launches only sign
		// in automatically when the last attempt succeeded.
		if(this.isFirstAccess){
			EncryptedPlayerPrefs.SetInt (ACCESSED, 1);
			this.Login(callback);
		}else if(this.isLogInSucceeded){
			this.Login(callback);
		}else{
			// Handlers are cleared here too because no sign-in will fire them on this path.
			ClearLoginHandle();
			callback(this.IsAuthenticated());
		}
	}

    /// <summary>
    /// 認証
    /// </summary>
	public void Login(System.Action<bool> callback)
	{
		if(this.IsAuthenticated ())
		{
			ClearLoginHandle();
			callback(true);
		}else{

			// 広告管理用のIDを読み取ることで広告管理を有効にする必要がある。
			// https://developer.apple.com/jp/support/app-store/

			if(onStartLogin != null){
				onStartLogin();
			}

			// Sign-in starts only inside the identifier callback, so if that callback never runs,
			// neither the finish handler nor the caller's callback is invoked.
			UnityUtil.RequestAdvertisingIdentifier(
				(string adid) => {
					this._Login(callback);
				}
			);
		}
	}

	private void _Login(System.Action<bool> callback)
	{
		this.gameServiceMgr.SignIn(
			(success) => {
				// Persisting the result decides whether Check signs in automatically next launch;
				// a failure turns automatic sign-in off until the player logs in from a menu.
				EncryptedPlayerPrefs.SetInt(LOGGED_IN, success ? 1 : 0);

				if(onFinishLogin != null){
					onFinishLogin(success == true && success);
				}

				// Handlers are single-use: they are dropped after one sign-in, so callers must
				// register again before each login.
				ClearLoginHandle();

				// ログインに成功したら実績を読み込み
				if(success){
					// Loading runs asynchronously, so IsAchievementCompleted can return false for
					// done achievements until the result arrives.
					gameServiceMgr.LoadAchievements(HandleAchievementsLoaded);
				}

				callback(success);
			}
		);
	}

	/// <summary>
	/// Logouts this instance.
	/// </summary>
	public void Logout(System.Action<bool> _onEnd)
	{
		// When not authenticated the callback is never invoked. A sign-out that succeeds turns
		// automatic sign-in off, as a failed login does.
		if(this.IsAuthenticated())
		{
			this.gameServiceMgr.SignOut (
				(success) => {
					if(success){
						EncryptedPlayerPrefs.SetInt(LOGGED_IN, 0);
					}
					_onEnd(success);
				}
			);
		}
	}

	/// <summary>
	/// Determines whether this achievement is completed.
	/// </summary>
	public bool IsAchievementCompleted(string _id)
	{
		// Unknown ids, including before achievements have loaded, count as not completed.
		if(!achievementCompletedInfos.ContainsKey(_id)){
			return false;
		}
		return achievementCompletedInfos[_id];
	}

	/// <summary>
	/// 達成情報の取得リザルト.
	/// </summary>
	private void HandleAchievementsLoaded(Achievement[] _achievements)
	{
		// A null result keeps the previously cached completion states instead of clearing them.
		if(_achievements == null){
			return;
		}

		achievementCompletedInfos.Clear();

		for (int i = 0; i < _achievements.Length; i++) {
			SetAchievementCompleteInfo(_achievements[i].GlobalIdentifier,_achievements[i].Completed);
		}
	}

	/// <summary>
	/// Sets the achievement complete info.
	/// </summary>
	private void SetAchievementCompleteInfo(string _id, bool _completed)
	{
		if(achievementCompletedInfos.ContainsKey(_id)){
			achievementCompletedInfos[_id] = _completed;
		}else{
			achievementCompletedInfos.Add(_id,_completed);
		}
	}

    /// <summary>
    /// 認証状態
    /// </summary>
	public bool IsAuthenticated()
	{
        return this.gameServiceMgr.IsAuthenticated();
    }

    /// <summary>
    /// スコアの送信
    /// </summary>
    public void SetScore(string id, int score, System.Action<bool> callback = null)
	{
		// When unauthenticated or the id is empty, nothing is sent and the callback is never
		// invoked.
		if (!IsAuthenticated () || string.IsNullOrEmpty (id)) {
			return;
		}
		this.gameServiceMgr.ReportScore (
			id, score, 
			(success)=>{
				if(callback != null){
					callback(success);
				}
			}
		);
	}

	/// <summary>
	/// ランキング画面の表示.
    /// </summary>
    public void ShowLeaderboard(System.Action<bool> callback = null)
    {
		if(this.IsAuthenticated()){
			this._ShowLeaderboard(callback);
		}else{
			this.Login(
				(success) =>{
					if(success){
						this._ShowLeaderboard(callback);
						return;
					}
					if(callback != null){
						callback(false);
					}
				}
			);
		}
	}

	/// <summary>
	/// ランキング画面の表示.
	/// </summary>
	private void _ShowLeaderboard(System.Action<bool> callback = null)
	{
		this.gameServiceMgr.ShowLeaderboardUI (
			"total_stars",
			()=>{
				if(callback != null){
					callback(true);
				}
			}
		);
	}

	/// <summary>
	/// Completes the achievement.
	/// </summary>
	public void CompleteAchievement(string _id)
	{
		if (!IsAuthenticated () || string.IsNullOrEmpty (_id)) {
			return;
		}
		this.gameServiceMgr.CompleteAchievement (
			_id,
			(success)=>{
			}
		);
		// The local cache is marked completed right away, whatever the report's outcome.
		SetAchievementCompleteInfo(_id,true);
	}

	/// <summary>
	/// Sets the achievement.
	/// </summary>
	public void SetAchievement(string id, int current, System.Action<bool> callback = null)
	{
		// As with scores, a skipped report never invokes the callback.
		if(!IsAuthenticated() || string.IsNullOrEmpty(id))
		{
			return;
		}
		this.gameServiceMgr.ReportAchievementProgress (
			id, 
			current, 
			(success)=>{
				if(callback != null){
					callback(success);
				}
			}
		);
	}

	/// <summary>
	/// Shows the achievements U.
	/// </summary>
	private void _ShowAchievementsUI(System.Action<bool> callback = null)
	{
		this.gameServiceMgr.ShowAchievementsUI (
			()=>{
				if(callback != null){
					callback(true);
				}
			}
		);
		return;
	}

    /// <summary>
    /// 実績の表示.
    /// </summary>
	public void ShowAchievements(System.Action<bool> callback = null)
	{
		if (IsAuthenticated()) {
			this._ShowAchievementsUI( callback );
		} else {
			this.Login(
				(success) => {
					if(success){
						this._ShowAchievementsUI(callback);
					}else{
						if(callback != null){
							callback(success);
						}
					}
				}
			);
		}
	}
}

using UnityEngine;
using VoxelBusters.NativePlugins;
using System.Linq;

/// <summary>
/// Game service manager: 구글우, ios게임센터 서비스 
/// </summary>
public class GameServiceMgr : MonoBehaviour {
	// 인증 되었는가?
	public bool IsAuthenticated() {
		return NPBinding.GameServices.LocalUser.IsAuthenticated;
	}

	// 로그인 
	// 서비스가 없으면 어차피 false가 리턴된다
	public void SignIn(System.Action<bool> _onEnd) {
		// Availability is checked before authentication, so on a platform without a game service
		// the callback gets false without any call to LocalUser.
		if (false == IsAvailable ()) {
			LogWrapper.Log ("[GameService] not available");
			_onEnd.Invoke (false);
			return;
		}
			
		// A user who is already signed in gets true at once, so calling SignIn again never repeats
		// the authentication flow.
		if ( IsAuthenticated() ) {
			_onEnd.Invoke(true);
			return;                     
		}

		LocalUser.AuthenticationCompletion callback = delegate(bool _success, string _error)
		{
			// The error string is dropped, so callers only learn success or failure.
			_onEnd.Invoke(_success);
		};

		NPBinding.GameServices.LocalUser.Authenticate(callback);
	}

	// Sign out from the game service
	public void SignOut(System.Action<bool> _onEnd) {
		LocalUser.SignOutCompletion callback = delegate(bool _success, string _error)
		{
			_onEnd.Invoke(_success);
		};

		NPBinding.GameServices.LocalUser.SignOut( callback );
	}
	// 업적달성을 서버에 알림
	public void CompleteAchievement(string _achievementGID, System.Action<bool> _onEnd) {
		// 업적에 필요한 골 스텝 
		int noOfStepRequired = NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(_achievementGID);

		// do work
		ReportAchievementProgress (_achievementGID, noOfStepRequired, _onEnd);
	}
	// 하나의 업적에 대해서 진행율 서버에게 알림 
	public void ReportAchievementProgress(string _achievementGID, int _curStep, System.Action<bool> _onEnd) {
		int noOfStepRequired = NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(_achievementGID);
		// Progress is a percentage of the service's step count: for example, 3 of 4 steps gives
		// 75.0. Passing the full step count, as CompleteAchievement does, gives exactly 100. A
		// step count of zero divides a double by zero, which gives infinity or NaN rather than
		// throwing.
		double progress			= ((double)_curStep / noOfStepRequired) * 100D;


		// The callback result is passed through unchanged, so callers see the service's own
		// success flag even when the request fails.
		NPBinding.GameServices.ReportProgressWithGlobalID(_achievementGID, progress, delegate (bool _status, string _error) {
			if (_status)
			{
				LogWrapper.Log(string.Format ("[GameService] Request to report progress of achievement with GID= {0} finished successfully.", _achievementGID));
			}
			else
			{
				LogWrapper.LogError(string.Format ("[GameService] Request to report progress of achievement with GID= {0} failed.", _achievementGID));
				LogWrapper.LogError(string.Format ("[GameService] Error= {0}.", _error));
			}

			_onEnd.Invoke(_status);
		});
	}

	// 업적 뷰 열기
	private static AchievementDescription.LoadAchievementDescriptionsCompletion	aua		= null;
	public void ShowAchievementsUI(System.Action _onEnd) {
		// The callback runs once the view closes, whatever the error text is.
		GameServices.GameServiceViewClosed callback = delegate(string error) {
			_onEnd.Invoke();
		};
		NPBinding.GameServices.ShowAchievementsUI( callback );
	}

	// 리더보드에 스코어 레포트 
	public void ReportScore(string _leaderboardGID, int _score, System.Action<bool> _onEnd) {
		NPBinding.GameServices.ReportScoreWithGlobalID(_leaderboardGID, _score, (_success, _error) => {
			_onEnd(_success);
		});
	}

	// 리더보드 UI 출력 
	public void ShowLeaderboardUI(string _leaderboardGID, System.Action _onEnd) {
		GameServices.GameServiceViewClosed callback = delegate(string _error)
		{
			_onEnd.Invoke();
		};

		NPBinding.GameServices.ShowLeaderboardUIWithGlobalID (_leaderboardGID, eLeaderboardTimeScope.ALL_TIME, callback);
	}

	// 게임서비스 이용 가능한가?
	// 현재로써는 애플게임센터하고 구글플레이만 이용가능함 (카카오는 불가능)
	private bool IsAvailable() { 
		return NPBinding.GameServices.IsAvailable();
	}

	/// <summary>
	/// 현재까지 세이브된 업적정보 로드
	/// </summary>
	/// <param name="_onEnd">Achievements is null if error occur 로드 실패시 null</param>
	public void LoadAchievements(System.Action<Achievement[]> _onEnd) {
		// 업적 이벤트 핸들러 등록 
		Achievement.LoadAchievementsCompletion callback = delegate(Achievement[] _achievements, string _error) {
			// A null array means the load failed. It is passed on as null so callers can tell a
			// failure apart from an empty list.
			if (null == _achievements) {
				_onEnd.Invoke (_achievements);
				return;
			}

			int totalAchievements	= _achievements.Length;

			_onEnd.Invoke (_achievements);
		};
		NPBinding.GameServices.LoadAchievements (callback);
	} // function : LoadAchievements()

	// 업적 차트를 로드
	private void LoadAchievementDescriptions(){
		AchievementDescription.LoadAchievementDescriptionsCompletion callback = delegate(AchievementDescription[] _descriptions, string _error) {
			if(null == _descriptions ){
				return;
			}
		};

		NPBinding.GameServices.LoadAchievementDescriptions (callback);
	}
}

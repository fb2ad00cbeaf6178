/*
 * Keeps each mode's stage progress (cleared, locked, stars, best move, perfect) in per-mode lists.
 * Set builds these lists from the puzzle table's stage ID range and from strings saved in
 * UserStorage. Set must run before any other member, because all of them read the dictionary it
 * builds. A stage ID becomes a list index by subtracting the mode's start ID. SetStageClear and
 * Unlock write changes back under the key "mode_stageId", while SetStarNum and SetBestMove change
 * only memory.
 */
using System.Collections.Generic;
using UnityEngine;

// ステージデータ
public class TableStage : SingletonMB<TableStage>
{
	/// <summary>
	/// ステージデータ.
	/// </summary>
	Dictionary<int, List<StageData>> stageDatas;

	/// <summary>
	/// セット.
	/// </summary>
	public void Set()
	{
		this.stageDatas = new Dictionary<int, List<StageData>>();

		var stageTypes = Qualetro.EnumUtil.GetAllStageType();
		Qualetro.ModeType type = Qualetro.ModeType.none;
		for (int i = 0; i < stageTypes.Count; i++) {
			type = stageTypes[i];

			var startStageID = SingletonMB<TablePuzzle>.instance.GetStartStageId(type);
			var endStageID = SingletonMB<TablePuzzle>.instance.GetEndStageID(type);
			var key = string.Empty;
			StageData stageData = null;
	
			for (int stageId = startStageID; stageId <= endStageID; stageId++) {
				key = this.GetKey(type, stageId);
				// ユーザーストレージから
				// 以前読み込んでいた場合
				if(UserStorage.HasKey(key))
				{
					var minMove = SingletonMB<TablePuzzle>.instance.GetMinMove(type, stageId);
					// The minimum move count is passed so that saved strings without a perfect
					// field can still derive one.
					stageData = new StageData(key, type, stageId, UserStorage.GetString(key), minMove);
				}else{
					// No saved entry exists, so the stage starts with default values and an
					// opening-stage lock rule.
					stageData = new StageData(key, type, stageId);
				}

				if(!this.stageDatas.ContainsKey((int)type)){
					this.stageDatas.Add((int)type, new List<StageData>());
				}
				this.stageDatas[(int)type].Add(stageData);
			}
		}
	}

	/// <summary>
	/// ステージ情報の取得.
	/// </summary>
	public Dictionary<string, string> GetUnlockedStageDatas()
	{
		var ret = new Dictionary<string, string>();
		foreach (KeyValuePair<int, List<StageData>> pair in this.stageDatas) {
			var stageDatas = pair.Value;
			for (int i = 0; i < stageDatas.Count; i++) {
				// Locked stages are left out, so the result holds only stages the player has
				// opened.
				if(stageDatas [i].locked){
					continue;
				}
				ret.Add(stageDatas [i].key, stageDatas [i].ConvertString());
			}
		}
		return ret;
	}

	/// <summary>
	/// ステージデータのキー.
	/// </summary>
	public List<string> GetAllStageDataKey()
	{
		List<string> keys = new List<string>();

		foreach (KeyValuePair<int, List<StageData>> pair in this.stageDatas) {
			var stageDatas = pair.Value;
			for (int i = 0; i < stageDatas.Count; i++) {
				keys.Add(stageDatas [i].key);
			}
		}

		return keys;
	}

	/// <summary>
	/// クリアしてるステージ数取得.
	/// </summary>
	public int GetClearedStageNum(Qualetro.ModeType _level)
	{
		// The dictionary indexer throws if this mode was not among the types Set loaded.
		var clearedStageDatas = this.stageDatas[(int)_level].FindAll(
			(e) => e.cleared
		);
		return clearedStageDatas.Count;
	}

	/// <summary>
	/// クリア時の星の数取得.
	/// </summary>
	public int GetStarNum(Qualetro.ModeType _level, int _stageID)
	{
		return this.GetStageData(_level, _stageID).starNum;
	}

	/// <summary>
	/// 獲得した総星数取得.
	/// </summary>
	public int GetTotalMyStarNum(Qualetro.ModeType _level)
	{
		int total = 0;
		var clearedStageDatas = this.stageDatas[(int)_level].FindAll(
			(e) => e.cleared
		);
		for (int i = 0; i < clearedStageDatas.Count; i++) {
			total += clearedStageDatas[i].starNum;
		}

		return total;
	}

	/// <summary>
	/// ステージの総星数取得.
	/// </summary>
	public int GetTotalStarNum(Qualetro.ModeType _level)
	{
		// パズルの数取得
		return SingletonMB<TablePuzzle>.instance.GetPuzzleCount(_level) * 3;
	}

	/// <summary>
	/// 星の数設定.
	/// </summary>
	public void SetStarNum(Qualetro.ModeType _level, int _stageID, int _starNum)
	{
		this.GetStageData(_level, _stageID).starNum = _starNum;
	}

	/// <summary>
	/// パーフェクト回数取得.
	/// </summary>
	public int GetTotalMyPerfectCount()
	{
		int total = 0;
		foreach (KeyValuePair<int, List<StageData>> pair in this.stageDatas) {
			var stageDatas = pair.Value;
			for (int i = 0; i < stageDatas.Count; i++) {
				if(stageDatas [i].Perfect){
					total++;
				}
			}
		}
		return total;
	}

	/// <summary>
	/// クリアしてるかどうか.
	/// </summary>
	public bool IsCleared(Qualetro.ModeType _level, int _stageID)
	{
		return GetStageData(_level, _stageID).cleared;
	}

	/// <summary>
	/// ステージクリア.
	/// </summary>
	public void SetStageClear(Qualetro.ModeType _level, int _stageID, int _starNum, int _totalMove, Qualetro.GameClearResult _clearResult)
	{
		StageData sd = this.GetStageData(_level, _stageID);
		sd.cleared = true;

		// The star count only rises. A replay with fewer stars keeps the earlier best.
		if (sd.starNum < _starNum) {
			sd.starNum = _starNum;
		}

		// ベストムーブ記録
		if (sd.bestMove <= 0 || _totalMove < sd.bestMove) {
			sd.bestMove = _totalMove;
		}
		// まだパーフェクトでなかったら記録
		if (!sd.Perfect) {
			// Once perfect is recorded it stays, even after a later non-perfect clear.
			sd.Perfect = (Qualetro.GameClearResult.perfect == _clearResult);
		}

		this.Save(_level, _stageID);

		// The next stage is unlocked and saved as well. Unlock does nothing when the next ID falls
		// past the end of the mode's list.
		this.Unlock(_level, _stageID + 1);

        // 所持星更新
        UserStorage.UpdateTotalMyStarNum();
		// パーフェクト回数更新
		UserStorage.UpdateTotalMyPerfectCount();

    }

	/// <summary>
	/// ロックしているかどうか.
	/// </summary>
	public bool IsLocked(Qualetro.ModeType _level, int _stageID)
	{
		// 全ステージ開放
		if (UserStorage.AllStageOpen) {
			// This override does not change the stored lock flags.
			return false;
		}

		return GetStageData(_level, _stageID).locked;
	}

	/// <summary>
	/// ステージを開放
	/// </summary>
	public void Unlock(Qualetro.ModeType _level, int _stageID)
	{
		StageData sd = this.GetStageData(_level, _stageID);
		if (sd != null) {
			sd.locked = false;
			this.Save(_level, _stageID);
		}
	}

	/// <summary>
	/// レベルを開放
	/// </summary>
	public void UnlockLevel(Qualetro.ModeType _level)
	{
		if(this.NoCanUnlockLevel(_level)){
			return;
		}
		var startStageID = SingletonMB<TablePuzzle>.instance.GetStartStageId(_level);
		this.Unlock(_level, startStageID);

		// Stores the opened mode as its integer value.
		UserStorage.OpenLevel = (int)_level;
	}

	/// <summary>
	/// ステージクリア時のベストムーブ数を取得.
	/// </summary>
	public int GetBestMoves(Qualetro.ModeType _level, int _stageID)
	{
		return GetStageData(_level, _stageID).bestMove;
	}

	/// <summary>
	/// ベストムーブを設定する.
	/// </summary>
	public int SetBestMove(Qualetro.ModeType _level, int _stageID, int _bestMove)
	{
		return GetStageData(_level, _stageID).bestMove = _bestMove;
	}

	/// <summary>
	/// パーフェクトクリアできてるかどうか.
	/// </summary>
	public bool IsPerfect(Qualetro.ModeType _level, int _stageID)
	{
		return GetStageData(_level, _stageID).Perfect;
	}

	/// <summary>
	/// レベルを開放できるかどうか.
	/// </summary>
	public bool NoCanUnlockLevel(Qualetro.ModeType _stageType)
	{
		if(!Qualetro.EnumUtil.IsLevel(_stageType)){
			return true;
		}
		// A level whose enum value is at or above the level count cannot be unlocked. For example,
		// with a count of 3, a value of 3 returns true.
		return Qualetro.EnumUtil.GetLevelCount() <= (int)_stageType;
	}


	/// <summary>
	/// クリアしたステージ数の取得.
	/// </summary>
	public int GetClearStageNum(Qualetro.ModeType _stageType)
	{
		int clear = 0;

		var stageDatas = this.stageDatas[(int)_stageType];

		for (int i = 0; i < stageDatas.Count; i++) {
			if(stageDatas[i].cleared){
				clear++;
			}
		}

		return clear;
	}

	/// <summary>
	/// ステージデータを保存.
	/// </summary>
	private void Save(Qualetro.ModeType _level, int _stageID)
	{
		var index = ConvertStageIdToIndex(_level, _stageID);
		var stageData = this.stageDatas[(int)_level][index];

		var saveValue = stageData.ConvertString();

		UserStorage.SetString( GetKey(_level, _stageID), saveValue);
	}

	/// <summary>
	/// ステージデータ.
	/// </summary>
	class StageData
	{
		public StageData(string _key, Qualetro.ModeType _level, int _stageID)
		{
			this.key = _key;
			if(Qualetro.EnumUtil.IsLevel(_level)){
				// In level modes only beginner stage 1 starts unlocked. Every other mode starts
				// with its own stage 1 unlocked.
				this.locked = !(_level == Qualetro.ModeType.beginner && 1 == _stageID);
			}else{
				this.locked = !(1 == _stageID);
			}
		}

		public StageData(string _key, Qualetro.ModeType _level, int _stageID, string _info, int _minMove)
		{
			this.key = _key;
			// Expected fields are cleared, locked, stars, best move and an optional perfect flag,
			// each separated by '|'.
			string[] infoArray = _info.Split( new char[] { '|' } );

			this.cleared = int.Parse(infoArray[0]) == 1 ?  true : false;
			this.locked = int.Parse(infoArray[1]) == 1 ?  true : false;
			this.starNum = int.Parse(infoArray[2]);
			this.bestMove = int.Parse(infoArray[3]);

			if(4 < infoArray.Length){
				this.perfect = int.Parse(infoArray[4]);
			}else{
				// Entries with only four fields derive perfect from the best move. For example,
				// bestMove 8 with minMove 10 gives 1, and bestMove 0 gives 0.
				this.perfect = (0 < bestMove && bestMove <= _minMove) ? 1 : 0;
			}
		}
	
		public string key = string.Empty;
		public bool cleared;
		public bool locked = true;
		public int starNum;
		public int bestMove;
		/// <summary>
		/// 保存時は0,1で分類 	0だとPerfectでない
		/// </summary>
		private int perfect;
		public bool Perfect{
			get{
				return 0 == perfect ? false : true;
			}
			set{
				perfect = value ? 1 : 0;
			}
		}

		public string ConvertString()
		{
			// The field order must match the parsing constructor, because a saved string is read
			// back by position.
			return string.Format("{0}|{1}|{2}|{3}|{4}", this.cleared ? 1 : 0, this.locked ? 1 : 0, this.starNum, this.bestMove, this.perfect);
		}
	}

	/// <summary>
	/// データ取得.
	/// </summary>
	private StageData GetStageData(Qualetro.ModeType _level, int _stageID)
	{
		var index = ConvertStageIdToIndex(_level, _stageID);
		// Only an index at or past the end returns null. Callers that read a field straight from
		// the result need the stage to exist.
		if(index < this.stageDatas[(int)_level].Count){
			return this.stageDatas[(int)_level][index];
		}else{
			return null;
		}
	}

	/// <summary>
	/// キー名取得.
	/// </summary>
	private string GetKey(Qualetro.ModeType _level, int _stageID)
	{
		// For example, mode value 2 and stage 5 give the key "2_5".
		return string.Format("{0}_{1}", (int)_level, _stageID);
	}
	
	/// <summary>
	/// ステージIDをIndexに変換.
	/// </summary>
	private int ConvertStageIdToIndex(Qualetro.ModeType _level, int _stageID)
	{
		var startStageID = SingletonMB<TablePuzzle>.instance.GetStartStageId(_level);
		// For example, with a start ID of 101, stage 103 maps to index 2.
		return _stageID - startStageID;
	}
}

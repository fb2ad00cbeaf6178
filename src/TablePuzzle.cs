/*
 * Loads puzzle definitions from a SQLite database once and serves them as Board objects along with
 * their move and reward data. Init reads three tables in order. Normal and hard rows go into
 * per-mode lists, with each hard row's character grid first converted to the same space-separated
 * block-record text. Daily rows go into per-day lists, filtered by the player's play-day count.
 * Only the map text is stored, and every GetPuzzle or GetDailyPuzzle call parses it again into
 * blocks. Ids, days or indexes past the loaded range fall back to a clamped, wrapped or first
 * entry, and lookups before Init find empty dictionaries and throw.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Data;
using System;
using Community.CsharpSqlite.SQLiteClient;
using Qualetro;

public class TablePuzzle : SingletonMB<TablePuzzle> {
    /// <summary>
    /// Largest day value seen in puzzles_daily, counting rows the play-day filter skipped;
    /// ConvertDailyPuzzleDay wraps unknown days by it.
    /// </summary>
    private int dailyMaxDay;
    /// <summary>
    /// Keyed by (int)ModeType; a mode's list holds rows in read order from puzzles and then
    /// puzzles_hard, and id lookups assume those ids run consecutively from the first entry.
    /// </summary>
    private Dictionary<int, List<PuzzleInfo>> puzzles = new Dictionary<int, List<PuzzleInfo>>();
    /// <summary>
    /// Keyed by day number; only days kept by LoadDailyPuzzles' filter are present.
    /// </summary>
    private Dictionary<int, List<DailyPuzzleInfo>> dailyPuzzles = new Dictionary<int, List<DailyPuzzleInfo>>();
    private bool init;

    /// <summary>
    /// Side length of the square grid in hard-puzzle map text, which must hold at least SIZE*SIZE
    /// (36) characters.
    /// </summary>
    private readonly int SIZE = 6;

    /// <summary>
    /// Holds a map as an array of block records, each five comma-separated integers, and turns it
    /// into a Board on demand.
    /// </summary>
    private class PuzzleInfoBase {
        public int minMove;
        public int rewardNum;
        protected string[] blockInfos;

        public PuzzleInfoBase(string _map, int _minMove, int _rewardNum) {
            // Strips the trailing space ConvertHardPuzzleFormat leaves after its last record;
            // without it Split would yield an empty final record that fails int.Parse in
            // CreateBoard.
            _map = _map.TrimEnd();
            blockInfos = _map.Split(' ');
            minMove = _minMove;
            rewardNum = _rewardNum;
        }

        /// <summary>
        /// Parses every record into a Block, then moves the last player-type block to index 0 so
        /// the Board receives the player first. A map with no player block leaves playerIndex at
        /// -1, and blocks[-1] throws ArgumentOutOfRangeException.
        /// </summary>
        public Board CreateBoard() {
            List<Block> blocks = new List<Block>();
            int playerIndex = -1;
            string[] blockInfo = null;
            for (int i = 0; i < blockInfos.Length; ++i) {
                blockInfo = blockInfos[i].Split(',');
                blocks.Add(ConvertIntoBlock(blockInfo));
                if (GetBlockType(blockInfo) == BlockType.player) {
                    playerIndex = blocks.Count - 1;
                }
            }
            var playerBlock = blocks[playerIndex];
            blocks.RemoveAt(playerIndex);
            blocks.Insert(0, playerBlock);

            return new Board(blocks.ToArray());
        }

        private BlockType GetBlockType(string[] _blockInfo) {
            return (BlockType)int.Parse(_blockInfo[3]);
        }

        /// <summary>
        /// Field 3 is the block type; fields 0, 1, 2 and 4 go to the Block constructor as height,
        /// width, orientation and id. Fewer than five fields throws IndexOutOfRangeException and a
        /// non-numeric field throws FormatException.
        /// </summary>
        private Block ConvertIntoBlock(string[] _blockInfo) {
            int height = int.Parse(_blockInfo[0]);
            int width = int.Parse(_blockInfo[1]);
            BlockOrientation.Orientation orientation = (BlockOrientation.Orientation)int.Parse(_blockInfo[2]);
            BlockType type = GetBlockType(_blockInfo); 
            int id = int.Parse(_blockInfo[4]);

            return new Block(orientation, type, width, height, id);
        }
    }

    /// <summary>
    /// Adds the stage id that GetStartStageId reads to anchor the id-to-index arithmetic.
    /// </summary>
    private class PuzzleInfo : PuzzleInfoBase {
        private int id = -1;

        public PuzzleInfo(ModeType _level, int _id, string _map, int _minMove, int _rewardNum) : base(_map, _minMove, _rewardNum){
            id = _id;
        }

        public int GetID() {
            return id;
        }

        private void CheckMapString(ModeType _level, int _id, string[] _blockInfos) {
            for (int i = 0; i < _blockInfos.Length; ++i) {
                string[] args = _blockInfos[i].Split(',');
                if (args.Length != 5) {
                    LogWrapper.LogError(string.Format("invalid element count - Level: {0}, id: {1}", _level, _id));
                }
            }
        }
    }

    private class DailyPuzzleInfo : PuzzleInfoBase {
        private PuzzleRewardType rewardType;

        public DailyPuzzleInfo(int _day, string _map, int _minMove, int _rewardNum, PuzzleRewardType _rewardType) : base(_map, _minMove, _rewardNum) {
            rewardType = _rewardType; 
        }

        public PuzzleRewardType GetRewardType() {
            return rewardType;
        }

        private void CheckMapString(int _day, string[] _blockInfos) {
            for (int i = 0; i < _blockInfos.Length; ++i) {
                string[] args = _blockInfos[i].Split(',');
                if (args.Length != 5) {
                    LogWrapper.LogError(string.Format("invalid element count - Day: {0}", _day));
                }
            }
        }
    }

    /// <summary>
    /// Runs once; the init flag is set only after all three loads finish, so if one throws, a later
    /// call tries again. With _deleteOld the database file is deleted before the connection opens.
    /// </summary>
    public void Init(string _dbFileName, bool _deleteOld) {
        if (init) {
            return;
        }

        if (_deleteOld) {
            SQLiteUtil.DeleteDataFile(_dbFileName);
        }

        string connectionString = SQLiteUtil.GetConnectionString(_dbFileName);

        IDbConnection dbcon = new SqliteConnection(connectionString);
        dbcon.Open();

        // When a mode appears in both tables, loading puzzles first puts its puzzles-table rows
        // ahead of hard rows, and GetStartStageId reads the first row.
        LoadPuzzles(dbcon);
        LoadDailyPuzzles(dbcon);
        LoadHardPuzzles(dbcon);

        dbcon.Close();
        dbcon = null;

        init = true;
    }

    private void LoadPuzzles(IDbConnection _dbc) {
        IDbCommand dbcmd = _dbc.CreateCommand();
        dbcmd.CommandText = "SELECT *FROM puzzles";
        IDataReader reader = dbcmd.ExecuteReader();

        ModeType modeType = ModeType.none;
        int id = 0;
        int minMove = 0;
        string map = string.Empty;
        int rewardNum = 0;
        while (reader.Read ()) {
            // Column layout: 1 mode, 2 minimum moves, 3 map text, 4 id, 5 reward count. Rows with
            // id 0 are skipped.
            id = reader.GetInt32(4);
            if (id == 0) {
                continue;
            }
            modeType = (ModeType)reader.GetInt32(1);
            minMove = reader.GetInt32(2);
            map = reader.GetString(3);
            rewardNum = reader.GetInt32(5);
            AddPuzzle (modeType, id, map, minMove, rewardNum);
        }

        reader.Close ();
        reader = null;
        dbcmd.Dispose ();
        dbcmd = null;
    }

    private void LoadDailyPuzzles(IDbConnection _dbc) {
        IDbCommand dbcmd = _dbc.CreateCommand();
        dbcmd.CommandText = "SELECT *FROM puzzles_daily";
        IDataReader reader = dbcmd.ExecuteReader();

        int day = 0;
        int minMove = 0;
        string map = string.Empty;
        PuzzleRewardType rewardType = PuzzleRewardType.Hint;
        int rewardNum = 0;
        // PlayDays below 1 is treated as 1, so the window for days past 10 never starts before day
        // 1.
        int playDays = Mathf.Max(UserStorage.PlayDays, 1);
        int maxDay = playDays + 10;
        dailyMaxDay = 0;
        while (reader.Read()) {
            day = reader.GetInt32(1);
            // Updated before the filter so dailyMaxDay reflects the whole table, not just loaded
            // days.
            if (dailyMaxDay < day) {
                dailyMaxDay = day;
            }
            // 정적 스테이지는 10일까지만 사용하고 거기서부터는 동적 스테이지를 사용한다.
            if (day > 10 && (day < playDays || maxDay < day)) {
                // Days past 10 outside playDays..playDays+10 inclusive land here; for example,
                // playDays 25 keeps days 1-10 and 25-35 and drops 11-24 and 36 onward.
                continue;
            }
            // Column layout: 1 day, 2 minimum moves, 3 map text, 5 reward letter, 6 reward count.
            minMove = reader.GetInt32(2);
            map = reader.GetString(3);
            rewardType = ConvertToRewardType(reader.GetString(5));
            rewardNum = reader.GetInt32(6);
            AddDailyPuzzle(day, map, minMove, rewardNum, rewardType);
        }

        reader.Close ();
        reader = null;
        dbcmd.Dispose ();
        dbcmd = null;
    }

    private void LoadHardPuzzles(IDbConnection _dbc) {
        IDbCommand dbcmd = _dbc.CreateCommand();
        dbcmd.CommandText = "SELECT *FROM puzzles_hard";
        IDataReader reader = dbcmd.ExecuteReader();

        ModeType modeType = ModeType.none;
        int id = 0;
        int minMove = 0;
        string map = string.Empty;
        int rewardNum = 0;
        while (reader.Read ()) {
            // Same columns as puzzles, but id 0 rows are not skipped and the map column holds a
            // character grid converted below.
            id = reader.GetInt32(4);
            modeType = (ModeType)reader.GetInt32(1);
            minMove = reader.GetInt32(2);
            rewardNum = reader.GetInt32(5);
            map = ConvertHardPuzzleFormat(reader.GetString(3));
            AddPuzzle (modeType, id, map, minMove, rewardNum);
        }

        reader.Close ();
        reader = null;
        dbcmd.Dispose ();
        dbcmd = null;
    }

    /// <summary>
    /// Reads the first 36 characters row by row into a 6x6 grid and emits one
    /// "col,row,orientation,type,width " record per block, each ending in a space. Cells holding
    /// '.' are empty, and each block's covered cells are overwritten with '$' so later visits skip
    /// them. A string shorter than 36 characters throws IndexOutOfRangeException.
    /// </summary>
    private string ConvertHardPuzzleFormat(string _hardPuzzleMap) {
        string[,] tempPuzzle = new string[SIZE, SIZE];
        char[] hardPuzzleMapChars = _hardPuzzleMap.ToCharArray();
        int charIndex = 0;
        for (int i = 0; i < SIZE; ++i) {
            for (int j = 0; j < SIZE; ++j) {
                tempPuzzle[i, j] = hardPuzzleMapChars[charIndex++].ToString();
            }
        }

        string ret = string.Empty;
        for (int i = 0; i < SIZE; ++i) {
            for (int j = 0; j < SIZE; ++j) {
                string elem = tempPuzzle[i, j];
                int col = j;
                int row = i;
                int orientation = 0;
                int type = 0;
                int width = 0;
                if ("$" == elem || "." == elem) {
                    continue;
                }
                // '2' and '3' use orientation 1 and mark cells to the right; 'B' and 'C' use
                // orientation 0 and mark cells below; 'X' is a two-cell orientation-1 block of
                // type 1; '#' is one cell of type 2. Example: '3' at row 2, column 3 emits
                // "3,2,1,0,3 " and marks columns 4 and 5 of row 2.
                if ("2" == elem) {
                    orientation = 1;
                    width = 2;
                    type = 0;
                    SetCell(tempPuzzle, "$", col + 1, row);
                }
                else if ("3" == elem) {
                    orientation = 1;
                    width = 3;
                    type = 0;
                    SetCell(tempPuzzle, "$", col + 1, row);
                    SetCell(tempPuzzle, "$", col + 2, row);
                }
                else if ("B" == elem) {
                    orientation = 0;
                    width = 2;
                    type = 0;
                    SetCell(tempPuzzle, "$", col, row + 1);
                }
                else if ("C" == elem) {
                    orientation = 0;
                    width = 3;
                    type = 0;
                    SetCell(tempPuzzle, "$", col, row + 1);
                    SetCell(tempPuzzle, "$", col, row + 2);
                }
                else if ("X" == elem) {
                    orientation = 1;
                    width = 2;
                    type = 1;
                    SetCell(tempPuzzle, "$", col + 1, row);
                }
                else if ("#" == elem) {
                    orientation = 1;
                    width = 1;
                    type = 2;
                }
                else {
                    // An unknown character is logged but still emitted as a record with
                    // orientation, type and width all 0.
                    Debug.LogError(string.Format("{0} is invalid character", elem));
                }
                SetCell(tempPuzzle, "$", col, row);

                ret += string.Format("{0},{1},{2},{3},{4} ", col, row, orientation, type, width);
            }
        }
        
        return ret;
    }

    /// <summary>
    /// Arguments are (col, row) but the array is indexed [row, col]; writes past the right or
    /// bottom edge are dropped, so a block near the border marks only cells inside the grid.
    /// </summary>
    private void SetCell(string[,] _cells, string _value, int _col, int _row) {
        if (_col < SIZE && _row < SIZE) {
           _cells[_row, _col] = _value;
        }
    }

    /// <summary>
    /// Letters other than "h" and "c", including null, fall back to Hint.
    /// </summary>
    private PuzzleRewardType ConvertToRewardType(string _reward) {
        PuzzleRewardType rewardType = PuzzleRewardType.Hint;
        switch (_reward) {
            case "h":
                rewardType = PuzzleRewardType.Hint;
                break;
            case "c":
                rewardType = PuzzleRewardType.Coin;
                break;
        }
        return rewardType;
    }

    /// <summary>
    /// Builds a fresh Board from the stored map text on every call.
    /// </summary>
    public Board GetPuzzle(ModeType _level, int _id) {
        return GetPuzzleInfo(_level, _id).CreateBoard();
    }

    public Board GetDailyPuzzle(int _day, int _index) {
        return GetDailyPuzzleInfo(_day, _index).CreateBoard();
    }

    public int GetMinMove(ModeType _level, int _id) {
        return GetPuzzleInfo(_level, _id).minMove;
    }

    public int GetRewardNum(ModeType _level, int _id) {
        return GetPuzzleInfo(_level, _id).rewardNum;
    }

    public PuzzleRewardType GetDailyPuzzleRewardType(int _day, int _index) {
        return GetDailyPuzzleInfo(_day, _index).GetRewardType();
    }

    public int GetDailyPuzzleRewardNum(int _day, int _index) {
        return GetDailyPuzzleInfo(_day, _index).rewardNum;
    }

    /// <summary>
    /// Throws KeyNotFoundException for a mode with no loaded rows.
    /// </summary>
    public int GetPuzzleCount(ModeType _level) {
        return puzzles[(int)_level].Count;
    }

    public int GetStartStageId(ModeType _level) {
        return puzzles[(int)_level][0].GetID();
    }

    /// <summary>
    /// Example: first id 101 and 50 puzzles give 150.
    /// </summary>
    public int GetEndStageID(ModeType _level) {
        return GetStartStageId(_level) + instance.GetPuzzleCount(_level) - 1;
    }

    /// <summary>
    /// Converts an id to a 1-based position; with first id 101, id 101 gives 1.
    /// </summary>
    public int GetStageNumber(ModeType _level, int _id) {
        return _id - GetStartStageId(_level) + 1;
    }

    /// <summary>
    /// Counts the day ConvertDailyPuzzleDay maps _day to, so the count matches what GetDailyPuzzle
    /// returns.
    /// </summary>
    public int GetDailyPuzzleCount(int _day) {
        int day = ConvertDailyPuzzleDay(_day);
        return dailyPuzzles[day].Count;
    }

    /// <summary>
    /// Index is the offset from the mode's first id, and an offset past the end returns the last
    /// puzzle: first id 101, 50 puzzles, id 160 gives index 59 and the 50th puzzle. An id below the
    /// first id gives a negative index and the list indexer throws.
    /// </summary>
    private PuzzleInfo GetPuzzleInfo(ModeType _level, int _id) {
        int index = _id - GetStartStageId(_level);
        List<PuzzleInfo> infos = puzzles[(int)_level];
        if (infos.Count <= index) {
            return infos[infos.Count - 1];
        }
        return infos[index];
    }

    /// <summary>
    /// Creates the mode's list on first use; rows are appended in read order, duplicates included.
    /// </summary>
    private void AddPuzzle(ModeType _level, int _id, string _map, int _minMove, int _rewardNum) {
        int levelIndex = (int)_level;
        if (!puzzles.ContainsKey(levelIndex)) {
            puzzles.Add(levelIndex, new List<PuzzleInfo>());
        }
        puzzles[levelIndex].Add(new PuzzleInfo(_level, _id, _map, _minMove, _rewardNum));
    }

    private void AddDailyPuzzle(int _day, string _map, int _minMove, int _rewardNum, PuzzleRewardType _rewardType) {
        if (!dailyPuzzles.ContainsKey(_day)) {
            dailyPuzzles.Add(_day, new List<DailyPuzzleInfo>());
        }
        dailyPuzzles[_day].Add(new DailyPuzzleInfo(_day, _map, _minMove, _rewardNum, _rewardType));
    }

    /// <summary>
    /// A day not loaded wraps by dailyMaxDay and, if that day is also absent, falls back to day 1.
    /// Example: dailyMaxDay 30, day 47 becomes 17, used only if day 17 was loaded. With an empty
    /// table dailyMaxDay is 0 and the modulo throws DivideByZeroException.
    /// </summary>
    private int ConvertDailyPuzzleDay(int _day) {
        int curDay = _day;
        if (!dailyPuzzles.ContainsKey(curDay)) {
            curDay = curDay % dailyMaxDay;
            if (!dailyPuzzles.ContainsKey(curDay)) {
                curDay = 1;
            }
        }
        return curDay;
    }

    /// <summary>
    /// An index at or past the day's count resets to 0 rather than wrapping; negative indexes pass
    /// through unchanged.
    /// </summary>
    private int ConvertDailyPuzzleIndex(int _day, int _index) {
        int curIndex = _index;
        if (dailyPuzzles[_day].Count <= curIndex) {
            curIndex = 0;
        }
        return curIndex;
    }

    /// <summary>
    /// The day is resolved first because the index check needs the resolved day's list.
    /// </summary>
    private DailyPuzzleInfo GetDailyPuzzleInfo(int _day, int _index) {
        int day = ConvertDailyPuzzleDay(_day);
        int index = ConvertDailyPuzzleIndex(day, _index);

        return dailyPuzzles[day][index];
    }
}

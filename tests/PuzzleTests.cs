using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using Qualetro;
using UnityEngine;
using Xunit;

/// <summary>
/// The solver and the board model on boards that TablePuzzle reads from a small database made here
/// in a fresh data folder, in both map formats.
/// </summary>
[Collection("InProcess")]
public class PuzzleTests : IDisposable
{
    // "col,row,orientation,type,length"; the player (type 1) is not first, so the loader moves it
    // to index 0. Player on row 2 at columns 0-1; a vertical 3 at column 3, rows 1-3; a horizontal
    // 2 on row 5, columns 2-3. By hand: the vertical 3 can leave row 2 only by sliding down to rows
    // 3-5, which the horizontal 2 blocks, so that one slides first, then the vertical, then the
    // player out: 3 slides, and no 2 do it.
    const string BY_HAND = "3,1,0,0,3 0,2,1,1,2 2,5,1,0,2";

    // 36-char grids, row by row. The player's right end is at column 4, the last inside the
    // board, so it clears only by sliding on to the exit column 5: the vertical 3 at column 5,
    // rows 0-2, slides down to rows 3-5, then the player slides 2: 2 slides.
    const string EXIT =
        ".....C" +
        ".....C" +
        "...XXC" +
        "......" +
        "......" +
        "......";
    // The same with a fixed obstacle at row 5 under the vertical 3, so that can no longer leave
    // row 2. A movable block there would slide left once the 2 had; the fixed one never does, so
    // there is no solution.
    const string FIXED =
        ".....C" +
        ".....C" +
        "...XXC" +
        "......" +
        "......" +
        "...22#";

    readonly string dir;
    readonly TablePuzzle table;

    public PuzzleTests()
    {
        EngineHost.Reset();
        dir = Path.Combine(Path.GetTempPath(), "t-puzzle-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        using (var db = new SqliteConnection("Data Source=" + Path.Combine(dir, "puzzles-test.db")))
        {
            db.Open();
            var cmd = db.CreateCommand();
            cmd.CommandText =
                "CREATE TABLE puzzles (id INTEGER PRIMARY KEY, mode INTEGER, minMove INTEGER, map TEXT, stage INTEGER, reward INTEGER);" +
                "CREATE TABLE puzzles_daily (id INTEGER PRIMARY KEY, day INTEGER, minMove INTEGER, map TEXT, memo TEXT, rewardType TEXT, rewardCount INTEGER);" +
                "CREATE TABLE puzzles_hard (id INTEGER PRIMARY KEY, mode INTEGER, minMove INTEGER, map TEXT, stage INTEGER, reward INTEGER);" +
                "INSERT INTO puzzles VALUES ($a0, $a1, $a2, $a3, $a4, $a5);" +
                "INSERT INTO puzzles_hard VALUES ($b0, $b1, $b2, $b3, $b4, $b5), ($c0, $c1, $c2, $c3, $c4, $c5);";
            // Rows a, b and c: id, mode, minMove, map, stage, reward.
            object[][] rows = { new object[] { 1, 0, 3, BY_HAND, 1, 0 }, new object[] { 1, 1001, 2, EXIT, 1, 0 }, new object[] { 2, 1001, 0, FIXED, 2, 0 } };
            for (int r = 0; r < rows.Length; r++)
            {
                for (int i = 0; i < rows[r].Length; i++) cmd.Parameters.AddWithValue("$" + "abc"[r] + i, rows[r][i]);
            }
            cmd.ExecuteNonQuery();
        }
        SqliteConnection.ClearAllPools();
        table = TablePuzzle.instance;
        table.Init("puzzles-test.db", false);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        SqliteConnection.ClearAllPools();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void SolverFindsTheFewestSlidesOnBothMapFormats()
    {
        Board byHand = table.GetPuzzle(ModeType.beginner, 1);
        string start = byHand.ID;
        BoardSolution solution = Puzzle.FindSolutionBFS(byHand);
        Assert.Equal(3, solution.MoveCount);
        // The start board is on top; each next board is one slide on; the last has the player out.
        Board[] boards = solution.Moves.ToArray();
        Assert.Equal(4, boards.Length);
        Assert.Equal(start, boards[0].ID);
        Assert.Equal(5, boards[3].Blocks[0].Column);
        Assert.Equal(BlockType.player, boards[3].Blocks[0].BlockType);

        Board exit = table.GetPuzzle(ModeType.hard_001, 1);
        Assert.Equal(BlockType.player, exit.Blocks[0].BlockType);
        Assert.Equal(3, exit.Blocks[0].Column);
        solution = Puzzle.FindSolutionBFS(exit);
        Assert.Equal(2, solution.MoveCount);
        Board cleared = solution.Moves.ToArray()[2];
        Assert.Equal(5, cleared.Blocks[0].Column);
        Assert.True(cleared.IsCleared(cleared.Blocks[0].Column));
        Assert.False(cleared.IsCleared(Board.GetClearCol()));
    }

    [Fact]
    public void AFixedObstacleNeverMovesSoAPuzzleMayHaveNoSolution()
    {
        Board board = table.GetPuzzle(ModeType.hard_001, 2);
        int fixedIndex = Array.FindIndex(board.Blocks, b => b.BlockType == BlockType.obstacleFixed);
        Block fixedBlock = board.Blocks[fixedIndex];
        Assert.Equal(5, fixedBlock.Column);

        Assert.Null(Puzzle.FindSolutionBFS(board));

        // The cell left of it is free once the horizontal 2 slides away, and still it stays.
        Board.Movement none = board.CalculateMovement(fixedIndex);
        Assert.Equal(0, none.Left + none.Right + none.Up + none.Down);
        var seen = new HashSet<string> { board.ID };
        var queue = new Queue<Board>();
        queue.Enqueue(board);
        int count = 0;
        while (queue.Count > 0)
        {
            foreach (Board next in queue.Dequeue().GetLegalMoves())
            {
                Assert.Equal(fixedBlock, next.Blocks[fixedIndex]);
                if (seen.Add(next.ID)) { queue.Enqueue(next); ++count; }
            }
        }
        Assert.True(count > 10);
    }

    [Fact]
    public void ADragMakesANewBlockThatUndoAndTheHintTellApart()
    {
        Board board = table.GetPuzzle(ModeType.beginner, 1);
        string start = board.ID;
        Block[] before = (Block[])board.Blocks.Clone();

        // As BlockMovement does: a horizontal block takes a column, a vertical one a row; the undo
        // list keeps the old value.
        Block oldHorizontal = board._blocks[2];
        Block moved = board.AddNewValue(2, 0);
        Assert.Equal(new Block(BlockOrientation.Orientation.Horizontal, BlockType.obstacle, 5, 0, 2), moved);
        Assert.Equal(moved, board.Blocks[2]);
        Assert.Equal(2, oldHorizontal.Column);
        Block vertical = board.AddNewValue(1, 3);
        Assert.Equal(3, vertical.Row);
        Assert.Equal(3, board.Blocks[1].Column);
        Assert.Equal(1, before[1].Row);

        // The hint finds the blocks that differ by value.
        Assert.Equal(new List<Block> { vertical, moved }, ListUtil.Except(board._blocks, before));
        Assert.Equal(new List<Block> { before[1], oldHorizontal }, ListUtil.Except(before, board._blocks));

        // Undo writes the kept values back: the board is the start board again.
        board._blocks[1] = before[1];
        board._blocks[2] = oldHorizontal;
        Assert.Equal(start, board.ID);
        Assert.Equal(3, Puzzle.FindSolutionBFS(board).MoveCount);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Qualetro;
using UnityEngine;
using Xunit;

/// <summary>
/// The game screen, run through the start on the first stage of an owned theme (not a tutorial
/// stage, no stage reward): solving with rating, stars and records, board coins, undo, retry and
/// the video that cuts the move count.
/// </summary>
public class GameTests
{
    /// <summary>Starts on a fresh data folder with Paris owned and enters its stage 1.</summary>
    static GameRun Start(out string screen)
    {
        var game = new GameRun(GameRun.Saved("purs", "[101]", "User.CurLevel", "101"));
        screen = game.Enter("paris", 1);
        return game;
    }

    static int Coins(string screen) => screen.Split('\n').Count(l => l.Trim().StartsWith("coin Coin(Clone) on row "));

    [Fact]
    public void SolvesAStageWithRatingStarsAndRecords()
    {
        using (GameRun game = Start(out string screen))
        {
            Assert.Contains("lblBestMove: -/3", screen);
            List<string> drags = GameRun.SolvingDrags(screen);
            Assert.Equal(3, drags.Count);

            // Four moves there and back first: 7 moves, 4 over the least, rate great with 2 stars. A
            // drag goes just the cells asked, though block 2 has room for more.
            Assert.Equal("..22..", GameRun.BoardRows(game.Play("drag 2 1"))[0]);
            screen = game.Clear(new[] { "drag 2 -1", "drag 2 1", "drag 2 -1" }.Concat(drags));
            Assert.Contains("lblMove: 7", screen);
            Assert.Contains("lblStarGauge: 2 / 20", screen);
            Assert.Equal("1|0|2|7|0", game.Pref("101_1"));
            Assert.Equal("0|0|0|0|0", game.Pref("101_2"));
            Assert.Equal("2", game.Pref("User.TotalStar"));
            Assert.Equal("1", game.Pref("User.TotalPlayingGames"));
            Assert.Null(game.Pref("tp"));

            // The record shows on the replay: best 7 of the least 3.
            Assert.Contains("lblBestMove: 7/3", game.Play("click btnReplay"));
        }
    }

    [Fact]
    public void CollectsTheCoinsPutOnTheBoard()
    {
        using (GameRun game = Start(out string screen))
        {
            List<string> drags = GameRun.SolvingDrags(screen);
            // The first puzzle of a run and each one built after a clear get none to three coins by
            // chance (none half the time); a retry gets none.
            int coins = Coins(screen);
            for (int i = 0; i < 12 && 0 == coins; i++)
            {
                game.Clear(drags);
                coins = Coins(game.Play("click btnReplay"));
            }
            Assert.InRange(coins, 1, 3);

            for (int i = 0; i < coins; i++) game.Do("click Coin(Clone)");
            screen = game.Look();
            Assert.DoesNotContain("coin Coin(Clone)", screen);
            Assert.Equal(coins.ToString(), game.Pref("coin"));
            // A tapped coin turns its collider off: no finger picks it again.
            Assert.Contains("! no active button", game.Do("click Coin(Clone)"));
            Assert.Equal(coins.ToString(), game.Pref("coin"));
            game.Do(drags[0]);
            Assert.Equal(0, Coins(game.Play("click btnRetry", "click btnOK")));
        }
    }

    [Fact]
    public void UndoesMovesOneByOne()
    {
        using (GameRun game = Start(out string screen))
        {
            string[] start = GameRun.BoardRows(screen);
            List<string> drags = GameRun.SolvingDrags(screen);
            // Nothing to undo yet: the button is off and a tap changes nothing.
            Assert.Contains("btnUnDo (disabled)", screen);
            Assert.Equal(start, GameRun.BoardRows(game.Play("click btnUnDo")));

            string[] first = GameRun.BoardRows(game.Play(drags[0]));
            screen = game.Play(drags[1]);
            Assert.Contains("lblCurMove: 2", screen);
            screen = game.Play("click btnUnDo");
            Assert.Contains("lblCurMove: 1", screen);
            Assert.Equal(first, GameRun.BoardRows(screen));
            screen = game.Play("click btnUnDo");
            Assert.Contains("lblCurMove: 0", screen);
            Assert.Equal(start, GameRun.BoardRows(screen));
            Assert.NotEqual(start, first);
            Assert.Contains("btnUnDo (disabled)", screen);
            Assert.Equal("2", game.Pref("User.PushTimes"));
        }
    }

    [Fact]
    public void RetriesAStageAfterTheQuestion()
    {
        using (GameRun game = Start(out string screen))
        {
            string[] start = GameRun.BoardRows(screen);
            List<string> drags = GameRun.SolvingDrags(screen);
            game.Do(drags[0]);
            string[] moved = GameRun.BoardRows(game.Play(drags[1]));

            // Closing the question keeps the moves.
            Assert.Equal("retryConfirm", GameRun.Top(game.Play("click btnRetry")));
            screen = game.Play("click btnClose");
            Assert.Null(GameRun.Top(screen));
            Assert.Contains("lblCurMove: 2", screen);
            Assert.Equal(moved, GameRun.BoardRows(screen));

            screen = game.Play("click btnRetry", "click btnOK");
            Assert.Null(GameRun.Top(screen));
            Assert.Contains("lblCurMove: 0", screen);
            Assert.Equal(start, GameRun.BoardRows(screen));
            Assert.Contains("btnRetry (disabled)", screen);
            Assert.Null(game.Pref("101_1"));
            Assert.Equal("2", game.Pref("User.PushTimes"));
        }
    }

    [Fact]
    public void CutsTheMoveCountByAVideo()
    {
        using (GameRun game = Start(out string screen))
        {
            List<string> drags = GameRun.SolvingDrags(screen);
            game.Do(drags[0]);
            string[] moved = GameRun.BoardRows(game.Play(drags[1]));

            // 10 to 50 % of 2 moves rounds to at most 1, and the cut is at least 1.
            screen = game.Play("click btnRetry", "click btnMoveMinus/onButtonHint");
            Assert.Equal("moveReward", GameRun.Top(screen));
            // The back key does not close it while it spins.
            screen = game.Play("key back");
            Assert.Equal("moveReward", GameRun.Top(screen));
            screen = game.Play("wait 1");
            Assert.Contains("lblRewardMoveCount: -1", screen);
            screen = game.Play("click btnClose");
            Assert.Null(GameRun.Top(screen));
            Assert.Contains("lblCurMove: 1", screen);
            Assert.Equal(moved, GameRun.BoardRows(screen));

            // The last move clears in 2 counted moves, fewer than the least: a perfect record.
            screen = game.Clear(drags.Skip(2));
            Assert.Contains("lblMove: 2", screen);
            Assert.Equal("1|0|3|2|1", game.Pref("101_1"));
            Assert.Equal("1", game.Pref("tp"));
        }
    }

    /// <summary>The rules under the game screen, on the game's own classes in this process.</summary>
    [Collection("InProcess")]
    public class Rules
    {
        static GameClearResult Rate(GameController controller, int bestMoves, int totalMove, bool useHint)
        {
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            typeof(GameControllerBase).GetField("bestMoves", flags).SetValue(controller, bestMoves);
            typeof(GameControllerBase).GetField("totalMove", flags).SetValue(controller, totalMove);
            typeof(GameControllerBase).GetField("useHint", flags).SetValue(controller, useHint);
            return (GameClearResult)typeof(GameControllerBase).GetMethod("CalcClearResult", flags).Invoke(controller, null);
        }

        static int Stars(GameController controller, GameClearResult result)
        {
            MethodInfo convert = typeof(GameController).GetMethod("ConvertClearResultToStarNum", BindingFlags.NonPublic | BindingFlags.Instance);
            return (int)convert.Invoke(controller, new object[] { result });
        }

        [Fact]
        public void RatesAClearByTheMovesOverTheLeastAndAPaidHint()
        {
            EngineHost.Reset();
            GameController controller = new GameObject("game").AddComponent<GameController>();
            GlobalData.CurStageType = ModeType.paris;
            GlobalData.CurStageID = 1;

            Assert.Equal(GameClearResult.perfect, Rate(controller, 10, 10, false));
            Assert.Equal(GameClearResult.wonderful, Rate(controller, 10, 13, false));
            Assert.Equal(GameClearResult.great, Rate(controller, 10, 14, false));
            Assert.Equal(GameClearResult.great, Rate(controller, 10, 17, false));
            Assert.Equal(GameClearResult.good, Rate(controller, 10, 18, false));
            // A paid hint takes the perfect away, except on the very first stage.
            Assert.Equal(GameClearResult.wonderful, Rate(controller, 10, 10, true));
            GlobalData.CurStageType = ModeType.beginner;
            Assert.Equal(GameClearResult.perfect, Rate(controller, 2, 2, true));
            GlobalData.CurStageID = 2;
            Assert.Equal(GameClearResult.wonderful, Rate(controller, 3, 3, true));

            Assert.Equal(new[] { 3, 3, 2, 1 }, new[] { GameClearResult.perfect, GameClearResult.wonderful, GameClearResult.great, GameClearResult.good }.Select(r => Stars(controller, r)));
        }

        [Fact]
        public void KeepsTheBestRecordOfAStageAndOpensTheNext()
        {
            EngineHost.Reset();
            string dir = GameRun.NewDataDir();
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
            TablePuzzle.instance.Init("puzzles.db", true);
            // Star totals are posted to the leaderboard, as GameManager.Init wires it.
            SocialControl.instance.Init(new GameObject("services").AddComponent<GameServiceMgr>());
            TableStage stages = TableStage.instance;
            stages.Set();

            // New data opens only the first stage of the first level and of each pack.
            Assert.False(stages.IsLocked(ModeType.beginner, 1));
            Assert.True(stages.IsLocked(ModeType.beginner, 2));
            Assert.True(stages.IsLocked(ModeType.advanced, 1));
            Assert.False(stages.IsLocked(ModeType.paris, 1));

            stages.SetStageClear(ModeType.paris, 1, 2, 7, GameClearResult.great);
            Assert.Equal("1|0|2|7|0", PlayerPrefs.GetString("101_1"));
            Assert.False(stages.IsLocked(ModeType.paris, 2));
            // A worse replay keeps the stars and the best move count.
            stages.SetStageClear(ModeType.paris, 1, 1, 12, GameClearResult.good);
            Assert.Equal("1|0|2|7|0", PlayerPrefs.GetString("101_1"));
            stages.SetStageClear(ModeType.paris, 1, 3, 3, GameClearResult.perfect);
            stages.SetStageClear(ModeType.paris, 1, 3, 5, GameClearResult.wonderful);
            Assert.Equal("1|0|3|3|1", PlayerPrefs.GetString("101_1"));
            // The last stage has no next one to open.
            stages.SetStageClear(ModeType.paris, 3, 1, 9, GameClearResult.good);
            Assert.Equal(4, UserStorage.TotalStar);
            Assert.Equal(1, UserStorage.TotalPerfect);
            Assert.Equal(2, stages.GetClearedStageNum(ModeType.paris));

            // A record of four fields, from before the perfect flag, is perfect when its best is the least.
            PlayerPrefs.SetString("101_2", "1|0|3|3");
            PlayerPrefs.SetString("101_3", "1|0|2|5");
            stages.Set();
            Assert.True(stages.IsPerfect(ModeType.paris, 2));
            Assert.False(stages.IsPerfect(ModeType.paris, 3));
            Assert.Equal(3, stages.GetBestMoves(ModeType.paris, 1));

            // Opening a level opens its first stage; a pack is no level to open.
            stages.UnlockLevel(ModeType.advanced);
            Assert.Equal(1, UserStorage.OpenLevel);
            Assert.False(stages.IsLocked(ModeType.advanced, 1));
            stages.UnlockLevel(ModeType.paris);
            Assert.Equal(1, UserStorage.OpenLevel);
        }
    }
}

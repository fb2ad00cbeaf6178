/*
 * Drives the game from its start through GameRun and checks the screen's text dump and the stored
 * prefs after each step. Each run seeds a data folder with pref pairs, enters a stage, then sends
 * scripted inputs such as clicks, drags, waits, the back key and "away". Cleared builds the usual
 * seed, and Hint pulls the hinted drag out of a dump. Some tests reopen the same folder with a
 * second GameRun to see what a restart keeps. The nested IdleHintRules runs HintChecker in this
 * process on a stepped engine clock, so it clears the global event handlers and the engine both
 * before and after.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;
using Xunit;

/// <summary>
/// The game screen's helpers through the start: a hint, free idle hints, previous and next stage,
/// pause, the in-game video reward, the tutorial stages and the stage reward; and the move into the
/// next level after a level's last stage (issue 11).
/// </summary>
public class PlayTests
{
    /// <summary>A fresh data folder where a clear opens few popups (no check-in, every character
    /// owned, the notification and bank notices seen), beginner stages 1..last cleared with one star
    /// and the next one open, and the given prefs as key, value pairs.</summary>
    static string Cleared(int last, params string[] pairs)
    {
        // Base pairs in one flat key, value list: snotip and bnf set to 1, and User.MyPlayers
        // holding the ids 0 to 13.
        var prefs = new List<string> { "snotip", "1", "bnf", "1", "User.MyPlayers", "[0,1,2,3,4,5,6,7,8,9,10,11,12,13]" };
        // The loop runs to last + 1 so that one more stage key gets the open-but-uncleared value.
        // For example, Cleared(5) writes 0_1..0_5 as cleared and 0_6 as open, and Cleared(0)
        // writes only 0_1, as open.
        for (int i = 1; i <= last + 1; i++) prefs.AddRange(new[] { "0_" + i, i <= last ? "1|0|1|9|0" : "0|0|0|0|0" });
        // The caller's pairs go after the seed pairs, and GameRun.Saved turns the whole list into
        // a folder whose path the GameRun constructor takes.
        return GameRun.Saved(prefs.Concat(pairs).ToArray());
    }

    /// <summary>The drag a shown hint points at, or null.</summary>
    static string Hint(string screen)
    {
        // GameRun.Line gives the dump line that starts with this prefix, or null when no hint is
        // shown.
        string line = GameRun.Line(screen, "hint: ");
        // Substring(6) drops the six-character "hint: " prefix, leaving a command such as "drag 3
        // 1" that Play and Do accept as is.
        return null == line ? null : line.Substring(6);
    }

    [Fact]
    public void HintIsChargedThenShownStepByStepAndWithNoneLeftOpensTheShopOrAVideo()
    {
        string dir;
        // One hint is owned, and HintTuto is set to the value the tutorial stages store after
        // their hint guide, so that guide stays away on stage 2.
        using (var game = new GameRun(Cleared(1, "HintTuto", "1", "User.Hint", "1")))
        {
            // The folder is kept so the second run starts from what this one stored, with no hints
            // left.
            dir = game.DataDir;
            game.Enter("beginner", 2);
            // The first click only opens the popup, which shows the owned count before anything is
            // charged.
            string screen = game.Play("click btnHintNormal");
            Assert.Contains("popup hint", screen);
            Assert.Contains("  label lblHintNum: 1", screen);

            // Use charges the hint: User.Hint goes from 1 to 0, HintUseTimes counts one, and the
            // hint button switches to its in-use state.
            screen = game.Play("click btnUse");
            Assert.DoesNotContain("popup", screen);
            Assert.Contains("button GameController/btnHint/btnHintUsing", screen);
            Assert.Contains("label GameController/btnHint/lblHintNum: 0", screen);
            Assert.Equal("0", game.Pref("User.Hint"));
            Assert.Equal("1", game.Pref("User.HintUseTimes"));

            // Each step shows the next move of the shortest solution until the player is out.
            Assert.Equal(GameRun.SolvingDrags(screen)[0], Hint(screen));
            // Plays the hinted drag each round. The cap of five stops the loop if a hint never
            // goes away, and the assertion below then fails.
            for (int i = 0; i < 5 && null != Hint(screen); i++) screen = game.Play(Hint(screen));
            Assert.Null(Hint(screen));
            // Cleared in the fewest moves, yet not perfect: a hint was used.
            Assert.Equal("1|0|3|3|0", game.Pref("0_2"));
        }
        // Same folder as before, so User.Hint is now 0.
        using (var game = new GameRun(dir))
        {
            game.Enter("beginner", 2);
            string screen = game.Play("click btnHintNormal", "click btnUse");
            // Too few: the shop opens over the hint popup, nothing is used.
            Assert.Matches("popup hint\n(  .*\n)*  label lblHintNum: 0\n(  .*\n)*popup shop", screen);
            Assert.Contains("button GameController/btnHint/btnHintNormal", screen);
            Assert.Null(Hint(screen));

            // The video uses one free.
            screen = game.Play("click btnClose", "click btnAd/btnAd");
            Assert.DoesNotContain("popup", screen);
            Assert.Contains("button GameController/btnHint/btnHintUsing", screen);
            Assert.NotNull(Hint(screen));
            // These counters are the ones left by the first run, so watching the video neither
            // charged a hint nor added a use.
            Assert.Equal("0", game.Pref("User.Hint"));
            Assert.Equal("1", game.Pref("User.HintUseTimes"));
        }
    }

    [Fact]
    public void IdleHintsShowTheNextMoveThreeTimesThenPointAtTheHintButton()
    {
        // No HintTuto pref is set here, and stage 4 is the open one after three cleared.
        using (var game = new GameRun(Cleared(3)))
        {
            string screen = game.Enter("beginner", 4);
            Assert.Null(Hint(screen));
            // Due 3 s into the stage: the search is paced by real time, not by frames.
            Assert.Equal(GameRun.SolvingDrags(screen)[0], Hint(game.Play("wait 3")));
            // Each round waits 8 quiet seconds, sees the first move of the solution from the
            // current board, then plays it.
            for (int i = 0; i < 3; i++)
            {
                screen = game.Play("wait 8");
                Assert.Equal(GameRun.SolvingDrags(screen)[0], Hint(screen));
                Assert.DoesNotContain("hintButtonGuide", screen);
                // Moving hides it until the next quiet spell.
                Assert.Null(Hint(game.Play(Hint(screen))));
            }
            // After three shown hints, a fourth quiet spell points at the hint button instead.
            screen = game.Play("wait 8");
            Assert.Null(Hint(screen));
            Assert.Contains("sprite GameController/hintButtonGuide", screen);
            // The three hinted drags played above are the three moves counted.
            Assert.Contains("label GameController/lblCurMove: 3", screen);
            // Any drag hides the guide; "drag 0 1" serves only as some move.
            Assert.DoesNotContain("hintButtonGuide", game.Play("drag 0 1"));
            // Free: nothing charged or counted.
            Assert.Null(game.Pref("User.Hint"));
            Assert.Null(game.Pref("User.HintUseTimes"));
        }
    }

    [Fact]
    public void PrevAndNextStageCrossLevelsAndAskFirstWhenMovesWereMade()
    {
        // The "1_1" key, in the same form as the beginner keys, opens stage 1 of level 1, and
        // User.OpenLevel 1 lets the arrows cross from beginner stage 6 into it.
        using (var game = new GameRun(Cleared(5, "1_1", "0|0|0|0|0", "User.OpenLevel", "1")))
        {
            string screen = game.Enter("beginner", 6);
            Assert.Contains("button GameController/btnStagePrev\n", screen);
            Assert.Contains("button GameController/btnStageNext\n", screen);

            // Next from beginner stage 6 goes to stage 1 of the next level and stores
            // User.CurLevel 1.
            screen = game.Play("click btnStageNext");
            Assert.Contains("label GameController/lblStage: 1", screen);
            Assert.Contains("sprite GameController/levelMark/iconLevel: Plate_Level_02", screen);
            Assert.Equal("1", game.Pref("User.CurLevel"));
            // Its stage 2 is still locked.
            Assert.Contains("button GameController/btnStageNext (disabled)", screen);
            // Clicking the disabled Next button leaves the stage where it is.
            Assert.Contains("label GameController/lblStage: 1", game.Play("click btnStageNext"));

            // Prev crosses back to the previous level's last stage and stores User.CurLevel 0.
            screen = game.Play("click btnStagePrev");
            Assert.Contains("label GameController/lblStage: 6", screen);
            Assert.Contains("sprite GameController/levelMark/iconLevel: Plate_Level_01", screen);
            Assert.Equal("0", game.Pref("User.CurLevel"));

            // One move is made, so leaving the stage now needs a confirmation.
            game.Do(GameRun.SolvingDrags(screen)[0]);
            screen = game.Play("click btnStagePrev");
            Assert.Contains("popup stageMoveConfirm", screen);
            // Cancel keeps both the stage and the move made on it.
            screen = game.Play("click btnCancel");
            Assert.DoesNotContain("popup", screen);
            Assert.Contains("label GameController/lblStage: 6", screen);
            Assert.Contains("label GameController/lblCurMove: 1", screen);
            // OK leaves for stage 5 with the move count back at 0.
            screen = game.Play("click btnStagePrev", "click btnOK");
            Assert.Contains("label GameController/lblStage: 5", screen);
            Assert.Contains("label GameController/lblCurMove: 0", screen);
        }
    }

    [Fact]
    public void ArrowsStopAtTheEndOfTheLastLevelAndOfATheme()
    {
        // Only beginner stage 1 is open. purs owns pack 101, entered below as paris; OpenLevel 4
        // and "4_4" open stage 4 of the level entered as ultimate; and "101_3" opens paris stage 3
        // while its stage 2 stays closed.
        using (var game = new GameRun(Cleared(0, "purs", "[101]", "User.OpenLevel", "4", "4_4", "0|0|0|0|0", "101_3", "0|0|0|0|0")))
        {
            string screen = game.Enter("ultimate", 4);
            Assert.Contains("label GameController/lblStage: 4", screen);
            Assert.Contains("button GameController/btnStagePrev\n", screen);
            // Stage 4 of this level has Prev but no Next.
            Assert.Contains("button GameController/btnStageNext (disabled)", screen);

            // The back key opens pause, Exit goes to stage select, Back goes to level select, and
            // from there the theme tab, paris, and its first stage cell.
            screen = game.Play("key back", "click btnExit", "click btnBack", "click btnTabTheme", "click paris/btn", "click 00/btnStage");
            Assert.Contains("label GameController/lblStage: 1", screen);
            // A theme's first stage has no Prev, and Next is off because stage 2 was never opened.
            Assert.Contains("button GameController/btnStagePrev (disabled)", screen);
            Assert.Contains("button GameController/btnStageNext (disabled)", screen);
            // Cell 02 is stage 3: Prev is on, but Next stays off at the theme's end.
            screen = game.Play("key back", "click btnExit", "click 02/btnStage");
            Assert.Contains("label GameController/lblStage: 3", screen);
            Assert.Contains("button GameController/btnStagePrev\n", screen);
            Assert.Contains("button GameController/btnStageNext (disabled)", screen);
        }
    }

    [Fact]
    public void PlayingPastALevelsLastStageShowsAndStoresTheNextLevel()
    {
        string dir;
        using (var game = new GameRun(Cleared(5)))
        {
            dir = game.DataDir;
            game.Enter("beginner", 6);
            // Clears stage 6, the beginner level's last, before Next.
            game.Clear();
            string screen = game.Play("click btnNext");
            Assert.Contains("label GameController/lblStage: 1", screen);
            Assert.Contains("sprite GameController/levelMark/iconLevel: Plate_Level_02", screen);
            Assert.Equal("1", game.Pref("User.CurLevel"));
        }
        // A new run on the kept folder shows the stored level on the title's play button.
        using (var game = new GameRun(dir))
        {
            Assert.Contains("sprite playButton/levelMark/iconLevel: Plate_Level_02", game.Look());
        }
    }

    [Fact]
    public void PauseTogglesMusicSoundAndVibrationAndExitsToTheStages()
    {
        // HintTuto is set so no tutorial guide covers the first drag.
        using (var game = new GameRun(Cleared(1, "HintTuto", "1")))
        {
            List<string> drags = GameRun.SolvingDrags(game.Enter("beginner", 2));
            // The vibration marker in the drag's output shows vibration is on by default.
            Assert.Contains("[NiceVibrations]", game.Do(drags[0]));

            string screen = game.Play("click btnPause");
            Assert.Contains("popup pause", screen);
            Assert.Contains("toggle toggleBgm on", screen);
            // Each click flips one toggle, and each is stored as "0" under its own pref key.
            screen = game.Play("click toggleBgm", "click toggleSfx", "click toggleTaptic");
            Assert.Contains("toggle toggleBgm off\n  toggle toggleSfx off\n  toggle toggleTaptic off", screen);
            Assert.Equal(new[] { "0", "0", "0" }, new[] { game.Pref("User.Bgm"), game.Pref("User.SFX"), game.Pref("Taptic") });

            Assert.DoesNotContain("popup", game.Play("click btnResume"));
            // With vibration off, the next drag leaves no marker.
            Assert.DoesNotContain("[NiceVibrations]", game.Do(drags[1]));

            // Coming back to the app pauses too, as does the back key; the toggles keep what was chosen.
            Assert.Contains("toggle toggleBgm off", game.Play("away"));
            screen = game.Play("click btnResume", "key back");
            Assert.Contains("popup pause", screen);
            // Exit from pause lands on stage select with no popup left.
            screen = game.Play("click btnExit");
            Assert.Contains("scene SelectStage", screen);
            Assert.DoesNotContain("popup", screen);
        }
    }

    [Fact]
    public void InGameVideoButtonComesEveryTwoPuzzlesAndPaysItsReward()
    {
        // Same seed as the arrow test, so Next leads from beginner stage 6 into level 1's stage 1.
        using (var game = new GameRun(Cleared(5, "1_1", "0|0|0|0|0", "User.OpenLevel", "1")))
        {
            // No video button on stage 6.
            Assert.DoesNotContain("rewardButton", game.Enter("beginner", 6));
            string screen = game.Play("click btnStageNext");
            // The dump line ends in the button's child name, which is either onButtonCoin or
            // another reward button.
            string button = GameRun.Line(screen, "button GameController/rewardButton/");
            Assert.NotNull(button);

            // Substring(7) drops the "button " prefix, leaving a path that click accepts.
            screen = game.Play("click " + button.Substring(7));
            Assert.DoesNotContain("rewardButton", screen);
            // The reward depends on which button was offered: 25 coins from a start of none, or
            // one to three hints.
            if (button.EndsWith("onButtonCoin"))
            {
                Assert.Equal("25", game.Pref("coin"));
            }
            else
            {
                Assert.InRange(int.Parse(game.Pref("User.Hint")), 1, 3);
            }
        }
    }

    [Fact]
    public void TutorialStagesGuideOnceEach()
    {
        // Cleared(0) opens only stage 1, and the extra pair opens stage 3. Stage 2 opens by
        // clearing stage 1.
        using (var game = new GameRun(Cleared(0, "0_3", "0|0|0|0|0")))
        {
            // Stage 1 shows its solution at once, free, and still rates a perfect clear.
            string screen = game.Enter("beginner", 1);
            Assert.Contains("button GameController/btnHint/btnHintUsing", screen);
            Assert.Equal("drag 3 1", Hint(screen));
            game.Do("drag 3 1");
            // The finishing clear is handed the drag the hint now shows.
            game.Clear(new[] { Hint(game.Look()) });
            Assert.Null(game.Pref("User.HintUseTimes"));
            Assert.Equal("1|0|3|2|1", game.Pref("0_1"));
            // Next to stage 2 brings the hint tutorial popup, and HintTuto is then stored as 1.
            screen = game.Play("click btnNext");
            Assert.Contains("button GameController/tutorialHint/btnClose", screen);
            Assert.Equal("1", game.Pref("HintTuto"));
            // Stage 1 is left out of the puzzles counted for the video button: it comes on stage 3.
            Assert.DoesNotContain("rewardButton", screen);

            // Stage 3: a coin to pick up, and no idle hints.
            screen = game.Play("click tutorialHint/btnClose", "click btnStageNext");
            Assert.Contains("label GameController/lblStage: 3", screen);
            Assert.Contains("button GameController/tutorialCoin/btnClose", screen);
            Assert.Contains("button GameController/rewardButton/", screen);
            Assert.Contains("coin Coin(Clone) on row 5, column 1", screen);
            Assert.Equal("1", game.Pref("CoinTuto"));
            // Tapping the coin removes it and adds one coin to the stored count.
            Assert.DoesNotContain("coin Coin", game.Play("click Coin(Clone)"));
            Assert.Equal("1", game.Pref("coin"));
            // Eight quiet seconds on this tutorial stage bring no hint.
            Assert.Null(Hint(game.Play("click tutorialCoin/btnClose", "wait 8")));

            // HintTuto and CoinTuto are stored by now, so going back and forth shows neither
            // tutorial again, and the coin does not come back.
            screen = game.Play("click btnStagePrev");
            Assert.Contains("label GameController/lblStage: 2", screen);
            Assert.DoesNotContain("tutorial", screen);
            screen = game.Play("click btnStageNext");
            Assert.DoesNotContain("tutorial", screen);
            Assert.DoesNotContain("coin Coin", screen);
        }
    }

    [Fact]
    public void StageRewardIsPaidOnTheFirstClearOnly()
    {
        using (var game = new GameRun(Cleared(3)))
        {
            // Stage 4 gives a hint, stage 5 ten coins.
            game.Enter("beginner", 4);
            // The first clear of stage 4 adds one hint, shown on the button and stored.
            Assert.Contains("label GameController/btnHint/lblHintNum: 1", game.Clear());
            Assert.Equal("1", game.Pref("User.Hint"));

            // Next goes to stage 5, whose first clear stores 10 coins.
            game.Do("click btnNext");
            game.Clear();
            Assert.Equal("10", game.Pref("coin"));

            // Replaying and clearing stage 5 again leaves both counts as they were.
            game.Do("click btnReplay");
            game.Clear();
            Assert.Equal("10", game.Pref("coin"));
            Assert.Equal("1", game.Pref("User.Hint"));
        }
    }

    /// <summary>In this process: the idle hint checker on a small board, with the game's events.</summary>
    [Collection("InProcess")]
    public class IdleHintRules
    {
        [Fact]
        public void QuietSpellAndCountGrowWithTheBeginnerStageAndTutorialsGetNone()
        {
            // Clears handlers and the engine left by earlier in-process tests, so only this
            // checker's events are counted.
            InProcess.ForgetHandlers();
            EngineHost.Reset();
            int hints = 0, guides = 0;
            // One subscription takes the payload form and counts only ShowHint; the other takes
            // the plain form and counts only ShowHintButtonGuide.
            EventBus.Subscribe<GameEventType>((GameEventType _e, object _p) => hints += GameEventType.ShowHint == _e ? 1 : 0);
            EventBus.Subscribe<GameEventType>((GameEventType _e) => guides += GameEventType.ShowHintButtonGuide == _e ? 1 : 0);
            HintChecker checker = new GameObject("checker").AddComponent<HintChecker>();
            // Enter hooks the checker to the events; the finally block undoes it with Exit.
            checker.Enter();
            // The player on row 2 behind a vertical 3 that must slide down: two moves.
            GameControllerBase.GameBoard = new Board(new[] {
                new Block(BlockOrientation.Orientation.Horizontal, BlockType.player, 2, 0, 2),
                new Block(BlockOrientation.Orientation.Vertical, BlockType.obstacle, 1, 3, 3) });
            try
            {
                // (mode, stage, hints per puzzle, seconds of quiet before each)
                foreach (var (mode, stage, count, quiet) in new[] {
                    (ModeType.beginner, 2, 0, 3f), (ModeType.beginner, 12, 3, 3f), (ModeType.beginner, 13, 5, 3f),
                    (ModeType.beginner, 26, 4, 4f), (ModeType.advanced, 13, 3, 5f) })
                {
                    // The checker reads the mode and stage from these globals when CreatePuzzle
                    // arrives, so they are set before the dispatch.
                    GlobalData.CurStageType = mode;
                    GlobalData.CurStageID = stage;
                    hints = guides = 0;
                    EventBus.Dispatch(GameEventType.CreatePuzzle);
                    // Round i taps the checker from the second round on, which counts as a move
                    // and restarts the wait. At quiet - 0.3 s the count must still be i, and 0.3 s
                    // past quiet it must be i + 1, capped at count. For example, beginner 12 with
                    // 3 hints and 3 s gives 0 at 2.7 s and 1 at 3.3 s, and after three taps the
                    // fourth round stays at 3.
                    for (int i = 0; i <= count; i++)
                    {
                        if (0 < i) EasyTouch.Tap(checker.gameObject);
                        EngineHost.Step(quiet - 0.3f);
                        Assert.Equal(i, hints);
                        EngineHost.Step(0.6f);
                        Assert.Equal(Math.Min(i + 1, count), hints);
                    }
                    // Then only the guide to the hint button; in a tutorial stage not even that.
                    Assert.Equal(0 == count ? 0 : 1, guides);

                    // An open pause stops the wait; closing it starts it again.
                    EventBus.Dispatch(GameEventType.CreatePuzzle);
                    // The counter is cleared after the new puzzle, so only the hints after the
                    // pause count.
                    hints = 0;
                    EventBus.Dispatch(GameEventType.OpenPanel, PopupType.pause);
                    // A full quiet spell plus one second passes while pause is open, with no hint.
                    EngineHost.Step(quiet + 1);
                    Assert.Equal(0, hints);
                    EventBus.Dispatch(GameEventType.ClosePanel, PopupType.pause);
                    // Quiet plus 0.3 s after closing is enough for one hint, or none when the
                    // stage gets none.
                    EngineHost.Step(quiet + 0.3f);
                    Assert.Equal(Math.Min(1, count), hints);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the checker and global handlers don't leak
                // into the next in-process test.
                checker.Exit();
                InProcess.ForgetHandlers();
                EngineHost.Reset();
            }
        }
    }
}

/*
 * Drives the built game in a child process through GameRun and checks what follows a stage clear
 * and what works on every scene. Each test writes saved prefs into a fresh data folder with
 * GameRun.Saved, enters a stage, solves it with the game's own solver through Solve or Clear, and
 * then reads three things: the printed screen, the topmost popup from Top, and prefs read back
 * from the data folder. The QUIET pairs keep popups from coming between a solve and the clear
 * popup. En looks up expected label text in the localization file copied beside the tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

/// <summary>
/// What follows a clear and what runs on every screen, through the start: the clear popup and the
/// all-clear popup, the star spin wheel, the back key, achievements and scores, analytics and the
/// notification question.
/// </summary>
public class FlowTests
{
    /// <summary>What a label shows in English for a text key: its text in the game's file, else the key.</summary>
    internal static string En(string key)
    {
        // Takes the first row whose first field is exactly the key, so a key that is a prefix of
        // another key does not match it.
        string row = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv")).FirstOrDefault(l => l.StartsWith(key + ","));
        // The second comma-separated field is the English text: a row "K,Text,More" gives "Text".
        // A missing row gives an empty string.
        string text = null == row ? "" : row.Substring(key.Length + 1).Split(',')[0];
        // An empty text falls back to the key itself, so labels without a translation are compared
        // with their key.
        return "" == text ? key : text;
    }

    /// <summary>
    /// A missing pref counts as 0. Pref returns the JSON value as a string, so numbers and strings
    /// both parse.
    /// </summary>
    static int Int(GameRun game, string key) => int.Parse(game.Pref(key) ?? "0");

    // No check-in, no notification question, no bank on the first perfect.
    static readonly string[] QUIET = { "snotip", "1", "bnf", "1" };

    [Fact]
    public void ClearPopupShowsTheResultThenReplaysOrGoesOn()
    {
        using (var game = new GameRun(GameRun.Saved(QUIET)))
        {
            game.Enter("beginner", 1);
            // Popup cuts the screen from the clear popup on, so these checks cannot match labels
            // of the game screen below it.
            string clear = GameRun.Popup(game.Solve(), "clear");
            Assert.Contains("label lblMove: 2", clear);
            Assert.Contains("label lblStarGauge: 3 / 20", clear);
            // The newline shuts out the " (disabled)" suffix that a Next button with no target
            // shows.
            Assert.Contains("button btnNext\n", clear);
            Assert.Contains("button btnReplay", clear);
            // The daily puzzle button slides in on the first clear, then on every third.
            Assert.Contains("button body/dailySlide/btnDailyPuzzle/btnDailyOn", clear);
            // The stage record after a perfect two-move clear: third field stars 3, fourth best
            // moves 2, last the perfect flag.
            Assert.Equal("1|0|3|2|1", game.Pref("0_1"));

            string screen = game.Play("click btnReplay");
            // After Replay no popup is left, and the same stage restarts with its move count at 0.
            Assert.Null(GameRun.Top(screen));
            Assert.Contains("label GameController/lblStage: 1", screen);
            Assert.Contains("label GameController/lblCurMove: 0", screen);

            // This is the second clear of the run, so the daily puzzle button must not slide in
            // again.
            Assert.DoesNotContain("btnDailyOn", game.Solve());
            screen = game.Play("click btnNext");
            Assert.Null(GameRun.Top(screen));
            Assert.Contains("label GameController/lblStage: 2", screen);
            Assert.Equal("2", game.Pref("ClearNum"));
        }
    }

    [Fact]
    public void ClearingTheLastStageFirstShowsTheAllClearPopupAndNoNextAfterTheLastLevel()
    {
        // Level 4 is open, and its fourth stage has an empty record, so that stage is the only one
        // not yet cleared.
        var prefs = new List<string>(QUIET) { "User.OpenLevel", "4", "User.MyPlayers", "[0,3]", "4_4", "0|0|0|0|0" };
        // Stages 4_1 to 4_3 get a one-star record with best 9, so the clear of stage 4 completes
        // the level.
        for (int i = 1; i <= 3; i++) prefs.AddRange(new[] { "4_" + i, "1|0|1|9|0" });
        using (var game = new GameRun(GameRun.Saved(prefs.ToArray())))
        {
            game.Enter("ultimate", 4);
            // The wait after the drags gives the clear chain a second before the screen is read.
            string screen = game.Play(GameRun.SolvingDrags(game.Look()).Append("wait 1").ToArray());
            // The all-clear popup sits above the clear popup, because Top takes the last popup
            // line.
            Assert.Equal("StageAllClear", GameRun.Top(screen));
            string all = GameRun.Popup(screen, "StageAllClear");
            Assert.Contains("label lblLevel: " + En("PS_UI_0015"), all);
            Assert.Contains("label lblStage: 4 / 4", all);
            Assert.Contains("label lblTitle: " + En("PS_UI_0039"), all);

            // The last stage of the last level has nothing next: Next shows but takes no tap.
            screen = game.Play("click btnClose");
            Assert.Equal("clear", GameRun.Top(screen));
            Assert.Contains("button btnNext (disabled)", screen);
            // A tap on the disabled Next leaves the clear popup up and the stage unchanged.
            screen = game.Play("click btnNext");
            Assert.Equal("clear", GameRun.Top(screen));
            Assert.Contains("label GameController/lblStage: 4", screen);
        }

        // The last stage of a lower level: its clear opens the next level, which Next enters.
        prefs = new List<string>(QUIET) { "User.OpenLevel", "1", "User.TotalStar", "9", "User.MyPlayers", "[0,3]", "1_4", "0|0|0|0|0" };
        // For i 1 to 6 this writes 0_1 to 0_6, and for i 7 to 9 it writes 1_1 to 1_3. These nine
        // one-star records match TotalStar 9.
        for (int i = 1; i <= 9; i++) prefs.AddRange(new[] { (i <= 6 ? "0_" + i : "1_" + (i - 6)), "1|0|1|9|0" });
        using (var game = new GameRun(GameRun.Saved(prefs.ToArray())))
        {
            game.Enter("advanced", 4);
            // Clear answers or waits out whatever opens before the clear popup and skips its act,
            // so btnNext is read on the settled popup.
            Assert.Contains("button btnNext\n", game.Clear());
            Assert.Equal("2", game.Pref("User.OpenLevel"));
            string screen = game.Play("click btnNext");
            Assert.Contains("label GameController/lblLevel: PS_UI_0013", screen);
            Assert.Contains("label GameController/lblStage: 1", screen);
        }
    }

    [Fact]
    public void TwentyNewStarsSpinTheWheelThenAVideoSpinsTheSecond()
    {
        // The same prefs as QUIET, with 18 stars already on the gauge.
        using (var game = new GameRun(GameRun.Saved("snotip", "1", "bnf", "1", "starfr", "18")))
        {
            game.Enter("beginner", 1);
            string screen = game.Solve();
            // The perfect clear adds 3 stars: 18 + 3 = 21 reaches 20, so the wheel opens before
            // the clear popup.
            Assert.Equal("starReward", GameRun.Top(screen));
            // The wheel cannot be closed while it turns.
            screen = game.Play("key back", "wait 1");
            Assert.Equal("starReward", GameRun.Top(screen));
            Assert.Contains("button wheelNormal/stopNormal/btnStopNormal", screen);
            Assert.DoesNotContain("btnStopAd", screen);

            // Stopping the wheel and waiting 3 lets the spin end; then the video and close buttons
            // replace the stop button.
            screen = game.Play("click btnStopNormal", "wait 3");
            Assert.Equal("starReward", GameRun.Top(screen));
            Assert.Contains("button widBtnAd/btnAd/btnAd", screen);
            Assert.Contains("button body/widBtnClose/btnClose", screen);
            Assert.DoesNotContain("btnStopNormal", screen);
            // The prize is a hint or coins, so the sum of both prefs must grow.
            int won = Int(game, "User.Hint") + Int(game, "coin");
            Assert.True(0 < won);

            screen = game.Play("click btnAd", "wait 1", "click btnStopAd", "wait 3");
            // The second spin, paid by a video, closes the wheel by itself and leaves the clear
            // popup. The gauge keeps the leftover: 21 - 20 = 1.
            Assert.Equal("clear", GameRun.Top(screen));
            Assert.Contains("label lblStarGauge: 1 / 20", screen);
            Assert.True(won < Int(game, "User.Hint") + Int(game, "coin"));
            Assert.Equal("1", game.Pref("starfr"));
        }
    }

    [Fact]
    public void BackKeyLeavesEachScreenOrActsOnItsTopPopup()
    {
        using (var game = new GameRun(GameRun.Saved(QUIET)))
        {
            Assert.Contains("scene Option", game.Play("click btnOption"));
            Assert.Contains("scene title", game.Play("key back"));
            Assert.Contains("scene SelectLevel", game.Play("click btnPlay"));
            Assert.Contains("scene title", game.Play("key back"));
            Assert.Contains("scene SelectStage", game.Play("click btnPlay", "click beginner/btn"));
            Assert.Contains("scene SelectLevel", game.Play("key back"));

            game.Enter("beginner", 1);
            // In the game scene the back key opens the pause popup, and a second back key closes
            // it.
            string screen = game.Play("key back");
            Assert.Contains("scene Game", screen);
            Assert.Equal("pause", GameRun.Top(screen));
            Assert.Null(GameRun.Top(game.Play("key back")));

            // After its act the clear popup takes the back key as its Stages button.
            Assert.Equal("clear", GameRun.Top(game.Solve()));
            screen = game.Play("key back");
            Assert.Contains("scene SelectStage", screen);
            Assert.Null(GameRun.Top(screen));

            // Back out twice, open the daily puzzle and enter it. There, the back key opens that
            // mode's own pause popup.
            screen = game.Play("key back", "key back", "click btnDailyOn", "click btnEnter", "key back");
            Assert.Contains("scene DailyPuzzle", screen);
            Assert.Equal("pauseDailyPuzzle", GameRun.Top(screen));
        }
    }

    [Fact]
    public void AchievementsAndScoresAreSentAsPlayGoesOn()
    {
        // Nine games and 99 pushes so far; the characters for both are owned.
        using (var game = new GameRun(GameRun.Saved("snotip", "1", "bnf", "1", "User.TotalPlayingGames", "9", "User.PushTimes", "99", "User.MyPlayers", "[0,1,4]")))
        {
            game.Enter("beginner", 1);
            game.Solve();
            // game-services.json in the data folder holds what the game sent as achievements and
            // scores.
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(game.DataDir, "game-services.json"))))
            {
                JsonElement achievements = doc.RootElement.GetProperty("Achievements");
                // The clear makes game 10 (9 + 1) and push 101 (99 + 2 drags), so both first
                // achievements reach 100 but PLAY_GAMES_20 is not sent.
                Assert.Equal(100, achievements.GetProperty("ACHIEVEMENT_PLAY_GAMES_10").GetDouble());
                Assert.Equal(100, achievements.GetProperty("ACHIEVEMENT_PUSH_TIMES_100").GetDouble());
                Assert.False(achievements.TryGetProperty("ACHIEVEMENT_PLAY_GAMES_20", out _));
                JsonElement scores = doc.RootElement.GetProperty("Scores");
                // One perfect clear gives 3 stars and 1 perfect as the first totals.
                Assert.Equal(3, scores.GetProperty("total_stars").GetInt64());
                Assert.Equal(1, scores.GetProperty("total_perfect").GetInt64());
            }
            Assert.Equal("10", game.Pref("User.TotalPlayingGames"));
        }
    }

    [Fact]
    public void AnalyticsEventsFollowWhatThePlayerDoes()
    {
        using (var game = new GameRun(GameRun.Saved(QUIET)))
        {
            // Started holds what the game printed at launch, before the first marker.
            Assert.Contains("[Flurry] start session", game.Started);
            Assert.Contains("[Flurry] event OPEN_SHOP", game.Do("click btnShop"));
            // The price is left open, so only the start of the event is matched.
            Assert.Contains("[Flurry] event CLICK_BUY {name=Hint_30, price=", game.Do("click hint1/btn"));
            string video = game.Do("click rewardButtonCoin/onButtonCoin");
            Assert.Contains("[Flurry] event CLICK_AD {name=shop}", video);
            Assert.Contains("[Flurry] event AD_END {name=shop}", video);
            game.Do("click btnClose");
            Assert.Contains("[Flurry] event OPEN_SETTING", game.Do("click btnOption"));
            game.Do("click btnBack");

            // Each tap's output is joined, so an event printed on any of the three taps is found.
            string entered = string.Concat(new[] { "click btnPlay", "click beginner/btn", "click 00/btnStage" }.Select(game.Do));
            Assert.Contains("[Flurry] event PLAY_GAME {level=beginner, stage=1}", entered);
            Assert.Contains("[Flurry] event START_STAGE {level=beginner, stage=1}", entered);
            Assert.Contains("[Flurry] event CLICK_PAUSE", game.Do("click btnPause"));
        }
    }

    [Fact]
    public void NotificationQuestionComesAfterTheFirstClearOnly()
    {
        // Without snotip the notification question is still pending.
        using (var game = new GameRun(GameRun.Saved("bnf", "1")))
        {
            game.Enter("beginner", 1);
            string screen = game.Solve();
            Assert.Equal("notification", GameRun.Top(screen));
            // The question comes first; the clear popup has not opened yet.
            Assert.DoesNotContain("popup clear", screen);

            Assert.Equal("clear", GameRun.Top(game.Play("click btnNo")));
            // Answering No saves noti 0 and snotip 1, and that stops the question on the replay's
            // clear below.
            Assert.Equal("0", game.Pref("noti"));
            Assert.Equal("1", game.Pref("snotip"));

            game.Do("click btnReplay");
            screen = game.Solve();
            Assert.DoesNotContain("popup notification", screen);
            Assert.Equal("clear", GameRun.Top(screen));
        }
    }
}

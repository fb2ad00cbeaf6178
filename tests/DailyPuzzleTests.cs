/*
 * Checks the daily puzzle through GameRun sessions started from saved values; the assertions read
 * their text screens and saved prefs. PlayedOut builds a save in which today's puzzles are done,
 * due to open again on a chosen date, and Solve plays a board to its clear. The tests follow the
 * saved counters across a day. Entering sets dpo, cdd and cdi to 1 and User.CurLevel to 5. Each
 * clear raises cdi by one, the third clear drops dpo back to 0, and a launch on the ndpod date
 * opens the next day.
 */
using System;
using System.Linq;
using Xunit;

/// <summary>
/// The daily puzzle: entering it from the title or the clear popup, the day's three puzzles with
/// their rewards, and the opening of the next day.
/// </summary>
public class DailyPuzzleTests
{
    /// <summary>Today's puzzles all played; the next open date is the given day.</summary>
    static string PlayedOut(DateTime nextOpen, params string[] more)
    {
        // Extra pairs are appended after the fixed ones. cdi 4 is the value that the three clears
        // leave in PlaysTheDaysThreePuzzlesWithTheirRewards, one past the third puzzle.
        return GameRun.Saved(new[] { "dpo", "0", "cdd", "1", "cdi", "4", "ndpod", nextOpen.ToShortDateString() }.Concat(more).ToArray());
    }

    static string Solve(GameRun game, string screen)
    {
        // Every drag from GameRun.SolvingDrags must come back without a line marked "! ", the
        // run's error mark. Then wait 2 is played, and its screen is returned for the callers to
        // check the clear popup.
        foreach (string drag in GameRun.SolvingDrags(screen)) Assert.DoesNotContain("! ", game.Do(drag));
        return game.Play("wait 2");
    }

    [Fact]
    public void EntersTheDailyPuzzleFromTheTitle()
    {
        using (var game = new GameRun(GameRun.Saved()))
        {
            string screen = game.Play("click btnDailyOn");
            Assert.Contains("popup dailyPuzzleEnter", screen);
            Assert.Contains("button btnEnter", screen);
            // Closing only goes back to the title.
            screen = game.Play("click btnClose");
            // The newline makes the check match the scene name as a whole line rather than as a
            // prefix of a longer one.
            Assert.Contains("scene title\n", screen);
            Assert.DoesNotContain("popup", screen);

            screen = game.Play("click btnDailyOn", "click btnEnter");
            Assert.Contains("scene DailyPuzzle\n", screen);
            Assert.DoesNotContain("popup", screen);
            // Entering starts puzzle 1 of 3 on a six-row board, saves User.CurLevel as 5, and sets
            // dpo, cdd and cdi to 1.
            Assert.Contains("label DailyPuzzleController/lblInfo: 1/3", screen);
            Assert.Equal(6, GameRun.BoardRows(screen).Length);
            Assert.Equal("5", game.Pref("User.CurLevel"));
            Assert.Equal("1", game.Pref("dpo"));
            Assert.Equal("1", game.Pref("cdd"));
            Assert.Equal("1", game.Pref("cdi"));
        }
        // Played out today: the title offers no entry until the next day.
        using (var game = new GameRun(PlayedOut(DateTime.Today.AddDays(1))))
        {
            // With ndpod tomorrow, the title shows an hh:mm:ss countdown in place of btnDailyOn,
            // and dpo stays 0.
            string screen = game.Look();
            Assert.Matches(@"label btnDailyPuzzle/lblRemain: \d\d:\d\d:\d\d", screen);
            Assert.DoesNotContain("btnDailyOn", screen);
            Assert.Contains("! no active button", game.Do("click btnDailyOn"));
            Assert.Equal("0", game.Pref("dpo"));
        }
    }

    [Fact]
    public void EntersTheDailyPuzzleFromTheClearPopup()
    {
        using (var game = new GameRun(GameRun.Saved("snotip", "1", "bnf", "1")))
        {
            // Beginner level 1 is cleared first. The clear popup's daily button then opens the
            // entry popup over it, so both popups are listed.
            Solve(game, game.Enter("beginner", 1));
            string screen = game.Play("click btnDailyOn");
            Assert.Contains("popup clear\n", screen);
            Assert.Contains("popup dailyPuzzleEnter", screen);
            // Entering closes the clear popup too.
            screen = game.Play("click btnEnter");
            Assert.Contains("scene DailyPuzzle\n", screen);
            Assert.DoesNotContain("popup", screen);
            Assert.Equal("5", game.Pref("User.CurLevel"));
        }
    }

    [Fact]
    public void PlaysTheDaysThreePuzzlesWithTheirRewards()
    {
        // Day 1 pays 10 coins, 2 hints and 30 coins. Character 1 is owned, so three games earn none.
        using (var game = new GameRun(GameRun.Saved("User.MyPlayers", "[0,1]")))
        {
            game.Do("click btnDailyOn");
            game.Do("click btnEnter");
            // Prefs are running totals: 10 coins, then 2 hints, then 10 + 30 = 40 coins. Each
            // entry is split at the space into its key and its expected value.
            string[] paid = { "coin 10", "User.Hint 2", "coin 40" };
            for (int i = 1; i <= 3; i++)
            {
                string screen = game.Look();
                Assert.Contains("label DailyPuzzleController/lblInfo: " + i + "/3", screen);
                screen = Solve(game, screen);
                Assert.Contains("popup clearDailyPuzzle", screen);
                Assert.Contains("button btnClose", screen);
                Assert.Equal(paid[i - 1].Split(' ')[1], game.Pref(paid[i - 1].Split(' ')[0]));
                // cdi points at the next puzzle, so after clears 1, 2 and 3 it reads 2, 3 and 4,
                // and only the third clear's Next button is disabled.
                Assert.Equal((i + 1).ToString(), game.Pref("cdi"));
                Assert.Contains(3 == i ? "button btnNext (disabled)" : "button btnNext\n", screen);
                // After puzzle 1 the player returns to the title and enters again, and the next
                // pass still reads 2/3. After puzzle 2, Next leads on directly.
                if (1 == i)
                {
                    // Leaving for the title keeps the day's place.
                    Assert.Contains("button btnDailyPuzzle/btnDailyOn", game.Play("click btnClose"));
                    game.Do("click btnDailyOn");
                    game.Do("click btnEnter");
                }
                else if (2 == i)
                {
                    game.Do("click btnNext");
                }
            }
            // After the third clear dpo falls to 0 and three games count as played. Closing then
            // returns to a title without a daily entry, with User.CurLevel at 0.
            Assert.Equal("0", game.Pref("dpo"));
            Assert.Equal("3", game.Pref("User.TotalPlayingGames"));

            string title = game.Play("click btnClose");
            Assert.Contains("scene title\n", title);
            Assert.DoesNotContain("btnDailyOn", title);
            Assert.Equal("0", game.Pref("User.CurLevel"));
        }
    }

    [Fact]
    public void NextDayOpensItsPuzzlesAndRefillsTheCoinVideos()
    {
        // ndpod is set to today with the day played out. The launch opens day 2: dpo becomes 1,
        // cdd 2 and cdi 1, the coin videos go back to 5, and ndpod moves to tomorrow.
        using (var game = new GameRun(PlayedOut(DateTime.Today, "adCountCoin", "0")))
        {
            Assert.Contains("button btnDailyPuzzle/btnDailyOn", game.Look());
            Assert.Equal("1", game.Pref("dpo"));
            Assert.Equal("2", game.Pref("cdd"));
            Assert.Equal("1", game.Pref("cdi"));
            Assert.Equal("5", game.Pref("adCountCoin"));
            Assert.Equal(DateTime.Today.AddDays(1).ToShortDateString(), game.Pref("ndpod"));
            game.Do("click btnDailyOn");
            // The play event names the daily level with stage 1 and day 2, matching cdi 1 and cdd
            // 2.
            Assert.Contains("PLAY_GAME {level=daily, stage=1, day=2}", game.Do("click btnEnter"));
        }
    }
}

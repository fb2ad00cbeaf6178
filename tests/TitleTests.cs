/*
 * Tests for the title screen, all driven through GameRun. Most tests start from a Saved folder
 * whose key/value pairs seed the prefs. GameRun() with no argument is a first run, which opens on
 * the check-in. Several tests reopen the same DataDir to show what a relaunch keeps. Times are
 * seeded as invariant-culture strings in the formats the game reads back, and remaining times are
 * matched with patterns because seconds pass during the run.
 */
using System;
using System.Globalization;
using Xunit;

/// <summary>
/// The title screen's jobs through the start: the current character, the daily check-in and its
/// video bonus, the title's video bonus, the notices on entry (level up, new character, bank,
/// review) and quitting from the back key.
/// </summary>
public class TitleTests
{
    [Fact]
    public void OpensTheTitleWithTheCurrentCharacter()
    {
        using (var game = new GameRun(GameRun.Saved("User.MyPlayers", "[0,4]", "User.CurPlayer", "4", "User.CurLevel", "1")))
        {
            string screen = game.Look();
            Assert.Contains("scene title", screen);
            // With seeded prefs, the title opens with no popup at all.
            Assert.DoesNotContain("popup", screen);
            // The eye sprite number follows the current character: character 4 shows sprite 04.
            Assert.Contains("sprite curPlayer/imgEyeOpen: Sushi_Face_Eye_04_Open", screen);
            // The level plate's number is one more than User.CurLevel: level 1 shows
            // Plate_Level_02.
            Assert.Contains("sprite playButton/levelMark/iconLevel: Plate_Level_02", screen);
            Assert.Contains("button playButton/btnPlay", screen);
        }
    }

    [Fact]
    public void DailyCheckInGrantsTheDaysRewardOnceOnAFirstRun()
    {
        string dir;
        // No seeded folder means a first run, so the check-in popup is up at start.
        using (var game = new GameRun())
        {
            dir = game.DataDir;
            // Not taken yet: the back key leaves the check-in open.
            string screen = game.Play("key back");
            Assert.Contains("popup attendance", screen);
            Assert.Contains("button btnGetOn", screen);
            // While the reward is unclaimed, no close button is offered.
            Assert.DoesNotContain("button btnClose", screen);

            // The wait lets the claim finish; after it, the claim button is replaced by a close
            // button.
            screen = game.Play("click btnGetOn", "wait 2");
            Assert.Contains("button btnClose", screen);
            Assert.DoesNotContain("btnGetOn", screen);
            Assert.Equal("1", game.Pref("User.Hint"));
            Assert.Equal("1", game.Pref("AttendanceReward"));
            // Day one's reward is one hint. AttendanceReward 1 marks it as taken, and Attendance
            // stays 0.
            Assert.Equal("0", game.Pref("Attendance"));
            Assert.DoesNotContain("popup attendance", game.Play("click btnClose"));
        }
        using (var game = new GameRun(dir))
        {
            Assert.DoesNotContain("popup attendance", game.Look());
            Assert.Equal("1", game.Pref("User.Hint"));
            // The same-day relaunch neither grants the hint again nor starts counting play days.
            Assert.Null(game.Pref("User.PlayDays"));
        }
    }

    [Fact]
    public void CheckInVideoBonusPaysOnce()
    {
        using (var game = new GameRun())
        {
            Assert.Contains("label lblAdRewardCount: +20", game.Look());
            // A failed click logs a line starting with "! ", so its absence means the click went
            // through.
            Assert.DoesNotContain("! ", game.Do("click btnReward/onButtonCoin"));
            game.Do("wait 2");
            Assert.Equal("20", game.Pref("coin"));
            Assert.Equal("1", game.Pref("AttendanceAdReward"));
            // The video bonus button is gone after one use, and the coins stay at 20.
            Assert.Contains("! no active button", game.Do("click btnReward/onButtonCoin"));
            Assert.Equal("20", game.Pref("coin"));
        }
    }

    [Fact]
    public void TitleVideoBonusThenWaitsThreeMinutes()
    {
        using (var game = new GameRun(GameRun.Saved()))
        {
            // The video button ends in either onButtonHint or onButtonCoin, so the test reads
            // which one from the screen and strips the "button " prefix.
            string button = GameRun.Line(game.Look(), "button btnRewardAD/onButton").Substring("button ".Length);
            // The reward popup counts up from the total before this reward to the total after it.
            Assert.Matches(@"label hintNumActor/lblNumber: [1-9]", GameRun.Popup(game.Play("click " + button), "hintStageReward"));
            string screen = game.Play("wait 2");
            // A hint video gives 3 hints; a coin video gives 20 coins.
            if (button.EndsWith("Hint")) Assert.Equal("3", game.Pref("User.Hint"));
            else Assert.Equal("20", game.Pref("coin"));
            Assert.NotNull(game.Pref("RTFromTitle"));
            // The countdown shows 02:xx because the three-minute wait began a moment ago.
            Assert.Matches(@"label btnRewardAD/lblRemainTime: 02:[0-5]\d", screen);
            Assert.DoesNotContain("button btnRewardAD/", screen);
            Assert.Contains("! no active button", game.Do("click " + button));
        }
    }

    [Fact]
    public void TitleVideoCooldownRunsFromTheStoredTimeAfterARelaunch()
    {
        // The stored time uses a 12-hour clock with AM/PM. One minute gone leaves 01:xx of the
        // three minutes.
        string minuteAgo = DateTime.Now.AddMinutes(-1).ToString("MM/dd/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture);
        using (var game = new GameRun(GameRun.Saved("RTFromTitle", minuteAgo)))
        {
            string screen = game.Look();
            Assert.Matches(@"label btnRewardAD/lblRemainTime: 01:[0-5]\d", screen);
            Assert.DoesNotContain("button btnRewardAD/", screen);
        }
    }

    [Fact]
    public void LevelUpNoticeShowsTheHighestLevelOpened()
    {
        using (var game = new GameRun(GameRun.Saved("User.TotalStar", "11")))
        {
            string screen = game.Look();
            Assert.Contains("popup levelUp", screen);
            // The level's name in the description's text.
            Assert.Contains("label lblDesc: " + string.Format(FlowTests.En("PS_UI_0031"), FlowTests.En("PS_UI_0013")), screen);
            // 11 stars open level 2 and seed the first stage records of levels 1 and 2.
            Assert.Equal("2", game.Pref("User.OpenLevel"));
            Assert.NotNull(game.Pref("1_1"));
            Assert.NotNull(game.Pref("2_1"));
            Assert.DoesNotContain("popup levelUp", game.Play("click btnClose"));
        }
    }

    [Fact]
    public void LevelStaysClosedBelowItsStars()
    {
        using (var game = new GameRun(GameRun.Saved("User.TotalStar", "5")))
        {
            Assert.DoesNotContain("popup levelUp", game.Look());
            // With 5 stars, no level is opened and no stage record is seeded.
            Assert.Null(game.Pref("User.OpenLevel"));
            Assert.Null(game.Pref("1_1"));
        }
    }

    [Fact]
    public void NewCharactersEarnedOneNoticeEach()
    {
        // 3 games and 50 pushes earn characters 1 and 4; OK takes the first, Close keeps the second.
        using (var game = new GameRun(GameRun.Saved("User.TotalPlayingGames", "3", "User.PushTimes", "50")))
        {
            string screen = game.Look();
            Assert.Contains("popup playerReward", screen);
            Assert.Contains("sprite imgEyeOpen: Sushi_Face_Eye_01_Open", screen);
            screen = game.Play("click btnOK");
            // OK moves on to the second notice, character 4.
            Assert.Contains("sprite imgEyeOpen: Sushi_Face_Eye_04_Open", screen);
            screen = game.Play("click btnClose");
            Assert.DoesNotContain("popup playerReward", screen);
            // OK made character 1 current; Close on character 4 added it without selecting it.
            Assert.Contains("sprite curPlayer/imgEyeOpen: Sushi_Face_Eye_01_Open", screen);
            Assert.Equal("[0,1,4]", game.Pref("User.MyPlayers"));
            Assert.Equal("1", game.Pref("User.CurPlayer"));
            Assert.Equal("2", game.Pref("playerRewardCount"));
            // Both notices were shown, so the queue is empty.
            Assert.Equal("[]", game.Pref("User.PlayerGetQueue"));
        }
    }

    [Fact]
    public void BankPaysTenPerfectClearsAndItsVideo()
    {
        using (var game = new GameRun(GameRun.Saved("BankRewardToReceive", "1", "pnit", "10")))
        {
            // The claim shows only when the gauge is full: not while it fills.
            Assert.Contains("! no active button btnReward", game.Do("click btnReward"));
            string bank = GameRun.Popup(game.Play("wait 4"), "bank");
            Assert.Contains("label lblConditionState: (10 / 10)", bank);
            // The trailing newline pins the match to the plain claim button, not a button whose
            // path starts with btnReward/.
            Assert.Contains("button btnReward\n", bank);
            // Until the reward is claimed, no close button is offered.
            Assert.DoesNotContain("button btnClose", bank);
            string screen = game.Play("click btnReward", "wait 3");
            Assert.Equal("100", game.Pref("coin"));
            Assert.Equal("0", game.Pref("pnit"));
            // Claiming pays 100 coins and resets both the count and the pending flag.
            Assert.Equal("0", game.Pref("BankRewardToReceive"));
            Assert.Contains("button btnAdReward/onButtonCoin", GameRun.Popup(screen, "bank"));
            screen = game.Play("click btnAdReward/onButtonCoin", "wait 3");
            // The bank's video adds 200 coins, from 100 to 300, and its button goes away.
            Assert.Equal("300", game.Pref("coin"));
            Assert.DoesNotContain("btnAdReward", screen);
            Assert.DoesNotContain("popup", game.Play("click btnClose"));
        }
    }

    [Fact]
    public void BankWithoutTenPerfectsOnlyShowsItsGaugeAndResetsWhenItsWeekIsOver()
    {
        // The week's end is stored in a 24-hour format, three days ahead.
        string future = DateTime.Now.AddDays(3).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        using (var game = new GameRun(GameRun.Saved("BankRewardToReceive", "1", "pnit", "4", "bcd", future)))
        {
            string bank = GameRun.Popup(game.Look(), "bank");
            Assert.Contains("label lblRewardCondition: PS_UI_0172", bank);
            Assert.Contains("label lblConditionState: (4 / 10)", bank);
            // Three days less a few seconds shows as 2, the text PS_UI_0176, then 23:5x:xx.
            Assert.Matches(@"label lblRemainTime: 2PS_UI_0176 23:5\d:\d\d", bank);
            // The gauge is 4 of 10, which is 0.4.
            Assert.Contains("progress conditionBar: 0.4", bank);
            Assert.Contains("button btnClose", bank);
            Assert.DoesNotContain("btnReward", bank);
            Assert.DoesNotContain("popup", game.Play("click btnClose"));
            Assert.Equal("4", game.Pref("pnit"));
        }
        string past = DateTime.Now.AddDays(-1).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        using (var game = new GameRun(GameRun.Saved("BankRewardToReceive", "1", "pnit", "4", "bcd", past)))
        {
            Assert.Contains("label lblConditionState: (0 / 10)", game.Look());
            Assert.Equal("0", game.Pref("pnit"));
            Assert.Equal("0", game.Pref("BankRewardToReceive"));
            // An end already past resets the count and flag and sets a new end more than six days
            // ahead.
            Assert.True(DateTime.ParseExact(game.Pref("bcd"), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) > DateTime.Now.AddDays(6));
        }
    }

    [Fact]
    public void ReviewPromptAfterANewCharacterOpensTheStore()
    {
        // A character still queued from an earlier run counts as earned now.
        using (var game = new GameRun(GameRun.Saved("User.PlayerGetQueue", "[2]")))
        {
            // Closing the queued character's notice leads to the review prompt.
            string screen = game.Play("click btnClose");
            Assert.Contains("popup Review", screen);
            Assert.Contains("OpenURL:", game.Do("click btnYes"));
            Assert.DoesNotContain("popup", game.Look());
            Assert.Equal("1", game.Pref("Review"));
            // Answering yes opens a URL, sets Review to 1 and ReviewIndex to 6.
            Assert.Equal("6", game.Pref("ReviewIndex"));
        }
    }

    [Fact]
    public void ReviewPromptWaitsForItsIndex()
    {
        using (var game = new GameRun(GameRun.Saved("User.PlayerGetQueue", "[2]", "ReviewIndex", "6")))
        {
            // With ReviewIndex already at 6, the prompt is not shown and the index does not
            // change.
            Assert.DoesNotContain("popup", game.Play("click btnClose"));
            Assert.Null(game.Pref("Review"));
            Assert.Equal("6", game.Pref("ReviewIndex"));
        }
    }

    [Fact]
    public void BackKeyOnTheTitleAsksBeforeQuitting()
    {
        using (var game = new GameRun(GameRun.Saved()))
        {
            Assert.Contains("popup exitGame", game.Play("key back"));
            // No closes the popup and leaves the title as it was.
            string screen = game.Play("click btnNo");
            Assert.Contains("scene title", screen);
            Assert.DoesNotContain("popup", screen);
            Assert.Contains("popup exitGame", game.Play("key back"));
            // The quit shows up in what DoLast returns for the final click.
            Assert.Contains("application quit", game.DoLast("click btnYes"));
        }
    }

    [Fact]
    public void LaterDayLaunchGrantsTheCheckInAndASameDayRelaunchDoesNot()
    {
        // Play day 8's check-in was taken yesterday; today is play day 9, the second slot of 7.
        DateTime yesterday = DateTime.Now.AddDays(-1);
        // The seeded values record day 8 as the last play, yesterday, with its check-in taken.
        string dir = GameRun.Saved("FirstSubscription", "0", "AttendanceReward", "1", "User.PlayDays", "8", "User.RunTimeYear", yesterday.Year.ToString(), "User.RunTimeDay", yesterday.DayOfYear.ToString());
        using (var game = new GameRun(dir))
        {
            string screen = game.Look();
            Assert.Contains("popup attendance", screen);
            // This later slot offers a +30 video bonus, compared with +20 on a first run.
            Assert.Contains("label lblAdRewardCount: +30", screen);
            // The launch moves play days to 9, records today's day, and clears the taken flag.
            Assert.Equal("9", game.Pref("User.PlayDays"));
            Assert.Equal(DateTime.Now.DayOfYear.ToString(), game.Pref("User.RunTimeDay"));
            Assert.Equal("0", game.Pref("AttendanceReward"));
            game.Do("click btnGetOn");
            game.Do("wait 2");
            // Claiming this day's check-in pays 20 coins.
            Assert.Equal("20", game.Pref("coin"));
        }
        using (var game = new GameRun(dir))
        {
            Assert.DoesNotContain("popup attendance", game.Look());
            Assert.Equal("9", game.Pref("User.PlayDays"));
            // The same-day relaunch keeps day 9 and the taken flag, so no second check-in is
            // offered.
            Assert.Equal("1", game.Pref("AttendanceReward"));
        }
    }
}

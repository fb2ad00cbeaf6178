/*
 * Checks the title's character, record and membership behaviour in two ways. Most tests start a
 * GameRun from saved values that GameRun.Saved builds from key/value pairs. They send it text
 * commands through Play, Do and Look, then assert on the returned screen or log text and on saved
 * values read back with Pref. The last two tests load the Main scene in this process through the
 * InProcess helpers, press controls by hierarchy path with Tap, and read UserStorage, GameManager
 * and EncryptedPlayerPrefs directly. Each of them pairs LoadMain with Unload in a finally block,
 * so the scene is unloaded even when an assertion fails. The Collection attribute puts the class
 * in xUnit's InProcess collection, so its tests never run in parallel with the other tests in that
 * collection.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static InProcess;

/// <summary>
/// The title's character, record and membership jobs: choosing a character, how to unlock one and
/// buying a coin character, the leaderboard and achievements, the subscription offer and the member
/// reward.
/// </summary>
[Collection("InProcess")]
public class CharacterTests
{
    [Fact]
    public void ChoosesAnOwnedCharacterForTheTitle()
    {
        // The save owns characters 0, 4 and 7, so the selector counts 3 of 14. Each character is
        // addressed by row and slot: owned ones carry btnUnlock and locked ones carry btnLock.
        using (var game = new GameRun(GameRun.Saved("User.MyPlayers", "[0,4,7]")))
        {
            string screen = game.Play("click btnPlayerSelect");
            Assert.Contains("label lblNum: 3 / 14", screen);
            Assert.Contains("wrapContent/01/player3/btnUnlock", screen);
            Assert.Contains("wrapContent/00/player3/btnLock", screen);
            // Picking the owned slot in row 01 and closing applies it at once. The title's eye
            // sprite becomes 04 and User.CurPlayer is saved as 4, so that slot holds character 4.
            screen = game.Play("click 01/player3/btnUnlock", "click btnClose");
            Assert.DoesNotContain("popup", screen);
            Assert.Contains("sprite curPlayer/imgEyeOpen: Sushi_Face_Eye_04_Open", screen);
            Assert.Equal("4", game.Pref("User.CurPlayer"));

            // A locked one only tells how to get it: the choice stays.
            Assert.Contains("popup lockPlayerInfo", game.Play("click btnPlayerSelect", "click 00/player3/btnLock"));
            screen = game.Play("click btnClose", "click btnClose");
            Assert.Contains("sprite curPlayer/imgEyeOpen: Sushi_Face_Eye_04_Open", screen);
            Assert.Equal("4", game.Pref("User.CurPlayer"));

            // Row 02's owned slot is character 7, and choosing it replaces the saved 4 with 7.
            screen = game.Play("click btnPlayerSelect", "click 02/player3/btnUnlock", "click btnClose");
            Assert.Contains("sprite curPlayer/imgEyeOpen: Sushi_Face_Eye_07_Open", screen);
            Assert.Equal("7", game.Pref("User.CurPlayer"));
        }
    }

    [Fact]
    public void UnlockInfoThenVideosForCoinsThenBuysTheCoinCharacter()
    {
        using (var game = new GameRun(GameRun.Saved("coin", "60")))
        {
            // With 60 coins, the locked slot in row 00 shows its condition as a count, (0 / 3),
            // and offers neither a Buy button nor a reward video.
            string screen = game.Play("click btnPlayerSelect", "click 00/player3/btnLock");
            Assert.Contains("label lblCondition: PS_UI_0029", screen);
            Assert.Contains("label lblConditionState: (0 / 3)", screen);
            Assert.DoesNotContain("btnBuy", screen);
            Assert.DoesNotContain("btnReward/", screen);

            // Too few coins: no Buy, only the video.
            screen = game.Play("click btnClose", "click 03/player3/btnLock");
            // Row 03's locked slot is the coin character: its condition reads 60 of a 100 coin
            // price, and five coin videos remain for the day.
            Assert.Contains("label lblCondition: PS_UI_0069", screen);
            Assert.Contains("label lblConditionState: (60 / 100)", screen);
            Assert.Contains("label modeCoin/lblAdCount: 5", screen);
            // The trailing newline matches only an active btnBuy line, as in "button btnNext\n"
            // versus "button btnNext (disabled)" in DailyPuzzleTests. The click then confirms that
            // no active button is there.
            Assert.DoesNotContain("btnBuy\n", screen);
            Assert.Contains("! no active button", game.Do("click btnBuy"));
            // "+" opens the shop's coin tab.
            Assert.Contains("button tabView/tabCoin/coinPage/coin1/btn", game.Play("click btnShop"));
            Assert.DoesNotContain("popup shop", game.Play("click btnClose"));

            // The first video ever pays 25, the next 15 to 25.
            screen = game.Play("click btnReward/onButtonCoin", "wait 1");
            Assert.Equal("85", game.Pref("coin"));
            Assert.Contains("label lblConditionState: (85 / 100)", screen);
            Assert.Contains("label modeCoin/lblAdCount: 4", screen);
            screen = game.Play("click btnReward/onButtonCoin");
            // The second video adds 15 to 25, so the balance lies between 85 + 15 = 100 and 85 +
            // 25 = 110. That reaches the 100 coin price, so Buy appears, and adCountCoin is saved
            // as 3 after two of the five videos.
            int coins = int.Parse(game.Pref("coin"));
            Assert.InRange(coins, 100, 110);
            Assert.Contains("button modeCoin/btnBuy", screen);
            Assert.Equal("3", game.Pref("adCountCoin"));

            // Buying shows character 10's reward popup. Afterwards the balance is the earlier
            // amount minus 100, character 10 joins the starting 0 in the owned list, and it also
            // becomes the current character.
            screen = game.Play("click btnBuy");
            Assert.Contains("popup playerReward", screen);
            Assert.Contains("sprite imgEyeOpen: Sushi_Face_Eye_10_Open", screen);
            screen = game.Play("click btnOK", "click btnClose");
            Assert.Contains("sprite curPlayer/imgEyeOpen: Sushi_Face_Eye_10_Open", screen);
            Assert.Equal((coins - 100).ToString(), game.Pref("coin"));
            Assert.Equal("[0,10]", game.Pref("User.MyPlayers"));
            Assert.Equal("10", game.Pref("User.CurPlayer"));
        }
        // The day's coin videos used up: none offered until the next daily puzzle opens.
        string tomorrow = DateTime.Today.AddDays(1).ToShortDateString();
        // ndpod is written as a short date, the format that DailyPuzzleTests reads back. When
        // ndpod is today, the launch refills the coin videos to 5; set to tomorrow, the count
        // stays 0 and no video button is shown.
        using (var game = new GameRun(GameRun.Saved("adCountCoin", "0", "dpo", "1", "cdd", "1", "ndpod", tomorrow)))
        {
            string screen = game.Play("click btnPlayerSelect", "click 03/player3/btnLock");
            Assert.Contains("label modeCoin/lblAdCount: 0", screen);
            Assert.DoesNotContain("btnReward/", screen);
        }
    }

    [Fact]
    public void RecordsSignInFirstThenShowTheLeaderboardAndAchievements()
    {
        // The last sign-in failed, so the launch does not sign in by itself.
        using (var game = new GameRun(GameRun.Saved("_SOCIAL_ACCESSED", "1", "_SOCIAL_LOGGED_IN", "0")))
        {
            Assert.DoesNotContain("signed in", game.Started);
            Assert.Contains("popup selectRankAchieve", game.Play("click btnRecord"));
            // Opening the leaderboard signs in first. Both log lines come from the GameServices
            // stub's Authenticate and ShowView, and the leaderboard is total_stars in the ALL_TIME
            // scope. The successful sign-in saves _SOCIAL_LOGGED_IN as 1.
            string shown = game.Do("click btnRank");
            Assert.Contains("[GameServices] signed in: local player", shown);
            Assert.Contains("leaderboard total_stars (ALL_TIME) screen opened", shown);
            Assert.Equal("1", game.Pref("_SOCIAL_LOGGED_IN"));
            // The stub's LocalUser stays signed in for the session, so the achievements screen
            // opens without a second sign-in log.
            shown = game.Do("click btnAchieve");
            Assert.DoesNotContain("signed in", shown);
            Assert.Contains("achievements screen opened", shown);
            Assert.DoesNotContain("popup", game.Play("click btnClose"));
        }
    }

    [Fact]
    public void SubscriptionOfferIsDeclinedByTheStore()
    {
        // Saved with no pairs starts the run without any preset values.
        using (var game = new GameRun(GameRun.Saved()))
        {
            string screen = game.Play("click btnMembership");
            Assert.Contains("popup subscription", screen);
            Assert.Contains("label lblGuide: PS_UI_0175", screen);
            Assert.Contains("label subs1/lblPrice: PS_UI_0163", screen);
            // The EULA button's address is given by a text key, which the run logs as OpenURL.
            Assert.Contains("OpenURL: PS_UI_0168", game.Do("click btnEULA"));
            // The time it was shown, with its date, for the hourly limit after clears.
            Assert.StartsWith(DateTime.Today.ToShortDateString(), game.Pref("SubsPopupOpenDate"));
            // Both subs1 and subs3 go to the store and come back declined, with Unity Purchasing's
            // PaymentDeclined reason in the output; subs2 is bought in the in-process test
            // instead.
            foreach (string item in new[] { "subs1", "subs3" })
            {
                string shown = game.Do("click " + item + "/btn");
                Assert.Contains(": declined", shown);
                Assert.Contains("PaymentDeclined", shown);
            }
            screen = game.Look();
            Assert.Contains("popup subscription", screen);
            Assert.DoesNotContain("popup subscriptionReward", screen);
            // NotEqual passes for any value other than 1, so these checks hold whether the keys
            // were never written or hold 0.
            Assert.NotEqual("1", game.Pref("membership"));
            Assert.NotEqual("1", game.Pref("User.NoAds"));
        }
    }

    [Fact]
    public void SubscriptionOfferFollowsAClearAtMostHourly()
    {
        // The test makes two launches, where the popup was last shown 30 minutes or 23 hours ago,
        // written in the current culture's default DateTime format. Trace: 30 < 30 is false, so
        // the first launch expects the clear popup with no offer. 30 < 1380 is true, so the second
        // expects the offer first, closes it, and then sees the clear popup.
        foreach (int minutesAgo in new[] { 30, 23 * 60 })
        {
            string shown = DateTime.Now.AddMinutes(-minutesAgo).ToString();
            using (var game = new GameRun(GameRun.Saved("snotip", "1", "bnf", "1", "SubsPopupOpenDate", shown)))
            {
                // Level 1 of beginner is entered and solved, and the screen left after the clear
                // is what the offer checks read.
                game.Enter("beginner", 1);
                string screen = game.Solve();
                // The offer comes before the clear popup.
                if (30 < minutesAgo)
                {
                    Assert.Contains("popup subscription", screen);
                    screen = game.Play("click btnClose");
                }
                Assert.Contains("popup clear", screen);
                Assert.DoesNotContain("popup subscription", screen);
            }
        }
    }

    [Fact]
    public void MemberRewardIsClosedWithoutAStoreReceipt()
    {
        // A membership saved earlier but without a receipt in the store is dropped at launch.
        using (var game = new GameRun(GameRun.Saved("membership", "1", "User.NoAds", "1")))
        {
            string screen = game.Play("click btnMembership");
            Assert.Contains("popup subscription", screen);
            Assert.DoesNotContain("subscriptionReward", screen);
            // Unlike the declined test, these keys are checked for an explicit 0: the launch turns
            // the saved 1 values into 0.
            Assert.Equal("0", game.Pref("membership"));
            Assert.Equal("0", game.Pref("User.NoAds"));
        }
    }

    // ---- in-process: the scene Main in this process ----

    [Fact]
    public void ApprovedSubscriptionMakesAMemberWhoTakesTheDailyRewardOnce()
    {
        // Hierarchy path of the title's membership button, tapped again after each relaunch.
        const string MEMBERSHIP = "UI/Scenes/Title/btnMembership/btnMembership";
        // ntp holds the clock responder of the current load. It is reassigned on each relaunch so
        // that the finally block unloads the latest one. Purchase approval is also switched back
        // off there, even if an assertion fails.
        Ntp.NtpResponder ntp = LoadMain();
        FakeStore.ApprovePurchasesForTest(true);
        try
        {
            Tap(MEMBERSHIP);
            // With approval on, subs2 is bought: the user becomes a member with no ads, and the
            // reward popup opens in its rewardOn state.
            Tap("UI/Popups/subscription/subs2/btn");
            Assert.True(UserStorage.IsMembership);
            Assert.True(UserStorage.NoAds);
            Assert.True(IsOpen("UI/Popups/subscriptionReward/rewardOn"));

            // First the next member character, then 10 hints and 200 coins; then closed until tomorrow.
            Tap("UI/Popups/subscriptionReward/rewardOn/btnReward");
            Assert.True(IsOpen("UI/Popups/playerReward"));
            Tap("UI/Popups/playerReward/btnClose");
            EngineHost.Step(4f);
            // After stepping the engine by 4, character 12 is owned and hints and coins read
            // exactly 10 and 200. The next reward date is tomorrow as a short date string.
            Assert.Contains(12, UserStorage.MyPlayers);
            Assert.Equal(10, UserStorage.Hint);
            Assert.Equal(200, UserStorage.Coin);
            Assert.Equal(DateTime.Today.AddDays(1).ToShortDateString(), UserStorage.NextSubsRewardDate);
            Assert.False(IsOpen("UI/Popups/subscriptionReward"));
            Assert.False(IsOpen("UI/Popups/subscription"));

            Tap(MEMBERSHIP);
            // Tapping again on the same day shows rewardOff with an hh:mm:ss countdown instead of
            // rewardOn.
            Assert.True(IsOpen("UI/Popups/subscriptionReward/rewardOff"));
            Assert.False(IsOpen("UI/Popups/subscriptionReward/rewardOn"));
            Assert.Matches(@"^\d\d:\d\d:\d\d$", Text("UI/Popups/subscriptionReward/lblRemainTime"));

            // The store keeps the receipt, so a new launch keeps the member. With every member
            // character owned the reward skips to the hints and coins.
            Unload(ntp);
            // The relaunch passes true and the owned list [0,12,13]. After one reward the counts
            // read 10 and 200 again, not 20 and 400, so they start over with the new load while
            // the store's receipt keeps the membership.
            ntp = LoadMain(true, "User.MyPlayers", "[0,12,13]");
            Tap(MEMBERSHIP);
            Assert.True(IsOpen("UI/Popups/subscriptionReward/sushiOff"));
            Tap("UI/Popups/subscriptionReward/rewardOn/btnReward");
            // No character is left to give, so no playerReward popup opens and MyPlayers keeps its
            // three entries.
            Assert.False(IsOpen("UI/Popups/playerReward"));
            EngineHost.Step(4f);
            Assert.Equal(10, UserStorage.Hint);
            Assert.Equal(200, UserStorage.Coin);
            Assert.Equal(3, UserStorage.MyPlayers.Length);

            // Without the clock the reward waits.
            Unload(ntp);
            // Passing false makes the popup show rewardDisconnected beside sushiOff, and rewardOn
            // is not shown.
            ntp = LoadMain(false, "User.MyPlayers", "[0,12,13]");
            Tap(MEMBERSHIP);
            Assert.True(IsOpen("UI/Popups/subscriptionReward/sushiOff"));
            Assert.True(IsOpen("UI/Popups/subscriptionReward/rewardDisconnected"));
            Assert.False(IsOpen("UI/Popups/subscriptionReward/rewardOn"));
        }
        finally
        {
            FakeStore.ApprovePurchasesForTest(false);
            Unload(ntp);
        }
    }

    [Fact]
    public void CharacterRulesFollowTheSavedCounters()
    {
        Ntp.NtpResponder ntp = LoadMain();
        try
        {
            GameManager gm = GameManager.instance;
            // Earned ones count towards the number of characters owned; coin and member ones are never given.
            EncryptedPlayerPrefs.SetInt("User.TotalPlayingGames", 5);
            EncryptedPlayerPrefs.SetInt("coin", 500);
            UserStorage.MyPlayers = new[] { 0, 2, 3, 4 };
            // Trace: four owned characters give [1], with character 1 fully done at rate 1. A
            // fifth owned character also yields 9.
            Assert.Equal(new[] { 1 }, gm.GetRewardPlayerIdList());
            Assert.Equal(1f, gm.GetPlayerRewardProcessRate(1));
            UserStorage.MyPlayers = new[] { 0, 2, 3, 4, 5 };
            Assert.Equal(new[] { 1, 9 }, gm.GetRewardPlayerIdList());

            // Coin characters are buyable while not owned and the coins reach the price.
            Assert.Equal(new[] { 10, 11 }, gm.GetBuyablePlayerIdList());
            // At 500 coins both 10 and 11 are buyable, but at 150 only 10 is. So 11 costs more
            // than 150, and its progress rate at 150 coins is 0.5.
            EncryptedPlayerPrefs.SetInt("coin", 150);
            Assert.Equal(new[] { 10 }, gm.GetBuyablePlayerIdList());
            Assert.Equal(0.5f, gm.GetPlayerRewardProcessRate(11));
            // Once 10 is owned it leaves the buyable list, and 11 is still out of reach at 150
            // coins, so the list is empty.
            UserStorage.AddRewardPlayer(10);
            Assert.Empty(gm.GetBuyablePlayerIdList());
        }
        finally
        {
            Unload(ntp);
        }
    }
}

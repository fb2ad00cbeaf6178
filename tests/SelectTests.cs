/*
 * Runs the start's select screens through GameRun on a freshly seeded data folder, clicking
 * through the level, theme, hard and stage pages and checking the screen dump and the stored
 * prefs. User.CurLevel holds the picked pack's id, for example 0 for beginner, 101 for paris and
 * 1001 for hard_001. purs holds the bought pack ids and coin holds the balance. Purchases are paid
 * from seeded coins or from coins earned by videos, and a locked level or stage leaves the stored
 * current level as it was.
 */
using Xunit;

/// <summary>
/// Level, theme and stage select, run through the start: picking a level, a theme or hard pack and a
/// stage, the star lock of a level, and buying a pack with coins or a video's coins.
/// </summary>
public class SelectTests
{
    [Fact]
    public void PicksAnOpenLevelAndSeesTheStarLockOfOthers()
    {
        // No pairs: nothing is cleared and no stars are owned.
        using (var game = new GameRun(GameRun.Saved()))
        {
            string screen = game.Play("click btnPlay");
            Assert.Contains("levelPage/beginner/lblStage: 0/6", screen);
            // A locked level hides its count and tells the stars it needs against the stars owned.
            Assert.DoesNotContain("advanced/lblStage", screen);
            screen = game.Play("click advanced/btn");
            Assert.Contains("popup lockLevelInfo", screen);
            // advanced needs 6 stars and master needs 10; the count on the left is the stars
            // owned.
            Assert.Contains("lblConditionState: (0 / 6)", screen);
            screen = game.Play("click btnClose", "click master/btn");
            Assert.Contains("lblConditionState: (0 / 10)", screen);
            screen = game.Play("click btnClose");
            Assert.Equal("scene SelectLevel", GameRun.Line(screen, "scene "));
            Assert.DoesNotContain("popup", screen);
            // Looking at locked levels stores no current level.
            Assert.Null(game.Pref("User.CurLevel"));

            screen = game.Play("click beginner/btn");
            Assert.Equal("scene SelectStage", GameRun.Line(screen, "scene "));
            Assert.Contains("lblLevel: beginner", screen);
            // Picking beginner stores its id, 0.
            Assert.Equal("0", game.Pref("User.CurLevel"));
        }
    }

    [Fact]
    public void PicksAnOwnedThemeOrHardPackAndOffersTheOthers()
    {
        // purs owns ids 101 and 1001, which are picked below as paris and hard_001.
        using (var game = new GameRun(GameRun.Saved("purs", "[101,1001]")))
        {
            string screen = game.Play("click btnPlay", "click btnTabTheme");
            Assert.Contains("themePage/paris/lblStage: 0/3", screen);
            // seoul isn't owned, so its stage count is hidden.
            Assert.DoesNotContain("seoul/lblStage", screen);
            Assert.DoesNotContain("levelPage", screen);

            screen = game.Play("click paris/btn");
            Assert.Equal("scene SelectStage", GameRun.Line(screen, "scene "));
            Assert.Contains("lblLevel: paris", screen);
            Assert.Equal("101", game.Pref("User.CurLevel"));

            // Back on level select the tab of the current pack is open; a pack not owned offers its purchase.
            screen = game.Play("key back");
            Assert.Contains("themePage/paris/lblStage: 0/3", screen);
            screen = game.Play("click seoul/btn");
            Assert.Contains("popup themePurchase", screen);
            Assert.Contains("lblThemeName: MODE_seoul", screen);
            // Offering a purchase leaves the current level at paris.
            Assert.Equal("101", game.Pref("User.CurLevel"));

            screen = game.Play("click btnClose", "click btnTabHard", "click hard_001/btn");
            Assert.Equal("scene SelectStage", GameRun.Line(screen, "scene "));
            Assert.Contains("lblLevel: hard_001", screen);
            Assert.Equal("1001", game.Pref("User.CurLevel"));
        }
    }

    [Fact]
    public void BuysAThemeWithCoinsButNotAHardPackWithTooFew()
    {
        // 400 coins are seeded and no pack is owned.
        using (var game = new GameRun(GameRun.Saved("coin", "400")))
        {
            string screen = game.Play("click btnPlay", "click btnTabTheme", "click paris/btn");
            Assert.Contains("popup themePurchase", screen);
            // Coins owned against the price, 150.
            Assert.Contains("lblConditionState: (400 / 150)", screen);
            Assert.Contains("lblStageCount: 3", screen);
            // Coins enough: Buy, and not the way to the coin shop beside it.
            Assert.DoesNotContain("btnShop", GameRun.Popup(screen, "themePurchase"));
            // Buy pays at once, taking 400 down to 250, and adds 101 to purs before the
            // confirmation shows.
            screen = game.Play("click btnBuy");
            Assert.Contains("popup modePurchaseConfirm", screen);
            Assert.Contains("lblCondition: MODE_paris", screen);
            Assert.Equal("250", game.Pref("coin"));
            Assert.Equal("[101]", game.Pref("purs"));
            // Closing the confirmation unlocks the button: it shows its count.
            screen = game.Play("click btnClose");
            Assert.Contains("themePage/paris/lblStage: 0/3", screen);

            // 250 coins of 300: no buy button, only the way to the coin shop.
            screen = game.Play("click btnTabHard", "click hard_001/btn");
            Assert.Contains("lblConditionState: (250 / 300)", screen);
            Assert.DoesNotContain("btnBuy", screen);
            Assert.Contains("button buyOff/btnShop", screen);
            screen = game.Play("click btnClose");
            // Closing the popup leaves the pack locked with nothing paid.
            Assert.DoesNotContain("hard_001/lblStage", screen);
            Assert.Equal("250", game.Pref("coin"));
            Assert.Equal("[101]", game.Pref("purs"));
        }
    }

    [Fact]
    public void WatchesVideosForCoinsTowardAThemeUntilNoneAreLeft()
    {
        using (var game = new GameRun(GameRun.Saved()))
        {
            string screen = game.Play("click btnPlay", "click btnTabTheme", "click paris/btn");
            Assert.Contains("lblConditionState: (0 / 150)", screen);
            // Five videos can be watched for coins here.
            Assert.Contains("lblAdCount: 5", screen);
            Assert.DoesNotContain("btnBuy", screen);

            // The first video ever gives 25 coins, each later one 15 to 25; after five the button hides.
            screen = game.Play("click btnReward/onButtonCoin", "wait 1");
            Assert.Contains("lblConditionState: (25 / 150)", screen);
            Assert.Contains("lblAdCount: 4", screen);
            for (int i = 0; i < 4; i++) screen = game.Play("click btnReward/onButtonCoin", "wait 1");
            Assert.Contains("popup themePurchase", screen);
            Assert.Contains("lblAdCount: 0", screen);
            Assert.DoesNotContain("btnReward", screen);
            int coins = int.Parse(game.Pref("coin"));
            // The first video gives 25 and four more give 15 to 25 each, so the total is 85 to
            // 125.
            Assert.InRange(coins, 25 + 4 * 15, 25 + 4 * 25);
            Assert.Contains("lblConditionState: (" + coins + " / 150)", screen);
            Assert.Equal("0", game.Pref("adCountCoin"));
            // Even the best total stays under 150, so nothing was bought.
            Assert.Null(game.Pref("purs"));
        }
    }

    [Fact]
    public void PicksAnOpenStageButNotALockedOne()
    {
        // Stage 1 is cleared, stage 2 is open, and stage 3 has no key.
        using (var game = new GameRun(GameRun.Saved("0_1", "1|0|3|2|1", "0_2", "0|0|0|0|0")))
        {
            string screen = game.Play("click btnPlay", "click beginner/btn");
            Assert.Contains("lblLevel: beginner", screen);
            Assert.Contains("wrapContent/00/lblStage: 1", screen);
            Assert.Contains("wrapContent/01/lblStage: 2", screen);
            // The closed stage 3 cell is disabled and shows no number.
            Assert.Contains("wrapContent/02/btnStage (disabled)", screen);
            Assert.DoesNotContain("02/lblStage", screen);

            // Clicking a disabled cell stays on stage select.
            screen = game.Play("click 02/btnStage");
            Assert.Equal("scene SelectStage", GameRun.Line(screen, "scene "));

            // The open stage 2 enters the game with its board drawn.
            screen = game.Play("click 01/btnStage");
            Assert.Equal("scene Game", GameRun.Line(screen, "scene "));
            Assert.Contains("GameController/lblStage: 2", screen);
            Assert.Contains("lblBestMove: -/3", screen);
            Assert.NotNull(GameRun.BoardRows(screen));
        }
    }
}

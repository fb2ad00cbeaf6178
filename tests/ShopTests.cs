/*
 * Tests for the shop. Through GameRun, FakeStore declines every purchase and logs each product id,
 * and the free videos credit their rewards after a short wait. One in-process test switches
 * FakeStore.ApprovePurchasesForTest on and turns it off again in finally, along with network
 * reachability, so that approved packs, ad removal, the offline notice and restoring from the
 * options all run in one loaded game.
 */
using Qualetro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static InProcess;

/// <summary>
/// The shop: hint and coin packs and ad removal, declined by the store in every run and paid only
/// in-process where the test approves; its free videos; the network check before buying.
/// </summary>
[Collection("InProcess")]
public class ShopTests
{
    [Fact]
    public void PacksAndAdRemovalAreDeclinedByTheStore()
    {
        using (var game = new GameRun(GameRun.Saved()))
        {
            string screen = game.Play("click btnShop");
            // The hint tab is the one open on entry.
            Assert.Contains("button tabView/tabHint/hintPage/hint1/btn", screen);
            // Each tab shows only its own balance.
            Assert.Contains("label curHintRoot/lblCurHint: 0", screen);
            // The coin balance label is absent, not just hidden, while the hint tab is shown.
            Assert.DoesNotContain("lblCurCoin", screen);

            Assert.Contains("[FakeStore] purchase pidCash001: declined", game.Do("click hint1/btn"));
            // The tab switch and the purchase are separate steps, so their logs are joined before
            // the FakeStore line is looked for.
            Assert.Contains("[FakeStore] purchase pidCoin003: declined", game.Do("click btnTabCoin") + game.Do("click coin3/btn"));
            Assert.Contains("[FakeStore] purchase pidNoAds: declined", game.Do("click btnNoAds"));

            screen = game.Look();
            Assert.Equal("shop", GameRun.Top(screen));
            // After the coin tab was opened, it is the one shown, still at zero.
            Assert.Contains("label curCoinRoot/lblCurCoin: 0", screen);
            Assert.DoesNotContain("lblCurHint", screen);
            Assert.Contains("button btnNoAds", screen);
            Assert.Null(game.Pref("User.Hint"));
            Assert.Null(game.Pref("coin"));
            // A declined purchase writes none of these keys.
            Assert.Null(game.Pref("User.NoAds"));
        }
    }

    [Fact]
    public void FreeVideosGiveAHintAndFiveCoins()
    {
        using (var game = new GameRun(GameRun.Saved()))
        {
            // The wait lets the video finish and its reward be credited: one hint per hint video.
            string screen = game.Play("click btnShop", "click rewardButtonHint/onButtonHint", "wait 2");
            Assert.Contains("label curHintRoot/lblCurHint: 1", screen);
            screen = game.Play("click btnTabCoin", "click rewardButtonCoin/onButtonCoin", "wait 2");
            // A coin video gives five coins.
            Assert.Contains("label curCoinRoot/lblCurCoin: 5", screen);
            Assert.Equal("1", game.Pref("User.Hint"));
            Assert.Equal("5", game.Pref("coin"));
        }
    }

    [Fact]
    public void ApprovedPurchasesGiveTheirGoodsAndARestoreBringsBackTheAdRemoval()
    {
        const string SHOP = "UI/Popups/shop/";
        Ntp.NtpResponder ntp = LoadMain();
        FakeStore.ApprovePurchasesForTest(true);
        try
        {
            Tap("UI/Scenes/Title/btnShop");
            Tap(SHOP + "tabView/tabHint/hintPage/hint1/btn");
            // The storage value jumps from 0 to 30 at once, while the label counts up during the
            // three seconds stepped next.
            Assert.Equal(30, UserStorage.Hint);
            EngineHost.Step(3f);
            Assert.Equal("30", Text(SHOP + "curHintRoot/lblCurHint"));

            Tap(SHOP + "tabView/tabCoin/btnTabCoin");
            Tap(SHOP + "tabView/tabCoin/coinPage/coin3/btn");
            // Pack coin3 takes the coins from 0 to 1100.
            Assert.Equal(1100, UserStorage.Coin);
            EngineHost.Step(3f);

            // Ad removal shows its own confirmation and hides its button.
            Tap(SHOP + "btnNoAds");
            Assert.True(UserStorage.NoAds);
            Assert.Equal(PopupType.noAdsPurchaseConfirm, GameManager.instance.GetTopPopupType());
            // After ad removal, its button is deactivated rather than removed.
            Assert.False(Find(SHOP + "btnNoAds").activeSelf);

            // Without network an item only says why.
            GameManager.instance.ClosePopupWithoutTween(PopupType.noAdsPurchaseConfirm);
            Application.internetReachability = NetworkReachability.NotReachable;
            Tap(SHOP + "tabView/tabCoin/coinPage/coin1/btn");
            Assert.Equal(PopupType.notice, GameManager.instance.GetTopPopupType());
            // Offline, the coin1 tap opens a notice and the coin balance is unchanged.
            Assert.Equal(Localization.Get("PS_UI_0184"), Text("UI/Popups/notice/lblMsg"));
            Assert.Equal(1100, UserStorage.Coin);

            // A reinstall forgets the ad removal; restoring from the options brings it back.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            GameManager.instance.ClosePopupWithoutTween(PopupType.notice);
            GameManager.instance.ClosePopupWithoutTween(PopupType.shop);
            // Clearing the flag here stands in for the fresh install the restore is meant to
            // recover from.
            UserStorage.NoAds = false;
            Tap("UI/Scenes/Title/btnOption");
            Tap("UI/Scenes/Option/btnRestore");
            // With approvals on, the restore finds the ad removal and sets the flag again.
            Assert.True(UserStorage.NoAds);
            Assert.Equal(PopupType.RestoreDone, GameManager.instance.GetTopPopupType());
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // Approval is turned off again so that later tests see declines.
            FakeStore.ApprovePurchasesForTest(false);
            Unload(ntp);
        }
    }
}

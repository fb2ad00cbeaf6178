/*
 * Tests for the option screen, driven two ways. GameRun starts the game on a data folder seeded by
 * GameRun.Saved. Play returns the screen as text lines naming scenes, popups, buttons and labels,
 * while Do returns what a single step logs. The network test runs in-process through
 * InProcess.LoadMain, Tap and GameManager, because it must flip the static
 * Application.internetReachability. The cloud tests pass one run's CloudDir to a second run so
 * both share a cloud, and they read cloud.json directly as proof of what a save wrote.
 */
using System.IO;
using Qualetro;
using UnityEngine;
using Xunit;

/// <summary>
/// The option screen: restoring purchases, the language, cloud save and load, signing in and out,
/// and what needs the network without it.
/// </summary>
[Collection("InProcess")]
public class OptionTests
{
    /// <summary>
    /// The file a cloud save writes inside the cloud folder; whether it exists shows whether
    /// anything was saved.
    /// </summary>
    const string CLOUD = "cloud.json";

    [Fact]
    public void RestoreOnAnUnpaidStoreFindsNothingAndSaysDone()
    {
        using (var game = new GameRun(GameRun.Saved()))
        {
            Assert.Contains("scene Option", game.Play("click btnOption"));
            // The restore reaches FakeStore, which reports zero purchases, yet the RestoreDone
            // popup still opens.
            Assert.Contains("[FakeStore] restore: 0 purchases", game.Do("click btnRestore"));
            Assert.Equal("RestoreDone", GameRun.Top(game.Look()));
            // Null means the key was never written, not that it was written as false.
            Assert.Null(game.Pref("User.NoAds"));
        }
    }

    [Fact]
    public void ChosenLanguageIsKeptAndOneNotOfferedFallsBackToEnglish()
    {
        using (var game = new GameRun(GameRun.Saved("Language", "xx")))
        {
            // The unoffered code "xx" is already replaced by "en" in prefs when the run starts,
            // before any screen is touched.
            Assert.Equal("en", game.Pref("Language"));
            string screen = game.Play("click btnOption", "click btnLanguage");
            Assert.Equal("language", GameRun.Top(screen));
            // Each offered language has its own button under lang_<code>/btn_<code>.
            Assert.Contains("button lang_ja/btn_ja", screen);

            game.Do("click btn_ja");
            // The choice is stored on the click itself, before the popup is closed.
            Assert.Equal("ja", game.Pref("Language"));
            // A null top means no popup remains open.
            Assert.Null(GameRun.Top(game.Play("click btnClose")));
        }
        // With none chosen, a device in Taiwan starts in traditional Chinese.
        using (var game = new GameRun(GameRun.Saved("Language", ""), null, "zh_TW.UTF-8"))
        {
            // The third argument is the device locale: "zh_TW.UTF-8" is stored as "zh-tw",
            // lowercase with a hyphen.
            Assert.Equal("zh-tw", game.Pref("Language"));
        }
        // A launch in the chosen language sets up its fonts at start.
        Ntp.NtpResponder ntp = InProcess.LoadMain(true, "Language", "ja");
        try
        {
            // The header font reference's replacement already points at the Japanese font right
            // after LoadMain, so the swap happens at start.
            Assert.Equal("Font_Header_ja", Resources.Load<GameObject>("Fonts/FontRef_Header").GetComponent<UIFont>().replacement.name);
        }
        finally
        {
            // Unloading in finally means a failed assertion still unloads the game. The shared
            // collection keeps these tests from running in parallel.
            InProcess.Unload(ntp);
        }
    }

    [Fact]
    public void CloudSaveAsksThenWritesProgressToTheCloud()
    {
        using (var game = new GameRun(GameRun.Saved("User.Hint", "7", "coin", "123")))
        {
            string screen = game.Play("click btnOption", "click btnSaveLoad", "click btnSave");
            // The warning sets the cloud's values (old, 0 while the cloud is empty) beside this
            // device's values (new).
            string warning = GameRun.Popup(screen, "warningDataSave");
            Assert.Contains("label lblOldHint: 0", warning);
            Assert.Contains("label lblNewHint: 7", warning);
            Assert.Contains("label lblNewCoins: 123", warning);
            // Nothing is written until the player confirms.
            Assert.False(File.Exists(Path.Combine(game.CloudDir, CLOUD)));

            screen = game.Play("click btnOk");
            Assert.Equal("notice", GameRun.Top(screen));
            Assert.Contains("label lblMsg: " + FlowTests.En("PS_UI_0075"), screen);
            string cloud = File.ReadAllText(Path.Combine(game.CloudDir, CLOUD));
            // The values were seeded as the strings "7" and "123" but are written as unquoted JSON
            // numbers.
            Assert.Contains("\"User.Hint\":7", cloud);
            Assert.Contains("\"coin\":123", cloud);
        }
    }

    [Fact]
    public void CloudLoadBringsSavedProgressToAnotherDeviceButNotFromAnEmptyCloud()
    {
        string cloudDir;
        using (var game = new GameRun(GameRun.Saved("User.Hint", "7", "coin", "123", "0_1", "1|0|3|2|1")))
        {
            cloudDir = game.CloudDir;
            string screen = game.Play("click btnOption", "click btnSaveLoad", "click btnLoad");
            // Loading from an empty cloud shows only a notice, not the warning.
            Assert.Contains("label lblMsg: " + FlowTests.En("PS_UI_0078"), GameRun.Popup(screen, "notice"));
            // Closes the notice and saves, so the second run finds a filled cloud.
            game.Play("click btnClose", "click btnSave", "click btnOk");
        }

        // Another device: nothing of its own yet, the same cloud.
        using (var game = new GameRun(GameRun.Saved(), cloudDir))
        {
            string screen = game.Play("click btnOption", "click btnSaveLoad", "click btnLoad");
            string warning = GameRun.Popup(screen, "warningDataLoad");
            // On load the sides swap: old is this device's 0 and new is the cloud's 7.
            Assert.Contains("label lblOldHint: 0", warning);
            Assert.Contains("label lblNewHint: 7", warning);
            // Until OK is clicked, nothing from the cloud is copied.
            Assert.Null(game.Pref("coin"));

            screen = game.Play("click btnOk");
            Assert.Contains("label lblMsg: " + FlowTests.En("PS_UI_0072"), GameRun.Popup(screen, "notice"));
            Assert.Equal("7", game.Pref("User.Hint"));
            Assert.Equal("123", game.Pref("coin"));
            // Every saved key comes back as a string, the stage record included.
            Assert.Equal("1|0|3|2|1", game.Pref("0_1"));
        }
    }

    [Fact]
    public void SignedOutTheCloudIsClosedUntilSignedInAgain()
    {
        string dir;
        using (var game = new GameRun(GameRun.Saved()))
        {
            dir = game.DataDir;
            string screen = game.Play("click btnOption");
            Assert.Contains("button btnLogout", screen);
            Assert.DoesNotContain("button btnLogin", screen);

            screen = game.Play("click btnLogout");
            Assert.Contains("button btnLogin", screen);
            Assert.DoesNotContain("button btnLogout", screen);
        }
        // Signed out, a relaunch stays signed out.
        using (var game = new GameRun(dir))
        {
            // Built from the same data folder without new prefs, so the signed-out state must have
            // been stored.
            string screen = game.Play("click btnOption");
            Assert.Contains("button btnLogin", screen);
            screen = game.Play("click btnSaveLoad", "click btnSave");
            // Signed out, Save shows a notice instead of the warning.
            Assert.Contains("label lblMsg: " + FlowTests.En("PS_UI_0086"), GameRun.Popup(screen, "notice"));

            // The two closes back out of the notice and the save/load popup.
            screen = game.Play("click btnClose", "click btnClose", "click btnLogin");
            Assert.Contains("button btnLogout", screen);
            // Once signed in again, Save reaches the warning as before.
            Assert.Equal("warningDataSave", GameRun.Top(game.Play("click btnSaveLoad", "click btnSave")));
        }
    }

    [Fact]
    public void WithoutNetworkCloudAndRestoreOnlySayWhy()
    {
        Ntp.NtpResponder ntp = InProcess.LoadMain();
        try
        {
            InProcess.Tap("UI/Scenes/Title/btnOption");
            // The network is cut only after the options screen is open.
            Application.internetReachability = NetworkReachability.NotReachable;
            foreach (string button in new[] { "Scenes/Option/btnRestore", "Scenes/Option/btnSaveLoad", "Popups/selectSaveLoad/btnSave", "Popups/selectSaveLoad/btnLoad" })
            {
                InProcess.Tap("UI/" + button);
                // SaveLoad only opens the selectSaveLoad popup whose Save and Load buttons come
                // next in the loop, so it has no notice to check.
                if (button.EndsWith("SaveLoad")) continue;
                Assert.Equal(PopupType.notice, GameManager.instance.GetTopPopupType());
                // Restore gets key PS_UI_0184, which is the same message a shop purchase shows
                // offline; Save and Load get PS_UI_0087.
                Assert.Equal(Localization.Get(button.EndsWith("Restore") ? "PS_UI_0184" : "PS_UI_0087"), InProcess.Text("UI/Popups/notice/lblMsg"));
                // Without closing, the next tap's notice could not be told from this one.
                GameManager.instance.ClosePopupWithoutTween(PopupType.notice);
            }
            // In-process, the GAME_CLOUD_PATH environment variable names the cloud folder; no file
            // means the offline Save wrote nothing.
            Assert.False(File.Exists(Path.Combine(System.Environment.GetEnvironmentVariable("GAME_CLOUD_PATH"), CLOUD)));
        }
        finally
        {
            // Reachability is a static setting, so it is restored for the tests that run after
            // this one.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            InProcess.Unload(ntp);
        }
    }
}

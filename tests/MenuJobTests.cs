/*
 * Plays the game through a TestGame harness the way a player would: each test builds a game,
 * brings it to the menu, clicks objects by name, lets time pass with Wait and then checks texts,
 * active objects, coin and progress values and saved keys. Tests that end with Restart and about
 * seven seconds of waiting prove that a choice outlives a fresh start. Effects outside the game,
 * such as opened URLs, ad requests and quitting, are read from EngineHost.log and
 * EngineHost.quitRequested, and queued reminders from NotificationManager.Pending.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The splash, the menu, the garage, the map, the settings and the shop, as a player uses them.
public class MenuJobTests
{
    [Fact]
    public void StartMigratesTheOldSaveShowsTheLogoAndOpensTheMenu()
    {
        using var game = new TestGame();
        // These keys and the file below form the old save that the first start migrates: the menu
        // later shows stage 2-3 and 500 coins, and car 0's upgrade 1 reads level 2, the value at
        // index 1 of the miniCooper array.
        PlayerPrefs.SetInt("actualLevel", 2);
        PlayerPrefs.SetInt("actualSection", 3);
        PlayerPrefs.SetInt("playerMoney", 500);
        using (FileStream file = File.Create(Path.Combine(game.dataPath, "unlockedUpdates.data")))
            new BinaryFormatter().Serialize(file, new UnlockedUpdateLevels
            {
                miniCooper = new[] { 1, 2, 0, 0, 0, 0, 0, 0 }, dodge = new int[8], porshce = new int[8], mercedes = new int[8]
            });
        // One second in, the splash scene is up, the splash ad has been requested and the play
        // text is already localized.
        game.Start().Wait(1);
        Assert.Equal("splash", game.Scene);
        Assert.Contains("Ad SDK: ShowSplash", EngineHost.log);
        Assert.Equal(LocalizationManager.i.GetText(LString.PLAY), TextManager.playText);
        // At 3.2 seconds the logo has faded fully in (alpha 1 to two decimals); three more
        // seconds, 6.2 in all, reach the menu.
        game.Wait(3.2f);
        Assert.Equal(1f, game.Find("logo").GetComponent<Image>().color.a, 2);
        game.Wait(3);
        Assert.Equal("menu", game.Scene);
        Assert.Equal(TextManager.stageText + " 2-3", game.Text("stageText"));
        Assert.Equal("500 <sprite=0>", game.Text("coinText"));
        Assert.Equal(2, GameData.GetCarUpgradeLevel(0, 1));

        // After a restart and seven seconds back to the menu, the migrated coins, section and
        // upgrade must read the same.
        game.Restart();
        game.Wait(7);
        Assert.Equal(500, CoinManager.coins);
        Assert.Equal(3, GameData.ActualSectionId);
        Assert.Equal(2, GameData.GetCarUpgradeLevel(0, 1));
    }

    [Fact]
    public void LanguageButtonsRollEveryMenuTextAndTheChoiceIsKept()
    {
        using var game = new TestGame().Seasoned().ToMenu();
        // The seven languages wrap in the order of codes, so from index 6 (pt) the right button
        // goes to 0 (ch).
        int next = (TextManager.languageIdx + 1) % 7;
        string[] codes = { "ch", "en", "de", "es", "fr", "it", "pt" };
        game.Click("settingsButton");
        game.Wait(1);
        game.Click("languageRightButton");
        Assert.Equal(next, TextManager.languageIdx);
        // The flag sprite and the play, settings header and shop texts all switch to the chosen
        // language at once.
        Assert.Equal("flag_" + codes[next], game.Find("languageImg").GetComponent<Image>().sprite.name);
        Assert.Equal(LocalizationManager.i.GetText(codes[next], LString.PLAY), game.Text("playText"));
        Assert.Equal(LocalizationManager.i.GetText(codes[next], LString.SETTINGS), game.Text("settingsHeaderText"));
        Assert.Equal(LocalizationManager.i.GetText(codes[next], LString.SHOP), game.Text("shopButtonText"));

        game.Restart();
        game.Wait(7);
        Assert.Equal(next, TextManager.languageIdx);
        Assert.Equal(LocalizationManager.i.GetText(codes[next], LString.PLAY), game.Text("playText"));
    }

    [Fact]
    public void IntroTypesLetterByLetterAndSkipClosesItForGood()
    {
        using var game = new TestGame().ToMenu();
        Assert.True(game.Active("intro"));
        game.Wait(3.5f);
        string typed = game.Text("introText");
        // After 3.5 seconds the intro is partly typed: at least one letter but not all, and what
        // is shown is a prefix of the full text (StartsWith takes the expected prefix first).
        Assert.InRange(typed.Length, 1, TextManager.introText.Length - 1);
        Assert.StartsWith(typed, TextManager.introText);
        game.Click("introSkipButton");
        game.Wait(1);
        Assert.False(game.Active("intro"));

        // Skipping is kept: after a restart the intro stays closed.
        game.Restart();
        game.Wait(7);
        Assert.False(game.Active("intro"));
    }

    [Fact]
    public void AfterTheLastStageTheRoadRunsToTheFinishTheOutroTypesThenTheGameFinishedWindow()
    {
        using var game = new TestGame().Seasoned();
        // Level 4, section 3 is the last stage, so reaching its finish ends the game.
        GameData.SetActualLevelId(4);
        GameData.SetActualSectionId(3);
        GameData.SetActualCarIndex(3);
        game.ToMenu();
        CarController car = game.Play();
        // Five units short of the finish, eight seconds of gas are enough to cross it.
        car.transform.position = LevelController.Instance.finishPosition.position - new Vector3(5, 0, 0);
        game.Do("press gas");
        game.Wait(8);
        Assert.True(GameData.IsGameFinished);
        // Five seconds reach the menu and three more let the map run, leaving the marker on
        // finishX and the outro partly typed.
        game.Click("resultGarageButton");
        game.Wait(5);
        Assert.Equal("menu", game.Scene);
        game.Wait(3);
        Assert.Equal(game.Find("finishX").transform.position, game.Find("actualCheckpointMarker").transform.position);
        Assert.True(game.Active("outro"));
        Assert.StartsWith(game.Text("outroText"), TextManager.outroText);
        game.Click("outroSkipButton");
        game.Wait(1);
        Assert.False(game.Active("outro"));
        // Skipping the outro opens the game-finished window and clears ShowOutro.
        Assert.True(game.Active("gameFinishedWindow"));
        Assert.False(GameData.ShowOutro);
    }

    [Fact]
    public void TutorialLeadsThroughUpgradeBuyAndPlayAndTheBuyIsSaved()
    {
        // In a fresh game, waiting four seconds and skipping the intro leaves the first tutorial
        // arrows on the upgrades.
        using var game = new TestGame().ToMenu();
        game.Wait(4);
        game.Click("introSkipButton");
        game.Wait(1);
        Assert.True(game.Active("upgradeTutorialArrows"));
        game.Click("upgrade4");
        game.Wait(1);
        Assert.False(game.Active("upgradeTutorialArrows"));
        Assert.True(game.Active("buyButtonTutorialArrows"));
        Assert.Equal(TextManager.upgradeNameTexts[4], game.Text("upgradeWindowHeaderText"));
        Assert.Equal(TextManager.upgradeInfoTexts[4], game.Text("upgradeWindowInfoText"));
        Assert.Equal("50 <sprite=0>", game.Text("buyButtonText"));
        // Upgrade 4's first level costs 50 and the buy leaves 0 coins; it is saved at once as
        // index 4 of the car0 int array and the tile shows 1 of 8.
        game.Click("buyButton");
        Assert.Equal(0, CoinManager.coins);
        Assert.Equal(1, PlayerPrefsX.GetIntArray("car0")[4]);
        Assert.Equal("1/8", game.Find("upgrade4").GetComponent<UpgradeUIObject>().levelText.text);
        game.Wait(1);
        Assert.False(game.Active("upgradeInfoWindow"));
        Assert.True(game.Active("playButtonTutorialArrows"));

        game.Click("upgrade0");
        game.Wait(1);
        Assert.False(game.Find("buyButton").GetComponent<Button>().interactable);
        // The debug buttons jump upgrade 0 to level 8, where the price reads MAX and the turbo
        // object shows, then reset every upgrade of car 0 to 0.
        game.Click("debugMaxButton");
        Assert.Equal(8, GameData.GetCarUpgradeLevel(0, 0));
        Assert.Equal("MAX", game.Find("upgrade0").GetComponent<UpgradeUIObject>().priceText.text);
        Assert.True(game.Active("turbo"));
        game.Click("debugResetButton");
        Assert.Equal(0, GameData.GetTotalUpgrades(0));
        Assert.Equal("0/8", game.Find("upgrade0").GetComponent<UpgradeUIObject>().levelText.text);
    }

    [Fact]
    public void MapShowsTheRoadToTheCurrentSectionAndAnimatesALevelUp()
    {
        using var game = new TestGame().Seasoned();
        // With section 3 and isLevelUp set before the menu loads, the menu opens on the map and
        // keeps its garage button off while the level-up plays.
        GameData.SetActualSectionId(3);
        GameController.isLevelUp = true;
        game.ToMenu();
        Assert.True(game.Active("map"));
        Assert.False(game.Find("mapGarageBtn").GetComponent<Button>().interactable);
        // After four seconds the marker sits on checkpoint1_3, the earlier checkpoint1_2 is green
        // and the later checkpoint2_1 black, the rate-us window is open and isLevelUp is cleared.
        game.Wait(4);
        Assert.True(game.Active("animatedRoad"));
        Assert.Equal(game.Find("checkpoint1_3").transform.position, game.Find("actualCheckpointMarker").transform.position);
        Assert.Equal(Color.green, game.Find("checkpoint1_2").GetComponent<SpriteRenderer>().color);
        Assert.Equal(Color.black, game.Find("checkpoint2_1").GetComponent<SpriteRenderer>().color);
        Assert.Equal("S-1-3", game.Find("mapActualPositionText").GetComponent<TMPro.TextMeshPro>().text);
        Assert.True(game.Active("rateUsWindow"));
        Assert.False(GameController.isLevelUp);
        Assert.True(game.Find("mapGarageBtn").GetComponent<Button>().interactable);
    }

    [Fact]
    public void OnceTheGameIsFinishedACheckpointTapPicksItsStageAndCar()
    {
        using var game = new TestGame().Seasoned();
        // With the game finished, tapping checkpoint2_3 selects level 2, section 3 and car 1, and
        // the garage swaps car0 for car1.
        GameData.SetIfGameIsFinished(true);
        game.ToMenu();
        game.Click("mapButton");
        game.Wait(1);
        game.Do("tap checkpoint2_3");
        Assert.Equal(2, GameData.ActualLevelId);
        Assert.Equal(3, GameData.ActualSectionId);
        Assert.Equal(1, GameData.ActualCarIndex);
        Assert.Equal(TextManager.stageText + " 2-3", game.Text("stageText"));
        Assert.True(game.Active("car1"));
        Assert.False(game.Active("car0"));
    }

    [Fact]
    public void SettingsToggleAndKeepMusicAndSoundRateUsOpensTheStoreQuitAsksThenQuits()
    {
        using var game = new TestGame().Seasoned().ToMenu();
        game.Click("settingsButton");
        game.Wait(1);
        // One click each turns music and sound off; musicDisGO becomes active while music is off.
        game.Click("musicButton");
        game.Click("soundButton");
        Assert.False(GameData.IsMusicEnabled);
        Assert.True(game.Active("musicDisGO"));
        // Rate us is seen only as an OpenURL line in the engine log.
        game.Click("rateUsButton");
        Assert.Contains(EngineHost.log, line => line.StartsWith("OpenURL market://details?id="));
        game.Click("backButton");
        game.Wait(1);
        Assert.False(game.Active("settingsWindow"));
        // Quit asks first: No closes the question, Yes sets quitRequested; both switches must stay
        // off after a restart.
        game.Click("quitButton");
        game.Wait(1);
        game.Click("noButton");
        game.Wait(1);
        Assert.False(game.Active("quitWindow"));
        game.Click("quitButton");
        game.Wait(1);
        game.Click("yesButton");
        Assert.True(EngineHost.quitRequested);

        game.Restart();
        game.Wait(7);
        Assert.False(GameData.IsMusicEnabled);
        Assert.False(GameData.IsSoundsEnabled);
    }

    [Fact]
    public void DailyBonusPaysStartsA24HourCountdownAndSetsAReminder()
    {
        using var game = new TestGame().Seasoned(100).ToMenu();
        game.Click("shopButton");
        game.Wait(1);
        // Claiming starts a 24-hour wait: one second later the button reads 23:59:5x and is off,
        // and the second pending notification is due in 24 hours.
        game.Click("claimButton");
        Assert.Equal(250, CoinManager.coins);
        game.Wait(1);
        Assert.Matches(@"^23:59:5\d$", game.Text("claimBtnText"));
        Assert.False(game.Find("claimButton").GetComponent<Button>().interactable);
        Assert.Equal(TimeSpan.FromHours(24), ((NotificationParams)NotificationManager.Pending[1]).Delay);
        Assert.Equal("+ 250 <sprite=0>", game.Text("claimWindowText"));
    }

    [Fact]
    public void TheCountdownRunsWhereTheDeviceWritesDatesWithDots()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Switches the current culture to German, whose dates use dots, and restores it in finally
        // so later tests run under the old one.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using var game = new TestGame().Seasoned(100).ToMenu();
            game.Click("shopButton");
            game.Wait(1);
            game.Click("claimButton");
            game.Wait(1);
            Assert.Matches(@"^23:59:5\d$", game.Text("claimBtnText"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void VideosCountUpAndPayAtTheLastTheDoublerAndTheMenuAdPay()
    {
        using var game = new TestGame().Seasoned(100).ToMenu();
        game.Click("shopButton");
        game.Wait(1);
        // The wallet pays on the third of three videos: two clicks show 2/3 with coins still 100,
        // the third adds 350 and resets the count.
        game.Click("walletButton");
        game.Click("walletButton");
        Assert.Equal("看视频:2/3", game.Find("walletButton").GetComponentInChildren<TMPro.TMP_Text>().text);
        Assert.Equal(100, CoinManager.coins);
        game.Click("walletButton");
        Assert.Equal(450, CoinManager.coins);
        Assert.Equal("看视频:0/3", game.Find("walletButton").GetComponentInChildren<TMPro.TMP_Text>().text);
        // Five clicks still leave coinDoubler at 2, with the button off; the doubler and its
        // purchase flag must survive a restart.
        for (int i = 0; i < 5; i++) game.Click("doublerButton");
        Assert.Equal(2, CoinManager.coinDoubler);
        Assert.False(game.Find("doublerButton").GetComponent<Button>().interactable);
        game.Click("shopCloseButton");
        game.Wait(1);
        // The menu's ad button then pays 150, from 450 to 600.
        game.Click("adButton");
        Assert.Equal(600, CoinManager.coins);

        game.Restart();
        game.Wait(7);
        Assert.Equal(2, CoinManager.coinDoubler);
        Assert.True(UnityIAP.cashDoublerPurchased);
    }

    [Fact]
    public void WithNoVideoReadyTheTipSaysSoAndNothingIsPaid()
    {
        using var game = new TestGame().Seasoned(100).ToMenu();
        game.Click("shopButton");
        game.Wait(1);
        // With no video ready the bag button shows the tip, pays nothing and leaves its count
        // under playAudioTimes_ plus its id at 0.
        ASCSDKInterface.videoReady = false;
        game.Click("bagButton");
        Assert.Equal("暂时没有视频，请稍后再试", game.Find("tipText").GetComponent<Text>().text);
        Assert.Equal(100, CoinManager.coins);
        Assert.Equal(0, PlayerPrefs.GetInt("playAudioTimes_bagOfCashBtnText"));
    }

    [Fact]
    public void WelcomeOfferCountsDownAndTheStoreAnswersUnpaid()
    {
        using var game = new TestGame().Seasoned(100).ToMenu();
        game.Wait(2);
        // Two seconds after the menu opens, the offer window sits at (0, -180) and its timer reads
        // 14:5x.
        Assert.Equal(new Vector2(0, -180), game.Find("welcomeOfferWindow").GetComponent<RectTransform>().anchoredPosition);
        Assert.Matches(@"^14:5\d$", game.Text("welcomeOfferTimerText"));
        // The purchase started by the button comes back unpaid: coins, the expired flag and the
        // button stay as they were.
        game.Click("welcomeOfferButton");
        Assert.Equal(100, CoinManager.coins);
        Assert.False(PlayerPrefs.HasKey("welcomeOfferExpired"));
        Assert.True(game.Find("welcomeOfferButton").GetComponent<Button>().interactable);
    }

    [Fact]
    public void APaidWelcomeOfferAddsItsCoinsAndExpires()
    {
        using var game = new TestGame().Seasoned(100).ToMenu();
        game.Wait(2);
        // Handing a welcome_offer purchase straight to the store callback adds 50000 coins, 100 to
        // 50100, marks the offer expired and turns its button off; four seconds later the window
        // is gone.
        UnityIAP.Instance.ProcessPurchase(new PurchaseEventArgs(new Product("welcome_offer")));
        Assert.Equal(50100, CoinManager.coins);
        Assert.True(PlayerPrefsX.GetBool("welcomeOfferExpired"));
        Assert.False(game.Find("welcomeOfferButton").GetComponent<Button>().interactable);
        game.Wait(4);
        Assert.False(game.Active("welcomeOfferWindow"));
    }
}

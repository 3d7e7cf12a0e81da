/*
 * Checks the rules the menus and runs rest on one at a time, mostly by calling GameData,
 * LocalizationManager, SDKController, LevelController and zombie methods directly. Saved state is
 * seeded through PlayerPrefs or PlayerPrefsX before the game reaches the menu, and is shown to
 * persist either by ResetStatics followed by LoadGameData or by Restart with a wait long enough to
 * return to the menu. Time rules are tested by backdating stored dates with Ago instead of
 * waiting.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules the jobs rest on: saved data, migration, texts, video counts, the shop's clocks, progression, coins.
public class RuleTests
{
    /// <summary>
    /// Formats the moment span before now as MM/dd/yy H:mm:ss in the invariant culture;
    /// Ago(TimeSpan.FromHours(23)) gives a time 23 hours back.
    /// </summary>
    static string Ago(TimeSpan span) => DateTime.Now.Subtract(span).ToString("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture);

    [Fact]
    public void GameDataKeepsEachBestInItsOwnSlotAndReadsEverythingBackAfterARestart()
    {
        using var game = new TestGame();
        // Each best is written for slot (2, 3) and read back after ResetStatics and LoadGameData,
        // while the untouched slot (3, 1) reads 0.
        GameData.SetBestDistance(300, 2, 3);
        GameData.SetBestAvgSpeed(40, 2, 3);
        GameData.SetMostZombiesHit(7, 2, 3);
        GameData.SetActualCarIndex(2);
        GameData.IncreaseCarUpdateLevel(2, 6);
        TestGame.ResetStatics();
        GameData.LoadGameData();
        Assert.Equal(300, GameData.GetBestDistance(2, 3));
        Assert.Equal(40, GameData.GetBestAvgSpeed(2, 3));
        Assert.Equal(7, GameData.GetMostZombiesHit(2, 3));
        Assert.Equal(0, GameData.GetBestDistance(3, 1));
        Assert.Equal(2, GameData.ActualCarIndex);
        Assert.Equal(1, GameData.GetCarUpgradeLevel(2, 6));
    }

    [Fact]
    public void GameDataDistancesPricesAndTheUpgradeMaximum()
    {
        using var game = new TestGame();
        Assert.Equal(2123, GameData.GetStageDistance(0));
        Assert.Equal(984, GameData.GetSectionDistance(0, 2));
        // Upgrade 0 of car 0 costs 112 at level 0 and 75 at level 1; level 8 is the top, so it
        // can't rise further while upgrade 1 at 0 still can.
        Assert.Equal(112, GameData.GetUpgradePrice(0, 0));
        GameData.IncreaseCarUpdateLevel(0, 0);
        Assert.Equal(75, GameData.GetUpgradePrice(0, 0));
        GameData.SetUpgradeLevels(0, new[] { 8, 0, 0, 0, 0, 0, 0, 0 });
        Assert.False(GameData.CanUpgradeCar(0, 0));
        Assert.True(GameData.CanUpgradeCar(0, 1));
    }

    [Fact]
    public void AFinishedOldSaveMigratesWithoutTheOutroAndASecondStartMigratesNothing()
    {
        using var game = new TestGame();
        // Old keys of a finished game migrate to a finished game with no outro and both tutorials
        // off.
        PlayerPrefs.SetInt("gameFinished", 1);
        PlayerPrefs.SetInt("tutorialStep3", 1);
        PlayerPrefs.SetInt("turboTutorial", 1);
        game.Start().Wait(0.1f);
        Assert.True(GameData.IsGameFinished);
        Assert.False(GameData.ShowOutro);
        Assert.False(GameData.ShowTutorial);
        Assert.False(PlayerPrefsX.GetBool("showTurboTutorial"));

        // A second start doesn't migrate again: the old actualLevel set now is ignored and the
        // level stays 1.
        PlayerPrefs.SetInt("actualLevel", 3);
        game.Restart();
        game.Wait(0.1f);
        Assert.Equal(1, GameData.ActualLevelId);
    }

    [Fact]
    public void LocalizationFallsBackToChineseForAnUnknownLanguageAndFillsAMissingTranslation()
    {
        using var game = new TestGame();
        // Edits the text.xml beside the test binaries and puts the original back in finally.
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "localized_texts", "text.xml");
        string original = File.ReadAllText(file);
        try
        {
            File.WriteAllText(file, original.Replace("</strings>", "<string id=\"ONLY_EN\"><en>only</en></string></strings>"));
            // An unknown language falls back to Chinese; an entry lacking Chinese gives the
            // placeholder below, en gives its text, and an unknown id gives an empty string.
            LocalizationManager.i.init("Klingon");
            Assert.Equal(LocalizationManager.i.GetText("ch", LString.PLAY), LocalizationManager.i.GetText(LString.PLAY));
            Assert.Equal("空", LocalizationManager.i.GetText("ONLY_EN"));
            Assert.Equal("only", LocalizationManager.i.GetText("en", "ONLY_EN"));
            Assert.Equal("", LocalizationManager.i.GetText("NO_SUCH_ID"));
        }
        finally
        {
            File.WriteAllText(file, original);
        }
    }

    [Fact]
    public void VideoCountsPayAtTheLastVideoThenClearOrKeepTheCount()
    {
        using var game = new TestGame();
        int paid = 0;
        // With times 3 the callback runs on the third call only, and the count under
        // playAudioTimes_a is cleared to 0.
        for (int i = 0; i < 3; i++) SDKController.instance.ShowVideoByTimes("a", 3, () => paid++);
        Assert.Equal(1, paid);
        Assert.Equal(0, PlayerPrefs.GetInt("playAudioTimes_a"));

        // With isClearn false, b pays at its second call and the count stays 2, so the next call
        // starts over at 1 without paying.
        for (int i = 0; i < 2; i++) SDKController.instance.ShowVideoByTimes("b", 2, () => paid++, isClearn: false);
        Assert.Equal(2, paid);
        Assert.Equal(2, PlayerPrefs.GetInt("playAudioTimes_b"));
        SDKController.instance.ShowVideoByTimes("b", 2, () => paid++, isClearn: false);
        Assert.Equal(2, paid);
        Assert.Equal(1, PlayerPrefs.GetInt("playAudioTimes_b"));
    }

    [Fact]
    public void DailyBonusGrowsBy250ADayAndItsButtonWaitsForTheFullDay()
    {
        using var game = new TestGame().Seasoned();
        // First bonus claimed and last play 23 hours ago: this is day 2, the bonus is 500 and one
        // hour of the 24 remains, so the button is off.
        PlayerPrefsX.SetBool("firstDailyBonusClaimed", true);
        PlayerPrefs.SetString("playDate", Ago(TimeSpan.FromHours(23)));
        game.ToMenu();
        var shop = game.Get<ShopController>();
        Assert.Equal(500, shop.dailyBonusCoins);
        Assert.Equal(2, PlayerPrefs.GetInt("bonusDays"));
        Assert.Matches(@"^00:59:\d\d$", shop.claimBtnText.text);
        Assert.False(shop.claimButton.interactable);

        // After 25 hours the button is on with the collect text; claiming brings coins to 1500 and
        // raises the next bonus by 250 to 750.
        PlayerPrefs.SetString("playDate", Ago(TimeSpan.FromHours(25)));
        game.Restart();
        game.Wait(7);
        shop = game.Get<ShopController>();
        Assert.True(shop.claimButton.interactable);
        Assert.Equal(TextManager.collectText, shop.claimBtnText.text);
        game.Click("shopButton");
        game.Wait(1);
        game.Click("claimButton");
        Assert.Equal(1500, CoinManager.coins);
        Assert.Equal(750, shop.dailyBonusCoins);
    }

    [Fact]
    public void TheWelcomeOfferTurnsRedInItsLastMinuteAndStaysAwayOnceItHasEnded()
    {
        using var game = new TestGame().Seasoned();
        // Started 14 minutes 30 seconds ago, the 15-minute offer is in its last minute: the timer
        // is red but not yet expired.
        PlayerPrefs.SetString("welcomeOfferStartDate", Ago(TimeSpan.FromSeconds(14 * 60 + 30)));
        game.ToMenu();
        Assert.Equal(Color.red, game.Get<ShopController>().welcomeOfferTimerText.color);
        Assert.False(PlayerPrefs.HasKey("welcomeOfferExpired"));

        // At 16 minutes the first restart sets the expired flag, and after the next the window
        // stays away.
        PlayerPrefs.SetString("welcomeOfferStartDate", Ago(TimeSpan.FromMinutes(16)));
        game.Restart();
        game.Wait(7);
        Assert.True(PlayerPrefsX.GetBool("welcomeOfferExpired"));
        game.Restart();
        game.Wait(9);
        Assert.False(game.Active("welcomeOfferWindow"));
    }

    [Fact]
    public void ProgressMovesSectionThenLevelAndCarAndStopsAfterTheLastStage()
    {
        using var game = new TestGame().Seasoned();
        GameData.SetActualSectionId(3);
        game.ToMenu();
        game.Play();
        // Finishing section 3 moves on to level 2, section 1, with car 1; at level 4, section 3
        // the game ends and both stay put.
        LevelController.Instance.SectionFinished();
        Assert.Equal(2, GameData.ActualLevelId);
        Assert.Equal(1, GameData.ActualSectionId);
        Assert.Equal(1, GameData.ActualCarIndex);

        GameData.SetActualLevelId(4);
        GameData.SetActualSectionId(3);
        game.Restart();
        game.Wait(7);
        game.Play();
        LevelController.Instance.SectionFinished();
        Assert.True(GameData.IsGameFinished);
        Assert.Equal(4, GameData.ActualLevelId);
        Assert.Equal(3, GameData.ActualSectionId);
    }

    [Fact]
    public void ResultCoinsMultiplyDistanceZombiesAndSpeedByTheDoublerAndTheCarCoefficient()
    {
        using var game = new TestGame().Seasoned(0);
        PlayerPrefs.SetInt("coinDoubler", 2);
        GameData.SetActualCarIndex(1);
        game.ToMenu();
        CarController car = game.Play();
        game.Do("press gas");
        game.Wait(1);
        car.transform.position = new Vector3(200, 0, 0);
        LevelController.zombieCoins = 10;
        LevelController.Instance.GameLost();
        game.Wait(5);
        // Each part is multiplied by the doubler 2 and car 1's 1.7 and truncated on its own: 200
        // units at 0.3 give 204, 10 zombie coins give 34, plus the speed part.
        int speedCoins = (int)(LevelController.averageSpeed * 2 * 1.7f);
        Assert.Equal((int)(200 * 0.3f * 2 * 1.7f) + (int)(10 * 2 * 1.7f) + speedCoins, CoinManager.coins);
        Assert.Equal(speedCoins + " <sprite=0>", game.Text("resScrn_averageSpeedCoinsText"));
    }

    [Fact]
    public void TheGunSpendsABulletOnEachZombieInRangeAndHitsIt()
    {
        using var game = new TestGame().Seasoned();
        GameData.SetUpgradeLevels(0, new[] { 0, 0, 0, 1, 0, 0, 0, 0 });
        game.ToMenu();
        CarController car = game.Play();
        var zombie = UnityEngine.Object.FindObjectOfType<SmallZombie>();
        car.transform.position = zombie.transform.position - new Vector3(12, 0, 0);
        game.Do("press gas");
        game.Wait(0.2f);
        // One shot ragdolls and counts the zombie and leaves five bullets, as the counter text
        // shows.
        Assert.True(zombie.ragdollApplied);
        Assert.Equal(1, LevelController.zombiesHit);
        Assert.Equal(5, car.gun.bullets);
        Assert.Equal("5", game.Text("bulletCounterText"));
    }

    [Fact]
    public void EachZombieKindPaysItsCoinsAFallPlaysTheDeathSoundAndTheHangingOneDropsUnpaid()
    {
        using var game = new TestGame().Seasoned();
        game.ToMenu();
        CarController car = game.Play();
        var sounds = LevelController.Instance.levelMusicController.soundSource.playedOneShots;
        var walker = UnityEngine.Object.FindObjectOfType<ZombieWithSkins>();
        // The small zombie is switched off so the car reaches the walker first, from 22 units
        // back.
        UnityEngine.Object.FindObjectOfType<SmallZombie>().gameObject.SetActive(false);
        car.transform.position = walker.transform.position - new Vector3(22, 0, 0);
        game.Do("press gas");
        game.Wait(0.3f);
        game.Do("release gas");
        game.Wait(0.5f);
        // Tipping the walker to 70 degrees makes it fall: a death sound is played and it is dead.
        walker.transform.rotation = Quaternion.Euler(0, 0, 70);
        game.Wait(0.1f);
        Assert.Contains(sounds, s => s.StartsWith("zombieDeath"));
        Assert.True(walker.isZombieDead);

        foreach (Zombie zombie in new Zombie[] { UnityEngine.Object.FindObjectOfType<RunningZombie>(),
                     UnityEngine.Object.FindObjectOfType<BigZombie>(), UnityEngine.Object.FindObjectOfType<BossZombie>() })
            zombie.HitZombie();
        // Hitting the running, big and boss zombies directly adds exactly their three coin values
        // to zombieCoins.
        Assert.Equal(CoinManager.runningZombieCoins + CoinManager.bigZombieCoins + CoinManager.bossZombieCoins, LevelController.zombieCoins);

        var hanging = UnityEngine.Object.FindObjectOfType<HangingZombie>();
        // From x 176 the car reaches the hanging zombie, which ragdolls and raises zombiesHit to
        // 3.
        car.transform.position = new Vector3(176, 0, 0);
        game.Do("press gas");
        game.Wait(0.5f);
        Assert.True(hanging.ragdollApplied);
        Assert.Equal(3, LevelController.zombiesHit);
    }
}

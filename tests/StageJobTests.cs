/*
 * Drives whole stages through TestGame, which clicks and presses as a player would and advances
 * time frame by frame. Each test starts from a fresh save with Seasoned, reaches the menu, then
 * plays, and checks the car, UI, sound, save data and scene changes against GameData tables and
 * TextManager strings. WaitUntil polls a condition one frame at a time and fails the test if the
 * condition never holds. Most tests move the car by setting its transform, so each one reaches the
 * obstacle, barrel or finish it checks within a few seconds.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A stage from the play button to the result screen, as a player drives it.
public class StageJobTests
{
    /// <summary>
    /// Reads car 0's upgrade table: the upgrade index picks the jagged entry, then [row, level]
    /// picks the value. Most stats use row 0, and turbo keeps its amount in row 2.
    /// </summary>
    static float Table(int upgrade, int row, int level) => GameData.GetCarUpdate(0).updateData[upgrade][row, level];

    /// <summary>
    /// Checks the condition before each frame, so it returns at once if it already holds. The final
    /// assert makes a timeout fail the test instead of quietly letting the later asserts run.
    /// </summary>
    static void WaitUntil(TestGame game, Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += Player.FrameTime) game.Wait(Player.FrameTime);
        Assert.True(done());
    }

    /// <summary>
    /// Puts the car 5 units short of the finish on x and gives gas, so the run ends within the 2
    /// second wait.
    /// </summary>
    static void DriveOverTheFinish(TestGame game)
    {
        CarController car = game.Play();
        car.transform.position = LevelController.Instance.finishPosition.position - new Vector3(5, 0, 0);
        game.Do("press gas");
        WaitUntil(game, () => LevelController.isGameover, 2);
    }

    /// <summary>
    /// Only a warning that is both active in the hierarchy and shows exactly this text counts. A
    /// hidden warning whose text is left over does not.
    /// </summary>
    static bool Warning(TestGame game, string text) =>
        LevelController.Instance.levelUIController.warningTexts.Any(w => w.gameObject.activeInHierarchy && w.text == text);

    [Fact]
    public void PlayOpensTheStageWithTheCarItsUpgradesAndTheDashboard()
    {
        using var game = new TestGame().Seasoned();
        // Each array position is the level of the upgrade with the same index in Table. For
        // example, position 4 holds 3, so maxFuelAmount must equal Table(4, 0, 3).
        GameData.SetUpgradeLevels(0, new[] { 1, 2, 1, 2, 3, 3, 2, 3 });
        // 224 is half of the 448 that the finish test records for stage 1 1, which is why the
        // best-distance marker below is expected at half the first tent's x.
        GameData.SetBestDistance(224, 1, 1);
        game.ToMenu();
        CarController car = game.Play();
        Assert.Contains("[scene] menuToGameLoadingScene", EngineHost.log);
        Assert.Equal("lvl_1_1", game.Scene);
        Assert.Equal(Table(0, 0, 1), car.turboPower);
        Assert.Equal(Table(0, 2, 1), car.turboAmount);
        Assert.Equal(Table(1, 0, 2), car.hillAccelerationCoef);
        Assert.Equal(Table(2, 0, 1), car.armor);
        // The table stores floats, so the bullet count is compared after the same int cast the
        // counter text uses.
        Assert.Equal((int)Table(3, 0, 2), car.gun.bullets);
        Assert.Equal(Table(4, 0, 3), car.maxFuelAmount);
        Assert.Equal(Table(5, 0, 3), LevelController.obstacleWeightsCoef);
        Assert.Equal(Table(6, 0, 2), car.acceleration);
        Assert.Equal(Table(7, 0, 3), car.maxSpeed);
        Assert.True(car.turbo.activeSelf && car.armors[0].activeSelf && !car.armors[1].activeSelf && car.gun.gameObject.activeSelf);
        Assert.Equal(car.wheelSprites[1], car.wheelSRs[0].sprite);
        Assert.True(game.Active("turbo"));
        Assert.Equal(((int)Table(3, 0, 2)).ToString(), game.Text("bulletCounterText"));
        var music = LevelController.Instance.levelMusicController.musicSource;
        Assert.True(music.isPlaying && music.clip.name == "gpLoop1");
        Assert.Equal(TextManager.pauseText, UnityEngine.Object.FindObjectOfType<LevelTextController>().pauseText.text);
        // The camera leads the car by 5 units on x, compared to 0 decimal places.
        Assert.Equal(car.transform.position.x + 5, Camera.main.transform.position.x, 0);
        var ui = LevelController.Instance.levelUIController;
        Assert.Equal(ui.distanceBarTents[0].anchoredPosition.x / 2, ui.bestDistanceMarker.anchoredPosition.x, 1);
    }

    [Fact]
    public void GasTurboAndFuelRunOutWithWarningsAndTooSlowLosesTheRun()
    {
        using var game = new TestGame().Seasoned();
        // Only turbo is raised, so turbo empties in a few seconds while the level 0 tank lasts a
        // long drive.
        GameData.SetUpgradeLevels(0, new[] { 1, 0, 0, 0, 0, 0, 0, 0 });
        game.ToMenu();
        CarController car = game.Play();
        // Disables the stage's barrel so a blast cannot push the car or end the run before the
        // warnings appear.
        UnityEngine.Object.FindObjectOfType<Explosion>().gameObject.SetActive(false);
        game.Do("press gas");
        game.Wait(3);
        // After 3 seconds of gas the speed must be near its cap: at least 80% of maxSpeed and at
        // most 1 over it.
        Assert.InRange(car._rigidbody2D.velocity.x, car.maxSpeed * 0.8f, car.maxSpeed + 1);
        Assert.True(car.fuelAmount < car.maxFuelAmount);
        game.Do("press turbo");
        WaitUntil(game, () => Warning(game, TextManager.outOfTurboText), 3);
        Assert.Equal(0, car.turboAmount);
        game.Do("release turbo");
        game.Do("press gas");
        // The warnings must come in this order: out of turbo, then out of fuel, then too slow.
        // Each wait starts only after the previous warning shows.
        WaitUntil(game, () => Warning(game, TextManager.outOfFuelText), 25);
        WaitUntil(game, () => Warning(game, TextManager.tooSlowText), 5);
        // The too slow warning alone does not end the run; game over must follow within 3 more
        // seconds.
        Assert.False(LevelController.isGameover);
        WaitUntil(game, () => LevelController.isGameover, 3);
        // The result screen opens after a delay, so the test waits 2 seconds before looking for
        // it.
        game.Wait(2);
        Assert.True(game.Active("resultScreenWindow"));
    }

    [Fact]
    public void InTheAirANoseUpCarTipsBackTowardLevel()
    {
        using var game = new TestGame().Seasoned();
        game.ToMenu();
        CarController car = game.Play();
        game.Do("press gas");
        game.Wait(0.1f);
        // High above the ground at 30 degrees nose up, so only the in-air correction can turn the
        // car.
        car.transform.position = new Vector3(20, 30, 0);
        car.transform.rotation = Quaternion.Euler(0, 0, 30);
        game.Wait(Player.FrameTime);
        // After each frame, angle takes the current z, so each check compares with the previous
        // frame. The angle must drop by at least 0.1 but stay above 0.1. A swing past level would
        // wrap eulerAngles to near 360 and fail. The loop ends once the angle is 25 or less.
        for (float angle = 30; angle > 25; angle = car.transform.eulerAngles.z)
        {
            game.Wait(Player.FrameTime);
            Assert.InRange(car.transform.eulerAngles.z, 0.1f, angle - 0.1f);
        }
    }

    [Fact]
    public void SpawnerPlacesPooledCratesAHardHitBreaksOneThatComesBackAndTheWallCollects()
    {
        using var game = new TestGame().Seasoned();
        game.ToMenu();
        CarController car = game.Play();
        // Starting at x 50 puts the first spawned crates a short drive ahead.
        car.transform.position = new Vector3(50, 0, 0);
        game.Do("press gas");
        WaitUntil(game, () => game.Active("crate0(Clone)") || game.Active("crate1(Clone)") || game.Active("crate2(Clone)"), 2);
        Obstacle[] crates = EngineHost.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Obstacle>())
            .Where(o => o != null).OrderBy(o => o.transform.position.x).ToArray();
        // Exactly two obstacles are active, sorted by x and rounded to one decimal: 75 and 76.2.
        Assert.Equal(new[] { 75f, 76.2f }, crates.Select(c => (float)Math.Round(c.transform.position.x, 1)));
        Obstacle crate = crates[0];
        // Breaking shows the crate's parts and hides its sprite. Within 0.6 seconds the crate is
        // deactivated with its sprite turned back on, so a pooled crate can be reused whole.
        WaitUntil(game, () => crate.obstacleParts[0].gameObject.activeInHierarchy, 3);
        Assert.False(crate.spriteRenderer.enabled);
        game.Wait(0.6f);
        Assert.False(crate.gameObject.activeSelf);
        Assert.True(crate.spriteRenderer.enabled);
        GameObject plank = EngineHost.Objects.First(g => g.name.StartsWith("woodPlank") && g.activeInHierarchy);
        // A plank from the broken crate must be switched off within 4 seconds, and by then the car
        // must be past x 96.
        WaitUntil(game, () => !plank.activeSelf, 4);
        Assert.True(car.transform.position.x > 79 + 17);
    }

    [Fact]
    public void ABarrelExplodesPushesTheCarAndShakesTheCameraOrSlowsTime()
    {
        using var game = new TestGame().Seasoned();
        game.ToMenu();
        CarController car = game.Play();
        // Starting at x 335 puts the stage's barrel within a 3 second drive.
        car.transform.position = new Vector3(335, 0, 0);
        game.Do("press gas");
        var barrel = UnityEngine.Object.FindObjectOfType<Explosion>();
        // The barrel's renderer turning off marks the blast, and a non-zero spin on the car shows
        // it was pushed.
        WaitUntil(game, () => !barrel.barrelsRenderer.enabled, 3);
        Assert.NotEqual(0, car._rigidbody2D.angularVelocity);
        bool shaken = false, slowed = false;
        // Either effect may follow the blast, so 20 frames are checked for a rotated camera or a
        // time scale below 1.
        for (int i = 0; i < 20; i++)
        {
            game.Wait(Player.FrameTime);
            shaken |= Camera.main.transform.localRotation.eulerAngles != Vector3.zero;
            slowed |= Time.timeScale < 1;
        }
        Assert.True(shaken || slowed);
    }

    [Fact]
    public void AZombieInViewRoarsWalksAndACarStrikeCountsAndPaysIt()
    {
        using var game = new TestGame().Seasoned();
        game.ToMenu();
        CarController car = game.Play();
        var zombie = UnityEngine.Object.FindObjectOfType<SmallZombie>();
        float startX = zombie.transform.position.x;
        var sounds = LevelController.Instance.levelMusicController.soundSource.playedOneShots;
        game.Do("press gas");
        WaitUntil(game, () => zombie.GetComponent<MeshRenderer>().isVisible, 3);
        // The roar plays exactly once when the zombie comes into view, not on every visible frame.
        Assert.Single(sounds, s => s.StartsWith("zombieRoar"));
        WaitUntil(game, () => zombie.ragdollApplied, 3);
        // A smaller x than at the start shows the zombie moved toward lower x before the hit.
        Assert.True(zombie.transform.position.x < startX);
        Assert.Contains("zombieSplat", sounds);
        Assert.Equal(1, LevelController.zombiesHit);
        Assert.Equal(CoinManager.smallZombieCoins, LevelController.zombieCoins);
        // The ragdoll's root body takes the zombie body's mass.
        Assert.Equal(zombie._rigidbody2D.mass, zombie.skeletonRagdoll.RootRigidbody.mass);
    }

    [Fact]
    public void TheFinishRecordsBestsMovesOnAndTheResultScreenPaysAndDoublesByAd()
    {
        // Starting with 0 coins makes CoinManager.coins equal exactly what the result screen pays.
        using var game = new TestGame().Seasoned(0);
        game.ToMenu();
        DriveOverTheFinish(game);
        Assert.Equal(448, GameData.GetBestDistance(1, 1));
        // Finishing stage 1 1 moves the save to section 2 and flags a level up.
        Assert.Equal(2, GameData.ActualSectionId);
        Assert.True(GameController.isLevelUp);
        game.Wait(3);
        game.Click("skipButton");
        var ui = LevelController.Instance.levelUIController;
        Assert.Equal(TextManager.stageCompletedText, game.Text("resScrn_headerText"));
        Assert.Equal("448 m", game.Text("resScrn_distanceText"));
        Assert.Equal(ui.totalCoins + " <sprite=0>", game.Text("resScrn_totalCoinsText"));
        // The speed difference text is the average speed text with a leading plus.
        Assert.Equal("+" + game.Text("resScrn_averageSpeedText"), game.Text("resScrn_averageSpeedDiffText"));
        Assert.Equal(ui.totalCoins, CoinManager.coins);
        game.Click("resultAdButton");
        // Watching the ad pays the total a second time, doubling the balance.
        Assert.Equal(2 * ui.totalCoins, CoinManager.coins);
        game.Click("resultGarageButton");
        game.Wait(3);
        // Leaving for the garage shows an interstitial ad before the menu loading scene.
        Assert.Contains("Ad SDK: ShowInters", EngineHost.log);
        Assert.Contains("[scene] gameToMenuLoadingScene", EngineHost.log);
        Assert.Equal("menu", game.Scene);
    }

    [Fact]
    public void PauseStopsTheGameResumeGoesOnRestartReloadsAndGarageLeaves()
    {
        using var game = new TestGame().Seasoned();
        game.ToMenu();
        CarController car = game.Play();
        game.Do("press gas");
        game.Wait(1);
        game.Click("pauseButton");
        // Position is read only after a second of pause, so any motion during the click is over,
        // and must not change in the next second.
        game.Wait(1);
        float x = car.transform.position.x;
        game.Wait(1);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(x, car.transform.position.x);
        Assert.Equal(Vector2.zero, game.Find("pauseWindow").GetComponent<RectTransform>().anchoredPosition);
        game.Click("resumeButton");
        game.Wait(1);
        Assert.Equal(1, Time.timeScale);
        Assert.False(game.Active("pauseWindow"));
        Assert.True(car.transform.position.x > x);
        // Losing focus pauses at once, and restarting from that pause sets the time scale back to
        // 1.
        game.Do("focus off");
        Assert.Equal(0, Time.timeScale);
        game.Click("restartButton");
        game.Wait(1);
        Assert.Equal(1, Time.timeScale);
        // Restart reloads the stage with a new car at x 0 rather than moving the old car.
        Assert.NotSame(car, LevelController.Instance.carController);
        Assert.Equal(0, LevelController.Instance.carController.transform.position.x);
        game.Click("pauseButton");
        game.Click("garageButton");
        game.Wait(3);
        Assert.Equal("menu", game.Scene);
    }

    [Fact]
    public void APauseAsTheRunEndsLeavesTheResultScreenToCome()
    {
        using var game = new TestGame().Seasoned(0);
        game.ToMenu();
        DriveOverTheFinish(game);
        // Pausing right after the finish must not block the result screen: time runs again and the
        // screen opens.
        game.Click("pauseButton");
        game.Wait(3);
        Assert.Equal(1, Time.timeScale);
        Assert.True(game.Active("resultScreenWindow"));
    }

    [Fact]
    public void TheFirstTurboUpgradeShowsTheTurboTutorialOnce()
    {
        using var game = new TestGame().Seasoned();
        game.ToMenu();
        // Clicks the first upgrade, buys it, then clicks it again before playing.
        game.Click("upgrade0");
        game.Wait(1);
        game.Click("buyButton");
        game.Click("upgrade0");
        game.Wait(1);
        game.Play();
        game.Wait(1);
        // The tutorial window counts as shown when it is anchored at the centre.
        Assert.Equal(Vector2.zero, game.Find("turboTutorialWindow").GetComponent<RectTransform>().anchoredPosition);
        game.Click("tutorialCloseButton");
        game.Wait(1);
        Assert.False(game.Active("turboTutorialWindow"));
        game.Click("pauseButton");
        game.Click("restartButton");
        game.Wait(3);
        // After a restart the tutorial does not appear again.
        Assert.False(game.Active("turboTutorialWindow"));
    }

    [Fact]
    public void EscapeExitsTheTipHidesTheCanvasFitsAndTheCircleSpins()
    {
        using var game = new TestGame().Seasoned();
        game.Start().Wait(0.1f);
        var scaler = game.Get<CanvasScaler>();
        // The canvas scales from 1920 by 1080 and matches on width only.
        Assert.Equal(new Vector2(1920, 1080), scaler.referenceResolution);
        Assert.Equal(0, scaler.matchWidthOrHeight);
        game.Wait(7);
        game.Click("shopButton");
        game.Wait(1);
        // With no video ready, the wallet button shows a tip that hides again within 2.1 seconds.
        // The flag is set back before the shop closes.
        ASCSDKInterface.videoReady = false;
        game.Click("walletButton");
        Assert.True(game.Active("tips"));
        game.Wait(2.1f);
        Assert.False(game.Active("tips"));
        ASCSDKInterface.videoReady = true;
        game.Click("shopCloseButton");
        game.Wait(1);
        game.Play();
        var circle = UnityEngine.Object.FindObjectOfType<Circular>().transform;
        float angle = circle.eulerAngles.z;
        game.Wait(0.1f);
        Assert.NotEqual(angle, circle.eulerAngles.z);
        // Escape asks the engine to quit.
        game.Do("key escape");
        Assert.True(EngineHost.quitRequested);
    }

    [Fact]
    public void ABezierPathRunsByLengthFromItsStartToItsEnd()
    {
        // The control points sit evenly on the x axis at 0, 1, 2 and 3, so the curve is the
        // straight line x = 3t. Its midpoint is 1.5 and its length is 3.
        var bezier = new LTBezier(Vector3.zero, new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0), 0.05f);
        Assert.Equal(Vector3.zero, bezier.point(0));
        Assert.Equal(1.5f, bezier.point(0.5f).x, 2);
        Assert.Equal(new Vector3(3, 0, 0), bezier.point(1));
        Assert.Equal(3, bezier.length, 3);
    }
}

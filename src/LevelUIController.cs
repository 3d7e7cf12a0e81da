/*
 * Drives the in-level HUD and the overlay screens of a driving stage. Each LateUpdate maps the
 * car's x position onto a section-scaled distance bar and turns the fuel, speed and turbo needles,
 * while the button handlers pass input straight to the car controller. Init must run first,
 * because SetDistanceBar and SetDashboard compute the section length, bar rates and
 * degrees-per-unit values that LateUpdate and the result screen divide by. At stage end,
 * SectionFinishedRC or GameLostRC resets the result screen, fades the shared fader in, slides the
 * window in and starts a chain of LeanTween counters that tally coins, which
 * SkipResultScreenAnimation can cut short. Pause, restart and menu paths freeze and restore play
 * through Time.timeScale and LeanTween's global pause and resume.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelUIController : MonoBehaviour {

    [Space(15)]
    [Header("Distance Bar")]
    [Space(5)]
    public Image distanceBar;

    /// <summary>
    /// The actual-distance marker follows the end of the fill each frame. The best-distance marker
    /// is placed once, in SetDistanceBar, offset from the start of the current section.
    /// </summary>
    public RectTransform distanceBarActualDistanceMarker, bestDistanceMarker;
    /// <summary>
    /// One tent per section end, laid out cumulatively by SetDistanceBar. The switch there reads up
    /// to index 2, so the third section needs three entries.
    /// </summary>
    public RectTransform[] distanceBarTents;

    [Space(15)]
    [Header("Dashboard")]
    [Space(5)]
    public Transform fuelHand;

    public Transform speedHand, turboHand;

    public GameObject fuelIndicator, turboIndicator;

    [Space(5)]
    public float[] fuelHandLeftRightAngle;

    public float[] speedHandLeftRightAngle;
    public float[] turboHandLeftRightAngle;
    /// <summary>
    /// Degrees per unit of fuel, turbo or scaled speed, set by SetDashboard. The sweep is |[0]| +
    /// |[1]|, which is the true sweep when the two stops lie on opposite sides of zero: 90 and -90
    /// give 180.
    /// </summary>
    private float fuelAngleUnit, turboAngleUnit, speedAngleUnit;

    [Space(15)]
    [Header("UI")]
    [Space(5)]
    public GameObject bulletBar;

    public GameObject turboButton;
    public TextMeshProUGUI bulletCounterText;

    public RectTransform fader;

    [Space(15)]
    [Header("Result Screen")]
    [Space(5)]
    public RectTransform resultScreenWindow;

    public GameObject resultScreenSkipGO;
    public Button resScrn_garageButton;
    public TextMeshProUGUI resScrn_garageButtonText;
    public TextMeshProUGUI resScrn_headerText;
    public Image resScrn_distanceBar;
    public RectTransform resScrn_bestDistanceMarker;
    public TextMeshProUGUI resScrn_distanceText, resScrn_distanceDiffText, resScrn_distanceCoinsText;
    public TextMeshProUGUI resScrn_zombiesHitText, resScrn_zombiesHitDiffText, resScrn_zombiesHitCoinsText;
    public TextMeshProUGUI resScrn_averageSpeedText, resScrn_averageSpeedDiffText, resScrn_averageSpeedCoinsText;
    public TextMeshProUGUI resScrn_totalCoinsText;

    public GameObject resScrn_adGO;

    /// <summary>
    /// startFillAmount is the bar fraction where the current section begins,
    /// sectionLevelBarLengthRate is the fraction of the bar the section covers, sectionLength is
    /// the section's world length and distanceBarLength is the bar width in pixels.
    /// </summary>
    private float startFillAmount, sectionLevelBarLengthRate, sectionLength, distanceBarLength;
    private Vector2 adBtnGlareStartPos;
    /// <summary>
    /// Set once an ad result arrives; it switches SkipResultScreenAnimation to its doubled-total
    /// branch.
    /// </summary>
    private bool isAfterAd;

    private float distBarfillAmount;
    /// <summary>
    /// Filled in by AnimateResultScreen and reused by the skip path to write final values without
    /// tweening.
    /// </summary>
    private int distanceCoins, zombieCoins, averageSpeedCoins;
    public int totalCoins;
    /// <summary>
    /// Current result minus stored best; the speed difference is already scaled by 2.2 like the
    /// shown speeds.
    /// </summary>
    private float distanceDiff, zombiesHitDiff, avgSpeedDiff;
    public Color neutralColor, negativeColor, positiveColor;

    [Space(15)]
    [Header("Unity ads")]
    [Space(5)]
    public TextMeshProUGUI resScrn_adRewardText;

    public Button resScrn_adButton;
    public CanvasGroup resScrn_adButtonCG;
    public GameObject resScrn_adCoinAnimPos, resScrn_totalCoinAnimPos;
    public Transform resScrn_coinAnimParent;
    public GameObject animationCoinGO;
    public UnityAds unityAds;
    public RectTransform adButtonGlareRT;
    public AnimationCurve coinAnimCurve;

    /// <summary>
    /// True only between the scheduling of the result tallies and their end or skip, so a skip acts
    /// at most once.
    /// </summary>
    private bool canSkip;

    [Space(15)]
    [Header("Pause Window")]
    [Space(5)]
    public RectTransform pauseWindow;

    public GameObject soundOffIcon, musicOffIcon;
    public Image musicButtonBg, soundButtonBg;
    public Sprite[] btnBgs;

    [Space(15)]
    [Header("Turbo Tutorial")]
    [Space(5)]
    public RectTransform turboTutorialWindow;

    [Space(15)]
    [Header("Warning Texts")]
    [Space(5)]
    public TextMeshProUGUI[] warningTexts;

    /// <summary>
    /// Each flag stops a second copy of the same warning while one is still on screen.
    /// </summary>
    private bool isFuelWarningOnScreen, isTurboWarningOnScreen, isSlowSpeedWarningOnScreen;
    /// <summary>
    /// Slot in warningTexts last used for the too-slow warning, so HideTooSlowText can find it.
    /// </summary>
    private int tooSlowTextId;

    /// <summary>
    /// Set to "+" only for positive differences, since negative ints already print their own sign.
    /// </summary>
    private string distDiffPrefix = string.Empty, zombiesHitPrefix = string.Empty, avgSpeedPrefix = string.Empty;


    #region UNITY EVENT METHODS
    /// <summary>
    /// Runs after the frame's Update, so it reads the car position settled for this frame.
    /// </summary>
    private void LateUpdate () {
        float distance = LevelController.Instance.carController.transform.position.x, startPos = LevelController.Instance.startPosition.position.x;
        // Progress into the section, clamped to [0, sectionLength], becomes a fraction of the
        // section and is then scaled by the section's share of the bar. Example: sectionLength
        // 500, car 250 past start, section covering 0.3 of the bar starting at 0.3: 250/500*0.3 =
        // 0.15, so the fill is 0.45.
        float fillAmount = Mathf.Clamp(distance - startPos, 0f, sectionLength);
        fillAmount = (fillAmount / sectionLength) * sectionLevelBarLengthRate;

        distanceBar.fillAmount = Mathf.Clamp01(startFillAmount + fillAmount);
        // The marker's x in pixels is the fill fraction times the bar width.
        distanceBarActualDistanceMarker.anchoredPosition = new Vector2(distanceBar.fillAmount * distanceBarLength, 0f);

        // Empty fuel puts the needle at [0], and each unit of fuel turns it fuelAngleUnit degrees
        // toward [1]. Example: stops 90 and -90 with max fuel 100 give 1.8 degrees per unit, so 50
        // fuel reads 0 degrees.
        float fuelAngle = Mathf.Clamp(fuelHandLeftRightAngle[0] - fuelAngleUnit * LevelController.Instance.carController.fuelAmount,
            fuelHandLeftRightAngle[1], fuelHandLeftRightAngle[0]);
        fuelHand.rotation = Quaternion.Euler(0f, 0f, fuelAngle);

        // Speed is velocity magnitude times 2.2, the same scale the result screen uses, and the
        // needle reaches its right stop at 120 on that scale.
        float speedAngle = Mathf.Clamp(speedHandLeftRightAngle[0] - speedAngleUnit * (LevelController.Instance.carController._rigidbody2D.velocity.magnitude * 2.2f),
            speedHandLeftRightAngle[1], speedHandLeftRightAngle[0]);
        speedHand.rotation = Quaternion.Euler(0f, 0f, speedAngle);

        // The turbo needle moves only when the turbo object is active; otherwise it stays where
        // SetDashboard put it.
        if (LevelController.Instance.carController.turbo.activeInHierarchy) {
            float turboAngle = Mathf.Clamp(turboHandLeftRightAngle[0] - turboAngleUnit * LevelController.Instance.carController.turboAmount,
            turboHandLeftRightAngle[1], turboHandLeftRightAngle[0]);
            turboHand.rotation = Quaternion.Euler(0f, 0f, turboAngle);
        }
    }

    /// <summary>
    /// Losing focus opens the pause menu unless the result screen is up. CallPauseMenu itself also
    /// returns once the game is over.
    /// </summary>
    private void OnApplicationFocus (bool focus) {
        if (!focus && resultScreenWindow.gameObject.activeInHierarchy == false) {
            CallPauseMenu();
        }
    }
    #endregion

    /// <summary>
    /// The bar and dashboard setup runs first, since it fills the divisors LateUpdate reads. The
    /// component is enabled last, after all of them are set.
    /// </summary>
    public void Init () {
        SetDistanceBar();
        SetDashboard();
        SetPauseWindow();

        if (LevelController.Instance.carController.turbo.activeInHierarchy) {
            turboButton.SetActive(true);
        } else {
            turboButton.SetActive(false);
        }

        if (LevelController.Instance.carController.gun.gameObject.activeInHierarchy) {
            bulletBar.SetActive(true);
            // Pushes the gun's current bullet count through LevelController so the counter text
            // starts correct.
            LevelController.Instance.UpdateBulletCounter(LevelController.Instance.carController.gun.bullets);
        } else {
            bulletBar.SetActive(false);
        }

        gameObject.SetActive(true);

        // The tutorial shows only when the key exists and holds true. It is then stored as false,
        // so it appears once; a missing key means no tutorial.
        bool showTurboTutorial = false;
        if (PlayerPrefs.HasKey("showTurboTutorial")) {
            showTurboTutorial = PlayerPrefsX.GetBool("showTurboTutorial");
        }

        if (showTurboTutorial) {
            // The fader is left at 0.75 alpha behind the tutorial, and CloseTutorialWindow fades
            // it out later. Both the fade and the window slide wait 1.5 s.
            Color faderColor = fader.GetComponent<Image>().color;
            faderColor.a = .75f;

            FadeOutImage(fader, faderColor, 1.5f, delegate () { });
            turboTutorialWindow.gameObject.SetActive(true);
            LeanTween.move(turboTutorialWindow, Vector2.zero, .3f).setDelay(1.5f);

            PlayerPrefsX.SetBool("showTurboTutorial", false);
        } else {
            // With no tutorial, the fader fades to transparent after 1.5 s and is then deactivated
            // so it no longer covers the HUD.
            Color faderColor = fader.GetComponent<Image>().color;
            faderColor.a = 0f;

            FadeOutImage(fader, faderColor, 1.5f, delegate () { fader.gameObject.SetActive(false); });
        }

        enabled = true;
    }

    private void SetDistanceBar () {
        // Level and section ids are 1-based and shifted to 0-based for the distance lookups.
        // GetBestDistance below takes the 1-based ids.
        int actualLevel = GameData.ActualLevelId - 1, actualSection = GameData.ActualSectionId - 1;
        float stageDistance = GameData.GetStageDistance(actualLevel);
        distanceBarLength = distanceBar.rectTransform.rect.width;
        // Pixels per world unit across the whole stage, used to place every tent.
        float lengthUnit = distanceBarLength / stageDistance;

        distanceBar.fillAmount = 0f;

        distanceBarActualDistanceMarker.anchoredPosition = Vector2.zero;

        // Each tent sits at the running sum of the section lengths up to and including its own.
        // Example: stage 1000, width 500 and sections 300, 300, 400 put the tents at 150, 300 and
        // 500.
        for (int i = 0; i < distanceBarTents.Length; i++) {
            float xPos = 0f;

            if (i == 0) {
                xPos = lengthUnit * GameData.GetSectionDistance(actualLevel, i);
            } else {
                xPos = distanceBarTents[i - 1].anchoredPosition.x + lengthUnit * GameData.GetSectionDistance(actualLevel, i);
            }

            distanceBarTents[i].anchoredPosition = new Vector2(xPos, 0f);
        }

        sectionLength = GameData.GetSectionDistance(actualLevel, actualSection);
        float sectionBarLength = 0f;

        // Only the first three sections are mapped. Continuing the example, section 2 gets
        // sectionBarLength 300 - 150 = 150 and startFillAmount 150/500 = 0.3.
        switch (actualSection) {
            case 0:
                sectionBarLength = distanceBarTents[0].anchoredPosition.x;
                startFillAmount = 0f;
                break;
            case 1:
                sectionBarLength = distanceBarTents[1].anchoredPosition.x -
                                   distanceBarTents[0].anchoredPosition.x;

                startFillAmount = distanceBarTents[0].anchoredPosition.x / distanceBarLength;
                break;
            case 2:
                sectionBarLength = distanceBarTents[2].anchoredPosition.x -
                                   distanceBarTents[1].anchoredPosition.x;
                startFillAmount = distanceBarTents[1].anchoredPosition.x / distanceBarLength;
                break;
        }

        distanceBar.fillAmount = startFillAmount;
        // sectionLevelBarLengthRate is the section's share of the bar (150/500 = 0.3), and
        // lengthLevelRate is pixels per world unit inside the section (150/300 = 0.5).
        sectionLevelBarLengthRate = sectionBarLength / distanceBarLength;
        float lengthLevelRate = sectionBarLength / sectionLength;

        distanceBarActualDistanceMarker.anchoredPosition = new Vector2(distanceBar.fillAmount * distanceBarLength, 0f);

        float bestDistance = GameData.GetBestDistance(GameData.ActualLevelId, GameData.ActualSectionId);
        // Best distance is measured from the section start, so the marker is placed relative to
        // where the actual marker now sits.
        bestDistanceMarker.anchoredPosition = distanceBarActualDistanceMarker.anchoredPosition + new Vector2(bestDistance * lengthLevelRate, 0f);

        // Logs the world distance between the level's start and finish transforms.
        print("section length: " + (LevelController.Instance.finishPosition.position.x - LevelController.Instance.startPosition.position.x));
    }

    private void SetDashboard () {
        // Each needle's sweep in degrees, split into degrees per unit of its range. Speed uses a
        // fixed full scale of 120.
        float fuelRotation = Mathf.Abs(fuelHandLeftRightAngle[0]) + Mathf.Abs(fuelHandLeftRightAngle[1]);
        float turboRotation = Mathf.Abs(turboHandLeftRightAngle[0]) + Mathf.Abs(turboHandLeftRightAngle[1]);
        float speedRotation = Mathf.Abs(speedHandLeftRightAngle[0]) + Mathf.Abs(speedHandLeftRightAngle[1]);

        fuelAngleUnit = fuelRotation / LevelController.Instance.carController.maxFuelAmount;
        turboAngleUnit = turboRotation / LevelController.Instance.carController.maxTurboAmount;
        speedAngleUnit = speedRotation / 120f;

        // With turbo, the needle starts at the full stop [1]; without it, the needle rests at [0].
        // Speed starts at zero and fuel at full.
        if (LevelController.Instance.carController.turbo.activeInHierarchy) {
            turboHand.rotation = Quaternion.Euler(0f, 0f, turboHandLeftRightAngle[1]);
        } else {
            turboHand.rotation = Quaternion.Euler(0f, 0f, turboHandLeftRightAngle[0]);
        }

        speedHand.rotation = Quaternion.Euler(0f, 0f, speedHandLeftRightAngle[0]);
        fuelHand.rotation = Quaternion.Euler(0f, 0f, fuelHandLeftRightAngle[1]);
    }

    private void SetPauseWindow () {
        // btnBgs[0] is the enabled background and btnBgs[1] the disabled one; the off icons show
        // when a setting is disabled.
        musicOffIcon.SetActive(!GameData.IsMusicEnabled);
        soundOffIcon.SetActive(!GameData.IsSoundsEnabled);

        if (GameData.IsMusicEnabled) {
            musicButtonBg.sprite = btnBgs[0];
        } else {
            musicButtonBg.sprite = btnBgs[1];
        }

        if (GameData.IsSoundsEnabled) {
            soundButtonBg.sprite = btnBgs[0];
        } else {
            soundButtonBg.sprite = btnBgs[1];
        }
    }
    /// <summary>
    /// Music is stopped or started from the state before the toggle, the stored flag is then
    /// flipped, and the final sprite and icon follow the new value.
    /// </summary>
    public void MusicButtonPressed () {
        if (GameData.IsMusicEnabled) {
            musicButtonBg.sprite = btnBgs[0];
            LevelController.Instance.levelMusicController.StopBackgroundMusic();
        } else {
            musicButtonBg.sprite = btnBgs[1];
            LevelController.Instance.levelMusicController.PlayBackgroundMusic();
        }

        GameData.EnableMusic(!GameData.IsMusicEnabled);
        LevelController.Instance.levelMusicController.PlayClickSound();

        if (GameData.IsMusicEnabled) {
            musicButtonBg.sprite = btnBgs[0];
        } else {
            musicButtonBg.sprite = btnBgs[1];
        }

        musicOffIcon.SetActive(!GameData.IsMusicEnabled);
    }

    public void SoundButtonPressed () {
        // The stored flag is flipped first, so the sprite and icon below reflect the new state.
        GameData.EnableSounds(!GameData.IsSoundsEnabled);
        LevelController.Instance.levelMusicController.PlayClickSound();

        if (GameData.IsSoundsEnabled) {
            soundButtonBg.sprite = btnBgs[0];
        } else {
            soundButtonBg.sprite = btnBgs[1];
        }

        soundOffIcon.SetActive(!GameData.IsSoundsEnabled);
    }

    public void UpdateBulletCounterText (int bullets) {
        bulletCounterText.text = bullets.ToString();
    }

    /// <summary>
    /// This handler and the ones below pass a UI press or release straight to the car controller.
    /// </summary>
    public void GasDown () {
        LevelController.Instance.carController.GasDown();
    }

    public void GasUp () {
        LevelController.Instance.carController.GasUp();
    }

    public void TurboDown () {
        LevelController.Instance.carController.TurboDown();
    }

    public void TurboUp () {
        LevelController.Instance.carController.TurboUp();
    }

    public void TurnLeft () {
        LevelController.Instance.carController.TurnLeft();
    }

    public void TurnRight () {
        LevelController.Instance.carController.TurnRight();
    }

    public void TurnUp () {
        LevelController.Instance.carController.TurnUp();
    }

    /// <summary>
    /// Skipping first makes the tallies final, so totalCoins is settled before the ad. Both buttons
    /// are then disabled and dimmed to 0.5 until SetResultAfterAd or SetResultAfterAdFail
    /// re-enables the garage button.
    /// </summary>
    public void OnAdsButtonClick () {
        LevelController.Instance.levelMusicController.PlayClickSound();

        SkipResultScreenAnimation();

        resScrn_garageButton.interactable = false;

        Color tmpColor = resScrn_garageButtonText.color;
        tmpColor.a = .5f;
        resScrn_garageButtonText.color = tmpColor;

        resScrn_adButton.interactable = false;
        resScrn_adButtonCG.alpha = .5f;

        unityAds.ShowRewardedAd();
    }

    /// <summary>
    /// Saves the glare's start position. Every 2 s the glare moves to the mirrored position
    /// (-start) over 0.85 s, then snaps back. setRepeat(-1) loops this until StopAdBtnAnimation
    /// cancels the tweens on the glare object.
    /// </summary>
    public void StartAdBtnAnimation () {
        adButtonGlareRT.gameObject.SetActive(true);
        adBtnGlareStartPos = adButtonGlareRT.anchoredPosition;

        LeanTween.delayedCall(adButtonGlareRT.gameObject, 2f, delegate () {
            LeanTween.move(adButtonGlareRT, -adBtnGlareStartPos, .85f).setOnComplete(delegate () { adButtonGlareRT.anchoredPosition = adBtnGlareStartPos; });
        }).setRepeat(-1);
    }

    /// <summary>
    /// Cancelling by game object stops only the glare's own tweens and puts the glare back before
    /// hiding it.
    /// </summary>
    public void StopAdBtnAnimation () {
        LeanTween.cancel(adButtonGlareRT.gameObject);
        adButtonGlareRT.anchoredPosition = adBtnGlareStartPos;
        adButtonGlareRT.gameObject.SetActive(false);
    }

    /// <summary>
    /// isAfterAd makes any later skip show the doubled total. After 0.5 s, the total counts up from
    /// totalCoins to twice that over 1 s while the ad reward text counts down to zero, and 20 coin
    /// sprites fly between them. These tweens only change text.
    /// </summary>
    public void SetResultAfterAd () {
        StopAdBtnAnimation();

        isAfterAd = true;

        resScrn_garageButton.interactable = true;

        Color tmpColor = resScrn_garageButtonText.color;
        tmpColor.a = 1f;
        resScrn_garageButtonText.color = tmpColor;

        LeanTween.value(totalCoins, totalCoins * 2, 1f).setOnUpdate(delegate (float ttlCoins) {
            resScrn_totalCoinsText.text = ((int)ttlCoins).ToString() + TextManager.coinTMP;
        }).setDelay(.5f);

        LeanTween.value(totalCoins, 0, 1f).setOnUpdate(delegate (float ttlCoins) {
            resScrn_adRewardText.text = "+" + ((int)ttlCoins).ToString() + TextManager.coinTMP;
        }).setDelay(.5f);

        AdCoinAnimation(.5f, 20);
    }

    /// <summary>
    /// Unlocks the garage button the same way as a rewarded result, but with no reward animation.
    /// </summary>
    public void SetResultAfterAdFail () {
        StopAdBtnAnimation();

        isAfterAd = true;

        resScrn_garageButton.interactable = true;

        Color tmpColor = resScrn_garageButtonText.color;
        tmpColor.a = 1f;
        resScrn_garageButtonText.color = tmpColor;
    }

    public void SectionFinishedRC () {
        // The texts are reset before the fader, so stale values are never visible. The fader
        // reaches 0.75 alpha 1 s after a 0.4 s fade, and only then does the window slide in.
        SetResultScreen();

        resScrn_headerText.text = TextManager.stageCompletedText;

        Color tmpColor = fader.GetComponent<Image>().color;
        tmpColor.a = .75f;

        FadeInImage(fader, tmpColor, 1f, delegate () { ResultScreenIn(); });
    }

    public void GameLostRC () {
        SetResultScreen();

        // The header reads the stage text followed by level and section, for example "3-2".
        resScrn_headerText.text = TextManager.stageText + " " + GameData.ActualLevelId + "-" + GameData.ActualSectionId;

        Color tmpColor = fader.GetComponent<Image>().color;
        tmpColor.a = .75f;

        FadeInImage(fader, tmpColor, 1f, delegate () { ResultScreenIn(); });
    }

    private void ResultScreenIn () {
        resultScreenWindow.gameObject.SetActive(true);
        resultScreenSkipGO.SetActive(true);
        // The window slides to the center in 0.35 s, and only then do the tallies start.
        LeanTween.move(resultScreenWindow, Vector2.zero, .35f).setOnComplete(delegate () { AnimateResultScreen(); });
    }

    private void SetResultScreen () {
        float distanceBarWidth = resScrn_distanceBar.rectTransform.rect.width;
        // Pixels per world unit of the current section, so a best equal to sectionLength puts the
        // marker at the bar's right end.
        float lengthUnit = distanceBarWidth / sectionLength;

        float bestDistance = LevelController.bestDistance;
        Vector2 bestDistanceLoc = new Vector2(bestDistance * lengthUnit, 0f);
        resScrn_bestDistanceMarker.anchoredPosition = bestDistanceLoc;
        resScrn_distanceBar.fillAmount = 0f;

        resScrn_distanceText.text = "0 m";
        resScrn_distanceCoinsText.text = "0" + TextManager.coinTMP;

        resScrn_zombiesHitText.text = "0";
        resScrn_zombiesHitCoinsText.text = "0" + TextManager.coinTMP;

        resScrn_averageSpeedText.text = " km/h";
        resScrn_averageSpeedCoinsText.text = "0" + TextManager.coinTMP;

        resScrn_totalCoinsText.text = "0" + TextManager.coinTMP;
        resScrn_adRewardText.text = "0" + TextManager.coinTMP;

        // The sign of each difference picks the color and the "+" prefix; zero is neutral.
        distanceDiff = LevelController.distance - LevelController.bestDistance;
        zombiesHitDiff = LevelController.zombiesHit - LevelController.mostZombiesHit;
        avgSpeedDiff = (LevelController.averageSpeed - LevelController.bestAverageSpeed) * 2.2f;

        if (distanceDiff < 0) {
            resScrn_distanceDiffText.color = negativeColor;
        } else if (distanceDiff > 0) {
            resScrn_distanceDiffText.color = positiveColor;

            distDiffPrefix = "+";
        } else {
            resScrn_distanceDiffText.color = neutralColor;
        }

        if (zombiesHitDiff < 0) {
            resScrn_zombiesHitDiffText.color = negativeColor;
        } else if (zombiesHitDiff > 0) {
            resScrn_zombiesHitDiffText.color = positiveColor;

            zombiesHitPrefix = "+";
        } else {
            resScrn_zombiesHitDiffText.color = neutralColor;
        }

        if (avgSpeedDiff < 0) {
            resScrn_averageSpeedDiffText.color = negativeColor;
        } else if (avgSpeedDiff > 0) {
            resScrn_averageSpeedDiffText.color = positiveColor;

            avgSpeedPrefix = "+";
        } else {
            resScrn_averageSpeedDiffText.color = neutralColor;
        }

        // With no ad ready, the ad panel is hidden for this result.
        if (UnityAds.IsAdReady() == false) {
            resScrn_adGO.SetActive(false);
        }
    }
    
    private void AnimateResultScreen () {
        float distanceBarWidth = resScrn_distanceBar.rectTransform.rect.width;
        float lengthUnit = distanceBarWidth / sectionLength;
        // lengthUnit cancels out, so the fill is distance / sectionLength. The same number is also
        // each counter's duration in seconds. Example: fill 0.6 means each row counts for 0.6 s,
        // the rows start at 0.6, 1.2 and 1.8 s, and the total starts at 2.4 s and runs 0.9 s.
        distBarfillAmount = LevelController.distance * lengthUnit / distanceBarWidth;
        float delay = 0f;

        LeanTween.value(0f, distBarfillAmount, distBarfillAmount).setOnUpdate(delegate (float fill) { resScrn_distanceBar.fillAmount = fill; });
        delay += distBarfillAmount;
        LeanTween.value(0f, LevelController.distance, distBarfillAmount).setOnUpdate(delegate (float distance) { resScrn_distanceText.text = ((int)distance).ToString() + " m"; })
            .setDelay(delay);
        LeanTween.value(0f, distanceDiff, distBarfillAmount).setOnUpdate(delegate (float distDiff) { resScrn_distanceDiffText.text = distDiffPrefix + ((int)distDiff).ToString() + " m"; })
            .setDelay(delay);
        // Distance coins are distance times the distance unit, the doubler and the car's
        // coefficient, truncated to an int.
        distanceCoins = (int)(LevelController.distance * CoinManager.distanceCoinUnit * CoinManager.coinDoubler * CoinManager.carCoinsCoef[LevelController.carIndex]);
        LeanTween.value(0f, distanceCoins, distBarfillAmount).setOnUpdate(delegate (float coins) {
            resScrn_distanceCoinsText.text = ((int)coins).ToString() + TextManager.coinTMP;
            // The coin sound plays on any update frame where the truncated count is a multiple of
            // 8, so one value can sound on several frames.
            if ((int)coins % 8 == 0) { LevelController.Instance.levelMusicController.PlayCoinSound(); }
        })
            .setDelay(delay);

        delay += distBarfillAmount;
        LeanTween.value(0f, LevelController.zombiesHit, distBarfillAmount).setOnUpdate(delegate (float hits) { resScrn_zombiesHitText.text = ((int)hits).ToString(); })
            .setDelay(delay);
        LeanTween.value(0f, zombiesHitDiff, distBarfillAmount).setOnUpdate(delegate (float zombiesDiff) { resScrn_zombiesHitDiffText.text = zombiesHitPrefix + ((int)zombiesDiff).ToString(); })
            .setDelay(delay);
        zombieCoins = (int)(LevelController.zombieCoins * CoinManager.coinDoubler * CoinManager.carCoinsCoef[LevelController.carIndex]);
        LeanTween.value(0f, zombieCoins, distBarfillAmount).setOnUpdate(delegate (float coins) {
            resScrn_zombiesHitCoinsText.text = ((int)coins).ToString() + TextManager.coinTMP;
            if ((int)coins % 4 == 0) { LevelController.Instance.levelMusicController.PlayCoinSound(); }
        })
            .setDelay(delay);

        delay += distBarfillAmount;
        // This scales the shared field in place, so the skip path and any later reader see the
        // scaled speed; it must happen once per result.
        LevelController.averageSpeed *= 2.2f; // adjust to be like in km/h
        LeanTween.value(0f, LevelController.averageSpeed, distBarfillAmount).setOnUpdate(delegate (float avgSpeed) { resScrn_averageSpeedText.text = ((int)avgSpeed).ToString() + " km/h"; })
            .setDelay(delay);
        LeanTween.value(0f, avgSpeedDiff, distBarfillAmount).setOnUpdate(delegate (float avgSpdDiff) { resScrn_averageSpeedDiffText.text = avgSpeedPrefix + ((int)avgSpdDiff).ToString() + " km/h"; })
            .setDelay(delay);
        averageSpeedCoins = (int)(LevelController.averageSpeed * CoinManager.averageSpeedCoinUnit * CoinManager.coinDoubler * CoinManager.carCoinsCoef[LevelController.carIndex]);
        LeanTween.value(0f, averageSpeedCoins, distBarfillAmount).setOnUpdate(delegate (float avgSpeedCoins) {
            resScrn_averageSpeedCoinsText.text = ((int)avgSpeedCoins).ToString() + TextManager.coinTMP;
            if ((int)avgSpeedCoins % 4 == 0) { LevelController.Instance.levelMusicController.PlayCoinSound(); }
        })
            .setDelay(delay);

        delay += distBarfillAmount;
        totalCoins = distanceCoins + zombieCoins + averageSpeedCoins;
        // The final total is stored under "menuAdReward" before the count-up starts.
        PlayerPrefs.SetInt("menuAdReward", totalCoins);
        // The total counts 1.5 times longer than the rows, and the ad reward text mirrors it.
        LeanTween.value(0f, totalCoins, distBarfillAmount * 1.5f).setOnUpdate(delegate (float ttlCoins) {
            resScrn_totalCoinsText.text = ((int)ttlCoins).ToString() + TextManager.coinTMP;
            resScrn_adRewardText.text = "+" + ((int)ttlCoins).ToString() + TextManager.coinTMP;
            if ((int)ttlCoins % 4 == 0) { LevelController.Instance.levelMusicController.PlayCoinSound(); }
        })
        .setOnComplete(delegate () {
            Color tmpColor = resScrn_garageButtonText.color;
            tmpColor.a = 1f;
            resScrn_garageButtonText.color = tmpColor;

            resScrn_garageButton.interactable = true;

            resultScreenSkipGO.SetActive(false);

            resScrn_adButtonCG.alpha = 1f;
            resScrn_adButton.interactable = true;
            canSkip = false;
            StartAdBtnAnimation();
        })
            .setDelay(delay);

        // Coins are credited as soon as the tallies are scheduled, so skipping or leaving early
        // does not change the award.
        CoinManager.AddCoins(totalCoins);

        // Set only after every tween is scheduled, so a skip always finds them to cancel.
        canSkip = true;
    }

    public void SkipResultScreenAnimation () {
        if (canSkip) {
            canSkip = false;
            resScrn_adButton.interactable = true;
            resScrn_adButtonCG.alpha = 1f;

            resScrn_garageButton.interactable = true;
            Color garageButtonColor = resScrn_garageButtonText.color;
            garageButtonColor.a = 1f;
            resScrn_garageButtonText.color = garageButtonColor;

            // cancelAll stops every LeanTween, including the fader and the glare, so final values
            // are then written directly.
            LeanTween.cancelAll();

            // After an ad, the doubled total is shown, the flying-coin coroutines are stopped, and
            // their parent is hidden rather than each coin being destroyed.
            if (isAfterAd) {
                resScrn_totalCoinsText.text = (totalCoins * 2).ToString() + TextManager.coinTMP;

                resScrn_adRewardText.text = "+" + 0 + TextManager.coinTMP;

                StopAllCoroutines();
                resScrn_coinAnimParent.gameObject.SetActive(false);
            } else {
                // Without an ad, every row jumps to the value its tween would have ended on.
                resScrn_distanceBar.fillAmount = distBarfillAmount;
                resScrn_distanceText.text = ((int)LevelController.distance).ToString() + " m";
                resScrn_distanceDiffText.text = distDiffPrefix + ((int)distanceDiff).ToString() + " m";
                resScrn_distanceCoinsText.text = distanceCoins.ToString() + TextManager.coinTMP;

                resScrn_zombiesHitText.text = LevelController.zombiesHit.ToString();
                resScrn_zombiesHitDiffText.text = zombiesHitPrefix + zombiesHitDiff.ToString();
                resScrn_zombiesHitCoinsText.text = zombieCoins.ToString() + TextManager.coinTMP;

                resScrn_averageSpeedText.text = ((int)LevelController.averageSpeed).ToString() + " km/h";
                resScrn_averageSpeedDiffText.text = avgSpeedPrefix + ((int)avgSpeedDiff).ToString() + " km/h";
                resScrn_averageSpeedCoinsText.text = averageSpeedCoins.ToString() + TextManager.coinTMP;

                resScrn_totalCoinsText.text = totalCoins.ToString() + TextManager.coinTMP;
                resScrn_adRewardText.text = "+" + totalCoins.ToString() + TextManager.coinTMP;
            }

            resultScreenSkipGO.SetActive(false);

            StartAdBtnAnimation();
        }
    }

    private void FadeInImage (RectTransform transformToFade, Color colorToFade, float delay, System.Action OnTweenEnd) {
        // The image is activated only when the tween starts after its delay. The fade lasts 0.4 s,
        // and OnTweenEnd runs when it completes.
        LeanTween.color(transformToFade, colorToFade, .4f).setOnStart(delegate () {
            transformToFade.gameObject.SetActive(true);
        }).setOnComplete(OnTweenEnd).setDelay(delay);
    }

    private void FadeOutImage (RectTransform transformToFade, Color colorToFade, float delay, System.Action OnTweenEnd) {
        // The image is activated at once so the fade from its current color is visible; callers
        // hide it in OnTweenEnd when fading to clear.
        transformToFade.gameObject.SetActive(true);
        LeanTween.color(transformToFade, colorToFade, .4f).setOnComplete(OnTweenEnd).setDelay(delay);
    }

    public void CallPauseMenu () {
        // Ignored after game over. Existing tweens are paused and timeScale 0 freezes scaled time
        // and physics until PauseMenuOut or a scene change restores it.
        if (LevelController.isGameover) return;
        LevelController.Instance.levelMusicController.PlayClickSound();
        LeanTween.pauseAll();
        Time.timeScale = 0f;

        if (GameData.IsSoundsEnabled) {
            // Engine and turbo sounds are stopped only when sounds are enabled; ContinuePlay
            // restarts them under the same condition.
            LevelController.Instance.carController.StopEngineSound();
            LevelController.Instance.carController.StopTurboSound();
        }

        PauseMenuIn();
    }

    private void PauseMenuIn () {
        Color col = fader.GetComponent<Image>().color; col.a = .75f;
        // No delay here, so the fader darkens to 0.75 at once while the window slides in 0.1 s
        // later.
        FadeInImage(fader, col, 0f, delegate () {});

        pauseWindow.gameObject.SetActive(true);

        LeanTween.move(pauseWindow, Vector2.zero, .25f).setDelay(.1f);
    }

    public void ContinuePlay () {
        LevelController.Instance.levelMusicController.PlayClickSound();

        if (GameData.IsSoundsEnabled) {
            LevelController.Instance.carController.PlayEngineSound();

            // The turbo sound resumes only if turbo was in use when play was paused.
            if (LevelController.Instance.carController.isTurboEnabled) {
                LevelController.Instance.carController.PlayTurboSound();
            }
        }

        PauseMenuOut();
    }

    private void PauseMenuOut () {
        Color col = fader.GetComponent<Image>().color; col.a = 0f;
        FadeOutImage(fader, col, .1f, delegate () { fader.gameObject.SetActive(false); });

        // The window slides down to y -1550. Tweens resume and timeScale returns to 1 only once it
        // has left, so the game stays frozen during the exit.
        LeanTween.move(pauseWindow, new Vector2(0f, -1550f), .35f).setOnComplete(delegate () {
            pauseWindow.gameObject.SetActive(false);
            LeanTween.resumeAll();
            Time.timeScale = 1f;
        });
    }

    public void BackToGarageFromResultScreen () {
        LevelController.Instance.levelMusicController.PlayClickSound();
        LevelController.Instance.levelMusicController.StopBackgroundMusic();

        // Restores both buttons before leaving. The fader then goes fully opaque after 0.25 s, and
        // the menu scene loads when the fade completes.
        resScrn_adButton.interactable = true;
        resScrn_adButtonCG.alpha = 1f;

        resScrn_garageButton.interactable = true;
        Color garageButtonColor = resScrn_garageButtonText.color;
        garageButtonColor.a = 1f;
        resScrn_garageButtonText.color = garageButtonColor;

        LeanTween.move(resultScreenWindow, new Vector2(0f, -1550f), .35f).setOnComplete(delegate () {
            resultScreenWindow.gameObject.SetActive(false);
            LeanTween.resumeAll();
            Time.timeScale = 1f;
        }).setDelay(0f);

        Color col = fader.GetComponent<Image>().color; col.a = 1f;
        FadeInImage(fader, col, .25f, delegate () { SceneController.LoadScene("menu", SceneController.LoadingScene.GameToMenu); });
    }

    public void BackToGarage () {
        LevelController.Instance.levelMusicController.PlayClickSound();
        LevelController.Instance.levelMusicController.StopBackgroundMusic();

        if (GameData.IsSoundsEnabled) {
            LevelController.Instance.carController.StopEngineSound();
            LevelController.Instance.carController.StopTurboSound();
        }

        // Same exit as PauseMenuOut, but the fader goes fully opaque and the menu loads instead of
        // play resuming.
        LeanTween.move(pauseWindow, new Vector2(0f, -1550f), .35f).setOnComplete(delegate () {
            pauseWindow.gameObject.SetActive(false);
            LeanTween.resumeAll();
            Time.timeScale = 1f;
        });

        Color col = fader.GetComponent<Image>().color; col.a = 1f;
        FadeInImage(fader, col, .25f, delegate () { SceneController.LoadScene("menu", SceneController.LoadingScene.GameToMenu); });
    }

    public void RestartGame () {
        // Clearing every tween first, including paused ones, keeps nothing from this level
        // running. The active scene is reloaded by build index once the fader is opaque.
        LeanTween.cancelAll();

        LevelController.Instance.levelMusicController.PlayClickSound();
        LevelController.Instance.levelMusicController.StopBackgroundMusic();

        if (GameData.IsSoundsEnabled) {
            LevelController.Instance.carController.StopEngineSound();
            LevelController.Instance.carController.StopTurboSound();
        }

        LeanTween.move(pauseWindow, new Vector2(0f, -1550f), .35f).setOnComplete(delegate () {
            pauseWindow.gameObject.SetActive(false);
            Time.timeScale = 1f;
        });

        Color col = fader.GetComponent<Image>().color; col.a = 1f;
        FadeInImage(fader, col, .25f, delegate () { SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex); });
    }

    public void CloseTutorialWindow () {
        LevelController.Instance.levelMusicController.PlayClickSound();

        // Fades out the fader that Init left at 0.75 and slides the tutorial down out of view
        // before deactivating it.
        Color col = fader.GetComponent<Image>().color; col.a = 0f;
        FadeOutImage(fader, col, .1f, delegate () { fader.gameObject.SetActive(false); });

        LeanTween.move(turboTutorialWindow, new Vector2(0f, -1550f), .35f).setOnComplete(delegate () {
            turboTutorialWindow.gameObject.SetActive(false);
        });
    }

    public void ShowNoFuelText () {
        // The flag is set before the text is shown and is cleared only by the fade-out callback in
        // ShowWarningText.
        if (isFuelWarningOnScreen == false) {
            isFuelWarningOnScreen = true;
            ShowWarningText(1);
        }
    }

    public void ShowNoTurboText () {
        if (isTurboWarningOnScreen == false) {
            isTurboWarningOnScreen = true;
            ShowWarningText(2);
        }
    }

    public void ShowTooSlowText () {
        if (isSlowSpeedWarningOnScreen == false) {
            isSlowSpeedWarningOnScreen = true;
            ShowWarningText(3);
        }
    }

    /// <summary>
    /// Hides the slot last used for the too-slow text and zeroes its alpha at once, so the warning
    /// can be shown again.
    /// </summary>
    public void HideTooSlowText () {
        isSlowSpeedWarningOnScreen = false;

        warningTexts[tooSlowTextId].gameObject.SetActive(false);
        Color col = warningTexts[tooSlowTextId].color; col.a = 0f;
        warningTexts[tooSlowTextId].color = col;
    }

    private void ShowWarningText (int warningId) {
        if (LevelController.isGameover) { return; }

        int warningPanelId = 0;
        // The first inactive slot is used. If all slots are busy, the warning is dropped.
        while (warningPanelId < warningTexts.Length && warningTexts[warningPanelId].gameObject.activeInHierarchy) { warningPanelId++; }

        if (warningPanelId >= warningTexts.Length) {
            return;
        }

        // The text starts transparent, fades in over 0.2 s, holds for 2.5 s (the fade-out's
        // delay), fades out over 0.2 s, and then its slot is freed and its flag cleared. Both
        // closures share textColor and warningPanelId.
        Color textColor = warningTexts[warningPanelId].color; textColor.a = 0f;

        if (warningId == 1) {
            warningTexts[warningPanelId].text = TextManager.outOfFuelText;
        } else if (warningId == 2) {
            warningTexts[warningPanelId].text = TextManager.outOfTurboText;
        } else if (warningId == 3) {
            warningTexts[warningPanelId].text = TextManager.tooSlowText;
            tooSlowTextId = warningPanelId;
        }

        warningTexts[warningPanelId].color = textColor;
        warningTexts[warningPanelId].gameObject.SetActive(true);

        LeanTween.value(0, 1, .2f).setOnUpdate(delegate (float alpha) {
            textColor.a = alpha;
            warningTexts[warningPanelId].color = textColor;
        }).setOnComplete(delegate ()
        {
            // If the game is over when the fade-in ends, the fade-out is never scheduled, so the
            // text stays and its flag stays set.
            if (!LevelController.isGameover)
            {
                LeanTween.value(1, 0f, .2f).setOnUpdate(delegate (float alpha) {
                    textColor.a = alpha;
                    warningTexts[warningPanelId].color = textColor;
                }).setOnComplete(delegate ()
                {
                    warningTexts[warningPanelId].gameObject.SetActive(false);

                    if (warningId == 1)
                    {
                        isFuelWarningOnScreen = false;
                    }
                    else if (warningId == 2)
                    {
                        isTurboWarningOnScreen = false;
                    }
                    else if (warningId == 3)
                    {
                        isSlowSpeedWarningOnScreen = false;
                    }
                }).setDelay(2.5f);
            }
        });
    }

    private void AdCoinAnimation (float delay, int coins) {
        for (int i = 0; i < coins; i++) {
            // Spawns clones under the animation parent at the ad position and starts each one 0.05
            // s after the last. With delay 0.5 and 20 coins, the last starts at 1.45 s.
            GameObject animGO = Instantiate(animationCoinGO, resScrn_coinAnimParent);
            animGO.transform.position = resScrn_adCoinAnimPos.transform.position;
            StartCoroutine(AdCoinAnimationEnumerator(animGO, i * .05f + delay));
        }
    }

    IEnumerator AdCoinAnimationEnumerator (GameObject coinToAnimateGO, float delay) {
        // WaitForSeconds uses scaled time, and the clone stays inactive until its turn.
        yield return new WaitForSeconds(delay);

        coinToAnimateGO.SetActive(true);
        Vector3 dropOffset = Vector3.zero;

        float t = 0;
        // Flies the coin from the ad position to the total over 0.2 s, adding the curve's value
        // times -10 as a vertical drop. Vector3.Lerp clamps t, so an overshoot on the last step
        // lands exactly on the target.
        while (t < 1) {
            t += Time.deltaTime / .2f;
            dropOffset.y = coinAnimCurve.Evaluate(t) * -10;
            coinToAnimateGO.transform.position = Vector3.Lerp(resScrn_adCoinAnimPos.transform.position, resScrn_totalCoinAnimPos.transform.position, t);
            coinToAnimateGO.transform.position += dropOffset;
            yield return null;
        }

        // Each coin plays a sound on arrival and destroys its own clone.
        LevelController.Instance.levelMusicController.PlayCoinSound();

        Destroy(coinToAnimateGO);
    }
}

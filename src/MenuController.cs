/*
 * Runs the main menu screen. Start builds the upgrade panels, the active car, the settings window,
 * the coin and stage labels and the ad button, then takes one of three entry paths: intro,
 * level-up map animation, or a plain fade-in. Every window moves and fades through four tween
 * helpers that activate objects when a tween starts and deactivate them when it ends, so
 * activeInHierarchy plus LeanTween.isTweening act as window state. Buying goes through
 * UpgradeUIObjPressed, SetUpgradeWindow and BuyUpgrade, whose animation flags are consumed when
 * the info window closes. Map setup caches level and section fields that the later road animation
 * callbacks read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

/// <summary>
/// Public fields are assigned in the Inspector; the three HideInInspector flags are changed at
/// runtime by the tutorial flow.
/// </summary>
public class MenuController : MonoBehaviour
{
    [Space(15)]
    [Header("Controllers")]
    [Space(5)] public MenuTextController menuTextController;

    [Space(15)]
    [Header("Menu")]
    [Space(5)] public HorizontalLayoutGroup upgradeUIObjectHLG;
    /// <summary>
    /// Indexed by the same upgrade index passed to GameData.CanUpgradeCar,
    /// TextManager.upgradeNameTexts and GameData.CarUpgrades, so the array order must match those.
    /// </summary>
    public UpgradeUIObject[] upgradeUIObjects;
    /// <summary>
    /// Indexed by GameData.ActualCarIndex; SetActualCar leaves only that entry active and the
    /// upgrade animations always target it.
    /// </summary>
    public CarUIObject[] carUIObjects;
    [Space(5)] public RectTransform playButton;
    public RectTransform mapButton;
    public RectTransform upgradeInfoWindow;
    public RectTransform settingsWindow;
    public RectTransform quitWindow;
    public RectTransform windowFader;
    public RectTransform menuFader;
    public RectTransform topFader;
    public RectTransform rateUsWindow;
    public TextMeshProUGUI coinText;
    public TextMeshProUGUI stageText;
    public RectTransform inverseMask;

    [Header("Settings Window")]
    [Space(5)]
    public Image musicBtnBg;
    public Image soundBtnBg;
    public GameObject musicDisGO;
    public GameObject soundDisGO;
    /// <summary>
    /// Index 0 is the background for an enabled music or sound toggle, index 1 for a disabled one.
    /// </summary>
    public Sprite[] musicSoundBgSprites;
    public TextMeshProUGUI gameNameText;
    public TextMeshProUGUI versionText;
    public Image languageImg;
    /// <summary>
    /// Indexed by TextManager.languageIdx, which the roll methods wrap within 0..6, so it needs at
    /// least seven sprites.
    /// </summary>
    public Sprite[] languageSprites;

    [Header("Upgrade Info Window")]
    [Space(5)]
    public TextMeshProUGUI upgradeWindowHeaderText;
    public TextMeshProUGUI upgradeWindowInfoText;
    public TextMeshProUGUI upgradeWindowBtnText;
    public Button upgradeWindowBuyButton;
    public Color[] upgradePriceColors;
   
    [Space(15)]
    [Header("Shop")]
    [Space(5)] public ShopController shopController;
    public RectTransform shopWindow;
    /// <summary>
    /// Indexed by the shop button index 0..4 that ShopCoinAnimation receives; each entry is where
    /// that button's flying coins spawn.
    /// </summary>
    public RectTransform[] buttonAnimCoinPositions;
    public RectTransform coinAnimationTargetPosition;
    public GameObject coinForAnimationGO;
    public float offsetOnX;

    [Space(15)]
    [Header("Map")]
    [Space(5)] public GameObject map;
    public GameObject mapElements;
    /// <summary>
    /// Indexed both by car index and by level: map setup activates the first levelId entries (or
    /// levelId-1 while a new car still has to unlock), and game-end paths activate the first four.
    /// </summary>
    public CarUIObject[] mapCarUIObjects;
    /// <summary>
    /// One entry per section in play order, so section s of level l sits at index (l-1)*3+s-1; the
    /// road line and the position marker read their world positions.
    /// </summary>
    public CheckpointUIObject[] checkpointUIObjects;
    public GameObject actualCheckpointMarker;
    public LineRenderer mapRoadLR;
    /// <summary>
    /// Two-point line that grows from the previous checkpoint to the newly reached one during the
    /// level-up map animation.
    /// </summary>
    public LineRenderer animatedRoadLR;
    public GameObject finishX;
    public Button mapGarageBtn;
    public TextMeshPro mapActualPositionText;

    [Space(15)]
    [Header("Intro / Outro")]
    [Space(5)] public GameObject intro;
    public GameObject outro;
    public TypeWriterEffect typeWriterEffectIntro;
    public TypeWriterEffect typeWriterEffectOutro;

    [Space(15)]
    [Header("Game finished window")]
    [Space(5)] public RectTransform gameFinishedWindow;

    [Space(15)]
    [Header("Tutorial")]
    [Space(5)] public GameObject upgradeTutorialArrowsParenth;
    public GameObject buyButtonTutorialArrowsParenth;
    public GameObject playButtonTutorialArrowsParenth;

    [Space(15)]
    [Header("Unity Ads")]
    [Space(5)] public AnimationCurve coinAnimCurve;
    public UnityAds unityAds;
    public GameObject adButtonGO;
    public Button adButton;
    public TextMeshProUGUI adRewardText;
    public RectTransform adButtonGlareGO;
    public RectTransform adButtonCoinPosition;

    [Space(15)]
    [Header("Music Controller")]
    [Space(5)] public MenuMusicController musicController;

    /// <summary>
    /// Upgrade currently shown in the info window; -1 until the window is first opened.
    /// actualUpgradeIdx is the one BuyUpgrade charges for and levels up.
    /// </summary>
    int prevUgradeIdx = -1;
    int actualUpgradeIdx = -1;
    /// <summary>
    /// Price cached by SetUpgradeWindow and refreshed by BuyUpgrade; BuyUpgrade charges this cached
    /// value, so it must reflect the shown upgrade.
    /// </summary>
    int actualUpgradePrice;

    /// <summary>
    /// Counts armor purchases since the info window last closed; handed to AnimateArmor and reset
    /// there.
    /// </summary>
    int numberOfUpgradeBought = 0;

    /// <summary>
    /// Set by BuyUpgrade while the info window is open and consumed, then cleared, by
    /// UpgradeInfoWindowOut, so the car plays its upgrade animations only after the window slides
    /// away.
    /// </summary>
    bool animateTurbo = false,
        animateWheels = false,
        animateArmore = false,
        animateGun = false,
        animateCardown = false;

    /// <summary>
    /// Tutorial gates: Start clears play and buy-window closing when the tutorial is on, and
    /// BuyUpgrade re-enables play after the first purchase.
    /// </summary>
    [HideInInspector] public bool canClickOnUpgrades = true;
    [HideInInspector] public bool canClickOnPlay = true;
    [HideInInspector] public bool canCloseBuyWindow = true;

    /// <summary>
    /// Cached by SetCheckpointUIObjects so AnimateMap and the AnimateLine completion callback see
    /// the same level state that laid out the map.
    /// </summary>
    bool levelUp = false;
    bool isGameFinished = false;
    int unlockedLevelsCount;
    int levelId;
    int sectionId;

    /// <summary>
    /// Formats coin totals with a space between thousands groups; for example 1234567 with "N0"
    /// becomes "1 234 567".
    /// </summary>
    NumberFormatInfo nfi = new NumberFormatInfo()
    {
        NumberGroupSeparator = " ",
        NumberDecimalSeparator = "."
    };

    /// <summary>
    /// Captured each time StartAdBtnAnimation runs; the glare is snapped back to it after every
    /// sweep and when the animation stops.
    /// </summary>
    Vector2 adBtnGlareStartPos;

    // Start is called before the first frame update
    void Start()
    {
        // Panels and the car are built before any fader lifts, so the player never sees them being
        // filled in.
        SetUpgradePanels();
        SetActualCar();

        InitSettingsWindow();

        musicController.InitMusic();

        coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;
        // Shows the stage as level-section; level 2, section 3 gives the stage word followed by "
        // 2-3".
        stageText.text = TextManager.stageText + " " + GameData.ActualLevelId + "-" + GameData.ActualSectionId;

        SetAdButton();

        // The entry paths exclude each other; the intro wins even when a level-up is pending.
        if (GameData.ShowIntro)
        {
            SetIntro();
        }
        else if (GameController.isLevelUp)
        {
            //************************************
            //FADER
            var newColor = topFader.GetComponent<Image>().color;
            newColor.a = 1f;
            topFader.GetComponent<Image>().color = newColor;
            newColor.a = 0;
            //************************************
            map.SetActive(true);
            mapElements.SetActive(true);
            SetMap();

            FadeOutImage(topFader, newColor, 1.0f, () =>
            {
                topFader.gameObject.SetActive(false);

                AnimateMap();
            });
        }
        else
        {
            //************************************
            //FADER
            var newColor = topFader.GetComponent<Image>().color;
            newColor.a = 1f;
            topFader.GetComponent<Image>().color = newColor;
            newColor.a = 0;
            //************************************

            FadeOutImage(topFader, newColor, 1.0f,() => {
                topFader.gameObject.SetActive(false);
            });
        }

        // During the tutorial the player cannot close the buy window or press play until a
        // purchase is made; the arrows point at the upgrades first.
        if (GameData.ShowTutorial) 
        {
            canCloseBuyWindow = false;
            canClickOnPlay = false;
            upgradeTutorialArrowsParenth.SetActive(true);
        }

        // Runs after the rest of Start so the layout group gets one frame to place the panels.
        StartCoroutine(WaitForFrame());
    }

    /// <summary>
    /// Disables the horizontal layout group after the first frame's layout, so the panel positions
    /// stay fixed from then on and can be animated without the group placing them again.
    /// </summary>
    IEnumerator WaitForFrame()
    {
        yield return new WaitForEndOfFrame();
        upgradeUIObjectHLG.enabled = false;
    }

    public void Update()
    {
    }

    /// <summary>
    /// Rolls the coin label up to the new total after a rewarded ad, assuming CoinManager.coins
    /// already includes the reward. The reward is the larger of menuAdReward and half the saved
    /// "menuAdReward" pref: with 100 and a saved 300, it is 150, so the label counts from coins-150
    /// to coins over 0.8 s after a 0.4 s delay, matching the flying coins' start delay.
    /// </summary>
    public void CoinTextAfterAdAnimation()
    {
        int coinsDeficit = CoinManager.menuAdReward;

        if (PlayerPrefs.HasKey("menuAdReward"))
        {
            int reward = PlayerPrefs.GetInt("menuAdReward") / 2;

            if (reward > coinsDeficit)
            {
                coinsDeficit = reward;
            }
        }

        int coinsBeforeAd = CoinManager.coins - coinsDeficit;

        LeanTween.value(coinText.gameObject, coinsBeforeAd, CoinManager.coins, 0.8f).setOnUpdate((float coins) =>
        {
            coinText.text = ((int)coins).ToString("N0", nfi) + TextManager.coinTMP;
        }).setDelay(0.4f);

        AdCoinAnimation(0.4f);

        // New coins may make more upgrades affordable, so every panel recolors its price.
        for (int i = 0; i < upgradeUIObjects.Length; i++)
        {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }
    }

    /// <summary>
    /// Recolors every panel's price against the current coin total.
    /// </summary>
    public void SetUpgradePriceColor()
    {
        for (int i = 0; i < upgradeUIObjects.Length; i++)
        {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }
    }

    /// <summary>
    /// Uses the same reward rule as CoinTextAfterAdAnimation so the button's "+N" matches what the
    /// label later counts up by. The button is shown only when an ad is ready and the tutorial is
    /// off; otherwise it is hidden.
    /// </summary>
    public void SetAdButton()
    {
        int adReward = CoinManager.menuAdReward;

        if (PlayerPrefs.HasKey("menuAdReward"))
        {
            int reward = PlayerPrefs.GetInt("menuAdReward") / 2;

            if (reward > adReward)
            {
                adReward = reward;
            }
        }

        if (UnityAds.IsAdReady() && !GameData.ShowTutorial)
        {
            adRewardText.text = "+" + adReward + TextManager.coinTMP;
            adButton.interactable = true;
            adButtonGO.SetActive(true);
            StartAdBtnAnimation();
        }
        else
        {
            adButtonGO.SetActive(false);
        }
    }

    /// <summary>
    /// Cancels any running coin count-up and snaps the label to the real total so the next count-up
    /// starts from a correct value. The button is made non-interactable and its glare stopped so a
    /// second tap cannot request another ad.
    /// </summary>
    public void OnAdButtonClick()
    {
        musicController.PlayClickSound();

        if (LeanTween.isTweening(coinText.gameObject))
        {
            LeanTween.cancel(coinText.gameObject);
            coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;
        }

        StopAdBtnAnimation();
        adButton.interactable = false;
        unityAds.ShowRewardedAd();
    }

    /// <summary>
    /// Immediate coin label refresh with no count-up, plus price recoloring.
    /// </summary>
    public void UpdateCoinText()
    {
        coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;

        for (int i = 0; i < upgradeUIObjects.Length; i++)
        {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }
    }

    /// <summary>
    /// Rebuilds each panel with argument false; BuyUpgrade instead refreshes the single bought
    /// panel with true.
    /// </summary>
    public void SetUpgradePanels()
    {
        for (int i = 0; i < upgradeUIObjects.Length; i++)
        {
            upgradeUIObjects[i].SetUpgradeUIObject(false);
        }
    }

    /// <summary>
    /// Activates and sets up only the selected car and hides every other car object.
    /// </summary>
    public void SetActualCar()
    {
        for (int i = 0; i < carUIObjects.Length; i++)
        {
            if (i == GameData.ActualCarIndex)
            {
                carUIObjects[i].SetCarUIObject();
            }
            else
            {
                carUIObjects[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Mirrors the persisted music and sound flags: the disabled overlay shows and the second
    /// background sprite is used when a flag is off. Also fills in the product name, version and
    /// current language flag.
    /// </summary>
    void InitSettingsWindow() 
    {
        musicDisGO.SetActive(!GameData.IsMusicEnabled);
        soundDisGO.SetActive(!GameData.IsSoundsEnabled);

        if (GameData.IsMusicEnabled)
        {
            musicBtnBg.sprite = musicSoundBgSprites[0];
        }
        else
        {
            musicBtnBg.sprite = musicSoundBgSprites[1];
        }

        if (GameData.IsSoundsEnabled)
        {
            soundBtnBg.sprite = musicSoundBgSprites[0];
        }
        else
        {
            soundBtnBg.sprite = musicSoundBgSprites[1];
        }

        gameNameText.text = Application.productName;
        versionText.text = Application.version;
        languageImg.sprite = languageSprites[TextManager.languageIdx];
    }

    /// <summary>
    /// Steps the language back and wraps from 0 to 6. The index must change before it is saved and
    /// applied, and SetTexts runs last so the menu text reloads in the new language.
    /// </summary>
    public void RollLanguageLeft()
    {
        musicController.PlayClickSound();

        if (TextManager.languageIdx > 0)
        {
            TextManager.languageIdx--;
        }
        else
        {
            TextManager.languageIdx = 6;
        }

        languageImg.sprite = languageSprites[TextManager.languageIdx];

        TextManager.SaveLanguageIdx();
        TextManager.ChangeLanguage(TextManager.languageIdx);

        menuTextController.SetTexts();
    }

    /// <summary>
    /// Steps the language forward and wraps from 6 to 0; same save, apply and refresh order as
    /// RollLanguageLeft.
    /// </summary>
    public void RollLanguageRight()
    {
        musicController.PlayClickSound();

        if (TextManager.languageIdx < 6)
        {
            TextManager.languageIdx++;
        }
        else
        {
            TextManager.languageIdx = 0;
        }

        languageImg.sprite = languageSprites[TextManager.languageIdx];

        TextManager.SaveLanguageIdx();
        TextManager.ChangeLanguage(TextManager.languageIdx);

        menuTextController.SetTexts();
    }

    /// <summary>
    /// Ignored while canClickOnPlay is false (tutorial before the first purchase).
    /// StopAllCoroutines halts this component's running map and coin coroutines before leaving the
    /// menu.
    /// </summary>
    public void PlayButtonPressed() {
        if(canClickOnPlay)
        {
            StopAllCoroutines();

            musicController.PlayClickSound();
            musicController.StopBackgroundMusic();

            //************************************
            //FADER
            var newColor = topFader.GetComponent<Image>().color;
            // The top fader starts transparent and fades to opaque over 0.4 s; the game starts
            // only in the completion callback, once the screen is fully covered.
            newColor.a = 0f;
            topFader.GetComponent<Image>().color = newColor;
            newColor.a = 1f;
            //************************************

            FadeInImage(topFader, newColor, 0f, () => {
                GameController.PlayGame();
            });

            // The tutorial ends at the first play press and the flag is persisted through
            // GameData.
            if (GameData.ShowTutorial) 
            {
                GameData.SetShowTutorial(false);
                playButtonTutorialArrowsParenth.SetActive(false);
            }
        }
    }

    public void SetStageName()
    {
        stageText.text = TextManager.stageText + " " + GameData.ActualLevelId + "-" + GameData.ActualSectionId;
    }

    /// <summary>
    /// Flips the persisted music flag, then updates the sprite, starts or stops background music
    /// and toggles the disabled overlay from the new value.
    /// </summary>
    public void MusicButtonPressed()
    {
        musicController.PlayClickSound();

        GameData.EnableMusic(!GameData.IsMusicEnabled);

        if (GameData.IsMusicEnabled)
        {
            musicBtnBg.sprite = musicSoundBgSprites[0];
            musicController.PlayBackgroundMusic();
        }
        else
        {
            musicBtnBg.sprite = musicSoundBgSprites[1];
            musicController.StopBackgroundMusic();
        }

        musicDisGO.SetActive(!GameData.IsMusicEnabled);
    }

    /// <summary>
    /// Flips the persisted sound flag and updates the sprite and overlay from the new value.
    /// </summary>
    public void SoundButtonPressed()
    {
        GameData.EnableSounds(!GameData.IsSoundsEnabled);

        musicController.PlayClickSound();

        if (GameData.IsSoundsEnabled)
        {
            soundBtnBg.sprite = musicSoundBgSprites[0];
        }
        else
        {
            soundBtnBg.sprite = musicSoundBgSprites[1];
        }

        soundDisGO.SetActive(!GameData.IsSoundsEnabled);
    }

    /// <summary>
    /// Closes the first open window in this priority order, skipping any window still mid-tween so
    /// repeated presses cannot interrupt an animation. The upgrade window closes through the
    /// same-index toggle in UpgradeUIObjPressed and is skipped while canCloseBuyWindow is false.
    /// </summary>
    public void CloseActualWindow()
    {
        musicController.PlayClickSound();

        if (settingsWindow.gameObject.activeInHierarchy
            && !LeanTween.isTweening(settingsWindow))
        {
            SettingsWindowOut();
        }
        else if (upgradeInfoWindow.gameObject.activeInHierarchy
                 && !LeanTween.isTweening(upgradeInfoWindow)
                 && canCloseBuyWindow)
        {
            UpgradeUIObjPressed(prevUgradeIdx);
            upgradeUIObjects[prevUgradeIdx].DeactivateUpgrade();
        }
        else if (quitWindow.gameObject.activeInHierarchy
                 && !LeanTween.isTweening(quitWindow))
        {
            QuitWindowOut();
        }
        else if (gameFinishedWindow.gameObject.activeInHierarchy
                 && !LeanTween.isTweening(gameFinishedWindow))
        {
            GameFinishedWindowOut();
        }
        else if (rateUsWindow.gameObject.activeInHierarchy
                 && !LeanTween.isTweening(rateUsWindow))
        {
            RateUsWindowOut(0);
        }
    }

    /// <summary>
    /// Slides the quit window to the center and dims the screen to 0.85 alpha.
    /// </summary>
    public void QuitWindowIn()
    {
        MoveTransformInTween(Vector2.zero, quitWindow, 0);

        var newColor = windowFader.GetComponent<Image>().color;
        newColor.a = 0.85f;

        FadeInImage(windowFader, newColor, 0, null);
    }

    /// <summary>
    /// Slides the window back up to y 900 and hides the fader once it is transparent.
    /// </summary>
    void QuitWindowOut()
    {
        MoveTransformOutTween(new Vector2(0, 900), quitWindow, 0);

        var newColor = windowFader.GetComponent<Image>().color;
        newColor.a = 0f;

        FadeOutImage(windowFader, newColor, 0, () => {
            windowFader.gameObject.SetActive(false);
        });
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// Has three cases. If the info window is closed, it opens for this upgrade and the map and
    /// play buttons leave. If it is open on the same upgrade, it closes and the buttons return 0.45
    /// s later, after the 0.4 s slide-out. If it is open on another upgrade, the content is swapped
    /// in place and every other panel is deactivated.
    /// </summary>
    public void UpgradeUIObjPressed(int upgradeIdx)
    {
        actualUpgradeIdx = upgradeIdx;

        if (!upgradeInfoWindow.gameObject.activeInHierarchy)
        {
            prevUgradeIdx = upgradeIdx;

            SetUpgradeWindow(upgradeIdx);
            MapAndPlayButtonsOut(0);
            UpgradeInfoWindowIn(0.45f);
        }
        else
        {
            if (prevUgradeIdx == upgradeIdx)
            {
                UpgradeInfoWindowOut(0);
                MapAndPlayButtonsIn(0.45f);
            }
            else 
            {
                SetUpgradeWindow(upgradeIdx);

                for (int i = 0; i < upgradeUIObjects.Length; i++)
                {
                    if (i != upgradeIdx)
                    {
                        upgradeUIObjects[i].DeactivateUpgrade();
                    }
                }

                prevUgradeIdx = upgradeIdx;
            }
        }
    }

    /// <summary>
    /// When the upgrade is at its limit, shows the max text with the button disabled and the label
    /// at half alpha. Otherwise it caches the price for BuyUpgrade and enables the button only when
    /// the coins cover that price.
    /// </summary>
    void SetUpgradeWindow(int upgradeIdx)
    {
        Color textColor = upgradeWindowBtnText.color;

        upgradeWindowHeaderText.text = TextManager.upgradeNameTexts[upgradeIdx];
        upgradeWindowInfoText.text = TextManager.upgradeInfoTexts[upgradeIdx];

        if (!GameData.CanUpgradeCar(GameData.ActualCarIndex, upgradeIdx))
        {
            upgradeWindowBtnText.text = TextManager.maxText;

            upgradeWindowBuyButton.interactable = false;
            textColor.a = 0.5f;
            upgradeWindowBtnText.color = textColor;
        }
        else
        {
            //PIRCE
            actualUpgradePrice = GameData.GetUpgradePrice(GameData.ActualCarIndex, upgradeIdx);

            upgradeWindowBtnText.text = actualUpgradePrice.ToString() + TextManager.coinTMP;

            if (CoinManager.IsEnoughtCoinsToBuy(actualUpgradePrice))
            {
                upgradeWindowBuyButton.interactable = true;
                textColor.a = 1f;
                upgradeWindowBtnText.color = textColor;
            }
            else
            {
                upgradeWindowBuyButton.interactable = false;
                textColor.a = 0.5f;
                upgradeWindowBtnText.color = textColor;
            }
        }
    }

    /// <summary>
    /// Relies on the buy button being interactable only when the upgrade is affordable and not
    /// maxed. It charges the cached price, raises the level, and logs analytics using the
    /// post-purchase coins and level. It then recomputes the next price with the same rule as
    /// SetUpgradeWindow and refreshes the map car, the panel, the coin label and all price colors.
    /// </summary>
    public void BuyUpgrade()
    {
        int carIdx = GameData.ActualCarIndex;

        Color textColor = upgradeWindowBtnText.color;

        musicController.PlayKatchingSound();

        //ITEM BOUGHT
        CoinManager.Buy(actualUpgradePrice);

        GameData.IncreaseCarUpdateLevel(carIdx, actualUpgradeIdx);

        // Upgrade number is logged 1-based, and the level is read after IncreaseCarUpdateLevel, so
        // it is the new level.
        AnalyticsEvent.Custom("buy_event", new Dictionary<string, object>
        {
            {"buy_event_coins", CoinManager.coins},
            {"buy_event_upgradenumber", actualUpgradeIdx + 1},
            {"buy_event_upgradelevel", GameData.GetCarUpgradeLevel(GameData.ActualCarIndex, actualUpgradeIdx)},
            {"buy_event_levelnumber", GameData.ActualLevelId},
            {"buy_event_sectionnumber", GameData.ActualSectionId}
        });

        // The turbo pref is written only on the first turbo purchase; later purchases find the key
        // already present.
        if (actualUpgradeIdx == (int)GameData.CarUpgrades.Turbo && !PlayerPrefs.HasKey("showTurboTutorial"))
        {
            PlayerPrefsX.SetBool("showTurboTutorial", true);
        }

        // NEW PRICE
        if (!GameData.CanUpgradeCar(carIdx, actualUpgradeIdx))
        {
            upgradeWindowBtnText.text = TextManager.maxText;

            upgradeWindowBuyButton.interactable = false;
            textColor.a = 0.5f;
            upgradeWindowBtnText.color = textColor;
        }
        else
        {
            actualUpgradePrice = GameData.GetUpgradePrice(carIdx, actualUpgradeIdx);

            upgradeWindowBtnText.text = actualUpgradePrice.ToString() + TextManager.coinTMP;

            if (CoinManager.IsEnoughtCoinsToBuy(actualUpgradePrice))
            {
                upgradeWindowBuyButton.interactable = true;
                textColor.a = 1f;
                upgradeWindowBtnText.color = textColor;
            }
            else
            {
                upgradeWindowBuyButton.interactable = false;
                textColor.a = 0.5f;
                upgradeWindowBtnText.color = textColor;
            }
        }
       
        mapCarUIObjects[carIdx].SetCarUIObject();

        upgradeUIObjects[actualUpgradeIdx].SetUpgradeUIObject(true);//refresh text
        upgradeUIObjects[actualUpgradeIdx].BuyAnimation();

        coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;

        for (int i = 0; i < upgradeUIObjects.Length; i++)
        {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }

        //Animations
        if (prevUgradeIdx == (int)GameData.CarUpgrades.Turbo && GameData.GetCarUpgradeLevel(carIdx, prevUgradeIdx) == 1)
        {
            animateTurbo = true;
        }
        else if (prevUgradeIdx == (int)GameData.CarUpgrades.Wheel)
        {
            animateWheels = true;
        }
        else if (prevUgradeIdx == (int)GameData.CarUpgrades.Armor)
        {
            numberOfUpgradeBought++;
            animateArmore = true;
        }
        else if (prevUgradeIdx == (int)GameData.CarUpgrades.Gun && GameData.GetCarUpgradeLevel(carIdx, prevUgradeIdx) == 1)
        {
            animateGun = true;
        }
        else
        {
            animateCardown = true;
        }

        // Flags build up over several purchases until the window closes; any specific animation
        // suppresses the generic car-down one.
        if (animateTurbo || animateWheels || animateArmore || animateGun)
        {
            animateCardown = false;
        }

        // In the tutorial, the first purchase closes the info window through the same-index
        // toggle, re-enables play and hides the buy arrows.
        if (GameData.ShowTutorial) 
        {
            UpgradeUIObjPressed(prevUgradeIdx);
            upgradeUIObjects[prevUgradeIdx].DeactivateUpgrade();
            canClickOnPlay = true;
            buyButtonTutorialArrowsParenth.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing during the tutorial. The inverse mask appears and the ad button hides 0.1 s
    /// after the slide starts.
    /// </summary>
    public void ShopWindowIn()
    {
        if (!GameData.ShowTutorial)
        {
            shopController.SetCashDoublerButton();
            musicController.PlayClickSound();

            MoveTransformInTween(Vector2.zero, shopWindow, 0);

            var newColor = windowFader.GetComponent<Image>().color;
            newColor.a = 0.85f;

            LeanTween.delayedCall(0.1f, () =>
            {
                inverseMask.gameObject.SetActive(true);
                adButtonGO.SetActive(false);
            });

            FadeInImage(windowFader, newColor, 0, null);
        }
    }

    /// <summary>
    /// Ignored while the shop is still moving. Any coin count-up is finished at once, and the ad
    /// button returns after 0.4 s only if an ad is ready; the mask and fader are hidden after the
    /// fade.
    /// </summary>
    public void ShopWindowOut()
    {
        if (!LeanTween.isTweening(shopWindow))
        {
            StopCoinTextAnimation();

            if (UnityAds.IsAdReady())
            {
                LeanTween.delayedCall(adButtonGO, 0.4f, () =>
                {
                    adButtonGO.SetActive(true);
                    adButton.interactable = true;
                });
            }

            MoveTransformOutTween(new Vector2(0, 1350), shopWindow, 0);

            var newColor = windowFader.GetComponent<Image>().color;
            newColor.a = 0f;

            FadeOutImage(windowFader, newColor, 0, () => {
                inverseMask.gameObject.SetActive(false);
                windowFader.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Same slide-in and 0.85 dim as the quit window, for the settings window.
    /// </summary>
    public void SettingsWindowIn()
    {
        musicController.PlayClickSound();

        MoveTransformInTween(Vector2.zero, settingsWindow, 0);

        var newColor = windowFader.GetComponent<Image>().color;
        newColor.a = 0.85f;

        FadeInImage(windowFader, newColor, 0, null);
    }

    void SettingsWindowOut()
    {
        MoveTransformOutTween(new Vector2(0, 900), settingsWindow, 0);
       
        var newColor = windowFader.GetComponent<Image>().color;
        newColor.a = 0f;

        FadeOutImage(windowFader, newColor, 0, () => {
            windowFader.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Uses menuFader rather than windowFader, so this window's dimming is separate from the
    /// settings, quit and shop fader.
    /// </summary>
    public void GameFinishedWindowIn()
    {
        MoveTransformInTween(Vector2.zero, gameFinishedWindow, 0);

        var newColor = menuFader.GetComponent<Image>().color;
        newColor.a = 0.85f;

        FadeInImage(menuFader, newColor, 0, null);
    }

    /// <summary>
    /// Besides sliding out, it re-enables the map's garage button, which SetCheckpointUIObjects
    /// disables during a level-up.
    /// </summary>
    void GameFinishedWindowOut()
    {
        MoveTransformOutTween(new Vector2(0, 1000), gameFinishedWindow, 0);

        var newColor = menuFader.GetComponent<Image>().color;
        newColor.a = 0f;

        FadeOutImage(menuFader, newColor, 0, () =>
        {
            menuFader.gameObject.SetActive(false);
            mapGarageBtn.interactable = true;
        });
    }

    /// <summary>
    /// Blocked during the tutorial. menuFader goes fully opaque, the map is activated and laid out
    /// behind it, then the fader clears after a 0.4 s hold.
    /// </summary>
    public void MapIn()
    {
        if (!GameData.ShowTutorial)
        {
            musicController.PlayClickSound();

            var faderColor = menuFader.GetComponent<Image>().color;
            faderColor.a = 1f;

            FadeInImage(menuFader, faderColor, 0, () =>
            {
                map.SetActive(true);
                mapElements.SetActive(true);
                SetMap();

                faderColor.a = 0f;
                FadeOutImage(menuFader, faderColor, 0.4f, () =>
                {
                    menuFader.gameObject.SetActive(false);
                });
            });
        }
    }

    /// <summary>
    /// Same cover, swap, uncover sequence as MapIn, hiding the map while the screen is opaque.
    /// </summary>
    public void MapOut()
    {
        musicController.PlayClickSound();

        var faderColor = menuFader.GetComponent<Image>().color;
        faderColor.a = 1f;

        FadeInImage(menuFader, faderColor, 0, () =>
        {   
            map.SetActive(false);
            mapElements.SetActive(false);

            faderColor.a = 0f;
            FadeOutImage(menuFader, faderColor, 0.4f, () =>
            {
                menuFader.gameObject.SetActive(false);
            });
        });
    }

    /// <summary>
    /// Keeps each button's x and slides it to y 117. The welcome offer comes back with the buttons
    /// only if its expiry pref is missing, the tutorial is off and the offer isn't already showing.
    /// </summary>
    void MapAndPlayButtonsIn(float delay)
    {
        var pBPos = playButton.anchoredPosition;
        MoveTransformInTween(new Vector2(pBPos.x, 117), playButton, delay);

        var mBPos = mapButton.anchoredPosition;
        MoveTransformInTween(new Vector2(mBPos.x, 117), mapButton, delay);

        if (GameData.ShowTutorial) 
        {
            playButtonTutorialArrowsParenth.SetActive(true);
        }

        if (!PlayerPrefs.HasKey("welcomeOfferExpired") 
            && !GameData.ShowTutorial 
            && !shopController.welcomeOfferWindow.gameObject.activeSelf)
        {
            shopController.WelcomeOfferIn(delay);
        }
    }

    /// <summary>
    /// Slides both buttons up to y 900 and takes the welcome offer away with them under the
    /// matching conditions.
    /// </summary>
    void MapAndPlayButtonsOut(float delay)
    {
        var pBPos = playButton.anchoredPosition;
        MoveTransformOutTween(new Vector2(pBPos.x, 900), playButton, delay);

        var mBPos = mapButton.anchoredPosition;
        MoveTransformOutTween(new Vector2(mBPos.x, 900), mapButton, delay);

        if (!PlayerPrefs.HasKey("welcomeOfferExpired")
            && !GameData.ShowTutorial 
            && shopController.welcomeOfferWindow.gameObject.activeSelf)
        {
            shopController.WelcomeOfferOut(delay);
        }
    }

    /// <summary>
    /// Slides the info window to y 100; during the tutorial the arrows then point at the buy
    /// button.
    /// </summary>
    void UpgradeInfoWindowIn(float delay)
    {
        MoveTransformInTween(new Vector2(0, 100), upgradeInfoWindow, delay);

        if (GameData.ShowTutorial) 
        {
            buyButtonTutorialArrowsParenth.SetActive(true);
        }
    }

    /// <summary>
    /// Each pending car animation starts 0.7 s after the delay, once the 0.4 s slide-out is done,
    /// and its flag is cleared so it plays once. Armor receives the current armor level and the
    /// number of armor buys made since the window opened.
    /// </summary>
    void UpgradeInfoWindowOut(float delay)
    {
        MoveTransformOutTween(new Vector2(0, 900), upgradeInfoWindow, delay);

        if (animateTurbo)
        {
            carUIObjects[GameData.ActualCarIndex].AnimateTurbo(delay + 0.7f);
            animateTurbo = false;
        }
        if (animateWheels)
        {
            carUIObjects[GameData.ActualCarIndex].AnimateWheels(delay + 0.7f);
            animateWheels = false;
        }
        if (animateArmore)
        {
            carUIObjects[GameData.ActualCarIndex].AnimateArmor(GameData.GetCarUpgradeLevel(GameData.ActualCarIndex, (int)GameData.CarUpgrades.Armor), 
                numberOfUpgradeBought, delay + 0.7f);
            numberOfUpgradeBought = 0;
            animateArmore = false;
        }
        if (animateGun) 
        {
            carUIObjects[GameData.ActualCarIndex].AnimateGun(delay + 0.7f);
            animateGun = false;
        }
        if (animateCardown) 
        {
            carUIObjects[GameData.ActualCarIndex].CarDownAnimation(delay + 0.7f);
            animateCardown = false;
        }
    }

    /// <summary>
    /// The rate window leaves to y 950 and shares menuFader with the map and game-finished window.
    /// </summary>
    void RateUsWindowOut(float delay)
    {
        MoveTransformOutTween(new Vector2(0, 950), rateUsWindow, delay);

        var newColor = menuFader.GetComponent<Image>().color;
        newColor.a = 0f;

        FadeOutImage(menuFader, newColor, 0, () => {
            menuFader.gameObject.SetActive(false);
        });
    }

    void RateUsWindowIn(float delay)
    {
        MoveTransformInTween(Vector2.zero, rateUsWindow, delay);

        var newColor = menuFader.GetComponent<Image>().color;
        newColor.a = 0.85f;

        FadeInImage(menuFader, newColor, 0, null);
    }

    /// <summary>
    /// Covers the screen fully, then fades the top fader out after a 3 s hold; the intro text
    /// starts typing only once the fader is gone.
    /// </summary>
    void SetIntro()
    {
        intro.SetActive(true);

        //************************************
        //FADER
        var newColor = topFader.GetComponent<Image>().color;
        newColor.a = 1f;
        topFader.GetComponent<Image>().color = newColor;
        newColor.a = 0f;
        //************************************

        FadeOutImage(topFader, newColor, 3.0f, () =>
        {
            topFader.gameObject.SetActive(false);
            typeWriterEffectIntro.StartTyping();
        });
    }

    /// <summary>
    /// Fades the top fader from transparent to opaque, activates the outro underneath, fades back
    /// out, then starts the outro typing.
    /// </summary>
    void SetOutro()
    {
        var faderColor = topFader.GetComponent<Image>().color;
        faderColor.a = 0;
        topFader.GetComponent<Image>().color = faderColor;
        faderColor.a = 1f;
        topFader.gameObject.SetActive(true);

        FadeInImage(topFader, faderColor, 0f, () => 
        {
            outro.SetActive(true);
            faderColor.a = 0;

            FadeOutImage(topFader, faderColor, 0f, () =>
            {
                topFader.gameObject.SetActive(false);
                typeWriterEffectOutro.StartTyping();
            });
        });  
    }

    /// <summary>
    /// With the intro showing, it fades over it, hides it, and persists that the intro is no longer
    /// shown; the persist call runs at once, not after the fade. With the outro showing, the
    /// level-up and finished flags are reset and the full map is laid out behind the cover.
    /// </summary>
    public void IntroOutroOut()
    {
        if (intro.activeInHierarchy)
        {
            var faderColor = topFader.GetComponent<Image>().color;
            faderColor.a = 1f;

            FadeInImage(topFader, faderColor, 0f, () => 
            {
                intro.SetActive(false);
                faderColor.a = 0;

                FadeOutImage(topFader, faderColor, 0.4f, () => 
                {
                    topFader.gameObject.SetActive(false);
                }); 
            });

            GameData.SetIntro(false);
        }
        else if (outro.activeInHierarchy)
        {
            var faderColor = topFader.GetComponent<Image>().color;
            faderColor.a = 1f;

            FadeInImage(topFader, faderColor, 0f, () =>
            {
                GameData.SetOutro(false);

                GameController.isLevelUp = false;
                isGameFinished = false;
                SetMapAfterGameEnd();

                outro.SetActive(false);
                // The game-finished window is shown directly, without its slide-in. menuFader is
                // set to the top fader's color at 0.85 alpha so the window appears already dimmed.
                gameFinishedWindow.gameObject.SetActive(true);

                faderColor.a = 0.85f;
                menuFader.GetComponent<Image>().color = faderColor;
                menuFader.gameObject.SetActive(true);

                faderColor.a = 0f;
                FadeOutImage(topFader, faderColor, 0.3f, () => 
                {
                    topFader.gameObject.SetActive(false);
                });
            });
        }
    }

    public void SetMap()
    {
        SetCheckpointUIObjects();
    }

    /// <summary>
    /// Lays out the map from GameData. A finished game reached without a level-up goes straight to
    /// the full end map.
    /// </summary>
    void SetCheckpointUIObjects() 
    {
        levelUp = GameController.isLevelUp;

        if (!levelUp && GameData.IsGameFinished)
        {
            SetMapAfterGameEnd();
            return;
        }

        animatedRoadLR.gameObject.SetActive(false);

        levelId = GameData.ActualLevelId;
        sectionId = GameData.ActualSectionId;

        // Counts sections reached so far: level 2, section 1 gives (2-1)*3+1 = 4.
        unlockedLevelsCount = (levelId - 1) * 3 + sectionId;

        if (levelUp)
        {
            isGameFinished = GameData.IsGameFinished;
        }

        int prevLevelId = levelId;
        int prevSectionId = sectionId;

        // On a level-up the map first shows the section just left. For level 2, section 1 this is
        // level 1, section 3; at level 1 the level stays 1 when the section wraps to 3.
        if (levelUp && !isGameFinished)
        {
            prevLevelId = levelId;
            prevSectionId = sectionId;

            prevSectionId--;
            if (prevSectionId == 0)
            {
                prevSectionId = 3;

                if (prevLevelId != 1)
                {
                    prevLevelId--;
                }
            }

            mapActualPositionText.text = "S-" + prevLevelId + "-" + prevSectionId;
        }
        else
        {
            mapActualPositionText.text = "S-" + levelId + "-" + sectionId;
        }

        // Car rule: all four cars when finished; on a level-up into section 1 the newest car stays
        // hidden for UnlockAnimation later; otherwise the first levelId cars show.
        if (isGameFinished)
        {
            for (int i = 0; i < 4; i++)
            {
                mapCarUIObjects[i].SetCarUIObject();
            }
        }
        else if(levelUp && sectionId == 1)
        {
            for (int i = 0; i < levelId - 1; i++)
            {
                mapCarUIObjects[i].SetCarUIObject();
            }
        }else
        {
            for (int i = 0; i < levelId; i++)
            {
                mapCarUIObjects[i].SetCarUIObject();
            }
        }

        // The garage button stays disabled until the road animation completes or the game-finished
        // window closes.
        if (levelUp)
        {
            mapGarageBtn.interactable = false;
        }

        // The road gets one vertex per reached checkpoint. On a level-up it stops at the previous
        // section, so level 2, section 1 draws 3 vertices instead of 4.
        if (levelUp && !isGameFinished)
        {
            mapRoadLR.positionCount = (prevLevelId - 1) * 3 + prevSectionId;

            for (int i = 0; i < checkpointUIObjects.Length; i++)
            {
                if (i < ((prevLevelId - 1) * 3) + prevSectionId) 
                {
                    checkpointUIObjects[i].SetCheckpoint();
                    mapRoadLR.SetPosition(i, checkpointUIObjects[i].transform.position);
                }
            }
        }
        else
        {
            mapRoadLR.positionCount = unlockedLevelsCount;

            for (int i = 0; i < checkpointUIObjects.Length; i++)
            {
                if (i < unlockedLevelsCount)
                {
                    checkpointUIObjects[i].SetCheckpoint();
                    mapRoadLR.SetPosition(i, checkpointUIObjects[i].transform.position);
                }
            }
        }

        // The marker sits on the previous checkpoint during a level-up (index 4-2 = 2 in the
        // example) and on the current one otherwise.
        if(levelUp && !isGameFinished)
        {
            SetActualLevelMarker(unlockedLevelsCount - 2);
        }
        else
        {
            SetActualLevelMarker(unlockedLevelsCount - 1);
        }
    }

    /// <summary>
    /// Full end map: 12 checkpoints plus the finish point as vertex 12, 13 vertices in all, with
    /// every car shown and the marker on the current section.
    /// </summary>
    public void SetMapAfterGameEnd()
    {
        mapRoadLR.positionCount = 13;

        for (int i = 0; i < 4; i++)
        {
            mapCarUIObjects[i].SetCarUIObject();
        }

        for (int i = 0; i < checkpointUIObjects.Length; i++)
        {
            if(i < 12)
            {
                checkpointUIObjects[i].SetCheckpoint();
                mapRoadLR.SetPosition(i, checkpointUIObjects[i].transform.position);
            }
        }

        mapRoadLR.SetPosition(12, finishX.transform.position);

        unlockedLevelsCount = (GameData.ActualLevelId - 1) * 3 + GameData.ActualSectionId;

        SetActualLevelMarker(unlockedLevelsCount - 1);

        mapActualPositionText.text = "S-" + GameData.ActualLevelId + "-" + GameData.ActualSectionId;
    }

    /// <summary>
    /// Draws the new road segment: from the last checkpoint to the finish when the game is
    /// finished, otherwise from the previous checkpoint to the current one. The non-finished path
    /// needs unlockedLevelsCount of at least 2.
    /// </summary>
    void AnimateMap()
    {
        if (isGameFinished)
        {
            AnimateMapRoad(checkpointUIObjects[unlockedLevelsCount - 1].transform.position, finishX.transform.position, 0.3f);
        }
        else
        {
            AnimateMapRoad(checkpointUIObjects[unlockedLevelsCount - 2].transform.position, checkpointUIObjects[unlockedLevelsCount - 1].transform.position, 0.3f);
        }
    }

    /// <summary>
    /// levelIdx is a zero-based checkpoint index.
    /// </summary>
    void SetActualLevelMarker(int levelIdx) 
    {
        actualCheckpointMarker.transform.position = checkpointUIObjects[levelIdx].transform.position;
    }

    /// <summary>
    /// Opens the app's store page, then closes the rate window.
    /// </summary>
    public void RateUs() 
    {
        musicController.PlayClickSound();

        Application.OpenURL("market://details?id=sk.dallefen.hillzombieracingearntodie");

        RateUsWindowOut(0);
    }

    //**************************************
    //**************ANIMATIONS**************
    //**************************************
    public void AnimateMapRoad(Vector2 startPos, Vector2 endPos, float delay) 
    {
        // Collapses the line to zero length at the start point before showing it, so an earlier
        // segment never flashes on screen.
        animatedRoadLR.gameObject.SetActive(false);
        animatedRoadLR.SetPosition(0, startPos);
        animatedRoadLR.SetPosition(1, startPos);
        animatedRoadLR.gameObject.SetActive(true);

        StartCoroutine(AnimateLine(startPos, endPos, delay));
    }

    /// <summary>
    /// The object is activated only when the move actually starts, after any delay; easeOutBack
    /// makes it overshoot slightly before settling.
    /// </summary>
    public void MoveTransformInTween(Vector2 moveTo, RectTransform transformToMove, float delay) 
    {
        LeanTween.move(transformToMove, moveTo, 0.4f)
            .setOnStart(() =>
            {
                transformToMove.gameObject.SetActive(true);
            })
            .setEase(LeanTweenType.easeOutBack)
            .setDelay(delay);
    }

    /// <summary>
    /// The object is deactivated only when the move completes, so activeInHierarchy stays true
    /// during the whole exit.
    /// </summary>
    public void MoveTransformOutTween(Vector2 moveTo, RectTransform transformToMove, float delay) 
    {

        LeanTween.move(transformToMove, moveTo, 0.4f)
            .setOnComplete(() =>
            {
                transformToMove.gameObject.SetActive(false);
            })
            .setEase(LeanTweenType.easeInBack)
            .setDelay(delay);
    }

    /// <summary>
    /// The image is activated when the color tween starts; OnTweenEnd may be null for fades that
    /// need no follow-up.
    /// </summary>
    void FadeInImage(RectTransform transformToFade, Color colorToFade, float delay, System.Action OnTweenEnd)
    {
        LeanTween.color(transformToFade, colorToFade, 0.4f)
            .setOnStart(() => 
            {
                transformToFade.gameObject.SetActive(true);
            })
            .setOnComplete(OnTweenEnd)
            .setDelay(delay);
    }

    /// <summary>
    /// Activates the image right away because callers often fade out a fader that is currently
    /// inactive; callers hide it in OnTweenEnd.
    /// </summary>
    void FadeOutImage(RectTransform transformToFade, Color colorToFade, float delay, System.Action OnTweenEnd)
    {
        transformToFade.gameObject.SetActive(true);

        LeanTween.color(transformToFade, colorToFade, 0.4f)
            .setOnComplete(OnTweenEnd)
            .setDelay(delay);
    }
    //**************************************
    IEnumerator AnimateLine(Vector2 startPos, Vector2 endPos, float delay) 
    {
        // Draws the road step by step, then moves the marker and runs the section-reached logic.
        yield return new WaitForSeconds(delay);

        // one step per texture tile of the road line
        Vector2 textureScale = animatedRoadLR.material.mainTextureScale;
        // The line grows one texture tile at a time. With a texture scale x of 4 the step is 0.25
        // units, so a distance of 2 gives 8 segments, each waiting 1/8 s; the growth takes about 1
        // s whatever the distance.
        float step = 1f / textureScale.x;

        int segmentCount = Mathf.RoundToInt(Vector2.Distance(startPos, endPos) / step);

        float timeForOneStep = 1f / segmentCount;

        int i;

        for (i = 0; i < segmentCount; i++)
        {
            // Moves the line's end point i steps from the start along the start-to-end direction.
            Vector3 newPos = i * step * (endPos - startPos).normalized + startPos;
            animatedRoadLR.SetPosition(1, newPos);

            yield return new WaitForSeconds(timeForOneStep);
        }

        // After the line, the marker slides to the new checkpoint over 0.5 s; the rest of the map
        // logic runs in its completion callback.
        LeanTween.move(actualCheckpointMarker, endPos, 0.5f)
            .setOnComplete(() =>
            {
                if (isGameFinished)
                {
                    mapActualPositionText.text = LString.END;
                    SetOutro();
                }
                else
                {
                    // Reaching section 1 of level 2, 3 or 4 plays the unlock for car levelId-1,
                    // the car SetCheckpointUIObjects kept hidden.
                    if ((levelId == 2 || levelId == 3 || levelId == 4) && sectionId == 1)
                    {
                        mapCarUIObjects[levelId - 1].UnlockAnimation();

                        mapActualPositionText.text = "S-" + levelId + "-" + sectionId;
                    }
                    else
                    {
                        mapActualPositionText.text = "S-" + levelId + "-" + sectionId;
                    }

                    // Reaching level 1, section 3 brings up the rate window.
                    if(levelId == 1 && sectionId == 3)
                    {
                        RateUsWindowIn(0);
                    }
                }

                // Clears the level-up flag so reopening the menu or map doesn't replay this
                // animation.
                mapGarageBtn.interactable = true;
                GameController.isLevelUp = false;
            });
    }

    //**************************************
    //COIN BUTTON ANIMATION
    public void StartAdBtnAnimation()
    {
        // Every 2 s the glare sweeps to the mirror of its start position over 1.2 s and snaps
        // back; the delayed call repeats until StopAdBtnAnimation cancels tweens on the glare
        // object.
        adButtonGlareGO.gameObject.SetActive(true);
        adBtnGlareStartPos = adButtonGlareGO.anchoredPosition;

        LeanTween.delayedCall(adButtonGlareGO.gameObject, 2, () =>
        {
            LeanTween.move(adButtonGlareGO, -adBtnGlareStartPos, 1.2f).setOnComplete(() =>
            {
                adButtonGlareGO.anchoredPosition = adBtnGlareStartPos;
            });
        }).setRepeat(-1);
    }

    /// <summary>
    /// Cancels the glare tweens, restores its start position and hides it.
    /// </summary>
    public void StopAdBtnAnimation()
    {
        LeanTween.cancel(adButtonGlareGO.gameObject);
        adButtonGlareGO.anchoredPosition = adBtnGlareStartPos;
        adButtonGlareGO.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts the label up from a per-button amount below the current total and spawns that
    /// button's number of flying coins. For button 1 with 2000 coins, it counts from 500 to 2000
    /// over 8*0.1+0.2 = 1.0 s while 8 coins fly.
    /// </summary>
    public void ShopCoinAnimation(int buttonIdx)
    {
        int numberOfAnimatedCoins = 5;

        int coins = CoinManager.coins;

        switch (buttonIdx)
        {
            case 0:
                coins -= 50;
                numberOfAnimatedCoins = 5;
                break;
            case 1:
                coins -= 1500;
                numberOfAnimatedCoins = 8;
                break;
            case 2:
                coins -= 10000;
                numberOfAnimatedCoins = 12;
                break;
            case 3:
                coins -= 35000;
                numberOfAnimatedCoins = 16;
                break;
            case 4:
                coins -= 50000;
                numberOfAnimatedCoins = 16;
                // Button 4 also takes the welcome offer away after 2.5 s.
                shopController.WelcomeOfferOut(2.5f);
                break;
        }

        LeanTween.value(coinText.gameObject, coins, CoinManager.coins, numberOfAnimatedCoins * 0.1f + 0.2f).setOnUpdate((float animatedCoins) =>
        {
            coinText.text = ((int)animatedCoins).ToString("N0", nfi) + TextManager.coinTMP;
        });

        for (int i = 0; i < numberOfAnimatedCoins; i++)
        {
            // Coins spawn under the shop window's parent at the button's anchor, each starting 0.1
            // s after the one before.
            GameObject coinForAnim = Instantiate(coinForAnimationGO, shopWindow.parent);
            coinForAnim.transform.position = buttonAnimCoinPositions[buttonIdx].position;

            StartCoroutine(CoinAnimationEnumerator(buttonAnimCoinPositions[buttonIdx].transform.position, coinAnimationTargetPosition.gameObject, coinForAnim, i * 0.1f));
        }

        for (int i = 0; i < upgradeUIObjects.Length; i++)
        {
            upgradeUIObjects[i].SetUpgradePriceColor();
        }
    }

    /// <summary>
    /// Each coin moves to the target in 0.3 s, reading the target position every frame.
    /// Vector3.Lerp clamps t, so the last frame lands on the target exactly; the coin plays a sound
    /// and is destroyed.
    /// </summary>
    IEnumerator CoinAnimationEnumerator(Vector3 startPosition, GameObject animTargetGO, GameObject coinToAnimateGO, float delay)
    {
        yield return new WaitForSeconds(delay);

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / 0.3f;

            coinToAnimateGO.transform.position = Vector3.Lerp(startPosition, animTargetGO.transform.position, t);

            yield return null;
        }

        musicController.PlayCoinSound();

        Destroy(coinToAnimateGO);
    }

    /// <summary>
    /// Ends any coin count-up at once and shows the real total.
    /// </summary>
    void StopCoinTextAnimation()
    {
        if (LeanTween.isTweening(coinText.gameObject))
        {
            LeanTween.cancel(coinText.gameObject);
        }
        coinText.text = CoinManager.coins.ToString("N0", nfi) + TextManager.coinTMP;
    }

    /// <summary>
    /// Ten coins leave the ad button's anchor, 0.05 s apart after the given delay; they are
    /// parented to the button's grandparent.
    /// </summary>
    public void AdCoinAnimation(float delay)
    {
        for (int i = 0; i < 10; i++)
        {
            GameObject coinForAnim = Instantiate(coinForAnimationGO, adButtonGO.transform.parent.parent);
            coinForAnim.transform.position = adButtonCoinPosition.position;

            StartCoroutine(AdCoinAnimationEnumerator(coinForAnim, i * 0.05f + delay));
        }
    }

    /// <summary>
    /// Each coin is activated only when its delay ends, then flies for 0.2 s. The curve value
    /// scaled by -10 shifts it vertically along the way before it plays a sound and is destroyed.
    /// </summary>
    IEnumerator AdCoinAnimationEnumerator(GameObject coinToAnimateGO, float delay)
    {
        yield return new WaitForSeconds(delay);

        coinToAnimateGO.SetActive(true);

        Vector3 offset = Vector3.zero;

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / 0.2f;

            offset.y = coinAnimCurve.Evaluate(t) * -10;
            coinToAnimateGO.transform.position = Vector3.Lerp(adButtonCoinPosition.position, coinAnimationTargetPosition.transform.position, t);
            coinToAnimateGO.transform.position += offset;

            yield return null;
        }

        musicController.PlayCoinSound();

        Destroy(coinToAnimateGO);
    }

    /// <summary>
    /// Zeroes all eight upgrade levels of the current car, then rebuilds the panels, prices and car
    /// in that order.
    /// </summary>
    public void DeleteUpgrades()
    {
        int[] upgrades = new int[8];

        GameData.SetUpgradeLevels(GameData.ActualCarIndex, upgrades);
        SetUpgradePanels();
        SetUpgradePriceColor();
        SetActualCar();
    }

    /// <summary>
    /// Sets the current car's eight upgrade levels from a fixed table and refreshes the panels,
    /// prices and car the same way.
    /// </summary>
    public void UpgradeAll()
    {
        int[] upgrades = new int[8] { 8, 3, 3, 10, 8, 3, 6, 6 };

        GameData.SetUpgradeLevels(GameData.ActualCarIndex, upgrades);
        SetUpgradePanels();
        SetUpgradePriceColor();
        SetActualCar();
    }

}

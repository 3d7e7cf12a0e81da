/*
 * Builds the menu-side scenes in code. Register hands EngineHost a builder for each scene name,
 * and each builder creates objects through SceneKit's helpers and wires their fields by hand.
 * Splash and Menu record the object count before building and pass it to Fill at the end, so only
 * objects they created get their remaining null fields filled. Menu then moves named fields into
 * their windows with Into, which depends on Fill having created those objects. Both loading scene
 * names share one builder, and Window, Fader and Car are shapes that Menu uses several times.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static SceneKit;

// The splash, the two loading scenes and the menu, as the editor would have laid them out.
public static class MenuScenes
{
    /// <summary>
    /// Passes each scene name and its builder to EngineHost.AddScene. There are four fixed scenes,
    /// then twelve stage scenes named lvl_1_1 through lvl_4_3 (levels 1 to 4 times sections 1 to
    /// 3), each building StageScene for its own pair.
    /// </summary>
    public static void Register()
    {
        EngineHost.AddScene("splash", Splash);
        EngineHost.AddScene("menu", Menu);
        EngineHost.AddScene("menuToGameLoadingScene", Loading);
        EngineHost.AddScene("gameToMenuLoadingScene", Loading);
        for (int level = 1; level <= 4; level++)
            for (int section = 1; section <= 3; section++)
            {
                // The loop variables are copied into fresh locals on each pass because a lambda
                // captures variables, not values. Without the copies, every stage builder would
                // read the values left after the loops end: level 5 and section 4.
                int l = level, s = section;
                EngineHost.AddScene("lvl_" + l + "_" + s, () => StageScene.Build(l, s));
            }
    }

    static void Splash()
    {
        // Objects that already exist at this count are skipped by the Fill call at the end, so
        // only what this builder creates gets its empty fields filled.
        int first = EngineHost.Objects.Count;
        Add<GameController>("GameController");
        var sdk = Add<SDKScript>("SDKScript");
        // The tips object is a child of the SDKScript object and holds tipText. Deactivating tips
        // just below also hides the text, because a child of an inactive object is inactive in the
        // hierarchy.
        sdk.tips = Add<ShowTimeScript>("tips", sdk.transform).transform;
        Add<Text>("tipText", sdk.tips);
        Inactive(sdk.tips);
        // The canvas object carries a CanvasScaler and an AutoScreen, and its reference resolution
        // is set to 1280 by 720 on the next line.
        var canvas = Obj("canvas", null, 0, 0, typeof(CanvasScaler), typeof(AutoScreen));
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1280, 720);
        var splash = Add<SplashLoader>("SplashLoader");
        // The scene loader lives on its own root object; the splash loader only holds a reference
        // to it.
        splash.sceneLoader = Add<SceneLoader>("sceneLoader");
        splash.dallefenLogoImg = Add<Image>("logo", canvas.transform);
        // The logo image starts fully transparent (alpha 0) at half scale.
        splash.dallefenLogoImg.color = new Color(1, 1, 1, 0);
        splash.dallefenLogoImg.transform.localScale = Vector3.one * 0.5f;
        // Fill runs last, so every field set explicitly above is already non-null and keeps its
        // value; only fields still null receive new objects.
        Fill(first);
    }

    /// <summary>
    /// Both loading scene names are bound to this one builder, so the two scenes are identical: a
    /// scene loader with loadOnStart set and a loading circle. No Fill call is made here.
    /// </summary>
    static void Loading()
    {
        Add<SceneLoader>("sceneLoader").loadOnStart = true;
        Add<Circular>("loadingCircle");
    }

    static void Menu()
    {
        // Marks where this scene's objects begin, so the Fill call near the end limits itself to
        // them.
        int first = EngineHost.Objects.Count;
        var menu = Add<MenuController>("MenuController");
        // The four controllers are given tags matching their names; the menu, shop, ads and
        // purchase components then get references to each other set by hand, in both directions.
        menu.tag = "MenuController";
        menu.musicController = Add<MenuMusicController>("MusicController");
        menu.musicController.tag = "MusicController";
        var shop = Add<ShopController>("ShopController");
        shop.tag = "ShopController";
        var texts = Add<MenuTextController>("MenuTextController");
        menu.shopController = shop;
        menu.unityAds = Add<UnityAds>("UnityAds");
        menu.unityAds.menuController = menu;
        shop.menuController = menu;
        shop.unityIAP = Add<UnityIAP>("UnityIAP");
        shop.unityIAP.shopController = shop;
        shop.unityIAP.menuController = menu;
        // The canvas is a root object with no parent. Every menu UI element below hangs off this
        // transform unless a builder gives it another parent.
        Transform ui = Obj("canvas").transform;

        // Garage: eight upgrade panels, the car with its parts, the buy window.
        menu.upgradeUIObjectHLG = Add<HorizontalLayoutGroup>("upgradePanels", ui);
        // Eight panels with indices 0 to 7 are placed at x = i*120 - 420, so panel 0 sits at -420
        // and panel 7 at 420, 120 apart at y -400. Each panel knows its index and the menu
        // controller, and gets its own Button plus a hidden "selected" image.
        menu.upgradeUIObjects = Many(8, i =>
        {
            var panel = Add<UpgradeUIObject>("upgrade" + i, menu.upgradeUIObjectHLG.transform, i * 120 - 420, -400);
            panel.upgradeIdx = i;
            panel.menuController = menu;
            panel.button = panel.gameObject.AddComponent<Button>();
            panel.selectedGO = Inactive(Add<Image>("selected", panel.transform));
            return panel;
        });
        // Four garage cars with ids 0 to 3, all at the canvas origin, with their lock and sheet
        // hidden because onMap is false.
        menu.carUIObjects = Many(4, i => Car(i, ui, false));
        menu.upgradePriceColors = new[] { Color.white, Color.red };
        // OnClick adds a Button to the image's object, or reuses one already there. The field
        // stores that object's RectTransform, not the Button.
        menu.playButton = OnClick(Add<Image>("playButton", ui, 300, 117), menu.PlayButtonPressed).GetComponent<RectTransform>();
        menu.mapButton = OnClick(Add<Image>("mapButton", ui, -300, 117), menu.MapIn).GetComponent<RectTransform>();
        menu.upgradeInfoWindow = Window("upgradeInfoWindow", ui);
        menu.upgradeWindowBuyButton = Button("buyButton", menu.upgradeInfoWindow, menu.BuyUpgrade);
        menu.upgradeWindowBtnText = Add<TextMeshProUGUI>("buyButtonText", menu.upgradeWindowBuyButton.transform);
        // The two debug buttons are not stored on the menu; only their click listeners tie them to
        // DeleteUpgrades and UpgradeAll.
        Button("debugResetButton", ui, menu.DeleteUpgrades);
        Button("debugMaxButton", ui, menu.UpgradeAll);
        // Inactive returns the GameObject, which is what these three tutorial-arrow fields
        // receive; all three start hidden.
        menu.upgradeTutorialArrowsParenth = Inactive(Add<Image>("upgradeTutorialArrows", ui));
        menu.buyButtonTutorialArrowsParenth = Inactive(Add<Image>("buyButtonTutorialArrows", ui));
        menu.playButtonTutorialArrowsParenth = Inactive(Add<Image>("playButtonTutorialArrows", ui));

        // Windows and faders.
        menu.settingsWindow = Window("settingsWindow", ui);
        Button("settingsButton", ui, menu.SettingsWindowIn);
        // The music and sound buttons keep their Image so the menu can swap backgrounds from
        // musicSoundBg0 and musicSoundBg1.
        menu.musicBtnBg = Button("musicButton", menu.settingsWindow, menu.MusicButtonPressed).GetComponent<Image>();
        menu.soundBtnBg = Button("soundButton", menu.settingsWindow, menu.SoundButtonPressed).GetComponent<Image>();
        Button("languageLeftButton", menu.settingsWindow, menu.RollLanguageLeft);
        Button("languageRightButton", menu.settingsWindow, menu.RollLanguageRight);
        Button("rateUsButton", menu.settingsWindow, menu.RateUs);
        menu.musicSoundBgSprites = Sprites("musicSoundBg", 2);
        // Seven flag sprites named flag_ch through flag_pt, stored in the order written here, so
        // index 0 is flag_ch.
        menu.languageSprites = new[] { "ch", "en", "de", "es", "fr", "it", "pt" }.Select(n => new Sprite("flag_" + n)).ToArray();
        menu.quitWindow = Window("quitWindow", ui);
        Button("quitButton", ui, menu.QuitWindowIn);
        Button("yesButton", menu.quitWindow, menu.QuitGame);
        // The no button and the back button both call CloseActualWindow.
        Button("noButton", menu.quitWindow, menu.CloseActualWindow);
        Button("backButton", ui, menu.CloseActualWindow);
        menu.rateUsWindow = Window("rateUsWindow", ui);
        Button("rateButton", menu.rateUsWindow, menu.RateUs);
        menu.gameFinishedWindow = Window("gameFinishedWindow", ui);
        // The game-finished window is moved from Window's y of 900 to the origin, unlike every
        // other window built here.
        menu.gameFinishedWindow.anchoredPosition = Vector2.zero;
        Button("gameFinishedCloseButton", menu.gameFinishedWindow, menu.CloseActualWindow);
        // windowFader and menuFader start transparent and inactive, while topFader starts black
        // with alpha 1 and active.
        menu.windowFader = Fader("windowFader", ui, 0, false);
        menu.menuFader = Fader("menuFader", ui, 0, false);
        menu.topFader = Fader("topFader", ui, 1, true);
        menu.inverseMask = Inactive(Add<Image>("inverseMask", ui)).GetComponent<RectTransform>();

        // Map: the cars, twelve checkpoints along a road and the finish.
        menu.map = Inactive(Add<Image>("map", null));
        menu.mapElements = Inactive(Add<Image>("mapElements", null));
        // Map cars are placed at x = id*6 - 9, giving -9, -3, 3 and 9, all at y 3. Unlike the
        // garage cars, they show their lock and sheet.
        menu.mapCarUIObjects = Many(4, i => Car(i, menu.map.transform, true));
        menu.checkpointUIObjects = Many(12, i =>
        {
            // Index i maps to stage i/3+1 and section i%3+1: i=0 gives checkpoint1_1, i=4 gives
            // checkpoint2_2, and i=11 gives checkpoint4_3. The x position i*2 - 12 runs from -12
            // to 10 in steps of 2, while y = i%2 alternates between 0 and 1.
            var checkpoint = Add<CheckpointUIObject>("checkpoint" + (i / 3 + 1) + "_" + (i % 3 + 1), menu.mapElements.transform, i * 2 - 12, i % 2);
            checkpoint.stageId = i / 3 + 1;
            checkpoint.sectionId = i % 3 + 1;
            // Each checkpoint gets a BoxCollider2D and a SpriteRenderer that starts black, with
            // green held separately as checkpointColor.
            checkpoint.gameObject.AddComponent<BoxCollider2D>();
            checkpoint.checkpointImage = checkpoint.gameObject.AddComponent<SpriteRenderer>();
            checkpoint.checkpointImage.color = Color.black;
            checkpoint.checkpointColor = Color.green;
            return checkpoint;
        });
        // The finish marker sits at x 13, three units past the last checkpoint at x 10.
        menu.finishX = Obj("finishX", menu.mapElements.transform, 13, 0);
        menu.mapRoadLR = Add<LineRenderer>("mapRoad", menu.mapElements.transform);
        menu.animatedRoadLR = Add<LineRenderer>("animatedRoad", menu.mapElements.transform);
        // The animated road line has two points, and its material's texture is scaled 5 by 1.
        menu.animatedRoadLR.positionCount = 2;
        menu.animatedRoadLR.material.mainTextureScale = new Vector2(5, 1);
        menu.mapGarageBtn = Button("mapGarageBtn", menu.mapElements.transform, menu.MapOut);
        menu.mapActualPositionText = Add<TextMeshPro>("mapActualPositionText", menu.mapElements.transform);

        // Intro and outro with their typewriters.
        menu.intro = Inactive(Add<Image>("intro", ui));
        menu.outro = Inactive(Add<Image>("outro", ui));
        texts.introText = Add<TextMeshProUGUI>("introText", menu.intro.transform);
        texts.outroText = Add<TextMeshProUGUI>("outroText", menu.outro.transform);
        menu.typeWriterEffectIntro = Add<TypeWriterEffect>("typeWriterIntro", menu.intro.transform);
        menu.typeWriterEffectIntro.text = texts.introText;
        menu.typeWriterEffectOutro = Add<TypeWriterEffect>("typeWriterOutro", menu.outro.transform);
        menu.typeWriterEffectOutro.text = texts.outroText;
        texts.introSkipButtonText = Add<TextMeshProUGUI>("text", Button("introSkipButton", menu.intro.transform, menu.IntroOutroOut).transform);
        texts.outroSkipButtonText = Add<TextMeshProUGUI>("text", Button("outroSkipButton", menu.outro.transform, menu.IntroOutroOut).transform);

        // Ad button.
        menu.adButtonGO = Obj("adButton", ui, 700, 300);
        menu.adButton = OnClick(menu.adButtonGO.transform, menu.OnAdButtonClick);
        menu.adRewardText = Add<TextMeshProUGUI>("adRewardText", menu.adButtonGO.transform);
        menu.adButtonGlareGO = Inactive(Add<Image>("adButtonGlare", menu.adButtonGO.transform, 50, 0)).GetComponent<RectTransform>();
        menu.adButtonCoinPosition = Obj("adButtonCoinPosition", menu.adButtonGO.transform).GetComponent<RectTransform>();

        // Shop: daily bonus, three video packs, the doubler, the welcome offer.
        menu.shopWindow = Window("shopWindow", ui);
        Button("shopButton", ui, menu.ShopWindowIn);
        Button("shopCloseButton", menu.shopWindow, menu.ShopWindowOut);
        // Five anchor objects, coinPosition0 to coinPosition4, inside the shop window; only their
        // RectTransforms are kept.
        menu.buttonAnimCoinPositions = Many(5, i => Obj("coinPosition" + i, menu.shopWindow).GetComponent<RectTransform>());
        // The coin is a standalone root object with an Image, passed through MakePrefab. Fill's
        // lookup for game controllers skips objects that EngineHost reports as prefabs.
        menu.coinForAnimationGO = EngineHost.MakePrefab(Obj("coin", null, 0, 0, typeof(Image)));
        menu.coinText = Add<TextMeshProUGUI>("coinText", ui, 0, 500);
        // Coin animations target the RectTransform of coinText, which sits at (0, 500).
        menu.coinAnimationTargetPosition = menu.coinText.GetComponent<RectTransform>();
        shop.claimButton = Button("claimButton", menu.shopWindow, shop.ClaimBonus);
        shop.claimBtnText = Add<TextMeshProUGUI>("claimBtnText", shop.claimButton.transform);
        shop.walletOfCashBtnText = Add<TextMeshProUGUI>("text", Button("walletButton", menu.shopWindow, shop.BuyWalletOfCash).transform);
        shop.bagOfCashBtnText = Add<TextMeshProUGUI>("text", Button("bagButton", menu.shopWindow, shop.BuyBagOfCash).transform);
        shop.loadOfCashBtnText = Add<TextMeshProUGUI>("text", Button("loadButton", menu.shopWindow, shop.BuyLoadOfCash).transform);
        shop.cashDoublerButton = Button("doublerButton", menu.shopWindow, shop.BuyCashDoubler);
        shop.cashDoublerBtnText = Add<TextMeshProUGUI>("cashDoublerBtnText", shop.cashDoublerButton.transform);
        shop.welcomeOfferWindow = Window("welcomeOfferWindow", ui);
        shop.welcomeOfferButton = Button("welcomeOfferButton", shop.welcomeOfferWindow, shop.BuyWelcomeOffer);
        shop.nextInText = Add<TextMeshProUGUI>("nextInText", shop.claimButton.transform);
        // Fixed values the shop holds: 150 daily bonus coins, four max counts (3, 5, 8, 5), 50000
        // welcome offer coins and two dailyBonusBg sprites.
        shop.dailyBonusCoins = 150;
        shop.maxCounts = new[] { 3, 5, 8, 5 };
        shop.welcomeOfferCoins = 50000;
        shop.bgSprites = Sprites("dailyBonusBg", 2);
        shop.purchasedColor = Color.green;
        shop.buttonColor = Color.white;
        // The text controller receives the same text objects the shop holds, so both write to one
        // object each.
        texts.shopController = shop;
        texts.claimButtonText = shop.claimBtnText;
        texts.cashDoublerBtnText = shop.cashDoublerBtnText;
        texts.nextInText = shop.nextInText;
        // A chained assignment gives the shop and the text controller one shared object; the next
        // line does the same for stageText between the menu and the text controller.
        texts.endsInText = shop.welcomeOfferEndsInText = Add<TextMeshProUGUI>("welcomeOfferEndsInText", shop.welcomeOfferWindow);
        texts.stageText = menu.stageText = Add<TextMeshProUGUI>("stageText", ui, 0, 450);
        menu.menuTextController = texts;
        // Fill must come before the Into calls. They read fields such as gameNameText that nothing
        // above sets; before Fill those fields are null, and the cast inside Into would throw.
        Fill(first);
        // Each Into call reparents the named fields' objects under the given window, keeping their
        // local values.
        Into(menu.settingsWindow, menu, "gameNameText", "versionText", "languageImg", "musicDisGO", "soundDisGO");
        Into(menu.settingsWindow, texts, "settingsHeaderText");
        Into(menu.quitWindow, texts, "quitHeaderText", "quitQuestionText", "quitYesButtonText", "quitNoButtonText");
        Into(menu.rateUsWindow, texts, "rateUsHeaderText", "rateUsLikeItText", "rateUsGiveUs5Text", "rateUsButtonText");
        Into(menu.gameFinishedWindow, texts, "endGameText");
        Into(menu.upgradeInfoWindow, menu, "upgradeWindowHeaderText", "upgradeWindowInfoText");
        Into(menu.shopWindow, shop, "claimWindowText", "walletOfCashWindowText", "bagOfCashWindowText", "loadOfCashWindowText", "dailyBonusBg");
        Into(menu.shopWindow, texts, "shopWindow1HeaderText", "shopWindow2HeaderText", "shopWindow3HeaderText", "shopWindow4HeaderText",
            "shopWindow5HeaderText", "shopWindow5Text", "shopWindowHeaderText");
        Into(shop.welcomeOfferWindow, shop, "welcomeOfferButtonText", "welcomeOfferCoinsText", "welcomeOfferTimerText");
        Into(shop.welcomeOfferWindow, texts, "welcomeOfferText");
        // These labels are moved onto their own buttons: play, map, the map's garage button and
        // the ad button.
        Into(menu.playButton, texts, "playText");
        Into(menu.mapButton, texts, "mapText");
        Into(menu.mapGarageBtn, texts, "mapGarageText");
        Into(menu.adButtonGO.transform, texts, "adText");
    }

    /// <summary>
    /// Creates an Image at local (0, 900), deactivates it, and returns its RectTransform.
    /// </summary>
    static RectTransform Window(string name, Transform parent)
    {
        var window = Add<Image>(name, parent, 0, 900).GetComponent<RectTransform>();
        Inactive(window);
        return window;
    }

    /// <summary>
    /// Creates a black Image with the given alpha and sets its active state explicitly; callers
    /// receive the RectTransform.
    /// </summary>
    static RectTransform Fader(string name, Transform parent, float alpha, bool active)
    {
        var fader = Add<Image>(name, parent);
        fader.color = new Color(0, 0, 0, alpha);
        fader.gameObject.SetActive(active);
        return fader.rectTransform;
    }

    /// <summary>
    /// A garage car sits at the origin with lock and sheet hidden; a map car sits at x = id*6 - 9,
    /// y 3, with them shown. Each car gets three hidden armors, a hidden turbo and gun, two wheel
    /// images, two more wheel images for animation, and sprites wheel0 to wheel2.
    /// </summary>
    static CarUIObject Car(int id, Transform parent, bool onMap)
    {
        var car = Add<CarUIObject>((onMap ? "mapCar" : "car") + id, parent, onMap ? id * 6 - 9 : 0, onMap ? 3 : 0);
        car.carId = id;
        car.isOnMap = onMap;
        car.moveAnimationDistance = new Vector2(0, -20);
        car.armors = Many(3, i => Inactive(Add<Image>("armor" + i, car.transform)).GetComponent<RectTransform>());
        car.wheelImgs = Many(2, i => Add<Image>("wheel" + i, car.transform));
        car.wheelForAnimImgs = Many(2, i => Add<Image>("wheelForAnim" + i, car.transform));
        car.wheelSprites = Sprites("wheel", 3);
        car.turbo = Inactive(Add<Image>("turbo", car.transform)).GetComponent<RectTransform>();
        car.gun = Inactive(Add<Image>("gun", car.transform)).GetComponent<RectTransform>();
        car.lockImg = Add<Image>("lock", car.transform);
        car.sheetImg = Add<Image>("sheet", car.transform);
        car.lockImg.gameObject.SetActive(onMap);
        car.sheetImg.gameObject.SetActive(onMap);
        return car;
    }
}

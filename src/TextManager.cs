/*
 * Holds every UI string of the game in static fields and fills them from LocalizationManager.
 * InitLanguage picks the language index and hands it to ChangeLanguage. The index comes from the
 * saved choice, or else from the device language. ChangeLanguage loads that language's table by
 * its Unity name, then reads each key into its field. The localized fields stay null until
 * ChangeLanguage has run once, so it must run before any screen reads them, and
 * LocalizationManager.i must exist by then.
 */
using UnityEngine;

public class TextManager
{
    /// <summary>
    /// Index into languageNames, from 0 to 6; a saved value outside that range makes ChangeLanguage
    /// throw when it indexes the array.
    /// </summary>
    public static int languageIdx;

    // Unity language names in LocalizationManager's order: ch, en, de, es, fr, it, pt.
    private static string[] languageNames = new string[]
    {
        "Chinese", "English", "German", "Spanish", "French", "Italian", "Portuguese"
    };

    // Texts with no localized key.
    public static string yesText = "YES";
    public static string noText = "NO";
    public static string maxText = "MAX";
    /// <summary>
    /// TextMeshPro sprite tag for sprite 0 of the text's sprite asset, with a space before it so it
    /// can be appended straight after a number, as prices are.
    /// </summary>
    public static string coinTMP = " <sprite=0>";

    // Menu
    public static string playText;
    public static string mapText;
    public static string garageText;
    public static string settingsText;
    public static string stageText;
    /// <summary>
    /// Slot i holds the text of key UPG_(i+1), so slot 0 is UPG_1; both arrays have eight slots,
    /// and the slots stay null until ChangeLanguage runs.
    /// </summary>
    public static string[] upgradeNameTexts = new string[8];
    public static string[] upgradeInfoTexts = new string[8];
    public static string quitText;
    public static string quitQuestionText;
    public static string rateUsText;
    public static string likeItText;
    public static string giveUs5Text;
    public static string introText;
    public static string outroText;
    public static string endGameText;
    public static string skipText;

    // Shop
    public static string shopText;
    public static string dailyBonusText;
    public static string walletOfCoinText;
    public static string bagOfCoinText;
    public static string loadOfCoinText;
    public static string coinDoublerText;
    public static string coinDoublerDescriptionText;
    public static string purchasedText;
    public static string collectText;
    public static string nextinText;
    public static string dailyBonusNotificationText;
    public static string dontMissTheChanceText;
    public static string welcomeOfferText;
    public static string endsInText;
    public static string adText;

    // Level
    public static string pauseText;
    public static string resumeText;
    public static string restartText;
    public static string outOfFuelText;
    public static string outOfTurboText;
    public static string tooSlowText;
    public static string stageCompletedText;
    public static string distanceText;
    public static string zombiesHitsText;
    public static string averageSpeedText;
    public static string totalCoinsText;
    public static string turboWindow1Text;
    public static string turboWindow2Text;
    public static string turboWindow3Text;

    /// <summary>
    /// A saved choice wins over the device language. The device choice is used but not saved here,
    /// so a later change of device language still changes the game's language until SaveLanguageIdx
    /// runs.
    /// </summary>
    public static void InitLanguage()
    {
        if (PlayerPrefs.HasKey("languageIdx"))
        {
            languageIdx = PlayerPrefs.GetInt("languageIdx");
        }
        else
        {
            languageIdx = GetSystemLanguageIdx();
        }

        ChangeLanguage(languageIdx);
    }

    /// <summary>
    /// Maps the device language to the order of languageNames. Any Chinese variant gives 0, and so
    /// does every language not listed: a device set to Japanese, for example, gets Chinese (0), not
    /// English (1).
    /// </summary>
    private static int GetSystemLanguageIdx()
    {
        switch (LocalizationManager.GetApplicationSystemLanguage())
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                return 0;
            case SystemLanguage.English:
                return 1;
            case SystemLanguage.German:
                return 2;
            case SystemLanguage.Spanish:
                return 3;
            case SystemLanguage.French:
                return 4;
            case SystemLanguage.Italian:
                return 5;
            case SystemLanguage.Portuguese:
                return 6;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Stores languageIdx as it is now. ChangeLanguage never sets it, so a caller switching
    /// language must assign languageIdx itself before saving.
    /// </summary>
    public static void SaveLanguageIdx()
    {
        PlayerPrefs.SetInt("languageIdx", languageIdx);
    }

    /// <summary>
    /// Strings are read once into the fields, so a screen that copied an earlier value keeps it
    /// until it reads the field again.
    /// </summary>
    public static void ChangeLanguage(int idx)
    {
        LocalizationManager lm = LocalizationManager.i;
        // init has to run first so that every GetText below answers in the new language.
        lm.init(languageNames[idx]);

        // Menu
        playText = lm.GetText(LString.PLAY);
        mapText = lm.GetText(LString.MAP);
        garageText = lm.GetText(LString.GARAGE);
        settingsText = lm.GetText(LString.SETTINGS);
        stageText = lm.GetText(LString.STAGE);

        upgradeNameTexts[0] = lm.GetText(LString.UPG_1);
        upgradeNameTexts[1] = lm.GetText(LString.UPG_2);
        upgradeNameTexts[2] = lm.GetText(LString.UPG_3);
        upgradeNameTexts[3] = lm.GetText(LString.UPG_4);
        upgradeNameTexts[4] = lm.GetText(LString.UPG_5);
        upgradeNameTexts[5] = lm.GetText(LString.UPG_6);
        upgradeNameTexts[6] = lm.GetText(LString.UPG_7);
        upgradeNameTexts[7] = lm.GetText(LString.UPG_8);

        upgradeInfoTexts[0] = lm.GetText(LString.UPG_1_DESC);
        upgradeInfoTexts[1] = lm.GetText(LString.UPG_2_DESC);
        upgradeInfoTexts[2] = lm.GetText(LString.UPG_3_DESC);
        upgradeInfoTexts[3] = lm.GetText(LString.UPG_4_DESC);
        upgradeInfoTexts[4] = lm.GetText(LString.UPG_5_DESC);
        upgradeInfoTexts[5] = lm.GetText(LString.UPG_6_DESC);
        upgradeInfoTexts[6] = lm.GetText(LString.UPG_7_DESC);
        upgradeInfoTexts[7] = lm.GetText(LString.UPG_8_DESC);

        quitText = lm.GetText(LString.QUIT);
        // Some fields take keys with other names: quitQuestionText reads AREYOUSURE, and adText
        // below reads VIEWADTORECEIVEREWARD.
        quitQuestionText = lm.GetText(LString.AREYOUSURE);
        rateUsText = lm.GetText(LString.RATEUS);
        likeItText = lm.GetText(LString.LIKEIT);
        giveUs5Text = lm.GetText(LString.GIVEUS5);
        introText = lm.GetText(LString.INTRO);
        outroText = lm.GetText(LString.OUTRO);
        endGameText = lm.GetText(LString.ENDGAME);
        skipText = lm.GetText(LString.SKIP);

        // Shop
        shopText = lm.GetText(LString.SHOP);
        dailyBonusText = lm.GetText(LString.DAILY_BONUS);
        // The three coin packs come from SMALL_PACK, MEDIUM_PACK and LARGE_PACK, in that order.
        walletOfCoinText = lm.GetText(LString.SMALL_PACK);
        bagOfCoinText = lm.GetText(LString.MEDIUM_PACK);
        loadOfCoinText = lm.GetText(LString.LARGE_PACK);
        coinDoublerText = lm.GetText(LString.DOUBLER);
        coinDoublerDescriptionText = lm.GetText(LString.DOUBLER_DESC);
        purchasedText = lm.GetText(LString.PURCHASED);
        collectText = lm.GetText(LString.COLLECT);
        nextinText = lm.GetText(LString.NEXT_IN);
        dailyBonusNotificationText = lm.GetText(LString.DAILYBONUSNOTIFICATION);
        dontMissTheChanceText = lm.GetText(LString.DONTMISSTHECHANCE);
        welcomeOfferText = lm.GetText(LString.WELCOMEOFFER);
        endsInText = lm.GetText(LString.ENDSIN);
        adText = lm.GetText(LString.VIEWADTORECEIVEREWARD);

        // Level
        pauseText = lm.GetText(LString.PAUSE);
        resumeText = lm.GetText(LString.RESUME);
        restartText = lm.GetText(LString.RESTART);
        // FAIL_1 to FAIL_3 are read as out of fuel, out of turbo and too slow, and RESULT_1 to
        // RESULT_4 below as distance, zombie hits, average speed and total coins.
        outOfFuelText = lm.GetText(LString.FAIL_1);
        outOfTurboText = lm.GetText(LString.FAIL_2);
        tooSlowText = lm.GetText(LString.FAIL_3);
        stageCompletedText = lm.GetText(LString.STAGE_COMPLETED);
        distanceText = lm.GetText(LString.RESULT_1);
        zombiesHitsText = lm.GetText(LString.RESULT_2);
        averageSpeedText = lm.GetText(LString.RESULT_3);
        totalCoinsText = lm.GetText(LString.RESULT_4);
        turboWindow1Text = lm.GetText(LString.TURBO_INSTR_1);
        turboWindow2Text = lm.GetText(LString.TURBO_INSTR_2);
        turboWindow3Text = lm.GetText(LString.TURBO_INSTR_3);
    }
}

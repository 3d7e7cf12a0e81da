/*
 * Drives the shop screen. It offers a daily bonus that can be claimed once every 24 hours, three
 * video-rewarded coin packs, a video-rewarded coin doubler and a 15-minute welcome offer.
 * Timestamps are kept in PlayerPrefs as invariant "MM/dd/yy H:mm:ss" strings. Two coroutines
 * re-read them each second to update the countdown texts and button states. Claiming writes the
 * claim time, schedules a local notification for the same 24 hours, and raises the next reward by
 * 250 for each recorded bonus day. OnDisable stops all coroutines, so the daily countdown is
 * started again from OnEnable or SetClaimButtonText.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Assets.SimpleAndroidNotifications;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ShopController : MonoBehaviour {
    /// <summary>
    /// With "N0" this groups thousands with a space and drops decimals, so 2500 is shown as "2
    /// 500".
    /// </summary>
    private readonly NumberFormatInfo nfi = new NumberFormatInfo {NumberGroupSeparator = " ", NumberDecimalSeparator = "."};

    public MenuController menuController;

    [Space (10)]
    [Header ("Window values")]
    [Space (5)]
    public int dailyBonusCoins;
    /// <summary>
    /// Limits for each item, passed with every video request and to the button texts. Index 0 to 2
    /// are the wallet, bag and load packs, and 3 is the cash doubler, so at least four entries are
    /// needed.
    /// </summary>
    public int[] maxCounts;
    public int smallPackCoins;
    public int mediumPackCoins;
    public int largePackCoins;
    /// <summary>
    /// Amount shown on the welcome offer window only; granting it is left to UnityIAP.
    /// </summary>
    public int welcomeOfferCoins;

    [Space (10)]
    [Header ("Button Texts")]
    [Space (5)]
    public TextMeshProUGUI claimBtnText;
    public TextMeshProUGUI walletOfCashBtnText;
    public TextMeshProUGUI bagOfCashBtnText;
    public TextMeshProUGUI loadOfCashBtnText;
    public TextMeshProUGUI cashDoublerBtnText;

    [Space (10)]
    [Header ("Window Texts")]
    [Space (5)]
    public TextMeshProUGUI claimWindowText;
    public TextMeshProUGUI walletOfCashWindowText;
    public TextMeshProUGUI bagOfCashWindowText;
    public TextMeshProUGUI loadOfCashWindowText;

    [Space (10)]
    [Header ("Notifacation Icons")]
    [Space (5)]
    public GameObject menuNotificationIcon;
    public GameObject shopNotificationIcon;

    [Space (10)]
    [Header ("Buttons")]
    [Space (5)]
    public Button claimButton;
    public Button cashDoublerButton;

    [Space (10)]
    [Header ("Welcome Offer Things")]
    [Space (5)]
    public RectTransform welcomeOfferWindow;
    public TextMeshProUGUI welcomeOfferButtonText;
    public TextMeshProUGUI welcomeOfferCoinsText;
    public TextMeshProUGUI welcomeOfferTimerText;
    public TextMeshProUGUI welcomeOfferEndsInText;
    public Button welcomeOfferButton;


    [Space (10)]
    [Header ("Others")]
    [Space (5)]
    public UnityIAP unityIAP;
    public Color purchasedColor;
    public Color buttonColor;
    public TextMeshProUGUI nextInText;
    public Sprite[] bgSprites;
    public Image dailyBonusBg;
    /// <summary>
    /// Set once the welcome offer is bought. The countdown loop checks it each second and then
    /// hides the timer instead of marking the offer expired.
    /// </summary>
    private bool stopWelcomeOffer;
    /// <summary>
    /// Keeps the red recolouring of the welcome countdown to a single time.
    /// </summary>
    private bool endsInTextIsRed;

    /// <summary>
    /// Once the first bonus has been claimed, the reward is 250 times the stored day count, so 3
    /// days gives 750. A missing count is treated as day 2 (500) and saved. Before the first claim
    /// the Inspector value stays in use.
    /// </summary>
    private void Start() {
        if (PlayerPrefs.HasKey ("firstDailyBonusClaimed")) {
            if (PlayerPrefs.HasKey ("bonusDays"))
                dailyBonusCoins = PlayerPrefs.GetInt ("bonusDays") * 250;
            else {
                dailyBonusCoins = 500;
                PlayerPrefs.SetInt ("bonusDays", 2);
            }
        }

        SetTextValue ();

        claimWindowText.text = "+ " + dailyBonusCoins.ToString ("N0", nfi) + TextManager.coinTMP;
        // These pack amounts are literals and match the sums added in BuyWalletOfCash,
        // BuyBagOfCash and BuyLoadOfCash.
        walletOfCashWindowText.text = "+ 350" + TextManager.coinTMP;
        bagOfCashWindowText.text = "+ 2500" + TextManager.coinTMP;
        loadOfCashWindowText.text = "+ 6000" + TextManager.coinTMP;

        welcomeOfferCoinsText.text = "+ " + welcomeOfferCoins.ToString("N0", nfi) + TextManager.coinTMP;

        nextInText.text = TextManager.nextinText + ":";

        // The offer runs only when it has not expired and the tutorial is off. Otherwise a window
        // that is still visible is moved out with no delay.
        if (!PlayerPrefs.HasKey ("welcomeOfferExpired") && !GameData.ShowTutorial) {
            StartCoroutine (WelcomeOfferText ());
            WelcomeOfferIn (1.5f);
        } else {
            if (welcomeOfferWindow.gameObject.activeSelf)
                WelcomeOfferOut (0f);
        }
    }

    /// <summary>
    /// Button labels come from the SDK controller for each item key and its limit, and are
    /// refreshed after every video attempt. The limits are read through menuController's
    /// shopController reference, not through this instance's field.
    /// </summary>
    private void SetTextValue() {
        walletOfCashBtnText.text = SDKController.instance.GetText("walletOfCashBtnText",menuController.shopController.maxCounts[0]);
        bagOfCashBtnText.text = SDKController.instance.GetText("bagOfCashBtnText",menuController.shopController.maxCounts[1]);
        loadOfCashBtnText.text = SDKController.instance.GetText("loadOfCashBtnText",menuController.shopController.maxCounts[2]);
        cashDoublerBtnText.text = SDKController.instance.GetText("cashDoublerBtnText",menuController.shopController.maxCounts[3]);
    }

    /// <summary>
    /// No stored claim time means the bonus is available now. Otherwise the countdown decides, and
    /// it ends at once if 24 hours have already passed, because nothing here clears playDate.
    /// </summary>
    private void OnEnable () {
        if (!PlayerPrefs.HasKey ("playDate")) {
            menuNotificationIcon.SetActive (true);
            shopNotificationIcon.SetActive (true);
            claimButton.interactable = true;
            claimBtnText.text = TextManager.collectText;
            claimButton.interactable = true;
            nextInText.gameObject.SetActive (false);
            dailyBonusBg.sprite = bgSprites[1];
        } else {
            nextInText.gameObject.SetActive(true);
            claimButton.interactable = false;
            StartCoroutine(TimeText());
            dailyBonusBg.sprite = bgSprites[0];
        }
    }

    private void OnDisable () {
        // This also halts the welcome offer countdown, which only Start launches.
        StopAllCoroutines ();
    }
    
    /// <summary>
    /// The countdown loop sees stopWelcomeOffer on its next pass, within about a second, and then
    /// hides its timer texts.
    /// </summary>
    public void SetWelcomeOfferWindowAfterBuy() {
        stopWelcomeOffer = true;
        welcomeOfferButton.interactable = false;
    }
    
    public void WelcomeOfferIn (float delay) {
        menuController.MoveTransformInTween (new Vector2 (0, -180), welcomeOfferWindow, delay);
    }

    public void WelcomeOfferOut (float delay) {
        menuController.MoveTransformOutTween (new Vector2 (0, 400), welcomeOfferWindow, delay);
    }

    /// <summary>
    /// Text is overwritten only in the purchased case; the unpurchased label comes from
    /// SetTextValue.
    /// </summary>
    public void SetCashDoublerButton () {
        if (UnityIAP.cashDoublerPurchased) {
            cashDoublerButton.interactable = false;
            cashDoublerBtnText.text = TextManager.purchasedText;
            cashDoublerBtnText.color = purchasedColor;
            cashDoublerBtnText.transform.rotation = Quaternion.Euler (0, 0, 14);
        }
        else {
            cashDoublerButton.interactable = true;
            cashDoublerBtnText.color = buttonColor;
            cashDoublerBtnText.transform.rotation = Quaternion.Euler (0, 0, 0);
        }
    }
    
    /// <summary>
    /// Counts down 15 minutes from the first time the offer was shown. That time is saved on the
    /// first run, so a restart continues the same window. If it started 14 min 30 s ago, the loop
    /// shows "00:30" in red. If the loop ends by itself the offer is marked expired and slides out;
    /// if it ends by purchase only the timer texts are hidden.
    /// </summary>
    private IEnumerator WelcomeOfferText () {
        string oldDateString;
        if (!PlayerPrefs.HasKey ("welcomeOfferStartDate")) {
            // With the key absent, GetString returns its default, so oldDateString is the current
            // time and that same moment is saved.
            oldDateString = PlayerPrefs.GetString ("welcomeOfferStartDate", DateTime.Now.ToString ("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture));
            PlayerPrefs.SetString ("welcomeOfferStartDate", DateTime.Now.ToString ("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture));
        } else {
            oldDateString = PlayerPrefs.GetString ("welcomeOfferStartDate");
        }

        var oldDate = DateTime.ParseExact (oldDateString, "MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture);
        var diff = DateTime.Now.Subtract (oldDate);
        var fifteenMinutes = new TimeSpan (0, 0, 15, 0);
        var timeToReward = fifteenMinutes.Subtract (diff);

        // TotalHours >= 0 holds exactly while the remaining span is not negative.
        while (timeToReward.TotalHours >= 0 && !stopWelcomeOffer) {
            if (!endsInTextIsRed && timeToReward.TotalMinutes < 1) {
                welcomeOfferTimerText.color = Color.red;
                welcomeOfferEndsInText.color = Color.red;
                endsInTextIsRed = true;
            }
            
            // Only minutes and seconds are shown, which is enough for a span of at most 15
            // minutes.
            welcomeOfferTimerText.text = timeToReward.Minutes.ToString ("D2") + ":" + timeToReward.Seconds.ToString ("D2");
            diff = DateTime.Now.Subtract (oldDate);
            timeToReward = fifteenMinutes.Subtract (diff);
            yield return new WaitForSeconds (1);
        }
        if (!stopWelcomeOffer) {
            PlayerPrefsX.SetBool ("welcomeOfferExpired", true);
            WelcomeOfferOut (0);
        }
        else {
            welcomeOfferTimerText.gameObject.SetActive(false);
            welcomeOfferEndsInText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the time left until 24 hours after the last claim. Hours are whole minutes divided by
    /// 60. For example, 1 h 2 min 3 s after a claim, 1377 minutes remain and the text is
    /// "22:57:57".
    /// </summary>
    private IEnumerator TimeText () {
        nextInText.gameObject.SetActive (true);
        claimButton.interactable = false;
        dailyBonusBg.sprite = bgSprites[0];
        string oldDateString;
        if (!PlayerPrefs.HasKey ("playDate")) {
            oldDateString = PlayerPrefs.GetString ("playDate", DateTime.Now.ToString ("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture));
            PlayerPrefs.SetString ("playDate", DateTime.Now.ToString ("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture));
        } else {
            oldDateString = PlayerPrefs.GetString ("playDate");
        }

        var oldDate = DateTime.ParseExact (oldDateString, "MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture);
        var diff = DateTime.Now.Subtract (oldDate);
        var oneDay = new TimeSpan (1, 0, 0, 0);
        var timeToReward = oneDay.Subtract (diff);

        while (timeToReward.TotalHours >= 0) {
            claimBtnText.text = ((int)timeToReward.TotalMinutes / 60).ToString ("D2") + ":" + timeToReward.Minutes.ToString ("D2") + ":" + timeToReward.Seconds.ToString ("D2");
            diff = DateTime.Now.Subtract (oldDate);
            timeToReward = oneDay.Subtract (diff);
            yield return new WaitForSeconds (1);
        }

        // Reached once the day has passed, including straight away when playDate is already older
        // than 24 hours.
        menuNotificationIcon.SetActive (true);
        shopNotificationIcon.SetActive (true);
        nextInText.gameObject.SetActive (false);
        claimBtnText.text = TextManager.collectText;
        claimButton.interactable = true;
        dailyBonusBg.sprite = bgSprites[1];
    }

    /// <summary>
    /// Same state choice as OnEnable, for callers outside the enable cycle.
    /// </summary>
    public void SetClaimButtonText() {
        if (!PlayerPrefs.HasKey ("playDate")) {
            menuNotificationIcon.SetActive (true);
            shopNotificationIcon.SetActive (true);
            claimButton.interactable = true;
            dailyBonusBg.sprite = bgSprites[1];
            claimBtnText.text = TextManager.collectText;
            nextInText.gameObject.SetActive (false);
        } else {
            nextInText.gameObject.SetActive(true);
            claimButton.interactable = false;
            dailyBonusBg.sprite = bgSprites[0];
            
            StartCoroutine(TimeText());
        }
    }

    /// <summary>
    /// The claim time is written before the countdown starts, because TimeText reads playDate. The
    /// day counter starts from 0 when missing, so the first claim stores 1 and sets the next reward
    /// to 250. Later claims use the new count: 3 becomes 4, and the next reward is 1000.
    /// </summary>
    public void ClaimBonus () {
        CoinManager.AddCoins (dailyBonusCoins);
        menuController.ShopCoinAnimation (0);
        claimButton.interactable = false;
        dailyBonusBg.sprite = bgSprites[0];
        PlayerPrefs.SetString ("playDate", DateTime.Now.ToString ("MM/dd/yy H:mm:ss", CultureInfo.InvariantCulture));
        menuNotificationIcon.SetActive (false);
        shopNotificationIcon.SetActive (false);
        
        // The reminder is scheduled for the same 24 hours the countdown uses.
        SetRewardNotification();
        
        nextInText.gameObject.SetActive (true);
        StartCoroutine (TimeText ());
        var bonusDays = 0;
        if (PlayerPrefs.HasKey ("bonusDays"))
            bonusDays = PlayerPrefs.GetInt ("bonusDays");
        bonusDays++;
        PlayerPrefs.SetInt ("bonusDays", bonusDays);
        if (!PlayerPrefs.HasKey ("firstDailyBonusClaimed")) {
            dailyBonusCoins = 250;
            claimWindowText.text = "+ " + dailyBonusCoins.ToString ("N0", nfi) + TextManager.coinTMP;
            PlayerPrefsX.SetBool ("firstDailyBonusClaimed", true);
        } else {
            dailyBonusCoins = bonusDays * 250;
            claimWindowText.text = "+ " + dailyBonusCoins.ToString ("N0", nfi) + TextManager.coinTMP;
        }

        // Reports the claim as shop item 0, together with the current level and section.
        var evtName = "shop_event";
        var evtParams = new Dictionary<string, object>
        {
            { "shop_event_itemId", 0 },
            { "shop_event_levelNumber", GameData.ActualLevelId },
            { "shop_event_sectionNumber", GameData.ActualSectionId },
        };
        AnalyticsEvent.Custom(evtName, evtParams);
    }

    /// <summary>
    /// On success the coins are added and the coin animation plays. The third callback refreshes
    /// the button labels, and a failure is only logged. The last argument is true here and false
    /// for the cash doubler.
    /// </summary>
    public void BuyWalletOfCash() {
        SDKController.instance.ShowVideoByTimes("walletOfCashBtnText", maxCounts[0],() => {
            CoinManager.AddCoins(350);
            // The menu controller is looked up by tag here rather than taken from the
            // menuController field.
            GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>().ShopCoinAnimation(2);
        },() => { Debug.Log("播放视频失败");},()=>SetTextValue(), true);
    }

    public void BuyBagOfCash() {
        SDKController.instance.ShowVideoByTimes("bagOfCashBtnText", maxCounts[1],() => {
            CoinManager.AddCoins(2500);
            GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>().ShopCoinAnimation(2);
        },() => { Debug.Log("播放视频失败");},()=>SetTextValue(), true);
    }

    public void BuyLoadOfCash() {
        SDKController.instance.ShowVideoByTimes("loadOfCashBtnText", maxCounts[2],() => {
            CoinManager.AddCoins(6000);
            GameObject.FindGameObjectWithTag("MenuController").GetComponent<MenuController>().ShopCoinAnimation(2);
        },() => { Debug.Log("播放视频失败");},()=>SetTextValue(), true);
    }

    /// <summary>
    /// On success the doubler value 2 is stored both in PlayerPrefs and on CoinManager and marked
    /// purchased. Its button is then updated through the ShopController found by tag.
    /// </summary>
    public void BuyCashDoubler() {
        SDKController.instance.ShowVideoByTimes("cashDoublerBtnText", maxCounts[3],() => {
            PlayerPrefs.SetInt("coinDoubler", 2);
            CoinManager.coinDoubler = 2;
            UnityIAP.cashDoublerPurchased = true;
            GameObject.FindGameObjectWithTag("ShopController").GetComponent<ShopController>().SetCashDoublerButton();
        },() => { Debug.Log("播放视频失败");},()=>SetTextValue(), false);
    }

    public void BuyWelcomeOffer () {
        UnityIAP.Instance.BuyWelcomeOffer ();
    }
    
    /// <summary>
    /// Cancels any pending notification with id 1 before sending a new one. Repeated claims
    /// therefore leave one reminder, 86,400 seconds (24 h) ahead.
    /// </summary>
    private void SetRewardNotification() {
        NotificationManager.Cancel(1);

        var fireTime = 24d * 60 * 60;
        
        NotificationManager.SendCustom(new NotificationParams
            {
                Id = 1,
                Delay = TimeSpan.FromSeconds(fireTime),
                Title = TextManager.dailyBonusNotificationText.ToLowerInvariant(),
                Message = TextManager.dontMissTheChanceText.ToLowerInvariant(),
                Ticker = "",
                Sound = false,
                Vibrate = true,
                Light = true,
                SmallIcon = NotificationIcon.Bell,
                SmallIconColor = new Color(0, 0.5f, 0.5f),
                LargeIcon = "app_icon"
            }
        );
    }
}

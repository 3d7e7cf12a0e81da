/*
 * Fills every menu label with the current localized string from TextManager. Awake does this once,
 * and SetTexts is public so that it can be called again to refresh the labels. Most labels copy
 * one static string each. The stage label is built from the current level and section. The claim
 * button's text is set by ShopController rather than here.
 */
using TMPro;
using UnityEngine;

public class MenuTextController : MonoBehaviour
{
    /// <summary>
    /// Each field is a label assigned in the inspector. SetTexts writes to each of these labels
    /// except the claim and cash doubler button texts, so a null label makes it throw partway
    /// through.
    /// </summary>
    public TextMeshProUGUI playText;
    public TextMeshProUGUI mapText;
    public TextMeshProUGUI stageText;

    [Space(5)]
    public TextMeshProUGUI quitHeaderText;
    public TextMeshProUGUI quitQuestionText;
    public TextMeshProUGUI quitYesButtonText;
    public TextMeshProUGUI quitNoButtonText;

    [Space(5)]
    public TextMeshProUGUI settingsHeaderText;

    //Map window
    [Space(5)]
    public TextMeshProUGUI mapGarageText;

    [Space(5)]
    public TextMeshProUGUI rateUsHeaderText;
    public TextMeshProUGUI rateUsLikeItText;
    public TextMeshProUGUI rateUsGiveUs5Text;
    public TextMeshProUGUI rateUsButtonText;

    [Space(5)]
    public TextMeshProUGUI introText;
    public TextMeshProUGUI introSkipButtonText;
    public TextMeshProUGUI outroText;
    public TextMeshProUGUI outroSkipButtonText;

    [Space(5)]
    public TextMeshProUGUI endGameText;

    [Space(5)]
    public TextMeshProUGUI adText;

    [Space(5)]
    public TextMeshProUGUI shopWindow1HeaderText;
    public TextMeshProUGUI shopWindow2HeaderText;
    public TextMeshProUGUI shopWindow3HeaderText;
    public TextMeshProUGUI shopWindow4HeaderText;
    public TextMeshProUGUI shopWindow5HeaderText;
    public TextMeshProUGUI shopWindow5Text;
    public TextMeshProUGUI shopWindowHeaderText;
    public TextMeshProUGUI shopButtonText;
    public TextMeshProUGUI nextInText;
    public TextMeshProUGUI claimButtonText;
    public TextMeshProUGUI cashDoublerBtnText;

    [Space(5)]
    public ShopController shopController;
    [Space(5)]
    public TextMeshProUGUI endsInText;
    public TextMeshProUGUI welcomeOfferText;

    /// <summary>
    /// Runs before any Start, so the labels already hold localized text when the menu is first
    /// drawn.
    /// </summary>
    private void Awake()
    {
        SetTexts();
    }

    /// <summary>
    /// Reads TextManager and GameData at call time, so calling it again after those values change
    /// updates every label in one pass.
    /// </summary>
    public void SetTexts()
    {
        //Menu button texts
        playText.text = TextManager.playText;
        mapText.text = TextManager.mapText;

        //Dynamic texts
        stageText.text = TextManager.stageText + " " + GameData.ActualLevelId + "-" + GameData.ActualSectionId;

        //Quit window
        quitHeaderText.text = TextManager.quitText;
        quitQuestionText.text = TextManager.quitQuestionText;
        quitYesButtonText.text = TextManager.yesText;
        quitNoButtonText.text = TextManager.noText;

        //Settings window
        settingsHeaderText.text = TextManager.settingsText;

        //Garage window
        mapGarageText.text = TextManager.garageText;

        //RateUs window
        rateUsHeaderText.text = TextManager.rateUsText;
        rateUsLikeItText.text = TextManager.likeItText;
        rateUsGiveUs5Text.text = TextManager.giveUs5Text;
        // The header and the button both show the same rate-us string.
        rateUsButtonText.text = TextManager.rateUsText;

        //Intro & Outro
        introText.text = TextManager.introText;
        introSkipButtonText.text = TextManager.skipText;
        outroText.text = TextManager.outroText;
        // The intro and outro skip buttons share one string.
        outroSkipButtonText.text = TextManager.skipText;

        //Endgame window
        endGameText.text = TextManager.endGameText;

        //Ad text
        adText.text = TextManager.adText;

        //Shop window
        shopWindow1HeaderText.text = TextManager.dailyBonusText;
        shopWindow2HeaderText.text = TextManager.walletOfCoinText;
        shopWindow3HeaderText.text = TextManager.bagOfCoinText;
        shopWindow4HeaderText.text = TextManager.loadOfCoinText;
        shopWindow5HeaderText.text = TextManager.coinDoublerText;
        shopWindow5Text.text = TextManager.coinDoublerDescriptionText;
        shopWindowHeaderText.text = TextManager.shopText;
        // The shop window header and the menu's shop button show the same string.
        shopButtonText.text = TextManager.shopText;
        nextInText.text = TextManager.nextinText;
        endsInText.text = TextManager.endsInText;
        welcomeOfferText.text = TextManager.welcomeOfferText;

        // Runs last, after all the other labels are set, and leaves the claim button wording to
        // the shop's own logic.
        shopController.SetClaimButtonText();
    }
}

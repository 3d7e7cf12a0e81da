/*
 * Runs one upgrade panel for the car in GameData.ActualCarIndex. It shows that upgrade's level out
 * of its maximum, along with its price or MAX, and colors the price by whether it can be bought.
 * On click it toggles its selected mark and tells MenuController.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeUIObject : MonoBehaviour
{
    public int upgradeIdx;
    public MenuController menuController;
    public TextMeshProUGUI levelText;
    public TextMeshProUGUI priceText;
    public Button button;
    public GameObject selectedGO;

    void Awake()
    {
        button.onClick.AddListener(OnUpgradeClick);
    }

    // False when the panels are set up, true to refresh the texts after a buy; both show the same.
    public void SetUpgradeUIObject(bool afterBuy)
    {
        int carIdx = GameData.ActualCarIndex;

        // A car at level 2 of an upgrade with maximum 5 shows "2/5".
        levelText.text = GameData.GetCarUpgradeLevel(carIdx, upgradeIdx) + "/" + GameData.GetMaxUpdateLevel(upgradeIdx);

        if (GameData.CanUpgradeCar(carIdx, upgradeIdx))
        {
            priceText.text = GameData.GetUpgradePrice(carIdx, upgradeIdx) + TextManager.coinTMP;
        }
        else
        {
            priceText.text = TextManager.maxText;
        }

        SetUpgradePriceColor();
    }

    public void SetUpgradePriceColor()
    {
        int carIdx = GameData.ActualCarIndex;

        // Color 0 when the upgrade is maxed or affordable; color 1 only when it can still be
        // upgraded and the coins fall short.
        if (!GameData.CanUpgradeCar(carIdx, upgradeIdx)
            || CoinManager.IsEnoughtCoinsToBuy(GameData.GetUpgradePrice(carIdx, upgradeIdx)))
        {
            priceText.color = menuController.upgradePriceColors[0];
        }
        else
        {
            priceText.color = menuController.upgradePriceColors[1];
        }
    }

    public void DeactivateUpgrade()
    {
        selectedGO.SetActive(false);
    }

    public void BuyAnimation()
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        // Stopping running tweens and resetting the scale keeps fast repeated buys from growing
        // from an already enlarged size; one ping-pong grows to 1.15 in 0.15 seconds and comes
        // back.
        LeanTween.cancel(rectTransform.gameObject);
        rectTransform.localScale = Vector3.one;
        LeanTween.scale(rectTransform, Vector3.one * 1.15f, 0.15f).setLoopPingPong(1);
    }

    public void OnUpgradeClick()
    {
        if (!menuController.canClickOnUpgrades)
        {
            return;
        }

        if (GameData.ShowTutorial)
        {
            menuController.upgradeTutorialArrowsParenth.SetActive(false);
        }

        menuController.musicController.PlayClickSound();
        selectedGO.SetActive(!selectedGO.activeSelf);
        menuController.UpgradeUIObjPressed(upgradeIdx);
    }
}

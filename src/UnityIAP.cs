/*
 * Connects the shop to Unity IAP for the welcome offer. Awake sets Instance and starts the store,
 * and OnInitialized keeps its controller. BuyWelcomeOffer asks the store for the product, and
 * ProcessPurchase pays the coins, marks the offer expired and updates shop and menu.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class UnityIAP : MonoBehaviour, IStoreListener
{
    public static UnityIAP Instance;
    public static bool cashDoublerPurchased;

    public ShopController shopController;
    public MenuController menuController;

    private const string welcomeOfferId = "welcome_offer";
    private IStoreController storeController;

    void Awake()
    {
        Instance = this;
        // Read once here from CoinManager.coinDoubler; a later change of coinDoubler does not
        // update it.
        cashDoublerPurchased = CoinManager.coinDoubler > 1;
        UnityPurchasing.Initialize(this);
    }

    public void OnInitialized(IStoreController controller)
    {
        storeController = controller;
    }

    public void BuyWelcomeOffer()
    {
        // Until OnInitialized has run, the request is dropped with a log, not queued.
        if (storeController == null)
        {
            Debug.Log("UnityIAP: the store is not ready");
            return;
        }

        storeController.InitiatePurchase(welcomeOfferId);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (args.purchasedProduct.definition.id == welcomeOfferId)
        {
            CoinManager.AddCoins(shopController.welcomeOfferCoins);
            PlayerPrefsX.SetBool("welcomeOfferExpired", true);
            shopController.SetWelcomeOfferWindowAfterBuy();
            menuController.ShopCoinAnimation(4);
        }

        // Complete for every product, so a product with another id is closed without any reward.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("UnityIAP: purchase of " + product.definition.id + " failed: " + failureReason);
    }
}

// Stands in for Unity IAP (UnityEngine.Purchasing), the store's billing service, which is not
// rebuilt here: only what UnityIAP calls. The store answers every purchase unpaid; nothing here
// answers paid (a test may build a PurchaseEventArgs and call ProcessPurchase itself).
namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public class ProductDefinition
    {
        public string id;

        public ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class Product
    {
        public ProductDefinition definition;

        public Product(string id)
        {
            definition = new ProductDefinition(id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// Calls OnInitialized before returning; Unity IAP's Initialize also takes a
        /// ConfigurationBuilder of products and answers later, through OnInitialized or
        /// OnInitializeFailed, which this interface lacks.
        /// </summary>
        public static void Initialize(IStoreListener listener)
        {
            listener.OnInitialized(new UnpaidStore(listener));
        }

        private class UnpaidStore : IStoreController
        {
            private readonly IStoreListener listener;

            public UnpaidStore(IStoreListener listener)
            {
                this.listener = listener;
            }

            public void InitiatePurchase(string productId)
            {
                Debug.Log("Store: purchase of " + productId + " asked; no billing here, answered unpaid");
                listener.OnPurchaseFailed(new Product(productId), PurchaseFailureReason.PurchasingUnavailable);
            }
        }
    }
}

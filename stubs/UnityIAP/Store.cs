// Stand-in for Unity IAP's store (UnityEngine.Purchasing): billing is not rebuilt. Initializing knows every
// product the builder lists, by id, with no price; every purchase answers failed (PaymentDeclined) at the start
// of the next engine frame, as a store answers later, unless a test's own call to
// StandInBilling.ApproveNextPurchase lets one purchase of that product go through.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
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

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }

    /// <summary>Store-specific extensions: there are none here.</summary>
    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule sInstance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return sInstance;
        }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> mById = new Dictionary<string, Product>();
        private readonly List<Product> mAll = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition definition in definitions)
            {
                if (mById.ContainsKey(definition.id))
                {
                    continue;
                }
                Product product = new Product(definition, new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m));
                mById[definition.id] = product;
                mAll.Add(product);
            }
        }

        public Product[] all
        {
            get { return mAll.ToArray(); }
        }

        public HashSet<Product> set
        {
            get { return new HashSet<Product>(mAll); }
        }

        public Product WithID(string id)
        {
            Product product;
            return id != null && mById.TryGetValue(id, out product) ? product : null;
        }

        public Product WithStoreSpecificID(string id)
        {
            return mAll.Find(p => p.definition.storeSpecificId == id);
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> mProducts = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Both module arguments are ignored, while Unity uses them to pick the store it talks
            // to.
            return new ConfigurationBuilder();
        }

        public HashSet<ProductDefinition> products
        {
            get { return new HashSet<ProductDefinition>(mProducts); }
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            mProducts.Add(new ProductDefinition(id, type));
            return this;
        }

        internal List<ProductDefinition> Definitions
        {
            get { return mProducts; }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers OnInitialized at once with a controller that knows the builder's products.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null || builder == null)
            {
                return;
            }
            if (builder.Definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            // Unity reaches the store and calls back later, so a caller who expects the callback
            // after Initialize returns gets it during the call here.
            listener.OnInitialized(new StandInStoreController(listener, new ProductCollection(builder.Definitions)), new NoExtensions());
        }

        private class NoExtensions : IExtensionProvider
        {
        }
    }

    internal class StandInStoreController : IStoreController
    {
        private readonly IStoreListener mListener;
        private readonly ProductCollection mProducts;

        internal StandInStoreController(IStoreListener listener, ProductCollection products)
        {
            mListener = listener;
            mProducts = products;
        }

        public ProductCollection products
        {
            get { return mProducts; }
        }

        public void InitiatePurchase(string productId)
        {
            Product product = mProducts.WithID(productId);
            if (product == null)
            {
                Debug.LogWarning("[Unity IAP stand-in] unknown product " + productId);
                Product unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m));
                EngineLoop.AtFrameStart(() => mListener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            InitiatePurchase(product);
        }

        /// <summary>Unpaid: answers OnPurchaseFailed(PaymentDeclined) on the next frame, unless a test approved this
        /// product's next purchase.</summary>
        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                return;
            }
            // Each call schedules its own answer, so a purchase still in progress never causes the
            // ExistingPurchasePending failure that Unity gives.
            EngineLoop.AtFrameStart(() => Answer(product));
        }

        private void Answer(Product product)
        {
            if (!StandInBilling.TakeApproval(product.definition.id))
            {
                mListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.transactionID = "standin-" + Guid.NewGuid().ToString("N");
            product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
            // The returned PurchaseProcessingResult is ignored, while Unity keeps a Pending
            // purchase open until ConfirmPendingPurchase.
            mListener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>
        /// An empty body: no transaction is finished, while Unity completes the pending purchase
        /// with the store.
        /// </summary>
        public void ConfirmPendingPurchase(Product product)
        {
        }
    }

    /// <summary>Test hook of the billing stand-in: nothing in the game calls it.</summary>
    public static class StandInBilling
    {
        private static readonly List<string> sApproved = new List<string>();

        /// <summary>Lets the next purchase of this product succeed (once).</summary>
        public static void ApproveNextPurchase(string productId)
        {
            sApproved.Add(productId);
        }

        internal static bool TakeApproval(string productId)
        {
            return sApproved.Remove(productId);
        }
    }
}

// Billing service stand-in of Unity IAP: the store knows the configured products with prices from Purchasing/store-catalog.json; a purchase answers unpaid unless a test set StandInStore.NextPurchasePaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable, UserCancelled }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreConfiguration { }
    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    // The only switch that makes a purchase paid: a test sets it before buying; it is used up by the next purchase.
    public static class StandInStore
    {
        public static bool NextPurchasePaid;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            // A new module comes back from each call, where Unity IAP hands back one shared
            // instance.
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The product type is dropped, so consumables and non-consumables are handled alike
            // here; Unity IAP keeps the type in the product definition.
            Products.Add(new ProductDefinition(id));
            return this;
        }

        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(IStoreConfiguration)this;
        }

        // The stand-in checks no signatures, so the key is not kept.
        public void SetPublicKey(string key) { }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.Products);
            Store.Later(() =>
            {
                // This counts every configured product, listed in the catalog or not; Unity IAP
                // fails with NoProductsAvailable when the store offers none of them.
                if (store.products.all.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get { return id; } }

        public ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        public override string ToString()
        {
            return definition.id + " " + metadata.localizedPriceString;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        int transactions;

        public ProductCollection products { get; private set; }

        public Store(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            using (JsonDocument catalog = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Purchasing", "store-catalog.json"))))
            {
                JsonElement root = catalog.RootElement, items = root.GetProperty("products"), item;
                string currency = root.GetProperty("currency").GetString(), symbol = root.GetProperty("symbol").GetString();
                products = new ProductCollection {
                    // A product the store does not list stays unavailable, with no metadata.
                    all = definitions.Select(d => !items.TryGetProperty(d.id, out item)
                        ? new Product { definition = d, metadata = new ProductMetadata() }
                        : new Product {
                            definition = d, availableToPurchase = true,
                            metadata = new ProductMetadata {
                                localizedPrice = item.GetProperty("price").GetDecimal(), isoCurrencyCode = currency,
                                localizedPriceString = symbol + item.GetProperty("price").GetDecimal().ToString("0.00", CultureInfo.InvariantCulture),
                                localizedTitle = item.GetProperty("title").GetString(),
                                localizedDescription = item.GetProperty("description").GetString() } }).ToArray() };
            }
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.all.FirstOrDefault(p => p.definition.id == productId)
                ?? new Product { definition = new ProductDefinition(productId), metadata = new ProductMetadata() });
        }

        void InitiatePurchase(Product product)
        {
            bool paid = StandInStore.NextPurchasePaid && product.availableToPurchase;
            StandInStore.NextPurchasePaid = false;
            Later(() =>
            {
                if (!product.availableToPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (!paid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    product.transactionID = "stand-in-" + (++transactions);
                    // The Payload is empty here, where Unity IAP puts the store's own receipt
                    // data.
                    product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                    // The returned result is ignored, so a Pending purchase is never delivered
                    // again; Unity IAP delivers it again at the next initialization until it is
                    // confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
            });
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(IStoreExtension)this;
        }

        // Purchases never wait for approval here.
        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

        // The stand-in store keeps no purchases, so nothing is restored.
        public void RestoreTransactions(Action<bool> callback)
        {
            Later(() => callback(true));
        }

        // Like the store, answers arrive later on the main thread: here at the start of the next frame.
        internal static void Later(Action action)
        {
            Action handler = null;
            handler = () =>
            {
                Engine.FrameStarted -= handler;
                action();
            };
            Engine.FrameStarted += handler;
        }
    }
}

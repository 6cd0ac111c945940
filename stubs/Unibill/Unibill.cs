// Unibill in-app purchase plug-in stand-in (plain stand-in, billing with no store behind it): the inventory comes
// from Resources "unibillInventory.json"; purchases are answered unpaid unless a test calls PayNextPurchase.

using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public enum UnibillState {
    SUCCESS
}

public enum PurchaseFailureReason {
    PAYMENT_DECLINED,
    ITEM_UNAVAILABLE,
    CANNOT_REPURCHASE_NON_CONSUMABLE
}

public class PurchasableItem {
    public string name;
    public string localizedPriceString;
    public bool consumable;

    public PurchasableItem(string id, string name, string localizedPriceString, bool consumable) {
        Id = id;
        this.name = name;
        this.localizedPriceString = localizedPriceString;
        this.consumable = consumable;
    }

    public string Id { get; private set; }
}

public class PurchaseEvent {
    public PurchaseEvent(PurchasableItem purchasedItem, string receipt) {
        PurchasedItem = purchasedItem;
        Receipt = receipt;
    }

    public PurchasableItem PurchasedItem { get; private set; }
    public string Receipt { get; private set; }
}

public class PurchaseFailedEvent {
    public PurchaseFailedEvent(PurchasableItem purchasedItem, PurchaseFailureReason reason) {
        PurchasedItem = purchasedItem;
        Reason = reason;
    }

    public PurchasableItem PurchasedItem { get; private set; }
    public PurchaseFailureReason Reason { get; private set; }
}

/// <summary>
/// The store's answers come at once, inside the call. Purchase counts and balances are kept in memory only.
/// UNIBILL_ANSWER, read when a purchase starts, changes the unpaid answer: "cancel" cancels, "none" never answers.
/// </summary>
public static class Unibiller {
    public static Action<UnibillState> onBillerReady;
    public static Action<bool> onTransactionsRestored;
    public static Action<PurchaseFailedEvent> onPurchaseFailed;
    public static Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static Action<PurchasableItem> onPurchaseDeferred;
    public static Action<PurchasableItem> onPurchaseCancelled;

    static Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();
    static Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();
    static Dictionary<string, decimal> balances = new Dictionary<string, decimal>();
    static bool payNextPurchase;

    public static bool Initialised { get; private set; }
    public static Unibill.Biller biller { get; private set; }

    /// <summary>
    /// runtimeProducts is ignored, so only products listed in the inventory file become
    /// purchasable. Unibill adds products given here to its inventory.
    /// </summary>
    public static void Initialise(List<PurchasableItem> runtimeProducts) {
        items.Clear();
        purchaseCounts.Clear();
        balances.Clear();
        biller = new Unibill.Biller();
        TextAsset inventory = Resources.Load("unibillInventory.json") as TextAsset;
        using (JsonDocument json = JsonDocument.Parse(inventory.text)) {
            foreach (JsonElement product in json.RootElement.GetProperty("products").EnumerateArray()) {
                PurchasableItem item = new PurchasableItem(product.GetProperty("id").GetString(), product.GetProperty("name").GetString(),
                    product.GetProperty("price").GetString(), product.GetProperty("consumable").GetBoolean());
                items[item.Id] = item;
            }
            foreach (JsonElement currency in json.RootElement.GetProperty("currencies").EnumerateArray()) {
                Unibill.VirtualCurrency virtualCurrency = new Unibill.VirtualCurrency();
                foreach (JsonProperty mapping in currency.GetProperty("mappings").EnumerateObject()) {
                    virtualCurrency.mappings[mapping.Name] = mapping.Value.GetDecimal();
                }
                biller.InventoryDatabase.currencies[currency.GetProperty("id").GetString()] = virtualCurrency;
            }
        }
        Initialised = true;
        Debug.Log("Unibill: ready with " + items.Count + " products");
        // Readiness is always reported as SUCCESS. Unibill can also report SUCCESS_WITH_ERRORS or
        // CRITICAL_ERROR when its setup has problems.
        onBillerReady?.Invoke(UnibillState.SUCCESS);
    }

    /// <summary>The item with that id, or null.</summary>
    public static PurchasableItem GetPurchasableItemById(string id) {
        return id != null && items.TryGetValue(id, out PurchasableItem item) ? item : null;
    }

    /// <summary>For tests only: the next purchase started goes through. It applies to one purchase.</summary>
    public static void PayNextPurchase() {
        payNextPurchase = true;
    }

    public static void initiatePurchase(PurchasableItem item, string developerPayload) {
        bool pay = payNextPurchase;
        payNextPurchase = false;
        string answer = (Environment.GetEnvironmentVariable("UNIBILL_ANSWER") ?? string.Empty).Trim().ToLowerInvariant();
        if (item == null) {
            Debug.Log("Unibill: purchase of an unknown item answered unavailable");
            onPurchaseFailed?.Invoke(new PurchaseFailedEvent(null, PurchaseFailureReason.ITEM_UNAVAILABLE));
        } else if (!item.consumable && GetPurchaseCount(item) >= 1) {
            Debug.Log("Unibill: purchase of " + item.Id + " answered already owned");
            onPurchaseFailed?.Invoke(new PurchaseFailedEvent(item, PurchaseFailureReason.CANNOT_REPURCHASE_NON_CONSUMABLE));
        } else if (pay) {
            int count = GetPurchaseCount(item) + 1;
            purchaseCounts[item.Id] = count;
            if (item.consumable) {
                foreach (KeyValuePair<string, Unibill.VirtualCurrency> currency in biller.InventoryDatabase.currencies) {
                    if (currency.Value.mappings.TryGetValue(item.Id, out decimal amount)) {
                        balances[currency.Key] = (balances.TryGetValue(currency.Key, out decimal balance) ? balance : 0m) + amount;
                    }
                }
            }
            Debug.Log("Unibill: purchase of " + item.Id + " answered paid");
            // The receipt is plain text built from the item id and its new purchase count, so a
            // second purchase of one item ends in #2. It is not a receipt issued by any store.
            onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(item, "stand-in receipt " + item.Id + " #" + count));
        } else if (answer == "cancel") {
            Debug.Log("Unibill: purchase of " + item.Id + " answered cancelled");
            onPurchaseCancelled?.Invoke(item);
        } else if (answer == "none") {
            Debug.Log("Unibill: purchase of " + item.Id + " not answered");
        } else {
            Debug.Log("Unibill: purchase of " + item.Id + " answered unpaid");
            onPurchaseFailed?.Invoke(new PurchaseFailedEvent(item, PurchaseFailureReason.PAYMENT_DECLINED));
        }
    }

    /// <summary>Succeeds, finding what was bought in this run.</summary>
    public static void restoreTransactions() {
        Debug.Log("Unibill: restore answered with " + purchaseCounts.Count + " products bought");
        onTransactionsRestored?.Invoke(true);
    }

    public static int GetPurchaseCount(string id) {
        return id != null && purchaseCounts.TryGetValue(id, out int count) ? count : 0;
    }

    public static int GetPurchaseCount(PurchasableItem item) {
        return item == null ? 0 : GetPurchaseCount(item.Id);
    }

    public static float GetCurrencyBalance(string currencyId) {
        return balances.TryGetValue(currencyId, out decimal balance) ? (float)balance : 0f;
    }

    /// <summary>
    /// Nothing is checked and nothing is returned, so debiting more than the balance leaves it
    /// negative. Unibill's DebitBalance returns false and leaves the balance unchanged when funds
    /// are short.
    /// </summary>
    public static void DebitBalance(string currencyId, decimal amount) {
        balances[currencyId] = (decimal)GetCurrencyBalance(currencyId) - amount;
    }
}

namespace Unibill {
    public class Biller {
        public InventoryDatabase InventoryDatabase { get; } = new InventoryDatabase();
    }

    public class InventoryDatabase {
        internal Dictionary<string, VirtualCurrency> currencies = new Dictionary<string, VirtualCurrency>();

        public VirtualCurrency getCurrency(string currencyId) {
            return currencies.TryGetValue(currencyId, out VirtualCurrency currency) ? currency : null;
        }
    }

    /// <summary>Product id to the amount a purchase credits.</summary>
    public class VirtualCurrency {
        public Dictionary<string, decimal> mappings = new Dictionary<string, decimal>();
    }
}

// Stand-in for Unibill, the billing library: there is no store here, so it answers "unpaid". Every
// purchase count is 0 (unless a test marks an id bought) and a purchase that a caller reports as done answers failed. It keeps the
// virtual currency balances on the device, one "currency=amount" a line in the file unibill-currencies.txt
// under Application.persistentDataPath, and reads the inventory (purchasable ids and currency
// mappings) from the TextAsset "unibillInventory" (Resources/unibillInventory.json):
// { "purchasableItems": [ids], "currencies": { currencyId: { purchasableId: amount } } }.
// Initialise raises onBillerReady at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Unibill;

public static class Unibiller
{
	static Unibiller()
	{
		EngineLoop.resetHandlers += Reset;
	}

	public static Biller biller { get; private set; }
	public static bool Initialised => biller != null;

	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	/// <summary>Never raised: no purchase completes here.</summary>
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchasableItem> onPurchaseDeferred;

	/// <summary>Reads the inventory; extra purchasable ids given here join it.</summary>
	public static void Initialise(IEnumerable<string> runtimePurchasableIds)
	{
		TextAsset asset = Resources.Load<TextAsset>("unibillInventory");
		if (asset == null)
		{
			Debug.LogError("Unibill: no inventory (Resources/unibillInventory)");
			onBillerReady?.Invoke(UnibillState.CRITICAL_ERROR);
			return;
		}
		var database = new UnibillConfiguration(asset.text);
		if (runtimePurchasableIds != null)
			foreach (string id in runtimePurchasableIds)
				database.items.Add(new PurchasableItem(id));
		biller = new Biller(database);
		onBillerReady?.Invoke(UnibillState.SUCCESS);
	}

	/// <summary>Not Unibill API: ids a test marks as bought; nothing in the game or host fills it.</summary>
	public static readonly HashSet<string> boughtInTest = new HashSet<string>();

	public static int GetPurchaseCount(string purchasableId) => boughtInTest.Contains(purchasableId) ? 1 : 0;

	static string BalanceFile => Path.Combine(Application.persistentDataPath, "unibill-currencies.txt");

	static Dictionary<string, decimal> Balances()
	{
		if (!File.Exists(BalanceFile)) return new Dictionary<string, decimal>();
		return File.ReadAllLines(BalanceFile).Select(line => line.Split('='))
			.ToDictionary(pair => pair[0], pair => decimal.Parse(pair[1], CultureInfo.InvariantCulture));
	}

	static void SetBalance(string currencyIdentifier, decimal balance)
	{
		Dictionary<string, decimal> balances = Balances();
		balances[currencyIdentifier] = balance;
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllLines(BalanceFile, balances.Select(pair => pair.Key + "=" + pair.Value.ToString(CultureInfo.InvariantCulture)));
	}

	public static decimal GetCurrencyBalance(string currencyIdentifier)
	{
		return Balances().TryGetValue(currencyIdentifier, out decimal balance) ? balance : 0m;
	}

	public static void CreditBalance(string currencyIdentifier, decimal amount)
	{
		SetBalance(currencyIdentifier, GetCurrencyBalance(currencyIdentifier) + amount);
	}

	/// <summary>False, and nothing taken, when the balance is short.</summary>
	public static bool DebitBalance(string currencyIdentifier, decimal amount)
	{
		decimal balance = GetCurrencyBalance(currencyIdentifier);
		if (balance < amount) return false;
		SetBalance(currencyIdentifier, balance - amount);
		return true;
	}

	/// <summary>No transaction is ever recorded here, so there is none to clear.</summary>
	public static void clearTransactions()
	{
	}

	internal static void PurchaseFailed(PurchaseFailedEvent e) => onPurchaseFailed?.Invoke(e);

	static void Reset()
	{
		boughtInTest.Clear();
		biller = null;
		onBillerReady = null; onTransactionsRestored = null; onPurchaseFailed = null;
		onPurchaseCompleteEvent = null; onPurchaseDeferred = null;
	}
}

namespace Unibill
{
	public enum UnibillState { SUCCESS, CRITICAL_ERROR }

	public class Biller
	{
		internal Biller(UnibillConfiguration database) { InventoryDatabase = database; }

		public UnibillConfiguration InventoryDatabase { get; }

		/// <summary>The store's word that a purchase went through; no store stands behind it here, so it answers failed.</summary>
		public void onPurchaseSuccess(string purchasableId)
		{
			PurchasableItem item = InventoryDatabase.items.Find(i => i.Id == purchasableId) ?? new PurchasableItem(purchasableId);
			Unibiller.PurchaseFailed(new PurchaseFailedEvent(item, "No store: nothing was paid"));
		}
	}

	public class UnibillConfiguration
	{
		internal readonly List<PurchasableItem> items = new List<PurchasableItem>();
		readonly Dictionary<string, VirtualCurrency> currencies = new Dictionary<string, VirtualCurrency>();

		internal UnibillConfiguration(string json)
		{
			using JsonDocument doc = JsonDocument.Parse(json);
			foreach (JsonElement id in doc.RootElement.GetProperty("purchasableItems").EnumerateArray())
				items.Add(new PurchasableItem(id.GetString()));
			foreach (JsonProperty currency in doc.RootElement.GetProperty("currencies").EnumerateObject())
			{
				var mappings = new Dictionary<string, decimal>();
				foreach (JsonProperty m in currency.Value.EnumerateObject())
					mappings[m.Name] = m.Value.GetDecimal();
				currencies[currency.Name] = new VirtualCurrency(mappings);
			}
		}

		/// <summary>Null for an id the inventory lacks.</summary>
		public VirtualCurrency getCurrency(string currencyId) => currencies.TryGetValue(currencyId, out VirtualCurrency c) ? c : null;
	}

	public class VirtualCurrency
	{
		internal VirtualCurrency(Dictionary<string, decimal> mappings) { this.mappings = mappings; }

		/// <summary>Purchasable id -> the amount of this currency it grants.</summary>
		public Dictionary<string, decimal> mappings { get; }
	}

	public class PurchasableItem
	{
		internal PurchasableItem(string id) { Id = id; }

		public string Id { get; }
	}

	/// <summary>Never raised here: no purchase completes.</summary>
	public class PurchaseEvent
	{
	}

	public class PurchaseFailedEvent
	{
		internal PurchaseFailedEvent(PurchasableItem item, string message) { PurchasedItem = item; Message = message; }

		public PurchasableItem PurchasedItem { get; }
		public string Message { get; }
	}
}

// Plain stand-ins for VoxelBusters Native Plugins (store, notifications, game services), written from the game's
// calls. The store lists every requested product at one stand-in price and answers every request on a later frame,
// never inside the call; a purchase answers unpaid (the transaction event with no transactions and an error);
// IsProductPurchased is false and a restore finds no purchases, unless a test's own call recorded one. Scheduled
// notifications are recorded and logged. Game services sign the local player in, keep reported scores and log the
// leaderboard when it is shown.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public class PlatformID
	{
		public string Value { get; private set; }
		public static PlatformID Android(string id) { return new PlatformID { Value = id }; }
		public static PlatformID IOS(string id) { return new PlatformID { Value = id }; }
	}

	public class BillingProduct
	{
		public string Name { get; internal set; }
		public string ProductIdentifier { get; internal set; }
		public bool IsConsumable { get; internal set; }
		public float Price { get; internal set; }
		public string CurrencyCode { get; internal set; }
		public string LocalizedPrice { get; internal set; }

		public static BillingProduct Create(string name, bool isConsumable, params PlatformID[] platformIDs)
		{
			// Only the first platform ID is used whatever the platform, where the plugin picks the
			// ID for the platform the game runs on.
			return new BillingProduct { Name = name, IsConsumable = isConsumable, ProductIdentifier = platformIDs[0].Value };
		}

		public override string ToString() { return "BillingProduct " + Name + " (" + ProductIdentifier + ")"; }
	}

	public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED }
	public enum eBillingTransactionVerificationState { NOT_CHECKED, SUCCESS, FAILED }

	public class BillingTransaction
	{
		public string ProductIdentifier { get; internal set; }
		public eBillingTransactionState TransactionState { get; internal set; }
		public eBillingTransactionVerificationState VerificationState { get; internal set; }
	}

	public class Billing
	{
		public delegate void RequestForBillingProductsCompletion(BillingProduct[] _regProductsList, string _error);
		public delegate void TransactionsCompletion(BillingTransaction[] _transactions, string _error);

		public static event RequestForBillingProductsCompletion DidFinishProductsRequestEvent;
		public static event TransactionsCompletion DidReceiveTransactionInfoEvent;
		public static event TransactionsCompletion DidFinishRestoringPurchasesEvent;

		public const float StandInPrice = 0.99f;
		static readonly Dictionary<string, string> names = new Dictionary<string, string>();
		static readonly HashSet<string> recordedPurchases = new HashSet<string>();

		/// <summary>For a test's own use only: the store then reports this product as bought.</summary>
		public static void RecordPurchaseForTest(string productId) { recordedPurchases.Add(productId); }
		public static void ForgetPurchasesForTest() { recordedPurchases.Clear(); }

		public void RequestForBillingProducts(BillingProduct[] products)
		{
			BillingProduct[] listed = products.Select(p => { names[p.ProductIdentifier] = p.Name; return GetStoreProduct(p.ProductIdentifier); }).ToArray();
			Engine.RunNextFrame(() =>
			{
				if (DidFinishProductsRequestEvent != null) DidFinishProductsRequestEvent(listed, null);
			});
		}

		public BillingProduct GetStoreProduct(string productId)
		{
			string name;
			// Each product gets the same fixed price in US dollars, where the real store reports
			// the price and currency it holds for that product.
			return new BillingProduct
			{
				Name = names.TryGetValue(productId, out name) ? name : productId,
				ProductIdentifier = productId,
				Price = StandInPrice,
				CurrencyCode = "USD",
				LocalizedPrice = "$" + StandInPrice.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)
			};
		}

		public bool IsProductPurchased(string productId) { return recordedPurchases.Contains(productId); }

		public void BuyProduct(string productId)
		{
			// No store is contacted: a frame later the transaction event gets null transactions
			// and an error text, where the plugin reports what the platform store returns.
			Debug.Log("Store: buy " + productId + " - this stand-in store takes no payment");
			Engine.RunNextFrame(() =>
			{
				if (DidReceiveTransactionInfoEvent != null) DidReceiveTransactionInfoEvent(null, "The purchase was not paid");
			});
		}

		public void RestoreCompletedTransactions()
		{
			BillingTransaction[] restored = recordedPurchases.Select(id => new BillingTransaction
			{
				ProductIdentifier = id,
				TransactionState = eBillingTransactionState.RESTORED,
				VerificationState = eBillingTransactionVerificationState.SUCCESS
			}).ToArray();
			Engine.RunNextFrame(() =>
			{
				if (DidFinishRestoringPurchasesEvent != null) DidFinishRestoringPurchasesEvent(restored, null);
			});
		}
	}

	[Flags]
	public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }
	public enum eNotificationRepeatInterval { NONE, MINUTE, HOUR, DAY, WEEK, MONTH, YEAR }

	public class CrossPlatformNotification
	{
		public class iOSSpecificProperties
		{
			public bool HasAction;
			public string AlertAction;
		}

		public class AndroidSpecificProperties
		{
			public string ContentTitle;
			public string TickerText;
			public string LargeIcon;
		}

		public string AlertBody;
		public DateTime FireDate;
		public eNotificationRepeatInterval RepeatInterval;
		public string SoundName;
		public IDictionary UserInfo;
		public iOSSpecificProperties iOSProperties;
		public AndroidSpecificProperties AndroidProperties;
	}

	public class NotificationService
	{
		public readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();

		public void CancelAllLocalNotification() { scheduled.Clear(); Debug.Log("Notifications: all cancelled"); }
		public void RegisterNotificationTypes(NotificationType types) { Debug.Log("Notifications: registered " + types); }

		public string ScheduleLocalNotification(CrossPlatformNotification notification)
		{
			scheduled.Add(notification);
			Debug.Log("Notifications: scheduled \"" + notification.AlertBody + "\" at " + notification.FireDate.ToString("u"));
			return scheduled.Count.ToString();
		}
	}

	public enum eLeaderboardTimeScope { TODAY, WEEK, ALL_TIME }

	public class LocalUser
	{
		public bool IsAuthenticated { get; private set; }
		public string UserName { get { return "Player"; } }

		/// <summary>
		/// Signs in with no prompt or network call and reports success on the next frame, where the
		/// plugin asks the platform's game service.
		/// </summary>
		public void Authenticate(Action<bool, string> onCompletion)
		{
			Engine.RunNextFrame(() =>
			{
				IsAuthenticated = true;
				if (onCompletion != null) onCompletion(true, null);
			});
		}

		public override string ToString() { return "LocalUser " + UserName + (IsAuthenticated ? " (signed in)" : ""); }
	}

	public class GameServices
	{
		public readonly LocalUser LocalUser = new LocalUser();
		public readonly Dictionary<string, List<long>> scores = new Dictionary<string, List<long>>();

		/// <summary>
		/// Always reports game services as available, unlike the plugin, whose answer depends on
		/// the platform.
		/// </summary>
		public bool IsAvailable() { return true; }

		public void ReportScoreWithGlobalID(string globalID, long score, Action<bool, string> onCompletion)
		{
			if (!scores.ContainsKey(globalID)) scores[globalID] = new List<long>();
			scores[globalID].Add(score);
			Engine.RunNextFrame(() => { if (onCompletion != null) onCompletion(true, null); });
		}

		public void ShowLeaderboardUIWithGlobalID(string globalID, eLeaderboardTimeScope timeScope, Action<string> onCompletion)
		{
			List<long> list;
			string entries = scores.TryGetValue(globalID, out list) ? string.Join(", ", list.OrderByDescending(s => s)) : "no scores";
			Debug.Log("Leaderboard " + globalID + " (" + timeScope + "): " + entries);
			Engine.RunNextFrame(() => { if (onCompletion != null) onCompletion(null); });
		}
	}

	public static class NPBinding
	{
		public static readonly Billing Billing = new Billing();
		public static readonly NotificationService NotificationService = new NotificationService();
		public static readonly GameServices GameServices = new GameServices();
	}
}

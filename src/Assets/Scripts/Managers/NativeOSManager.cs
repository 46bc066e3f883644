/*
 * Connects the game to the native plugin's billing, game services and local notifications. Start
 * gathers every car, gear and bundle that has a non-empty store id, builds billing products from
 * them, splits the products into four batches of 19 and requests the first batch. Each finished
 * product request records prices and name, price and currency for the batch just returned and
 * requests the next batch. BuyItem remembers the product id and sends a product request, and the
 * purchase itself starts in that request's callback. The transaction and restore callbacks unlock
 * items in the shop or bundle modal, show a localized message and then recheck unlocks.
 */
using DG.Tweening;
using VoxelBusters.NativePlugins;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Serialization;
using I2.Loc;

public class NativeOSManager : Singleton<NativeOSManager> {

	/// <summary>
	/// Localized price text for each store id, filled one batch at a time by
	/// AndroidRequestProducts.
	/// </summary>
	public Dictionary<string, string>		itemPricesByBundleId	= new Dictionary<string, string>();

	private Dictionary<string, BillingProduct> itemBillingProductByBundleId = new Dictionary<string, BillingProduct>();

	public bool itemDataAvailable;
	public string[] notificationPhrases;

	// update purchase
	private string lastPurchaseName;
	/// <summary>
	/// Set by BuyItem from productsInfo and sent to analytics when a purchase succeeds; if the id
	/// has no entry they keep the values of the previous purchase.
	/// </summary>
	private decimal lastPurchasePrice;
	private string lastPurchaseCurrency;

	//Game	
	private List<string> productName			= new List<string>();
	private List<string> productBundleId		= new List<string>();
	private BillingProduct[] totalProducts;
	/// <summary>
	/// Four batches of 19 products that AndroidRequestProducts requests one after another.
	/// </summary>
	private BillingProduct[] products1			= new BillingProduct[19];
	private BillingProduct[] products2			= new BillingProduct[19];
	private BillingProduct[] products3			= new BillingProduct[19];
	private BillingProduct[] products4			= new BillingProduct[19];

	/// <summary>
	/// For each store id an array of [name, price, currency code]; BuyItem parses index 1 as a
	/// decimal.
	/// </summary>
	private Dictionary<string, string[]>	productsInfo	 = new Dictionary<string, string[]>();
	/// <summary>
	/// Counts the batches already recorded: values 0 to 3 select a case in AndroidRequestProducts,
	/// and any higher value does nothing.
	/// </summary>
	private int 								requestNum 		 = 0;
	/// <summary>
	/// Pending purchase id, used and then cleared by the next products-request callback.
	/// </summary>
	private string 								buyRequestBundleId;

	void Start () {

		// The mesh array lengths set the loop bounds, so the matching id and name arrays must be
		// at least as long. Ids that are empty are skipped, and the order (cars, then gear, then
		// bundles) decides which batch each product falls into.
		for (int i = 0; i < ItemManager.Instance.carMesh.Length; i++){
			if (ItemManager.Instance.carIosBundleId[i] != String.Empty) {
				productName.Add (ItemManager.Instance.carName [i]);
				productBundleId.Add (ItemManager.Instance.carIosBundleId [i]); // add product to list
			}
		}
		for (int i = 0; i < ItemManager.Instance.gearMesh.Length; i++){
			if (ItemManager.Instance.gearIosBundleId[i] != String.Empty) {
				productName.Add (ItemManager.Instance.gearName [i]);
				productBundleId.Add (ItemManager.Instance.gearIosBundleId [i]); // add product to list
			}
		}
		for (int i = 0; i < BundleManager.Instance.bundle.Length; i++){
			if (BundleManager.Instance.bundle [i].bundleId != String.Empty) {
				productName.Add (BundleManager.Instance.bundle [i].name);
				productBundleId.Add (BundleManager.Instance.bundle [i].bundleId); // add product to list
			}
		}

		// reseved only 4 requests
		totalProducts = new BillingProduct[productName.Count];
		for (int i = 0; i < productName.Count; i++){
			// The same id is used for both the Android and the iOS store entry.
			totalProducts[i] = BillingProduct.Create (productName [i], false, VoxelBusters.NativePlugins.PlatformID.Android (productBundleId [i]), VoxelBusters.NativePlugins.PlatformID.IOS (productBundleId [i])); // create one product
			Debug.Log(totalProducts[i]);
		}

		// Array.Copy needs at least 76 products here and throws ArgumentException if there are
		// fewer. Example: with 80 products, indices 0–18, 19–37, 38–56 and 57–75 fill the four
		// batches and 76–79 go into none.
		Array.Copy (totalProducts, 0, products1, 0, 19);
		Array.Copy (totalProducts, 19, products2, 0, 19);
		Array.Copy (totalProducts, 38, products3, 0, 19);
		Array.Copy (totalProducts, 57, products4, 0, 19);

		// Only the first batch is requested here; OnDidFinishProductsRequest requests the rest one
		// by one.
		NPBinding.Billing.RequestForBillingProducts(products1);

		//In-App Notification
		NPBinding.NotificationService.CancelAllLocalNotification();
		// Clears any reminders scheduled earlier, so after each Start there is one pending
		// reminder that fires 86400 s (one day) later and does not repeat.
		NPBinding.NotificationService.RegisterNotificationTypes(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
		NPBinding.NotificationService.ScheduleLocalNotification(CreateNotification(86400, eNotificationRepeatInterval.NONE));
	}


	// Login to Game Center 
	public void InitializeGameCenter() {
		// The result is kept only as GameManager's logged-in flag.
		NPBinding.GameServices.LocalUser.Authenticate((_success, _error)=>{
			if (_success)
			{
				Debug.Log ("Sign-In Successfully");
				Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());		
				GameManager.Instance.isLoggedInGameServices = true;

			}
			else
			{
				Debug.Log("Sign-In Failed with error " + _error);
				GameManager.Instance.isLoggedInGameServices = false;
			}
		});
	}

	// Open Game Center
	public void OpenGameCenter() {
		// Uses the same leaderboard id "Points" that SaveScore reports to.
		NPBinding.GameServices.ShowLeaderboardUIWithGlobalID ("Points", eLeaderboardTimeScope.ALL_TIME, (_error)=>{
			Debug.Log("Closed leaderboard UI.");
		});
	}

	// Save score as int in Game Center leaderboard
	public void SaveScore(int score) {
		// When game services are unavailable the score is not sent; the callback only logs.
		if (NPBinding.GameServices.IsAvailable())
		{
			NPBinding.GameServices.ReportScoreWithGlobalID ("Points", score, (_success, _error)=>{
				Debug.Log("Closed leaderboard UI.");
			});
		}
	}		

//______________________________IAP_______________________________________
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	void OnEnable()
	{
		// Register for callbacks
		Billing.DidFinishProductsRequestEvent 	+= OnDidFinishProductsRequest;
		// Handlers are added while the component is enabled and the same three are removed in
		// OnDisable.
		Billing.DidReceiveTransactionInfoEvent 	+= OnDidFinishTransaction;	
		Billing.DidFinishRestoringPurchasesEvent 	+= OnDidFinishRestoringPurchases;

	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	void OnDisable()
	{
		// Deregister all events.
		Billing.DidFinishProductsRequestEvent 	-= OnDidFinishProductsRequest;
		Billing.DidReceiveTransactionInfoEvent 	-= OnDidFinishTransaction;
		Billing.DidFinishRestoringPurchasesEvent	-= OnDidFinishRestoringPurchases;
	}

	/// <summary>
	/// Raises the did finish products request event.
	/// </summary>
	/// <param name="_regProductsList">Reg products list.</param>
	/// <param name="_error">Error.</param>
	private void OnDidFinishProductsRequest (BillingProduct[] _regProductsList, string _error)
	{
		Debug.Log("Ho finito di richiedere i prodotti");
		// On error the batch chain stops, because AndroidRequestProducts is not called and
		// requestNum stays the same.
		if (_error != null)
		{
			Debug.Log("ERRORE!");
			Debug.Log(_error);
			itemDataAvailable = false;
		}
		else
		{
			AndroidRequestProducts();			   
			itemDataAvailable = true;
		}

		// buy what user wants
		if (!string.IsNullOrEmpty(buyRequestBundleId))
		{
			// A purchase requested through BuyItem starts here after its product request returns,
			// even if that request reported an error; the id is cleared so that a later callback
			// does not buy it again.
			NPBinding.Billing.BuyProduct (buyRequestBundleId);
			buyRequestBundleId = string.Empty;
		}
	}

	/// <summary>
	/// Android only method - because we have 4 id's by 19 - limit of 20 request. Now we have 4 requests
	/// </summary>
	private void AndroidRequestProducts()
	{
		// Each case first requests the next batch and then reads store details for the batch just
		// returned: requestNum 0 records batch 1 and requests batch 2, and 3 records batch 4 and
		// requests nothing more. Dictionary.Add throws on a repeated id, so ids must be unique
		// across batches and each batch can be recorded only once.
		switch (requestNum)
		{
		case 0:
			NPBinding.Billing.RequestForBillingProducts (products2);

			for(int i = 0; i < products1.Length; i++)
			{
				// Each field calls GetStoreProduct again for the same id.
				itemPricesByBundleId.Add(products1[i].ProductIdentifier, Singleton<NativeOSManager>.Instance.GetPrice(products1[i].ProductIdentifier));
				productsInfo.Add(products1[i].ProductIdentifier, new string[]{(NPBinding.Billing.GetStoreProduct(products1[i].ProductIdentifier).Name).ToString(), (NPBinding.Billing.GetStoreProduct(products1[i].ProductIdentifier).Price).ToString(), (NPBinding.Billing.GetStoreProduct(products1[i].ProductIdentifier).CurrencyCode)});

			}
			requestNum++;
			break;
		case 1:
			NPBinding.Billing.RequestForBillingProducts (products3);

			for(int i = 0; i < products2.Length; i++)
			{
				itemPricesByBundleId.Add(products2[i].ProductIdentifier, Singleton<NativeOSManager>.Instance.GetPrice(products2[i].ProductIdentifier));
				productsInfo.Add(products2[i].ProductIdentifier, new string[]{(NPBinding.Billing.GetStoreProduct(products2[i].ProductIdentifier).Name).ToString(), (NPBinding.Billing.GetStoreProduct(products2[i].ProductIdentifier).Price).ToString(), (NPBinding.Billing.GetStoreProduct(products2[i].ProductIdentifier).CurrencyCode)});
			}
			requestNum++;
			break;
		case 2:
			NPBinding.Billing.RequestForBillingProducts (products4);

			for(int i = 0; i < products3.Length; i++)
			{
				itemPricesByBundleId.Add(products3[i].ProductIdentifier, Singleton<NativeOSManager>.Instance.GetPrice(products3[i].ProductIdentifier));
				productsInfo.Add(products3[i].ProductIdentifier, new string[]{(NPBinding.Billing.GetStoreProduct(products3[i].ProductIdentifier).Name).ToString(), (NPBinding.Billing.GetStoreProduct(products3[i].ProductIdentifier).Price).ToString(), (NPBinding.Billing.GetStoreProduct(products3[i].ProductIdentifier).CurrencyCode)});
			}
			requestNum++;
			break;
		case 3:
			for(int i = 0; i < products4.Length; i++)
			{
				itemPricesByBundleId.Add(products4[i].ProductIdentifier, Singleton<NativeOSManager>.Instance.GetPrice(products4[i].ProductIdentifier));
				productsInfo.Add(products4[i].ProductIdentifier, new string[]{(NPBinding.Billing.GetStoreProduct(products4[i].ProductIdentifier).Name).ToString(), (NPBinding.Billing.GetStoreProduct(products4[i].ProductIdentifier).Price).ToString(), (NPBinding.Billing.GetStoreProduct(products4[i].ProductIdentifier).CurrencyCode)});
			}
			requestNum++;
			break;
		}
	}
	/// <summary>
	/// Gets the localized price
	/// </summary>
	public string GetPrice(string bundleId)
	{
		return NPBinding.Billing.GetStoreProduct(bundleId).LocalizedPrice;
	}
	/// <summary>
	/// With billing
	/// </summary>
	public void BuyItem(string bundleId)
	{
		// Stored before the request so that OnDidFinishProductsRequest knows which product to buy.
		buyRequestBundleId = bundleId;
		BillingProduct[] products = new BillingProduct[1];
		// A one-item product request; when it completes, the callback starts the purchase.
		products[0] = BillingProduct.Create (bundleId, false, VoxelBusters.NativePlugins.PlatformID.Android (bundleId), VoxelBusters.NativePlugins.PlatformID.IOS (bundleId));

		// saving purchase name
		if (productsInfo.ContainsKey(bundleId))
		{
			lastPurchaseName = productsInfo [bundleId] [0];
			// Parses the text that the store price's ToString produced; decimal.Parse throws
			// FormatException if it is not a number in the current culture.
			lastPurchasePrice = decimal.Parse(productsInfo [bundleId] [1]);
			lastPurchaseCurrency = productsInfo [bundleId] [2];

			Debug.Log (lastPurchaseName);
			Debug.Log (lastPurchasePrice);
			Debug.Log (lastPurchaseCurrency);
		}

		// If the product is already owned, the item is granted at once on the shop screen or
		// bundle modal and no store request is made; on any other screen the method falls through
		// to the request.
		if (NPBinding.Billing.IsProductPurchased(bundleId))
		{
			Debug.Log ("SCREEN: " + ScreenManager.Instance.currentScreen.screenType);
			if (ScreenManager.Instance.currentScreen.screenType == GameScreens.Shop) {

				ShopScreen.Instance.ShowButtons ();
				ShopScreen.Instance.UnlockItem ();
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get("Already purchased"));
				return;
			} else if (ScreenManager.Instance.currentModal.screenType == ModalScreen.ModalScreens.ModalBundle) {
				BundleManager.Instance.BuyBundle (ModalBundle.Instance.bundleIndex);
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get("Already purchased"));
				return;
			}
		}

		NPBinding.Billing.RequestForBillingProducts (products);		
	}

	/// <summary>
	/// Raises the did finish transaction event.
	/// </summary>
	/// <param name="_transactions">Transactions.</param>
	/// <param name="_error">Error.</param>
	private void OnDidFinishTransaction (BillingTransaction[] _transactions, string _error)
	{
		// The shop-screen check and the bundle-modal check below are independent, so one callback
		// can run both.
		if (ScreenManager.Instance.currentScreen.screenType == GameScreens.Shop)
		{
			ShopScreen.Instance.ShowButtons ();
			// A null transaction array counts as an error.
			if (_transactions != null)
			{
				foreach(BillingTransaction _transaction in _transactions)
				{
					// Only verified transactions count: PURCHASED unlocks the item and reports
					// analytics using the last* fields saved by BuyItem, and RESTORED unlocks it
					// without analytics.
					if(_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
					{
						if (_transaction.TransactionState == eBillingTransactionState.PURCHASED)
						{
							ShopScreen.Instance.UnlockItem();
							ModalManager.Instance.ShowMessage(ScriptLocalization.Get("Thank you for your purchase"));
							// local analytics system
							UnityEngine.Analytics.Analytics.Transaction(lastPurchaseName, lastPurchasePrice, lastPurchaseCurrency, null, null);
						}
						else if (_transaction.TransactionState == eBillingTransactionState.RESTORED)
						{
							ShopScreen.Instance.UnlockItem();
							ModalManager.Instance.ShowMessage(ScriptLocalization.Get("Purchase restored"));
						}
					}
				}
			}
			else
			{
				ModalManager.Instance.ShowMessage(ScriptLocalization.Get("Purchase error"));
			}
		} 

		// FindObjectOfType returns only active objects, so bundles are granted only while the
		// bundle modal is open; restored transactions are not handled in this branch.
		if (FindObjectOfType<ModalBundle>() != null) {
			if (_transactions != null) {
				foreach (BillingTransaction _transaction in _transactions) {
					if (_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS) {
						if (_transaction.TransactionState == eBillingTransactionState.PURCHASED) {
							BundleManager.Instance.BuyBundle (ModalBundle.Instance.bundleIndex);
							ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Thank you for your purchase"));
							UnityEngine.Analytics.Analytics.Transaction (lastPurchaseName, lastPurchasePrice, lastPurchaseCurrency, null, null);
						}
					}
				}
			} else {
				ModalManager.Instance.ShowMessage (ScriptLocalization.Get ("Purchase error"));
			}
		}

		// Runs after every transaction callback, whether it succeeded or failed.
		UnlockableManager.Instance.CheckForDoublesUnlock();
	}

	/// <summary>
	/// Raises the did finish restoring purchases event.
	/// </summary>
	/// <param name="_transactions">Transactions.</param>
	/// <param name="_error">Error.</param>
	private void OnDidFinishRestoringPurchases(BillingTransaction[] _transactions, string _error)
	{
		//Loop through the array and get the received restored transactions.
		if(_transactions != null)
		{
			// Each verified id goes to both ItemManager and BundleManager.
			foreach(BillingTransaction _transaction in _transactions)
			{				
				Debug.Log(_transaction.ProductIdentifier);
				if (_transaction.VerificationState != eBillingTransactionVerificationState.SUCCESS)
				{
					continue;
				}
				ItemManager.Instance.RestoreItem(_transaction.ProductIdentifier);
				BundleManager.Instance.RestoreBundles(_transaction.ProductIdentifier);				
			}
			// Shown once per callback, even when no transaction was verified.
			ModalManager.Instance.ShowMessage(ScriptLocalization.Get("Purchase restored"));
		}
		else
		{
			ModalManager.Instance.ShowMessage(ScriptLocalization.Get("Purchase error"));
		}

		UnlockableManager.Instance.CheckForDoublesUnlock();
	}



	/// <summary>
	/// Restores the completed transactions.
	/// </summary>
	public void RestoreCompletedTransactions()
	{
		// Results come back through OnDidFinishRestoringPurchases.
		NPBinding.Billing.RestoreCompletedTransactions ();
	}

	//______________________________Notifications_______________________________________
	private CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
	{
		// attach some sample data with user info dictionary
		IDictionary _userInfo = new Dictionary<string,string>();
		_userInfo["data"] = "custom data";


		// iOS specific data
		CrossPlatformNotification.iOSSpecificProperties _iosProperties	= new CrossPlatformNotification.iOSSpecificProperties();
		_iosProperties.HasAction										= false;
		_iosProperties.AlertAction										= "alert action";


		// Android specific data
		CrossPlatformNotification.AndroidSpecificProperties _androidProperties	= new CrossPlatformNotification.AndroidSpecificProperties();
		_androidProperties.ContentTitle											= "Fury Roads Survivor";
		_androidProperties.TickerText											= "Fury Roads Survivor";
		_androidProperties.LargeIcon											= "NativePlugins.png";


		// create a notification object
		CrossPlatformNotification _notification	= new CrossPlatformNotification() {
			AlertBody 			= ScriptLocalization.Get("Notif" + UnityEngine.Random.Range(0,5)),
			FireDate			= System.DateTime.Now.AddSeconds(_fireAfterSec),
			RepeatInterval		= _repeatInterval,
			SoundName			= "Notification.mp3",
			UserInfo			= _userInfo,
			 iOSProperties		= _iosProperties,
			AndroidProperties	= _androidProperties
		};
		// The alert body is chosen from five keys, Notif0 to Notif4, because the int overload of
		// Random.Range excludes its upper bound; FireDate is local time now plus _fireAfterSec.
		return _notification;
	}
}

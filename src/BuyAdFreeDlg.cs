/*
 * Runs the ad-free purchase dialog. On enable it shows a connecting note, attaches store event
 * handlers and initializes OpenIAB, then waits. Billing support triggers an inventory query. The
 * result either shows the price and the purchase panel or, if the ad-free item is already owned,
 * records it and reports a restore. Purchase and restore events mark the player ad-free, save, and
 * disable ads through GameManager. Update animates the connecting dots and gives up after
 * connectingTimeout, and disabling the dialog detaches the handlers and unbinds the store service.
 */
using UnityEngine;

public class BuyAdFreeDlg : MonoBehaviour {
	public GameObject goActive;
	public GameObject goProcessing;
	public GameObject goConnecting;
	public GameObject goAdFreeIcon;
	
	public GameObject goNote;
	public GameObject goContinueBtn;
	/// <summary>
	/// Seconds spent in the getprices state before the dialog stops waiting and shows the
	/// connection error.
	/// </summary>
	public float connectingTimeout = 10.0f;
	public GameObject goPrice;
	public AudioClip acSuccess;

	public GameObject goRestorePurchaseBtn;

	private TextMesh tmNote;
	private string progressTxt;
	private float runningTimer;
	private float progressTimer;
 	
	/// <summary>
	/// Holds a States value as an int; it is zero until OnEnable runs, which matches neither state,
	/// so Update does nothing before then.
	/// </summary>
	private int state;
	/// <summary>
	/// Set by SubscribeIABEvents so that UnSubscribeIABEvents removes handlers only after a
	/// matching subscribe.
	/// </summary>
	private bool subscribedEvents;

	enum States {
		idle = 1,
		getprices = 2,
	}	

	void OnEnable () {
		goRestorePurchaseBtn.SetActive(false);
		goActive.SetActive(false);
		goProcessing.SetActive(true);
		goContinueBtn.SetActive(false);
		goAdFreeIcon.SetActive(false);
		runningTimer = 0;
		progressTimer = 0;
		goConnecting.SetActive(true);
		state = (int)States.getprices;	
		tmNote = goNote.GetComponent <TextMesh>();
		tmNote.text = "Connecting";	
		progressTxt = string.Empty;
		// Handlers are attached before InitStore so that events the store raises after init reach
		// this dialog.
		SubscribeIABEvents();
		InitStore();	
	}

	void OnDisable () {
		Debug.Log("BuyAdFreeDlg OnDisable");
		// Detaching here and unbinding the service means each later OnEnable subscribes and
		// initializes the store again from scratch.
		UnSubscribeIABEvents();
		OnePF.OpenIAB.unbindService();
	}

	void Update () {
		// Only the getprices state animates and times out; any handler that switches to idle stops
		// both.
		if(state==(int)States.getprices){
			runningTimer += Time.deltaTime;
			progressTimer += Time.deltaTime;
			// Each second adds a dot; the fourth dot makes the string longer than three characters
			// and clears it, so the note cycles Connecting., Connecting.., Connecting... and plain
			// Connecting.
			if(progressTimer>1.0f){
				progressTimer = 0;
				progressTxt+=".";
				if(progressTxt.Length>3){
					progressTxt = string.Empty;
				}
				tmNote.text = "Connecting"+progressTxt;
			}

			// With the default of 10 seconds, the error appears on the first frame where the
			// accumulated time passes 10.
			if(runningTimer>connectingTimeout){
				state = (int)States.idle;	
				goConnecting.SetActive(false);
				tmNote.text = "Unable to connect internet.\nPlease try again";
				goContinueBtn.SetActive(true);
			}
		}
	}	

	//IAB calls

	void InitStore () {
		// Maps the internal id sku_ad_free to the store product id for Google Play and for iOS;
		// every handler below uses the internal id.
		OnePF.OpenIAB.mapSku("sku_ad_free", OnePF.OpenIAB_Android.STORE_GOOGLE, "cubency_ad_free");
		OnePF.OpenIAB.mapSku("sku_ad_free", OnePF.OpenIAB_iOS.STORE, "cubency_ad_free");
		// Inventory is not checked on init; ownership is found later by the explicit
		// queryInventory in HandlebillingSupportedEvent. The Google store key comes from
		// GameManager.Key.
		OnePF.Options o = new OnePF.Options();		
			o.checkInventory = false;
			o.verifyMode = OnePF.OptionsVerifyMode.VERIFY_EVERYTHING;
			o.storeKeys.Add(OnePF.OpenIAB_Android.STORE_GOOGLE, GameManager.Instance.Key());
		OnePF.OpenIAB.init(o);
	}

	void PurchaseSuccess (){
		AudioManager.Instance.PlayClip(acSuccess);
		goAdFreeIcon.SetActive(true);
		goActive.SetActive(false);
		goProcessing.SetActive(true);
		goConnecting.SetActive(false);
		goContinueBtn.SetActive(true);
		GameManager.Instance.DisableAds();
		tmNote.text = "Ad Free Purchase success!";
	}

	void SuccessRestore () {
		goAdFreeIcon.SetActive(true);
		goActive.SetActive(false);
		goProcessing.SetActive(true);
		goConnecting.SetActive(false);
		goContinueBtn.SetActive(true);
		tmNote.text = "Ad Free successfully restored!";
		GameManager.Instance.DisableAds();
	}

	/// <summary>
	/// Returns the store's price text, or an empty string when no details came back for the item,
	/// which leaves the price label blank.
	/// </summary>
	string UpdatePriceString (OnePF.SkuDetails sd) {
		if (sd!=null) {
			return sd.Price;
		}
		return string.Empty;
	}

	void SubscribeIABEvents () {
		subscribedEvents = true;
		OpenIABEventManager.billingSupportedEvent += HandlebillingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += HandlebillingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent +=	HandlequeryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += HandlequeryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += HandlepurchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += HandlepurchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += HandleconsumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += HandleconsumePurchaseFailedEvent;
		//restore event
		OpenIABEventManager.restoreSucceededEvent += HandlerestoreSucceededEvent;
		OpenIABEventManager.restoreFailedEvent += HandlerestoreFailedEvent;
		OpenIABEventManager.transactionRestoredEvent += HandletransactionRestoredEvent;
		
	}

	void UnSubscribeIABEvents () {
		if(subscribedEvents){
		OpenIABEventManager.billingSupportedEvent -= HandlebillingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= HandlebillingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -=	HandlequeryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= HandlequeryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= HandlepurchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= HandlepurchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= HandleconsumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= HandleconsumePurchaseFailedEvent;
		//restore event
		OpenIABEventManager.restoreSucceededEvent -= HandlerestoreSucceededEvent;
		OpenIABEventManager.restoreFailedEvent -= HandlerestoreFailedEvent;
		OpenIABEventManager.transactionRestoredEvent -= HandletransactionRestoredEvent;
		subscribedEvents = false;
		}
	}

	//restore event
	void HandletransactionRestoredEvent (string obj) {
		// Only the ad-free SKU is acted on; any other restored SKU is just logged. On a match the
		// flag is stored and saved before the restored message is shown.
		Debug.Log("BuyAdFreeDlg HandletransactionRestoredEvent "+obj);
		if(obj == "sku_ad_free"){
			Debug.Log("BuyAdFreeDlg SKU_AD_FREE restored ");
			GameManager.Instance.gamePrefs.Player.SetAdFree(true);
			GameManager.Instance.Save();
			GameManager.Instance.DisableAds();
			SuccessRestore();
		}
	}
	
	void HandlerestoreFailedEvent (string obj) {
		Debug.Log("BuyAdFreeDlg HandlerestoreFailedEvent "+obj);
		goActive.SetActive(false);
		goProcessing.SetActive(true);
		goConnecting.SetActive(false);
		goAdFreeIcon.SetActive(true);
		tmNote.text = "Purchase restore failed.\nPlease try again.";
	}
	
	void HandlerestoreSucceededEvent () {
		Debug.Log("BuyAdFreeDlg HandlerestoreSucceededEvent ");
	}
	
	void HandleconsumePurchaseFailedEvent (string obj) {
		Debug.Log("BuyAdFreeDlg HandleconsumePurchaseFailedEvent");
	}

	void HandleconsumePurchaseSucceededEvent (OnePF.Purchase obj) {
		Debug.Log("BuyAdFreeDlg HandleconsumePurchaseSucceededEvent");
	}	
	
	void HandlepurchaseFailedEvent (int arg1, string arg2) {
		Debug.Log("BuyAdFreeDlg HandlepurchaseFailedEvent");
		// Returning to idle stops the Update timeout, and the purchase panel gives way to the
		// processing panel with the failure note and continue button.
		state = (int)States.idle;	
		goActive.SetActive(false);
		goProcessing.SetActive(true);
		goConnecting.SetActive(false);
		goNote.GetComponent <TextMesh>().text = "Unable to make purchase.\nPlease try again";
		goContinueBtn.SetActive(true);
	}
	
	void HandlepurchaseSucceededEvent (OnePF.Purchase obj) {
		Debug.Log("BuyAdFreeDlg HandlepurchaseSucceededEvent "+obj.PackageName);
		// Only the ad-free SKU is granted; any other SKU falls through the switch and nothing
		// happens. Save follows SetAdFree so the flag is persisted before the success view
		// appears.
		switch (obj.Sku) {
		case "sku_ad_free":
			GameManager.Instance.gamePrefs.Player.SetAdFree(true);
			GameManager.Instance.Save();
			GameManager.Instance.DisableAds();
			PurchaseSuccess();
			break;
		}
	}
	
	void HandlequeryInventoryFailedEvent (string obj) {
		Debug.Log("BuyAdFreeDlg HandlequeryInventoryFailedEvent");
		state = (int)States.idle;	
		goConnecting.SetActive(false);
		goNote.GetComponent <TextMesh>().text = "Unable to connect store.\nPlease try again";
		goContinueBtn.SetActive(true);
	}
	
	void HandlequeryInventorySucceededEvent (OnePF.Inventory obj) {
		Debug.Log("BuyAdFreeDlg HandlequeryInventorySucceededEvent");
		// GetSkuDetails may return null, which UpdatePriceString turns into an empty label.
		goPrice.GetComponent <TextMesh>().text = UpdatePriceString(obj.GetSkuDetails("sku_ad_free"));

		OnePF.Purchase purchaseAdFree = obj.GetPurchase("sku_ad_free");

		// A purchase record for the item means it is already owned, so it is recorded and shown as
		// a restore instead of offering the purchase panel.
		if (purchaseAdFree!=null) {
			GameManager.Instance.gamePrefs.Player.SetAdFree(true);
			GameManager.Instance.Save();
			Debug.Log("ad_free purchased!");
			GameManager.Instance.DisableAds();
			state = (int)States.idle;	
			SuccessRestore();
		}else{			
			Debug.Log("ad_free not purchased!");
			// Not owned: the purchase panel replaces the processing panel so the player can buy.
			state = (int)States.idle;	
			goProcessing.SetActive(false);
			goActive.SetActive(true);
		}
	}

	void HandlebillingNotSupportedEvent (string obj) {
		// Ends the waiting with the unsupported message and the continue button; the purchase
		// panel stays hidden.
		state = (int)States.idle;	
		goConnecting.SetActive(false);
		goNote.GetComponent <TextMesh>().text = "Sorry!\nBilling is not supported!";
		goContinueBtn.SetActive(true);
		Debug.Log("BuyAdFreeDlg HandlebillingNotSupportedEvent");
	}

	void HandlebillingSupportedEvent () {
		Debug.Log("BuyAdFreeDlg HandlebillingSupportedEvent send query...");
		OnePF.OpenIAB.queryInventory(new string[] {"sku_ad_free"});		
		// Outside Android the purchase panel is shown immediately, without waiting for the
		// inventory result; on Android it appears only through the query handlers.
		if(Application.platform!=RuntimePlatform.Android){
			state = (int)States.idle;	
			goProcessing.SetActive(false);
			goActive.SetActive(true);
		}
	}
}

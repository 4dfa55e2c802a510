/*
 * Runs the diamond purchase dialog for four consumable tiers worth 20, 54, 120 and 250 diamonds.
 * On enable it shows a connecting note, attaches store event handlers and initializes OpenIAB.
 * Billing support triggers an inventory query, whose result fills the four price labels and
 * credits any purchases the store still holds. A purchase event credits the tier's diamonds,
 * saves, shows the count and consumes the purchase. Update animates the connecting dots and times
 * out, and disabling the dialog detaches the handlers and unbinds the service.
 */
using UnityEngine;

public class BuyDiamondsDlg : MonoBehaviour {
	public GameObject goActive;
	public GameObject goProcessing;
	public GameObject goConnecting;
	public GameObject goDiamondIcon;
	public GameObject goNote;
	/// <summary>
	/// Diamond-count labels, indexed 0 to 3 for tiers 1 to 4; OnEnable writes all four, so the
	/// array needs at least four entries.
	/// </summary>
	public GameObject[] goTierCount;
	/// <summary>
	/// Price labels in the same tier order, filled from the inventory query.
	/// </summary>
	public GameObject[] goPrices;
	public GameObject goContinueBtn;
	public float connectingTimeout = 10.0f;
	public AudioClip acSuccess;
	/// <summary>
	/// Shown only when the inventory query found unconsumed purchases to credit.
	/// </summary>
	public GameObject goPrevPurchaseNote;

	private float runningTimer;
	/// <summary>
	/// A States value stored as an int; it is zero before OnEnable, so Update stays inactive until
	/// then.
	/// </summary>
	private int state;
	private string progressTxt;
	private float progressTimer;
	private TextMesh tmNote;
	private bool subscribedEvents;

	enum States {
		idle = 1,
		getprices = 2,
	}
	
	void OnEnable () {
		// These counts must match the amounts granted in the purchase and inventory handlers,
		// because nothing in the code ties the two together.
		goTierCount[0].GetComponent <TextMesh>().text = 20.ToString();
		goTierCount[1].GetComponent <TextMesh>().text = 54.ToString();
		goTierCount[2].GetComponent <TextMesh>().text = 120.ToString();
        goTierCount[3].GetComponent <TextMesh>().text = 250.ToString();
		goPrevPurchaseNote.SetActive(false);
		goActive.SetActive(false);
		goProcessing.SetActive(true);
		goContinueBtn.SetActive(false);
		goDiamondIcon.SetActive(false);
		runningTimer = 0;
		progressTimer = 0;
		goConnecting.SetActive(true);
		state = (int)States.getprices;	
		tmNote = goNote.GetComponent <TextMesh>();
		tmNote.text = "Connecting";	
		progressTxt = string.Empty;
		// Handlers are attached before the store is initialized so that its events reach this
		// dialog.
		SubscribeIABEvents();
		InitStore();
	}	

	void OnDisable () {
		Debug.Log("BuyDiamondsDlg OnDisable");
		UnSubscribeIABEvents();
		OnePF.OpenIAB.unbindService();
	}

	void Update () {
		if(state==(int)States.getprices){
			runningTimer += Time.deltaTime;
			progressTimer += Time.deltaTime;
			// Dots advance once per second; after three the string resets, so the note cycles
			// Connecting., Connecting.., Connecting... and plain Connecting.
			if(progressTimer>1.0f){
				progressTimer = 0;
				progressTxt+=".";
				if(progressTxt.Length>3){
					progressTxt = string.Empty;
				}
				tmNote.text = "Connecting"+progressTxt;
			}

			// Gives up once the accumulated time exceeds connectingTimeout, 10 seconds by default,
			// unless a handler has already switched to idle.
			if(runningTimer>connectingTimeout){
				state = (int)States.idle;	
				goConnecting.SetActive(false);
				tmNote.text = "Unable to connect internet.\nPlease try again";
				goContinueBtn.SetActive(true);
			}
		}
	}		

	string UpdatePriceString (OnePF.SkuDetails sd) {
		if (sd!=null) {
			return sd.Price;
		}
		return string.Empty;
	}

	/// <summary>
	/// Shows the success view with the amount; for example, 54 gives "Purchase success!" followed
	/// by "54 diamonds added." on the next line.
	/// </summary>
	void PurchaseSuccess (int count){
		AudioManager.Instance.PlayClip(acSuccess);
		goDiamondIcon.SetActive(true);
		goActive.SetActive(false);
		goProcessing.SetActive(true);
		goConnecting.SetActive(false);
		goContinueBtn.SetActive(true);
		tmNote.text = "Purchase success!\n"+count.ToString()+" diamonds added.";
	}

	//IAB calls

	void InitStore () {
		// Each internal tier id maps to a store product id for Google Play and again for iOS; all
		// handlers use the internal ids.
		OnePF.OpenIAB.mapSku("sku_diamonds_tier1", OnePF.OpenIAB_Android.STORE_GOOGLE, "cubency_diamonds_tier1");
		OnePF.OpenIAB.mapSku("sku_diamonds_tier2", OnePF.OpenIAB_Android.STORE_GOOGLE, "cubency_diamonds_tier2");
		OnePF.OpenIAB.mapSku("sku_diamonds_tier3", OnePF.OpenIAB_Android.STORE_GOOGLE, "cubency_diamonds_tier3");
		OnePF.OpenIAB.mapSku("sku_diamonds_tier4", OnePF.OpenIAB_Android.STORE_GOOGLE, "cubency_diamonds_tier4");

		OnePF.OpenIAB.mapSku("sku_diamonds_tier1", OnePF.OpenIAB_iOS.STORE, "cubency_diamonds_tier1");
		OnePF.OpenIAB.mapSku("sku_diamonds_tier2", OnePF.OpenIAB_iOS.STORE, "cubency_diamonds_tier2");
		OnePF.OpenIAB.mapSku("sku_diamonds_tier3", OnePF.OpenIAB_iOS.STORE, "cubency_diamonds_tier3");
		OnePF.OpenIAB.mapSku("sku_diamonds_tier4", OnePF.OpenIAB_iOS.STORE, "cubency_diamonds_tier4");

		// Inventory is not checked on init; HandlebillingSupportedEvent queries it explicitly. The
		// Google key comes from GameManager.Key.
		OnePF.Options o = new OnePF.Options();		
			o.checkInventory = false;
			o.verifyMode = OnePF.OptionsVerifyMode.VERIFY_EVERYTHING;
			o.storeKeys.Add(OnePF.OpenIAB_Android.STORE_GOOGLE, GameManager.Instance.Key());
		OnePF.OpenIAB.init(o);
	}

	void SubscribeIABEvents () {
		// Unlike the ad-free dialog, no restore events are attached; earlier purchases are
		// recovered through the inventory query instead.
		subscribedEvents = true;
		OpenIABEventManager.billingSupportedEvent += HandlebillingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += HandlebillingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent +=	HandlequeryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += HandlequeryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += HandlepurchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent += HandlepurchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += HandleconsumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += HandleconsumePurchaseFailedEvent;
	}

	void UnSubscribeIABEvents () {
		// Handlers are removed only after a matching subscribe, as tracked by subscribedEvents.
		if(subscribedEvents){
		OpenIABEventManager.billingSupportedEvent -= HandlebillingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent -= HandlebillingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent -=	HandlequeryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent -= HandlequeryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent -= HandlepurchaseSucceededEvent;
		OpenIABEventManager.purchaseFailedEvent -= HandlepurchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent -= HandleconsumePurchaseSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent -= HandleconsumePurchaseFailedEvent;		
		subscribedEvents = false;
		}
	}
	
	void HandleconsumePurchaseFailedEvent (string obj) {
		Debug.Log("BuyDiamondsDlg HandleconsumePurchaseFailedEvent");
	}

	void HandleconsumePurchaseSucceededEvent (OnePF.Purchase obj) {
		Debug.Log("BuyDiamondsDlg HandleconsumePurchaseSucceededEvent");
	}	
	
	void HandlepurchaseFailedEvent (int arg1, string arg2) {
		Debug.Log("BuyDiamondsDlg HandlepurchaseFailedEvent");
		// Returning to idle stops the timeout, and the purchase panel gives way to the failure
		// note and continue button.
		state = (int)States.idle;	
		goActive.SetActive(false);
		goProcessing.SetActive(true);
		goConnecting.SetActive(false);
		goNote.GetComponent <TextMesh>().text = "Unable to make purchase.\nPlease try again";
		goContinueBtn.SetActive(true);
	}
	
	void HandlepurchaseSucceededEvent (OnePF.Purchase obj) {
		Debug.Log("BuyDiamondsDlg HandlepurchaseSucceededEvent "+obj.PackageName);
		// Each tier credits its diamonds and saves before consuming the purchase, so the credit is
		// stored first; consuming lets the same tier be bought again. Unknown SKUs are ignored.
		switch (obj.Sku) {
		case "sku_diamonds_tier1":
			GameManager.Instance.gamePrefs.Player.IncreaseDiamonds(20);
			GameManager.Instance.Save();
			PurchaseSuccess(20);
			OnePF.OpenIAB.consumeProduct(obj);
			break;
		case "sku_diamonds_tier2":
			GameManager.Instance.gamePrefs.Player.IncreaseDiamonds(54);
			GameManager.Instance.Save();
			PurchaseSuccess(54);
			OnePF.OpenIAB.consumeProduct(obj);
			break;
		case "sku_diamonds_tier3":
			GameManager.Instance.gamePrefs.Player.IncreaseDiamonds(120);
			GameManager.Instance.Save();
			PurchaseSuccess(120);
			OnePF.OpenIAB.consumeProduct(obj);
			break;
        case "sku_diamonds_tier4":
            GameManager.Instance.gamePrefs.Player.IncreaseDiamonds(250);
            GameManager.Instance.Save();
            PurchaseSuccess(250);
            OnePF.OpenIAB.consumeProduct(obj);
            break;
		}
	}
	
	void HandlequeryInventoryFailedEvent (string obj) {
		Debug.Log("BuyDiamondsDlg HandlequeryInventoryFailedEvent");
		state = (int)States.idle;	
		goConnecting.SetActive(false);
		goNote.GetComponent <TextMesh>().text = "Unable to connect store.\nPlease try again";
		goContinueBtn.SetActive(true);
	}
	
	void HandlequeryInventorySucceededEvent (OnePF.Inventory obj) {
		// Fills the price labels, then checks each tier for a purchase the store still holds. Each
		// purchase found is credited and consumed, and the amounts are summed for a single note.
		// For example, pending tier 1 and tier 3 purchases give 20 + 120 = 140 and the note "Added
		// 140 Diamonds from previous purchases."
		bool givediamonds = false;
		int totalDiamonds = 0;

		Debug.Log("BuyDiamondsDlg HandlequeryInventorySucceededEvent");
		goPrices[0].GetComponent <TextMesh>().text = UpdatePriceString(obj.GetSkuDetails("sku_diamonds_tier1"));
		goPrices[1].GetComponent <TextMesh>().text = UpdatePriceString(obj.GetSkuDetails("sku_diamonds_tier2"));
		goPrices[2].GetComponent <TextMesh>().text = UpdatePriceString(obj.GetSkuDetails("sku_diamonds_tier3"));
        goPrices[3].GetComponent<TextMesh>().text = UpdatePriceString(obj.GetSkuDetails("sku_diamonds_tier4"));

		OnePF.Purchase p1	= obj.GetPurchase("sku_diamonds_tier1");

		if (p1!=null) {
			GameManager.Instance.gamePrefs.Player.IncreaseDiamonds(20);
			totalDiamonds += 20;
			givediamonds = true;
			OnePF.OpenIAB.consumeProduct(p1);
			Debug.Log("Diamonds_Tier1 purchased!");
		}else{
			Debug.Log("Diamonds_Tier1 not purchased!");
		}

		OnePF.Purchase p2	= obj.GetPurchase("sku_diamonds_tier2");
		if (p2!=null) {
			GameManager.Instance.gamePrefs.Player.IncreaseDiamonds(54);
			givediamonds = true;
			totalDiamonds += 54;
			OnePF.OpenIAB.consumeProduct(p2);
			Debug.Log("Diamonds_Tier2 purchased!");
		}else{
			Debug.Log("Diamonds_Tier2 not purchased!");
		}
		
		OnePF.Purchase p3	= obj.GetPurchase("sku_diamonds_tier3");
		if (p3!=null) {
			GameManager.Instance.gamePrefs.Player.IncreaseDiamonds(120);
			givediamonds = true;
			totalDiamonds += 120;
			OnePF.OpenIAB.consumeProduct(p3);
			Debug.Log("Diamonds_Tier3 purchased!");
		}else{
			Debug.Log("Diamonds_Tier3 not purchased!");
		}

        OnePF.Purchase p4 = obj.GetPurchase("sku_diamonds_tier4");
        if (p4 != null)
        {
            GameManager.Instance.gamePrefs.Player.IncreaseDiamonds(250);
            givediamonds = true;
            totalDiamonds += 250;
            OnePF.OpenIAB.consumeProduct(p4);
            Debug.Log("Diamonds_Tier4 purchased!");
        }
        else
        {
            Debug.Log("Diamonds_Tier4 not purchased!");
        }

		// Save runs once here for all credited tiers, and only if any were found.
		if(givediamonds){
			goPrevPurchaseNote.SetActive(true);
			goPrevPurchaseNote.GetComponent <TextMesh>().text = "Added "+totalDiamonds.ToString()+" Diamonds from previous purchases.";
			GameManager.Instance.Save();
		}

		// The purchase panel is shown whether or not anything was credited.
		state = (int)States.idle;	
		goProcessing.SetActive(false);
		goActive.SetActive(true);
	}

	void HandlebillingNotSupportedEvent (string obj) {
		// Ends the waiting with the unsupported message and the continue button; the purchase
		// panel stays hidden.
		state = (int)States.idle;	
		goConnecting.SetActive(false);
		goNote.GetComponent <TextMesh>().text = "Sorry!\nBilling is not supported!";
		goContinueBtn.SetActive(true);
		Debug.Log("BuyDiamondsDlg HandlebillingNotSupportedEvent");
	}

	void HandlebillingSupportedEvent () {
		Debug.Log("BuyDiamondsDlg HandlebillingSupportedEvent send query...");
        OnePF.OpenIAB.queryInventory (new string[] {"sku_diamonds_tier1", "sku_diamonds_tier2", "sku_diamonds_tier3", "sku_diamonds_tier4"});
		// Outside Android the panel appears right after the query is sent, without waiting for its
		// result.
		if(Application.platform!=RuntimePlatform.Android){
			state = (int)States.idle;	
			goProcessing.SetActive(false);
			goActive.SetActive(true);
		}
	}
}

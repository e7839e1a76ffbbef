/*
 * Handles full-game ownership through OuyaSDK callbacks, as a singleton reached through Current.
 * Each coroutine sends a request, sets a busy flag and yields every frame until the matching
 * callback clears that flag. A successful purchase or a matching receipt saves FullGame=1 in
 * PlayerPrefs and sets hasFullGame. The receipt coroutines then copy hasFullGame into
 * GameManager.Current.fullGame. Outcomes are logged to analytics through FlurryAndroid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IAP : MonoBehaviour, 
    OuyaSDK.IFetchGamerInfoListener, 
    OuyaSDK.IGetProductsListener, 
    OuyaSDK.IPurchaseListener, 
    OuyaSDK.IGetReceiptsListener {
	
	#region Variables
	/// <summary>
	/// Set in Awake; the last instance to wake replaces any earlier one.
	/// </summary>
	static IAP s_Inst = null;
	
	/// <summary>
	/// Logs when no instance has woken yet and returns null in that case.
	/// </summary>
	public static IAP Current
	{
		get
		{
			if(s_Inst == null) 
			{
				Debug.Log("Error! No Existing Game Manager!");
			}
			return s_Inst;
		}
	}
	
	/// <summary>
	/// Extra parameters sent with each analytics event: the platform entry added in Awake.
	/// </summary>
	Dictionary<string , string> dictionary;
	/// <summary>
	/// True once ownership is confirmed by a purchase, a saved preference or a receipt.
	/// CheckForGame copies this value to GameManager.
	/// </summary>
	public bool hasFullGame;
	
	/// <summary>
	/// Busy flags: each coroutine sets one after its request, and a callback clears it to let the
	/// coroutine finish.
	/// </summary>
	bool gettingListOfPurchasables = false;
	bool buyingPurchasable = false;
	bool gettingReciept = false;
	bool gettingRecieptInitial = false;
	
	#endregion Variables
	
	#region Awake and Destroy
	
	/// <summary>
	/// Registers for all four callback kinds; OnDestroy unregisters the same four.
	/// </summary>
	void Awake () 
	{
		s_Inst = this;
		OuyaSDK.registerFetchGamerInfoListener(this);
		OuyaSDK.registerGetProductsListener(this);
		OuyaSDK.registerPurchaseListener(this);
		OuyaSDK.registerGetReceiptsListener(this);
		
		dictionary = new Dictionary<string , string>();
		dictionary.Add( "Platform", "OUYA" );
	}

	void OnDestroy() 
	{
		OuyaSDK.unregisterFetchGamerInfoListener(this);
		OuyaSDK.unregisterGetProductsListener(this);
		OuyaSDK.unregisterPurchaseListener(this);
		OuyaSDK.unregisterGetReceiptsListener (this);
	}
	#endregion Awake and Destroy
	
	#region GamerInfo

	public void OuyaFetchGamerInfoOnSuccess (string uuid, string username) 
	{
	}

	public void OuyaFetchGamerInfoOnFailure (int errorCode, string errorMessage) 
	{
	}
	
	/**
	 * Requests fetching the gamer info is cancelled
	 *
	 */
	public void OuyaFetchGamerInfoOnCancel () 
	{
	}
	
	#endregion GamerInfo
	
    #region GetProducts
    /// <summary>
    /// Requests details for the single full-game item and waits until a products callback clears
    /// the flag. The returned products are only logged.
    /// </summary>
    public IEnumerator GetAllProducts () 
	{
        List<OuyaSDK.Purchasable> listOfPurchaseables = new List<OuyaSDK.Purchasable>();
        
        OuyaSDK.Purchasable fullGameItem = new OuyaSDK.Purchasable();
        fullGameItem.productId = "tv-ouya-solvofen-octane-buygame";
        listOfPurchaseables.Add(fullGameItem);
        
        OuyaSDK.requestProductList(listOfPurchaseables);
		
		gettingListOfPurchasables = true;
									
		while (gettingListOfPurchasables) 
		{
			yield return 0;
		}
		Debug.Log("DONE");
	}
	
    public void OuyaGetProductsOnSuccess (List<OuyaSDK.Product> products) 
	{
        foreach (OuyaSDK.Product product in products) 
		{
			Debug.Log(product.identifier);
        }
		
		gettingListOfPurchasables = false;
    }

    public void OuyaGetProductsOnFailure (int errorCode, string errorMessage) 
	{
		gettingListOfPurchasables = false;
    }

    public void OuyaGetProductsOnCancel () 
	{
		gettingListOfPurchasables = false;
    }
    #endregion GetProducts
    
    #region Purchase
    
    /// <summary>
    /// Starts the purchase flow and waits until a purchase callback clears buyingPurchasable.
    /// </summary>
    public IEnumerator StartPurchase () 
	{
        OuyaSDK.requestPurchase(new OuyaSDK.Purchasable(){productId = "tv-ouya-solvofen-octane-buygame"});
		
		CustomMessages.Current.ShowMessage ("Purchasing Game", false, 3f);
		
		buyingPurchasable = true;
		
		while (buyingPurchasable) 
		{
			yield return 0;
		}
		Debug.Log("DONE Buying");
    }
    
    /// <summary>
    /// For the full-game product, saves ownership and the trial flag, stops the trial timer, marks
    /// the game full and reloads it. The busy flag is cleared only in this branch.
    /// </summary>
    public void OuyaPurchaseOnSuccess(OuyaSDK.Product product) 
	{
		if (product.identifier == "tv-ouya-solvofen-octane-buygame")
		{
			Debug.Log ("Has bought the Game");
			PlayerPrefs.SetInt ("FullGame", 1);
			TimeKeeper.Current.trialOver = true;
			PlayerPrefs.SetInt ("TrialPeriod", 1);
			PlayerPrefs.Save ();
			hasFullGame = true;
			TimeKeeper.Current.TurnOff ();
			GameManager.Current.fullGame = 1;
			CustomMessages.Current.ShowMessage("Thanks for buying OC-TANE", false, 3f);
			buyingPurchasable = false;
			GameManager.Current.ReloadGame ();
			FlurryAndroid.logEvent("Purchase Success " + SystemInfo.deviceUniqueIdentifier, dictionary, false);
		}
    }

    public void OuyaPurchaseOnFailure(int errorCode, string errorMessage) 
	{
		CustomMessages.Current.ShowMessage("Purchase Failed", false, 3f);
		FlurryAndroid.logEvent("Purchase Failed", dictionary, false);
		buyingPurchasable = false;
		
    }

    public void OuyaPurchaseOnCancel () 
	{
		CustomMessages.Current.ShowMessage("Purchase Cancelled", false, 3f);
		FlurryAndroid.logEvent("Purchase Cancelled", dictionary, false);
		buyingPurchasable = false;
    }
    #endregion Purchase
    
    #region Getting Recieipts
    /// <summary>
    /// Checks saved ownership first and asks for receipts only when nothing is saved and the device
    /// is the console. In every case CheckForGame runs after the wait.
    /// </summary>
    public IEnumerator coGettingRecieptInitial () 
	{
		FlurryAndroid.logEvent("Getting Receipt Initial " + SystemInfo.deviceUniqueIdentifier, dictionary, true);
		gettingRecieptInitial = true;

		// The saved value overwrites GameManager's flag before the check, and reads as 0 when the
		// key is missing.
		int fullGame = PlayerPrefs.GetInt ("FullGame", 0);
		GameManager.Current.fullGame = fullGame;
		
		if (GameManager.Current.fullGame == 1)
		{
			Debug.Log ("Has bought the Game");
			hasFullGame = true;
			gettingRecieptInitial = false;
			FlurryAndroid.logEvent("Has got the game " + SystemInfo.deviceUniqueIdentifier, dictionary, true);
		}
		else 
		{
			Debug.Log ("Has not bought the Game");

			if (OuyaSDK.IsOUYA())
			{
				OuyaSDK.requestReceiptList ();
			}
			else 
			{
				gettingRecieptInitial = false;
			}
		}
			
		while (gettingRecieptInitial) 
		{
			yield return 0;
		}
		CheckForGame ();
		FlurryAndroid.endTimedEvent ("Getting Receipt Initial");
	}
	
	/// <summary>
	/// Same flow as the initial check, but runs only once the trial is over; otherwise it yields
	/// one frame and ends.
	/// </summary>
	public IEnumerator coGettingReciept () 
	{
		if (TimeKeeper.Current.trialOver)
		{
			FlurryAndroid.logEvent("Getting Receipt", dictionary, true);
			gettingReciept = true;
			
			int fullGame = PlayerPrefs.GetInt ("FullGame", 0);
			GameManager.Current.fullGame = fullGame;
			
			if (GameManager.Current.fullGame == 1)
			{
				Debug.Log ("Has bought the Game");
				hasFullGame = true;
				gettingReciept = false;
				FlurryAndroid.logEvent("Has got the game", dictionary, true);
			}
			else 
			{
				Debug.Log ("Has not bought the Game");

				if (OuyaSDK.IsOUYA())
				{
					OuyaSDK.requestReceiptList ();
				}
				else 
				{
					gettingReciept = false;
				}
			}
			
			while (gettingReciept) 
			{
				yield return 0;
			}
			CheckForGame ();
			FlurryAndroid.endTimedEvent ("Getting Receipt");
		}
		else 
		{
			yield return 0;
		}
	}
	
	/// <summary>
	/// Writes 1 or 0 to GameManager.Current.fullGame from hasFullGame.
	/// </summary>
	void CheckForGame ()
	{
		if (!hasFullGame)
		{
			GameManager.Current.fullGame = 0;
		}
		else 
		{
			GameManager.Current.fullGame = 1;
		}
	}
		
    /// <summary>
    /// Scans every receipt for the full-game identifier and saves ownership on a match. It then
    /// clears both receipt flags, so whichever coroutine is waiting resumes.
    /// </summary>
    public void OuyaGetReceiptsOnSuccess (List<OuyaSDK.Receipt> receipts) 
	{
		CustomMessages.Current.ShowMessage("Got Reciepts", false, 0.5f);
		foreach (OuyaSDK.Receipt receipt in receipts) 
		{
			if (receipt.identifier == "tv-ouya-solvofen-octane-buygame")
		    {
		        Debug.Log ("Has bought the Game");
		        PlayerPrefs.SetInt ("FullGame",1);
			    PlayerPrefs.SetInt ("TrialPeriod", 1);
		        PlayerPrefs.Save ();
		        CustomMessages.Current.ShowMessage("Found Reciept", false, 1f);
		        hasFullGame = true;
		        FlurryAndroid.logEvent("Found Matching Reciept", dictionary, false);
			}
		}
		gettingReciept = false;
		gettingRecieptInitial = false;
    }

    /// <summary>
    /// Falls back to the saved FullGame value, so only an earlier save grants ownership, then
    /// releases both waiting coroutines.
    /// </summary>
    public void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage) 
	{
		CustomMessages.Current.ShowMessage("Reciepts Error " + errorMessage + ", " + errorCode, false, 1f);

		int fullGame = PlayerPrefs.GetInt ("FullGame", 0);
		
		if (fullGame == 1)
		{
			Debug.Log ("Has bought the Game");
			hasFullGame = true;
		}
		else 
		{
			Debug.Log ("Has not bought the Game");
		}
		
		FlurryAndroid.logEvent("Get Receipt Failure", dictionary, false);
		gettingReciept = false;
		gettingRecieptInitial = false;
    }

    /// <summary>
    /// Uses the same fallback as the failure callback.
    /// </summary>
    public void OuyaGetReceiptsOnCancel() 
	{
		CustomMessages.Current.ShowMessage("Reciepts Cancelled", false, 1f);

		int fullGame = PlayerPrefs.GetInt ("FullGame", 0);
		
		if (fullGame == 1)
		{
			Debug.Log ("Has bought the Game");
			hasFullGame = true;
		}
		else 
		{
			Debug.Log ("Has not bought the Game");
		}
		
		FlurryAndroid.logEvent("Get Reciept Cancelled", dictionary, false);
		gettingReciept = false;
		gettingRecieptInitial = false;
    }
    #endregion Getting Receipts
}

// Plain stand-in for the console SDK (device, store, sign-in): the game runs as on the console, no gamer is signed in,
// the device's game data is what the game saved (PlayerPrefs), and the store takes no payment. Answers go to the registered listeners on a later frame, as the SDK's answers come back from
// the device (IAP sets its "waiting" flag after asking), through a small "OuyaGameObject" that the stand-in adds.
// fetchGamerInfo answers OuyaFetchGamerInfoOnFailure (the menu then shows "---", its "no gamer" name).
// requestProductList answers the products asked for; requestPurchase answers OuyaPurchaseOnFailure; requestReceiptList
// answers an empty list. Only a test sets testPays: then a purchase succeeds and its receipt is listed.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OuyaSDK
{
	public const int errorNotSignedIn = 1;
	public const int errorNotPaid = 2;

	// Tests only (nothing in the game or the start sets it): purchases succeed and leave a receipt.
	public static bool testPays;

	static List<IFetchGamerInfoListener> s_GamerInfoListeners = new List<IFetchGamerInfoListener>();
	static List<IGetProductsListener> s_ProductsListeners = new List<IGetProductsListener>();
	static List<IPurchaseListener> s_PurchaseListeners = new List<IPurchaseListener>();
	static List<IGetReceiptsListener> s_ReceiptsListeners = new List<IGetReceiptsListener>();
	static List<Receipt> s_Receipts = new List<Receipt>();
	static List<KeyValuePair<int, Action>> s_Answers = new List<KeyValuePair<int, Action>>();
	static AnswerSender s_Sender;

	#region Types

	public interface IFetchGamerInfoListener
	{
		void OuyaFetchGamerInfoOnSuccess(string uuid, string username);
		void OuyaFetchGamerInfoOnFailure(int errorCode, string errorMessage);
		void OuyaFetchGamerInfoOnCancel();
	}

	public interface IGetProductsListener
	{
		void OuyaGetProductsOnSuccess(List<Product> products);
		void OuyaGetProductsOnFailure(int errorCode, string errorMessage);
		void OuyaGetProductsOnCancel();
	}

	public interface IPurchaseListener
	{
		void OuyaPurchaseOnSuccess(Product product);
		void OuyaPurchaseOnFailure(int errorCode, string errorMessage);
		void OuyaPurchaseOnCancel();
	}

	public interface IGetReceiptsListener
	{
		void OuyaGetReceiptsOnSuccess(List<Receipt> receipts);
		void OuyaGetReceiptsOnFailure(int errorCode, string errorMessage);
		void OuyaGetReceiptsOnCancel();
	}

	public class Purchasable
	{
		public string productId;
	}

	public class Product
	{
		public string identifier;
	}

	public class Receipt
	{
		public string identifier;
	}

	#endregion

	#region Device

	public static bool IsOUYA()
	{
		return true;
	}

	public static bool isIAPInitComplete()
	{
		return true;
	}

	// The game data saved on this device.
	public static string getGameData(string key)
	{
		return PlayerPrefs.GetString(key, string.Empty);
	}

	#endregion

	#region Listeners

	public static void registerFetchGamerInfoListener(IFetchGamerInfoListener listener) { Register(s_GamerInfoListeners, listener); }
	public static void unregisterFetchGamerInfoListener(IFetchGamerInfoListener listener) { s_GamerInfoListeners.Remove(listener); }
	public static void registerGetProductsListener(IGetProductsListener listener) { Register(s_ProductsListeners, listener); }
	public static void unregisterGetProductsListener(IGetProductsListener listener) { s_ProductsListeners.Remove(listener); }
	public static void registerPurchaseListener(IPurchaseListener listener) { Register(s_PurchaseListeners, listener); }
	public static void unregisterPurchaseListener(IPurchaseListener listener) { s_PurchaseListeners.Remove(listener); }
	public static void registerGetReceiptsListener(IGetReceiptsListener listener) { Register(s_ReceiptsListeners, listener); }
	public static void unregisterGetReceiptsListener(IGetReceiptsListener listener) { s_ReceiptsListeners.Remove(listener); }

	#endregion

	#region Requests

	public static void fetchGamerInfo()
	{
		Answer(s_GamerInfoListeners, l => l.OuyaFetchGamerInfoOnFailure(errorNotSignedIn, "No gamer is signed in"));
	}

	public static void requestProductList(List<Purchasable> purchasables)
	{
		List<Product> products = new List<Product>();
		foreach (Purchasable purchasable in purchasables)
		{
			products.Add(new Product() { identifier = purchasable.productId });
		}
		Answer(s_ProductsListeners, l => l.OuyaGetProductsOnSuccess(new List<Product>(products)));
	}

	public static void requestPurchase(Purchasable purchasable)
	{
		if (testPays)
		{
			s_Receipts.Add(new Receipt() { identifier = purchasable.productId });
			Product product = new Product() { identifier = purchasable.productId };
			Answer(s_PurchaseListeners, l => l.OuyaPurchaseOnSuccess(product));
		}
		else
		{
			Answer(s_PurchaseListeners, l => l.OuyaPurchaseOnFailure(errorNotPaid, "The store takes no payment"));
		}
	}

	public static void requestReceiptList()
	{
		List<Receipt> receipts = new List<Receipt>(s_Receipts);
		Answer(s_ReceiptsListeners, l => l.OuyaGetReceiptsOnSuccess(new List<Receipt>(receipts)));
	}

	// Tests only: forgets the receipts of paid purchases and the answers not yet sent.
	public static void ResetStore()
	{
		s_Receipts.Clear();
		s_Answers.Clear();
	}

	#endregion

	static void Register<T>(List<T> listeners, T listener)
	{
		if (!listeners.Contains(listener)) listeners.Add(listener);
	}

	// Queues an answer for the listeners registered when it is sent, on a later frame. A listener whose object has been
	// destroyed is dropped.
	static void Answer<T>(List<T> listeners, Action<T> callback)
	{
		// The sender is gone when the player was reset: answers queued before then are dropped with it.
		if (Gone(s_Sender))
		{
			s_Answers.Clear();
			GameObject go = new GameObject("OuyaGameObject");
			UnityEngine.Object.DontDestroyOnLoad(go);
			s_Sender = go.AddComponent<AnswerSender>();
		}
		s_Answers.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
		{
			listeners.RemoveAll(l => Gone(l));
			foreach (T listener in listeners.ToArray())
			{
				// A listener that throws is logged as the engine logs a message that throws; the others still hear.
				try
				{
					callback(listener);
				}
				catch (Exception e)
				{
					PlayerLoop.exceptions.Add(e);
					Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
				}
			}
		}));
	}

	// True for an engine object that has been destroyed, or a component whose object has been.
	static bool Gone(object o)
	{
		if (o == null) return true;
		UnityEngine.Object engineObject = o as UnityEngine.Object;
		if (ReferenceEquals(engineObject, null)) return false;
		if (engineObject == null) return true;
		Component component = engineObject as Component;
		return !ReferenceEquals(component, null) && component.gameObject == null;
	}

	// Sends the answers queued in earlier frames.
	class AnswerSender : MonoBehaviour
	{
		void Update()
		{
			List<KeyValuePair<int, Action>> due = s_Answers.FindAll(a => a.Key < Time.frameCount);
			s_Answers.RemoveAll(a => a.Key < Time.frameCount);
			foreach (KeyValuePair<int, Action> answer in due)
			{
				answer.Value();
			}
		}
	}
}

// Stand-in for the Tapjoy offerwall plug-in: connection, the user's currency balance ("pt"),
// kept across launches in the saved data under a key of its own as the user's Tapjoy account keeps it,
// and the offerwall placement. CompleteOffer and ResetForTests are hooks for the host and tests.
using System;
using UnityEngine;

namespace TapjoyUnity
{
	public static class Tapjoy
	{
		public static event Action OnConnectSuccess;
		public static event Action<string, int> OnGetCurrencyBalanceResponse;
		public static event Action<string, int> OnEarnedCurrency;

		private const string BALANCE_KEY = "TAPJOY_STAND_IN_BALANCE";

		private static int balance {
			get { return PlayerPrefs.GetInt (BALANCE_KEY, 0); }
			set { PlayerPrefs.SetInt (BALANCE_KEY, value); PlayerPrefs.Save (); }
		}

		public static bool IsConnected { get; private set; }

		public static void Connect ()
		{
			Debug.Log ("[Tapjoy] connect");
			IsConnected = true;
			if (OnConnectSuccess != null) OnConnectSuccess ();
		}

		public static void GetCurrencyBalance ()
		{
			Debug.Log ("[Tapjoy] balance pt " + balance);
			if (OnGetCurrencyBalanceResponse != null) OnGetCurrencyBalanceResponse ("pt", balance);
		}

		// Hook: the user completed an offer worth amount.
		public static void CompleteOffer (int amount)
		{
			balance += amount;
			Debug.Log ("[Tapjoy] offer completed: earned pt " + amount + ", balance " + balance);
			if (OnEarnedCurrency != null) OnEarnedCurrency ("pt", amount);
		}

		// Hook: a new launch of the app (not connected); the balance stays in the saved data.
		public static void ResetForTests ()
		{
			IsConnected = false;
		}
	}

	public class TJPlacement
	{
		public static event Action<TJPlacement> OnRequestSuccess;
		public static event Action<TJPlacement, string> OnRequestFailure;
		public static event Action<TJPlacement> OnContentReady;
		public static event Action<TJPlacement> OnContentShow;
		public static event Action<TJPlacement> OnContentDismiss;

		private readonly string name;
		private bool ready;

		private TJPlacement (string name)
		{
			this.name = name;
		}

		public static TJPlacement CreatePlacement (string name)
		{
			return new TJPlacement (name);
		}

		public void RequestContent ()
		{
			if (!Tapjoy.IsConnected) {
				Debug.Log ("[Tapjoy] request " + name + " failed: not connected");
				if (OnRequestFailure != null) OnRequestFailure (this, "not connected");
				return;
			}
			Debug.Log ("[Tapjoy] request " + name);
			ready = true;
			if (OnRequestSuccess != null) OnRequestSuccess (this);
			if (OnContentReady != null) OnContentReady (this);
		}

		public bool IsContentReady ()
		{
			return ready;
		}

		public void ShowContent ()
		{
			if (!ready) {
				Debug.Log ("[Tapjoy] " + name + " not ready");
				return;
			}
			Debug.Log ("[Tapjoy] offerwall shown: " + name);
			ready = false;
			if (OnContentShow != null) OnContentShow (this);
			Debug.Log ("[Tapjoy] offerwall closed: " + name);
			if (OnContentDismiss != null) OnContentDismiss (this);
		}
	}
}

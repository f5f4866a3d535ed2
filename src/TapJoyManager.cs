using UnityEngine;
using TapjoyUnity;

// Sample code for using Tapjoy using the Tapjoy plugin 
public class TapJoyManager : MonoBehaviour {
	TJPlacement placement;
	const string TAP_JOY_EARN_POINT_SUM_SAVE_KEY = "TAP_JOY_EARN_POINT_SUM_SAVE_KEY";

	// Make the necessary subscriptions
	void OnEnable() {
		// Get notified when a connection is successful
		Tapjoy.OnConnectSuccess += HandleConnectSuccess;
		// Subscribe to for showing and dismissing Tapjoy Offerwall with TJPlacement.
		TJPlacement.OnContentShow += HandleContentShow;
		TJPlacement.OnContentDismiss += HandleContentDismiss;

		// Subscribe to currency response notifications.
		Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
		// Subscribe for virtual currency notifications
		Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;

		// If using a placement to show Offerwall, subscribe for placement notifications.
		TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
		TJPlacement.OnContentReady += HandlePlacementContentReady;
	}

	void OnDisable()
	{
		Tapjoy.OnConnectSuccess -= HandleConnectSuccess;
		TJPlacement.OnContentShow -= HandleContentShow;
		TJPlacement.OnContentDismiss -= HandleContentDismiss;
		Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
		Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;
		TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
		TJPlacement.OnContentReady -= HandlePlacementContentReady;
	}

	void HandleConnectSuccess() {
		// Start retrieving current currency balance. 

		// This is a non-blocking call. To get the updated value subscribe to "OnGetCurrencyBalanceResponse" notification
		Tapjoy.GetCurrencyBalance ();

		// If using a placment, please use Placements to show Offerwall. Calling Tapjoy.showOfferwall directly will show the default offerwall
		RequestPlacement ();
	}

	void RequestPlacement() {
		// The ContentReady function is the also a good spot to hook into for in-game UI showing
		// that Offerwall content is available for the user.
		placement = TJPlacement.CreatePlacement ("OfferWall");
		// Now request content.
		placement.RequestContent ();
	}

	// The content is currently available.
	void HandleContentShow(TJPlacement placement)
	{
		// バナー広告を隠す
		FindObjectOfType<AdManager>().HideBanner();
	}

	// The user has exited the Offer Wall
	void HandleContentDismiss (TJPlacement placement) {
		// Query the currency balance of the Tapjoy Virtual Currency. 
		// This will the current balance including and currency earned since app start.
		Tapjoy.GetCurrencyBalance ();

		// 次の広告の準備をしておく
		RequestPlacement();

		// バナー広告を表示
		FindObjectOfType<AdManager>().ShowBanner();

		GoogleAnalytics.Send("/TapJoy/Show");
	}
		
	public void HandlePlacementRequestSuccess(TJPlacement placement)
	{
	}

	void HandlePlacementContentReady(TJPlacement placement)
	{
	}

	public void HandlePlacementRequestFailure(TJPlacement placement, string error)
	{
	}

	// Show the Tapjoy Offer Wall
	public void ShowOfferWall()
	{
		bool isDisplayError = false;
		if (!Tapjoy.IsConnected) {
			Tapjoy.Connect ();
			isDisplayError = true;
		} else {
			if (this.placement.IsContentReady ()) {
				placement.ShowContent ();
				isDisplayError = false;
			} else {
				RequestPlacement ();
				isDisplayError = true;
			}
		}
		if (isDisplayError) {
			Dialog.ShowTitleDialog ("読み込みに時間がかかっています。\nしばらく時間をおいてから再度お試しください。");
		}
	}

	// The callback for handling the virtual currency balance response
	void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
	{
		Debug.Log("C#: HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
		this.CheckEarnPointSum (balance);
	}

	// The callback for handling virtual currency earned notifications.
	void HandleEarnedCurrency(string currencyName, int amount)
	{
		Debug.Log("C#: HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);

		// Query the currency balance of the Tapjoy Virtual Currency.
		// Once the balance returned, get the current value from "OnGetCurrencyBalanceResponse" notification
		Tapjoy.GetCurrencyBalance();
	}

	// TapJoyで獲得したポイントをアプリのゲーム内ポイントに変換して付与する
	void CheckEarnPointSum(int currentBalance) {
		int addPt = currentBalance - GetEarnPointSum();
		if (addPt > 0) {
			this.AddPoint (addPt);
			this.SetEarnPointSum (currentBalance);
		}
	}

	void AddPoint(int addPt) {
		GameMoney.Add (addPt);

		AudioManager.Instance.PlaySe("point", 1f, 1f);
		Dialog.ShowNormalDialog("お仕事完了！", addPt + "pt\n手に入れました！");

		FindObjectOfType<ShopManager>().UpdatePointText();

		GoogleAnalytics.Send("/TapJoy/Earn/" + addPt);
	}

	int GetEarnPointSum() {
		return PlayerPrefs.GetInt(TAP_JOY_EARN_POINT_SUM_SAVE_KEY, 0);
	}

	void SetEarnPointSum(int setNum) {
		PlayerPrefs.SetInt (TAP_JOY_EARN_POINT_SUM_SAVE_KEY, setNum);
		PlayerPrefs.Save ();
	}
}

/*
 * Builds and runs the shop menu. Each time the panel is shown, or a purchase or video reward
 * finishes, UpdateMenuPanel clears the item list and rebuilds it. Optional special rows come
 * first: a rewarded-video row when an ad is ready, and an offer-wall row when the ad manager
 * reports that wall type. One row per ShopMaster entry follows. Purchase and first-video flags
 * live in PlayerPrefs. A purchase spends GameMoney, saves the flag, unlocks the feature through
 * the manager that matches the item's type, and rebuilds the list so the row shows as bought.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユーザーがショップで所有するアイテム
/// </summary>
public class UserShopData
{
	public ShopMaster master;
	public int haveNum = 0; // 所有数
	public bool isNew = false; // 新規かどうか
}

/// <summary>
/// ショップマネージャ
/// </summary>
public class ShopManager : MonoBehaviour {	
	public ScrollMenuPanel shopMenuPanel;
	public GameObject itemMenuSpButtonPrefab;
    public GameObject itemMenuSpButtonPrefab2;
    public GameObject videoRewardResultDialogPrefab;

	const string SHOP_PURCHASE_STATE_SAVE_KEY = "SHOP_PURCHASE_STATE_SAVE_KEY";
	const string FIRST_VIDEO_DONE_SAVE_KEY = "FIRST_VIDEO_DONE_SAVE_KEY";
	public bool isTapJoySet = false;

	AdManager adManager;

	void Start()
	{
		// Cached once here; UpdateMenuPanel and OnVideoAdButtonClick use it, so Start must run
		// before the panel is first shown.
		adManager = FindObjectOfType<AdManager> ();
	}

	/// <summary>
	/// メニューパネル表示
	/// </summary>
	public void ShowMenuPanel()
	{
		shopMenuPanel.Show ();
		UpdateMenuPanel ();
	}

	/// <summary>
	/// メニューパネル更新
	/// </summary>
	private void UpdateMenuPanel()
	{
		// The close callback is set only on the first update, so rebuilding the list keeps it in
		// place; closing the shop asks AdManager for an interstitial.
		if (!shopMenuPanel.isInitialized) {
			shopMenuPanel.isInitialized = true;
			// OnCloseCallback
			shopMenuPanel.OnCloseCallback = () => {
        		FindObjectOfType<AdManager>().ShowInst(2,0.2f);
			};
		}

		// ヘッダーテキスト
		shopMenuPanel.titleText.text = "ショップ";
        UpdatePointText();
		shopMenuPanel.headerIconImage.sprite = Resources.Load<Sprite>("Sprite/icon/shop");

		// メニューアイテム管理データ消去
		shopMenuPanel.DeleteAllMenuItemObjs();

        //広告のやつ
		var isItemOneCreated = false;
		// Special rows are created before CreateMenuItems, so they take list indexes 0 and 1 ahead
		// of the shop items, and SetButtonTween gives them the pulse.
		if (adManager.IsVideoAdReady ()) {
			shopMenuPanel.CreateOtherMenuItems (itemMenuSpButtonPrefab);
			shopMenuPanel.SetButtonTween (0);
			isItemOneCreated = true;
		}
		isTapJoySet = FindObjectOfType<AdManager>().GetWallType() == "tapjoy";
		if (isTapJoySet) {
			shopMenuPanel.CreateOtherMenuItems (itemMenuSpButtonPrefab2);
			// The offer-wall row sits at index 1 when the video row exists, and at 0 otherwise;
			// the branch below uses the same rule.
			shopMenuPanel.SetButtonTween (isItemOneCreated ? 1 : 0);
		}

		var shopMasterlist = ShopMasterManager.Instance.GetAll();
		// メニューアイテムを生成
		shopMenuPanel.CreateMenuItems(shopMasterlist.Count);
		// 生成したメニューアイテムに情報をセット
		var createdMenuItemIndex = 0;
		List<GameObject> itemObjs = shopMenuPanel.GetMenuItemObjList ();
		// createdMenuItemIndex advances only on shop rows, so row i maps to shop entry i minus the
		// number of special rows. Example: with both special rows present, rows 2, 3 and 4 get
		// entries 0, 1 and 2.
		for (var i = 0; i < itemObjs.Count; i++) {
			var itemContainer = itemObjs [i].GetComponent<ScrollItemContainer> ();
			// 広告リワードの場合
			if (i == 0 && isItemOneCreated) {
				itemContainer.mainText.text = "<size=25>★動画を見てポイントゲット！</size>\n15〜1000pt獲得";
				itemContainer.subText.text = "再生";
				itemContainer.newImageObj.SetActive (false);
				itemContainer.rarityText.gameObject.SetActive (false);
				itemContainer.mainButtonClickCallback = OnVideoAdButtonClick;
			} else if (isTapJoySet && ((isItemOneCreated && i == 1) || (!isItemOneCreated && i == 0))) {
				itemContainer.mainText.text = "<size=25>★お仕事をこなして</size>\nポイント大量ゲット！";
				itemContainer.subText.text = "見てみる";
				itemContainer.newImageObj.SetActive (false);
				itemContainer.rarityText.gameObject.SetActive (false);
				itemContainer.mainButtonClickCallback = OnTapJoyButtonClick;
			} else{
				itemContainer.mainText.text = "<size=25>" + shopMasterlist [createdMenuItemIndex].categoryTitle + "</size>\n" + shopMasterlist [createdMenuItemIndex].name;
				// A bought item shows a label and a disabled button, so its click handler can't
				// fire; an unbought item shows its price in points.
				if (GetShopPurchaseState(shopMasterlist[createdMenuItemIndex].shopId)) { // 購入済みならタップ不可
					itemContainer.subText.text = "購入済み";
					itemContainer.button.interactable = false;
				} else {
					itemContainer.subText.text = shopMasterlist [createdMenuItemIndex].price.ToString () + "pt";
				}
				itemContainer.newImageObj.SetActive (false);
				itemContainer.rarityText.gameObject.SetActive (false);
				// The shop id is what mainButtonClickCallback passes on click; the handlers for
				// the special rows ignore their argument.
				itemContainer.id = shopMasterlist [createdMenuItemIndex].shopId;
				itemContainer.mainButtonClickCallback = OnMenuPanelItemClick;
				createdMenuItemIndex++;
			}
		}
	}

	private void OnVideoAdButtonClick(int dummyId)
	{
		GoogleAnalytics.Send ("/Shop/PointVideoAdClick");
		// Readiness is checked again at click time because the list may have been built while an
		// ad was ready. On failure the list is rebuilt, which drops the video row if no ad is
		// ready by then.
		if (adManager.IsVideoAdReady ()) {
			adManager.ShowVideoAd ((bool result) => {
				if(result)
				{
					VideoRewardPointMaster rewardResult;
					// The first successful video gives the forced first result and sets a flag, so
					// later videos draw from the random table. A false result from the ad gives
					// nothing and leaves the list as it is.
					if(!IsDoneFirstVideo()) {
						// 初回動画は500ptは確定でもらえる
						rewardResult = VideoRewardPointMasterManager.Instance.GetForceFirstResult();
						SetFirstVideoDone();
					} else {
						// それ以外はランダムにもらえる
						rewardResult = VideoRewardPointMasterManager.Instance.GetRandomResult();
					}
					GameMoney.Add(rewardResult.pt);
					// ポイントをもらえた！ダイアログを出す
					GameObject dialogObj = Instantiate(videoRewardResultDialogPrefab);
					VideoRewardResultDialog dialog = dialogObj.GetComponent<VideoRewardResultDialog>();
					dialog.Show(rewardResult, () =>
					{
						// The list is rebuilt only after the player closes the result dialog,
						// which refreshes both the points text and the video row.
						UpdateMenuPanel();
					});
				}
			});
		} else {
			Dialog.ShowNormalDialog ("動画の取得に失敗しました", "時間をおいて再度お試しください", null);
			UpdateMenuPanel ();
		}
	}

	private void OnTapJoyButtonClick(int dummyId)
	{
		FindObjectOfType<TapJoyManager>().ShowOfferWall();
	}

	private void OnMenuPanelItemClick(int shopId)
	{
		var shopMaster = ShopMasterManager.Instance.Get (shopId);
		// The balance check here only chooses which dialog to show. The purchase itself goes ahead
		// only when the player confirms and GameMoney.Use returns true.
		if (GameMoney.Get () < shopMaster.price) {
			Dialog.ShowTitleDialog ("ポイントが足りません", null);
		} else {
			string title = shopMaster.price.ToString () + "ptで\n【" + shopMaster.categoryTitle + "・" + shopMaster.name + "】\nを購入しますか？";
			Dialog.ShowSelectDialog (title, (bool result)=>{
				// ゲームマネーを消費
				if(result && GameMoney.Use(shopMaster.price)) {
					// 購入状態を保存
					SetShopPurchaseState(shopMaster.shopId, true);
					// 購入完了ダイアロ
					string dialogTitle = "【" + shopMaster.categoryTitle + "・" + shopMaster.name + "】を\n購入しました！";
					string dialogBody = string.Empty;
					// タイプにより場合分けして適応させる
					switch(shopMaster.type)
					{
						case "bgm":
							FindObjectOfType<BgmManager>().SetBgmIdAvailable (shopMaster.typeId);
							dialogBody = "新しいBGMは\nメニューから選択できます。";
							break;
						case "walk":
							FindObjectOfType<WalkManager>().SetWalkIdAvailable (shopMaster.typeId);
							dialogBody = "さんぽに行くときに\n新しい場所を選択できます。";
							break;
						case "trick":
							FindObjectOfType<TrickManager>().SetTrickIdAvailable (shopMaster.typeId);
							dialogBody = "体をタップすると\n芸をしてくれます。";
							break;
                        case "itemPer":
                            FindObjectOfType<ItemManager>().AddItemFindPer(shopMaster.typeId);
                            dialogBody = "おとしもの発見確率が\n" + shopMaster.typeId.ToString() + "%アップしました！";
                            break;
                        case "menu_name":
                            FindObjectOfType<ButtonManager>().SetAvailableMenu(shopMaster.type);
                            dialogBody = "名前変更は\nメニューから選択できます。";
                            break;
                        case "menu_watch":
                            FindObjectOfType<ButtonManager>().SetAvailableMenu(shopMaster.type);
							dialogBody = "鑑賞モードは\nメニューから選択できます。";
							break;
					}
					AudioManager.Instance.PlaySe ("buy", 1f, 1f);
					Dialog.ShowNormalDialog (dialogTitle, dialogBody, null);
					GoogleAnalytics.Send ("/Shop/Purchase/" + shopMaster.shopId.ToString());
					UpdateMenuPanel();
				}
			});
		}
	}

	public void UpdatePointText()
	{
        shopMenuPanel.subText.text = GameMoney.Get().ToString() + "pt";
	}

	public bool GetShopPurchaseState(int shopId)
	{
		return PlayerPrefs.GetInt (GetShopPurchaseStateSaveKey (shopId), 0) == 1;
	}

	public void SetShopPurchaseState(int shopId, bool flag)
	{
		int val = flag ? 1 : 0;
		PlayerPrefs.SetInt (GetShopPurchaseStateSaveKey (shopId), val);
		PlayerPrefs.Save ();
	}

	private string GetShopPurchaseStateSaveKey(int shopId)
	{
		// Keys are made per shop id, for example shop id 3 gives SHOP_PURCHASE_STATE_SAVE_KEY_3.
		return SHOP_PURCHASE_STATE_SAVE_KEY + "_" + shopId;
	}

	private bool IsDoneFirstVideo()
	{
		return PlayerPrefs.GetInt (FIRST_VIDEO_DONE_SAVE_KEY, 0) == 1;
	}

	private void SetFirstVideoDone()
	{
		PlayerPrefs.SetInt (FIRST_VIDEO_DONE_SAVE_KEY, 1);
		PlayerPrefs.Save ();
	}
}

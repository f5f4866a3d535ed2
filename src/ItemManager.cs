/*
 * Builds the collection screens for items found on walks, and keeps each item's owned count and
 * unread flag in PlayerPrefs. ShowItemMenuPanel fills a list with one row per walk master. Tapping
 * an unlocked row opens the detail panel, which lists every item of that walk, and closing the
 * detail panel rebuilds the list so its counts and badges refresh. AddItemHaveNum records a pickup
 * and marks the item unread on the first one; opening that item's dialog clears the flag. The item
 * button badge shows whether any item is still unread, and a separate clamped percentage holds the
 * find chance.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemManager : MonoBehaviour
{
    public ScrollMenuPanel itemMenuPanel;
    public ScrollMenuPanel itemDetailMenuPanel;

    public GameObject itemButtonNewImageObj;

    /// <summary>
    /// Found once in Awake; the list panel asks it whether a walk id is unlocked.
    /// </summary>
    private WalkManager walkManager;

    /// <summary>
    /// Prefixes for per-item keys; GetItemHaveNumSaveKey and GetItemNewStateSaveKey append an
    /// underscore and the item id.
    /// </summary>
    private const string itemHaveNumSaveKey = "itemHaveNum";
    private const string itemNewStateSaveKey = "itemNewState";

    private const string ITEM_FIND_PER_SAVE_KEY = "ITEM_FIND_PER_SAVE_KEY";
    /// <summary>
    /// Returned by GetItemFindPer while nothing is stored under ITEM_FIND_PER_SAVE_KEY.
    /// </summary>
    private const int DEFAULT_ITEM_FIND_PER = 30;

    void Awake()
    {
        walkManager = FindObjectOfType<WalkManager>();
    }

    void Start()
    {
        // Sets the badge from the saved unread flags as soon as the scene starts, before any panel
        // is opened.
        UpdateItemButtonNewState();
    }

    /// <summary>
    /// おさんぽアイテムメニューパネルの表示
    /// </summary>
    public void ShowItemMenuPanel()
    {
        itemMenuPanel.Show();
        UpdateItemMenuPanel();

        TutorialManager.Show("collection");
    }

    /// <summary>
    /// おさんぽアイテムメニュー生成
    /// </summary>
    private void UpdateItemMenuPanel()
    {
        // The panel object is reused, so the close callback is attached only on the first build;
        // later calls just refresh the header and rows.
        if (!itemMenuPanel.isInitialized)
        {
            itemMenuPanel.isInitialized = true;

            //パネル内容の作成
            itemMenuPanel.OnCloseCallback = () =>
            {
                // Closing the list requests an interstitial ad through AdManager.
                FindObjectOfType<AdManager>().ShowInst(AdId.ADMOB_NEND_INTERSTITIAL_480x320, 0.2f);
            };
        }

        //ヘッダーUIの設定
        itemMenuPanel.titleText.text = "おとし物";
        // Share of all item masters owned at least once, with one decimal; for example, owning 3
        // of 8 items gives 37.5%.
        itemMenuPanel.subText.text = GetItemCompPercent().ToString("F1") + "%";
        itemMenuPanel.headerIconImage.sprite = Resources.Load<Sprite>("Sprite/icon/collection");

        //メニューのクリア
        itemMenuPanel.DeleteAllMenuItemObjs();

        //おとし物を拾えるマスターデータを取得
        List<WalkMaster> walkMasterList = WalkMasterManager.Instance.GetAll();
        //メニューの生成
        itemMenuPanel.CreateMenuItems(walkMasterList.Count);
        //データ設定
        int index = 0;
        // index walks walkMasterList in step with the row objects, so this relies on
        // GetMenuItemObjList returning exactly one row per master, in creation order.
        foreach (GameObject menuObj in itemMenuPanel.GetMenuItemObjList())
        {
            //メニュー情報を取得
            ScrollItemContainer scrollItemContainer = menuObj.GetComponent<ScrollItemContainer>();

            //表示できる状態なら
            if (walkMasterList[index].isDefaultOpen || walkManager.IsAvailableWalkId(walkMasterList[index].walkId))
            {
                //メニュー情報の設定
                scrollItemContainer.mainText.text = walkMasterList[index].name;
                scrollItemContainer.subText.text = GetWalkIdItemCompText(walkMasterList[index].walkId);
                scrollItemContainer.newImageObj.SetActive(IsExistNewItemFromWalkId(walkMasterList[index].walkId));
                scrollItemContainer.rarityText.gameObject.SetActive(false);
                scrollItemContainer.id = walkMasterList[index].walkId;
                // Only unlocked rows get an id and a click callback, and the id handed back on tap
                // is the walk id.
                scrollItemContainer.mainButtonClickCallback = OnItemMenuWalkPlaceButtonClick;
            }
            //未発見
            else
            {
                //メニュー情報の設定
                scrollItemContainer.mainText.text = "？？？？？";
                scrollItemContainer.subText.text = string.Empty;
                scrollItemContainer.newImageObj.SetActive(false);
                scrollItemContainer.rarityText.gameObject.SetActive(false);
                // A locked walk stays as a disabled placeholder row, so the list length still
                // equals the master count.
                scrollItemContainer.button.interactable = false;
            }

            index++;
        }
    }

    /// <summary>
    /// おさんぽアイテムメニューコールバック
    /// </summary>
    private void OnItemMenuWalkPlaceButtonClick(int walkId)
    {
        ShowItemDetailMenuPanel(walkId);
    }

    /// <summary>
    /// おさんぽアイテム詳細メニューパネルの表示
    /// </summary>
    private void ShowItemDetailMenuPanel(int walkId)
    {
        itemDetailMenuPanel.Show();
        // Shown before it is filled, like the list panel; the header and rows are rebuilt on each
        // call, so one panel serves every walk.
        UpdateItemDetailMenuPanel(walkId);
    }

    /// <summary>
    /// おさんぽアイテム詳細メニュー生成
    /// </summary>
    private void UpdateItemDetailMenuPanel(int walkId)
    {
        if (!itemDetailMenuPanel.isInitialized)
        {
            itemDetailMenuPanel.isInitialized = true;

            //パネル内容の作成
            itemDetailMenuPanel.OnCloseCallback = () =>
            {
                // Rebuilding the list on close refreshes its counts and per-walk unread badges
                // after items were viewed.
                UpdateItemMenuPanel();
            };
        }

        //ヘッダーUIの設定
        WalkMaster walkMaster = WalkMasterManager.Instance.Get(walkId);
        itemDetailMenuPanel.titleText.text = walkMaster.name;
        // Header shows owned/total for this walk, for example "2/5".
        itemDetailMenuPanel.subText.text = GetWalkIdItemCompText(walkId);
        itemDetailMenuPanel.headerIconImage.sprite = Resources.Load<Sprite>("Sprite/icon/collection");

        //メニューのクリア
        itemDetailMenuPanel.DeleteAllMenuItemObjs();

        //発見しているアイテムのユーザデータを取得
        List<UserItemData> userItemList = GetUserItemDataList(walkId);
        //発見しているアイテムのユーザデータからメニューの生成
        itemDetailMenuPanel.CreateMenuItems(userItemList.Count);
        //データ設定
        int index = 0;
        // userItemList also holds unowned items, so every item of the walk gets a row and unowned
        // ones show as placeholders.
        foreach (GameObject menuObj in itemDetailMenuPanel.GetMenuItemObjList())
        {
            //メニュー情報を取得
            ScrollItemContainer scrollItemContainer = menuObj.GetComponent<ScrollItemContainer>();

            //ユーザアイテムデータに格納されているアイテムを所持しているとき
            if (userItemList[index].haveNum > 0)
            {
                //メニュー情報の設定
                scrollItemContainer.mainText.text = userItemList[index].master.name;
                scrollItemContainer.subText.text = "x " + userItemList[index].haveNum;
                scrollItemContainer.newImageObj.SetActive(userItemList[index].isNew);
                scrollItemContainer.SetRarity(userItemList[index].master.rarity);
            }
            //未所持
            else
            {
                //メニュー情報の設定
                scrollItemContainer.mainText.text = "？？？？？";
                scrollItemContainer.subText.text = string.Empty;
                scrollItemContainer.rarityText.gameObject.SetActive(false);
                scrollItemContainer.newImageObj.SetActive(false);
                // Unowned rows are disabled, so they cannot open the description dialog even
                // though they still receive an id and callback below.
                scrollItemContainer.button.interactable = false;
            }

            //メニュー情報の設定
            scrollItemContainer.id = userItemList[index].master.itemId;
            // The id handed back on tap is the item id, not the walk id as in the list panel.
            scrollItemContainer.mainButtonClickCallback = OnItemDetailMenuWalkItemButtonClick;

            index++;
        }
    }

    /// <summary>
    /// おさんぽアイテム詳細メニューパネル アイテムボタンコールバック
    /// </summary>
    private void OnItemDetailMenuWalkItemButtonClick(int itemId)
    {
        ItemMaster itemMaster = ItemMasterManager.Instance.Get(itemId);

        Dialog.ShowNormalDialog(itemMaster.name, "（" + itemMaster.description + "）");

        // Viewing the description clears this item's unread flag, then recomputes the global
        // badge, which stays on if any other item is still unread.
        SetItemNewState(itemId, false);
        UpdateItemButtonNewState();
    }

    /// <summary>
    /// おさんぽアイテムボタンの未読状態の更新
    /// </summary>
    public void UpdateItemButtonNewState()
    {
        itemButtonNewImageObj.SetActive(IsExistNewItem());
    }

    /// <summary>
    /// おさんぽアイテム達成率の取得
    /// </summary>
    public float GetItemCompPercent()
    {
        int haveNum = 0;
        foreach (ItemMaster itemMaster in ItemMasterManager.Instance.GetAll())
        {
            if (GetItemHaveNum(itemMaster.itemId) > 0)
            {
                haveNum++;
            }
        }

        // GetAll is read again for the denominator. The count is cast to float first, so 3 owned
        // of 8 gives 0.375 rather than 0, which then scales to 37.5.
        return (float)haveNum / ItemMasterManager.Instance.GetAll().Count * 100f;
    }

    /// <summary>
    /// おさんぽアイテム数の取得
    /// </summary>
    public int GetItemHaveNum(int itemId)
    {
        // A missing key reads as 0, so an item that was never found counts as unowned.
        return PlayerPrefs.GetInt(GetItemHaveNumSaveKey(itemId), 0);
    }

    /// <summary>
    /// おさんぽアイテム数を増やす
    /// </summary>
    public void AddItemHaveNum(int itemId)
    {
        // Read, increment and write back; the save is flushed right away.
        int currentNum = GetItemHaveNum(itemId) + 1;
        PlayerPrefs.SetInt(GetItemHaveNumSaveKey(itemId) , currentNum);
        PlayerPrefs.Save();

        GoogleAnalytics.Send("/ItemGet/" + itemId);

        // Only the first pickup of an item, going from 0 to 1, marks it unread and reports the new
        // completion rate; later pickups only raise the count and send the ItemGet event.
        if (currentNum == 1)
        {
            SetItemNewState(itemId , true);
            UpdateItemButtonNewState();

            GoogleAnalytics.Send("/ItemCompPer/" + GetItemCompPercent().ToString("F1"));
        }
        
    }

    /// <summary>
    /// おさんぽアイテム数の保存キーの取得
    /// </summary>
    private string GetItemHaveNumSaveKey(int itemId)
    {
        // For example, itemId 5 gives "itemHaveNum_5".
        return itemHaveNumSaveKey + "_" + itemId;
    }

    /// <summary>
    /// ユーザアイテムデータのリストを取得
    /// </summary>
    private List<UserItemData> GetUserItemDataList(int walkId)
    {
        // One entry per item master of the walk, in the order GetItemListFromWalkId returns them,
        // each carrying the saved count and unread flag.
        List<UserItemData> dataList = new List<UserItemData>();
        foreach (ItemMaster itemMaster in ItemMasterManager.Instance.GetItemListFromWalkId(walkId))
        {
            UserItemData userItemData = new UserItemData();
            userItemData.master = itemMaster;
            userItemData.haveNum = GetItemHaveNum(itemMaster.itemId);
            userItemData.isNew = GetItemNewState(itemMaster.itemId);
            dataList.Add(userItemData);
        }

        return dataList;
    }

    /// <summary>
    /// WalkIdのアイテム獲得率の取得
    /// </summary>
    private string GetWalkIdItemCompText(int walkId)
    {
        int haveNum = 0;
        int maxNum = 0;
        foreach (ItemMaster itemMaster in ItemMasterManager.Instance.GetItemListFromWalkId(walkId))
        {
            maxNum++;
            if (GetItemHaveNum(itemMaster.itemId) > 0)
            {
                haveNum++;
            }
        }

        // Counts owned items against all items of the walk.
        return haveNum + "/" + maxNum;
    }

    /// <summary>
    /// Same owned count as GetWalkIdItemCompText, returned as a number without the total.
    /// </summary>
    public int GetWalkIdItemCompNum(int walkId)
    {
        int haveNum = 0;
        foreach (ItemMaster itemMaster in ItemMasterManager.Instance.GetItemListFromWalkId(walkId))
        {
            if (GetItemHaveNum(itemMaster.itemId) > 0)
            {
                haveNum++;
            }
        }

        return haveNum;
    }

    /// <summary>
    /// アイテムの未読状態を取得
    /// </summary>
    public bool GetItemNewState(int itemId)
    {
        // Stored as 1 for unread and 0 otherwise; a missing key reads as already read.
        return PlayerPrefs.GetInt(GetItemNewStateSaveKey(itemId), 0) == 1;
    }
    /// <summary>
    /// アイテムの未読状態を登録
    /// </summary>
    public void SetItemNewState(int itemId , bool flag)
    {
        int num = flag ? 1 : 0;
        PlayerPrefs.SetInt(GetItemNewStateSaveKey(itemId), num);
        PlayerPrefs.Save();
    }

    private bool IsExistNewItem()
    {
        foreach (ItemMaster itemMaster in ItemMasterManager.Instance.GetAll())
        {
            // Stops at the first unread item found.
            if (GetItemNewState(itemMaster.itemId)) return true;
        }
        return false;
    }
    private bool IsExistNewItemFromWalkId(int walkId)
    {
        // Same check as IsExistNewItem, limited to the items of one walk; it drives the per-row
        // badge in the list panel.
        foreach (ItemMaster itemMaster in ItemMasterManager.Instance.GetItemListFromWalkId(walkId))
        {
            if (GetItemNewState(itemMaster.itemId)) return true;
        }
        return false;
    }

    private string GetItemNewStateSaveKey(int itemId)
    {
        // e.g. itemId 12 gives "itemNewState_12".
        return itemNewStateSaveKey + "_" + itemId;
    }

    /// <summary>
    /// おとし物が発見される確率を取得
    /// </summary>
    public int GetItemFindPer()
    {
        return PlayerPrefs.GetInt(ITEM_FIND_PER_SAVE_KEY, DEFAULT_ITEM_FIND_PER);
    }

    /// <summary>
    /// おとし物が発見される確率を加算する
    /// </summary>
    public void AddItemFindPer(int addNum)
    {
        int current = GetItemFindPer() + addNum;
        // Keeps the stored chance between 0 and 100; for example, 95 plus 10 stores 100, and a
        // negative addNum can lower it down to 0.
        current = Mathf.Clamp (current, 0, 100);
        PlayerPrefs.SetInt(ITEM_FIND_PER_SAVE_KEY, current);
        PlayerPrefs.Save();
    }
}

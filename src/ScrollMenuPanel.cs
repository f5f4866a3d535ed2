/*
 * Extends MenuPanel with a scrolling grid of item objects. Awake applies the scroll switch and
 * sizes the grid cells from the default prefab. The Create methods instantiate items under
 * contentNodeObj and record them in menuItemObjList, and the destroy methods remove them either
 * from the front or all at once. The list keeps creation order, so indexes passed to
 * SetButtonTween, or read by callers through GetMenuItemObjList, follow the order in which items
 * were made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スクロールメニューパネル
/// </summary>
public class ScrollMenuPanel : MenuPanel
{
    public GameObject scrollBarObj; // スクロールビューオブジェクト
    public GameObject scrollItemContainerPrefab; // スクロールアイテムコンテナ
    public ScrollRect scrollRect; // スクロールレクト
    public GridLayoutGroup gridLayoutGroup; // グリッドレイアウトグループ
    public bool isCanScroll = true; // スクロール可能か

    private List<GameObject> menuItemObjList = new List<GameObject>();

    /// <summary>
    /// Hides the base Awake with new and calls it first, so MenuPanel setup runs before the scroll
    /// settings. When isCanScroll is false, both the scroll bar and vertical scrolling are turned
    /// off.
    /// </summary>
    new void Awake()
    {
        base.Awake();
        scrollBarObj.SetActive(isCanScroll);
        scrollRect.vertical = isCanScroll;
        if(scrollItemContainerPrefab != null)
        {
            // Grid cells take the default prefab's RectTransform size, so every item in
            // gridLayoutGroup gets that size, including items made from another prefab.
            gridLayoutGroup.cellSize = scrollItemContainerPrefab.GetComponent<RectTransform>().sizeDelta;
        }
    }

    /// <summary>
    /// メニューアイテムを生成
    /// </summary>
    /// <param name="createNum">Create number.</param>
    public void CreateMenuItems(int createNum)
    {
        for(var i = 0; i < createNum; i++)
        {
            GameObject itemObj = Instantiate(scrollItemContainerPrefab);
            // Passing false for worldPositionStays keeps the prefab's local layout values rather
            // than converting its world position into the content node's space.
            itemObj.transform.SetParent(contentNodeObj.transform, false);
            menuItemObjList.Add(itemObj);
        }
    }

    /// <summary>
    /// メニューアイテムを別プレハブで作成
    /// </summary>
    /// <param name="prefab">Prefab.</param>
    /// <param name="createNum">Create number.</param>
    public void CreateOtherMenuItems(GameObject prefab, int createNum = 1)
    {
        for (var i = 0; i < createNum; i++)
        {
            GameObject itemObj = Instantiate(prefab);
            itemObj.transform.SetParent(contentNodeObj.transform, false);
            menuItemObjList.Add(itemObj);
        }
    }

    /// <summary>
    /// メニューアイテムを削除
    /// </summary>
    /// <param name="destroyNum">Destroy number.</param>
    public void DestroyMenuItems(int destroyNum)
    {
        // Removes items from the front of the list, oldest first, and stops once the list is
        // empty, so a destroyNum larger than the count, or zero or below, does no harm.
        for(; destroyNum > 0 && menuItemObjList.Count > 0; destroyNum--) 
        {
            Destroy(menuItemObjList[0].gameObject);
            menuItemObjList.RemoveAt(0);
        }
    }

    public List<GameObject> GetMenuItemObjList()
    {
        return menuItemObjList;
    }

    public void DeleteAllMenuItemObjs()
    {
        foreach(var itemObj in menuItemObjList)
        {
            Destroy(itemObj);
		}
		// Destroy only removes the objects at the end of the frame, so the list is cleared here to
		// keep later index lookups from reaching them.
		menuItemObjList.Clear();
    }

	/// <summary>
	/// ボタンを動かす
	/// </summary>
	/// <param name="buttonIndex">Button index.</param>
	public void SetButtonTween(int buttonIndex)
	{
		// An index at or past the item count returns without adding a tween.
		if (buttonIndex >= menuItemObjList.Count) {
			return;
		}
		var tweenObj = menuItemObjList [buttonIndex];
		// Ping-pong scaling between 1.02 and 1 over 0.5 seconds gives the item a steady gentle
		// pulse.
		var tweenScale = tweenObj.AddComponent<uTools.uTweenScale>();
		tweenScale.duration = 0.5f;
		tweenScale.from = new Vector3 (1.02f, 1.02f, 1f);
		tweenScale.to = new Vector3 (1f, 1f, 1f);
		tweenScale.easeType = uTools.EaseType.easeInQuad;
		tweenScale.loopStyle = uTools.LoopStyle.PingPong;
	}
}

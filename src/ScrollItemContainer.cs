using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スクロールアイテムコンテナ
/// </summary>
public class ScrollItemContainer : MonoBehaviour
{
	public Button button; // ボタン

	public Text mainText; // メインテキスト
	public Text subText; // サブテキスト

	public GameObject newImageObj; // NEWアイコン

	public Text rarityText; // レア度テキスト

	[HideInInspector]
	public int id; // id

	public System.Action<int> mainButtonClickCallback; // メインボタンタップ時呼び出し

	/// <summary>
	/// メインボタンタップ時呼び出し
	/// </summary>
	public void OnMainButtonClick()
	{
		if (mainButtonClickCallback != null) {
			mainButtonClickCallback (id);
			newImageObj.SetActive (false);
		}
	}

	/// <summary>
	/// レア度をセット
	/// </summary>
	/// <param name="rarity">Rarity.</param>
	public void SetRarity(int rarity)
	{
		string rarityString = string.Empty;
		for (var i = 0; i < rarity; i++) {
			rarityString += "★";
		}
		rarityText.text = rarityString;
	}
}

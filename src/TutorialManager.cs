/*
 * Shows one-time tutorial sequences. Show looks up the pages for a key, marks the key as seen in
 * PlayerPrefs, and shows the pages in turn, each opened from the previous dialog's close callback.
 * The callback gets true when a sequence was shown, and false when the key was already seen or is
 * unknown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアルダイアログで表示するデータ
/// </summary>
public class TutorialDialogData
{
	public string title;
	public string body;
}

/// <summary>
/// チュートリアルマネージャ
/// </summary>
public class TutorialManager : MonoBehaviour {
    private const string TUTORIAL_FLAG_SAVE_KEY = "TUTORIAL_FLAG_SAVE_KEY";

	public static void Show(string key, System.Action<bool> callback = null){
		// Keys already seen return at once, reporting false.
		if(GetTutorialFlag(key)) {
			// 表示済みならスルー
			if (callback != null) {
				callback (false);
			}
			return;
		}
		var dataList = new List<TutorialDialogData>();
		switch (key) { //チュートリアル一覧の表示
			case "init":
				// ゲーム初回起動時
				dataList.Add(new TutorialDialogData() {
					title = "あなたの柴犬を\n育てましょう",
					body = "お世話はとっても簡単です。\nときどきエサをやり、\nさんぽに行くだけです。\n\n柴犬は毎日少しずつ\n大きくなります。",
				});
				dataList.Add(new TutorialDialogData() {
					title = "さっそくエサを\nあげてみましょう",
					body = "柴犬は少し\nおなかが減っているようです。\n\n満腹になるまで\nエサをあげてみましょう。",
				});
				dataList.Add(new TutorialDialogData() {
					title = "【操作方法】",
					body = "画面下の「エサ」ボタンを\n何度か押してみてください。",
				});
				break;
			case "walk":
				// 初めてごはんが終わったとき
				dataList.Add(new TutorialDialogData() {
					title = "満腹になりましたね！",
					body = "少なくとも４日に一度は\nごはんをあげましょう。\nすくすく成長しますよ。",
				});
				dataList.Add(new TutorialDialogData() {
					title = "次はさんぽに行きましょう",
					body = "柴犬は少し\nストレスが溜まっているようです。\n\nさんぽに連れて行って\nあげましょう。",
				});
				dataList.Add(new TutorialDialogData() {
					title = "【操作方法】",
					body = "画面下の「さんぽ」ボタンを\n押してみてください。",
				});
				break;
			case "shop":
				// 初めてさんぽが終わったとき
				dataList.Add(new TutorialDialogData() {
					title = "ストレスがなくなりましたね！",
					body = "少なくとも一週間に一度は\nさんぽに行ってあげましょう。\n\nお世話をしないと柴犬が\n痩せてしまいますよ。",
				});
				dataList.Add(new TutorialDialogData() {
					title = "最後にショップに\n行ってみましょう",
					body = "さんぽ中に入手したポイントを\n使ってお買い物ができます。\n\nショップに行ってみましょう。",
				});
				dataList.Add(new TutorialDialogData() {
					title = "【操作方法】",
					body = "画面下の「ショップ」ボタンを\n押してみてください。",
				});
				break;
			case "collection":
				// おとしもの図鑑をはじめてひらいたとき
				dataList.Add(new TutorialDialogData() {
					title = "これはおとし物です",
					body = "さんぽ中に見つけた\nおとし物を見られます。\n\nたくさん集めると\nいいことがあるかも？",
				});
				break;
			default:
				// Unknown keys report false and set no flag, so a key added to the switch later is
				// still shown once.
				if (callback != null) {
					callback (false);
				}
				return;
		}
		// 表示済みフラグを立てる
		SetTutorialFlag(key, true);
		ShowTutorial (dataList, ()=>{
			if (callback != null) {
				callback (true);	
			}
		});
	}

	/// <summary>
	/// チュートリアル表示
	/// </summary>
	/// <param name="dataList">Tutorial data list.</param>
	private static void ShowTutorial(List<TutorialDialogData> dataList, System.Action callback)
	{
		// The list is consumed from the front, one page per call. The next page opens from the
		// previous dialog's callback whatever its result, and the caller's callback runs after the
		// last page.
		if (dataList.Count < 1) {
			// 終わり
			callback ();
			return;
		}
		TutorialDialogData targetDialogData = dataList [0];
		dataList.RemoveAt (0);
		Dialog.ShowNormalDialog (targetDialogData.title, targetDialogData.body, (bool result) => {
			ShowTutorial (dataList, callback);
		});
	}

	/// <summary>
	/// 保存してあるチュートリアルフラグを取得
	/// </summary>
	/// <returns>the tutorial flag.</returns>
	/// <param name="key">Keys.</param>
	private static bool GetTutorialFlag (string key)
	{
		return PlayerPrefs.GetInt (GetTutorialFlagSaveKey(key), 0) == 1;
	}

	/// <summary>
	/// 保存してあるチュートリアルフラグを保存
	/// </summary>
	/// <param name="key">Key.</param>
	/// <param name="value">If set to <c>true</c> value.</param>
	private static void SetTutorialFlag (string key, bool value = true)
	{
		int val = value ? 1 : 0;
		PlayerPrefs.SetInt (GetTutorialFlagSaveKey(key), val);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// 保存キーをget
	/// </summary>
	/// <returns>The tutorial flag save key.</returns>
	/// <param name="key">Key.</param>
	private static string GetTutorialFlagSaveKey (string key)
	{
		// Example: the key walk is stored as TUTORIAL_FLAG_SAVE_KEY_walk.
		return TUTORIAL_FLAG_SAVE_KEY + "_" + key;
	}
}

/*
 * Holds compile-time settings: app identity, ad network ids, reward and timing numbers, server
 * endpoints and fixed dialog labels.
 */
using UnityEngine;

public class Define : MonoBehaviour
{

	/// <summary>
	/// Because this is const, its value is baked in wherever it is read at compile time and cannot
	/// change at run time.
	/// </summary>
	public const bool DEBUG_MODE = false;


	public const string BUNDLE_VERSION = "2.6";
	public const string APP_ID = "shibainu";
	public const string IOS_STORE_ID = "1116467838";
	public const string DEFAULT_PLAYER_NAME = "柴犬";
	public const string APP_TITLE = "柴犬育成";
	public const string CURRENCY = "pt";

    public const string UNITYADS_ID = "YOUR_UNITYADS_ID";
	public const string IMOBILE_PARTNER_ID = "YOUR_IMOBILE_PARTNER_ID";
	public const string IMOBILE_MEDIA_ID = "YOUR_IMOBILE_MEDIA_ID";
	public const string IMOBILE_DIALOG_SPOT_ID = "YOUR_IMOBILE_DIALOG_SPOT_ID";
	public const string MAIO_ID = "YOUR_MAIO_ID";

	public const int ITEM_NEW_FIND_REWARD = 100;
	public const int ITEM_NORMAL_FIND_REWARD = 30;
	public const int WALK_NORMAL_END_REWARD = 10;
	public const int WALK_INTERVAL_HOUR = 12;
	public const string OS_NAME = "android";


	public const string SERVER_NOTICE_ROOT_URL = "http://myappnotice.dorsatix.example/";
	/// <summary>
	/// The server URLs below repeat this query string and the values of APP_ID, OS_NAME and
	/// BUNDLE_VERSION as literals, so changing one of those constants does not change the URLs.
	/// </summary>
	public const string DEFAULT_SERVER_PARAM = "?appid=shibainu&osname=android&version=2.6";
	public const string SERVER_NOTICE_URL = "http://myappnotice.dorsatix.example/?appid=shibainu&osname=android&version=2.6";
	public const string SERVER_ADTYPE_URL = "http://myappnotice.dorsatix.example/adType_index?appid=shibainu&osname=android&version=2.6";
	/// <summary>
	/// DataTransferManager appends &amp;code= to this URL and &amp;name= and &amp;user_id= to the
	/// add URL, which is why both already carry a query string.
	/// </summary>
	public const string DATA_TRANSFER_GET_URL = "http://myappnotice.dorsatix.example/dataTransfer_get?appid=shibainu&osname=android&version=2.6";
	public const string DATA_TRANSFER_ADD_URL = "http://myappnotice.dorsatix.example/dataTransfer_add?appid=shibainu&osname=android&version=2.6";
	public const string OTHER_APPS_URL = "http://myappnotice.dorsatix.example/redirect_otherapps?appid=shibainu&osname=android&version=2.6";
	public const string IOS_STORE_URL = "https://itunes.apple.com/jp/app/id1116467838";
	public const string AN_STORE_URL = "https://play.google.com/store/apps/details?id=jp.co.garverel.shibainu";

	/// <summary>
	/// Unlike the settings around it, this is a static field rather than a const, so it can be
	/// reassigned at run time.
	/// </summary>
	public static string POLICY_URL = "http://dorsatix.example/policy.html";

	public const string SHARE_TEXT = "うちの[p1]がここまで大きくなりました。";
	public const string SHARE_URL_TEXT = "[iPhone] https://itunes.apple.com/jp/app/id1116467838\n[Android] https://play.google.com/store/apps/details?id=jp.co.garverel.shibainu";

	public const string REVIEW_DIALOG_TITLE = "遊んでくれてありがとうございます！";
	public const string REVIEW_DIALOG_BODY = "もしこのアプリを気に入ったら、レビューを書いて応援していただけませんか？\n1分で終わります！";
	public const string REVIEW_DIALOG_SELECT_TEXT_1 = "応援する";
	public const string REVIEW_DIALOG_SELECT_TEXT_2 = "断る";
	public const string REVIEW_DIALOG_SELECT_TEXT_3 = "閉じる";

	/// <summary>
	/// These three labels match the strings DataTransferManager passes to DialogManager.SetLabel.
	/// </summary>
	public const string NORMAL_DIALOG_SELECT_TEXT_1 = "OK";
	public const string NORMAL_DIALOG_SELECT_TEXT_2 = "キャンセル";
	public const string NORMAL_DIALOG_SELECT_TEXT_3 = "閉じる";

	public const string NOTICE_DIALOG_SELECT_TEXT_1 = "OK";
	public const string NOTICE_DIALOG_SELECT_TEXT_2 = "キャンセル";


}

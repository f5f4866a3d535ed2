/*
 * Grows or shrinks the player between 1000 and 3000 grams based on the time passed since a saved
 * timestamp, and shows a dialog about the change. SetPlayerScaleAndDispDialog picks the case:
 * empty hunger or full stress causes a loss, and anything else causes growth. UpdatePlayerScale
 * maps the saved size to the transform scale.
 */
using UnityEngine;

public class GrowManager : MonoBehaviour
{
	public GameObject player;
	public UnityEngine.UI.Text sizeText;

	const int DEFAULT_SIZE = 1000;
	const int MAX_SIZE = 3000;
	const float DEFAULT_SCALE = 0.5f;
	const float MAX_SCALE = 1f;

	/*
	 * 参照キャッシュ
	 */
	AppManager appManager;
	StressManager stressManager;
	FoodManager foodManager;

	const string LAST_SIZE_SAVE_DATE_SAVE_KEY = "LAST_SIZE_SAVE_DATE_SAVE_KEY";
	const string SIZE_SAVE_KEY = "SIZE_SAVE_KEY";


	private void Awake() {
		this.appManager = FindObjectOfType<AppManager>();
		this.stressManager = FindObjectOfType<StressManager>();
		this.foodManager = FindObjectOfType<FoodManager>();
	}

	public void SetPlayerScaleAndDispDialog ()
	{
		// Hunger is checked first, so when both conditions hold only the hunger message is shown.
		if (this.foodManager.GetHungryParam () <= 0) {
			int loseSize = this.GetLoseSize (25);
			DispLoseDialog (loseSize, "おなかが減りすぎたようです……。\nこれからはこまめにエサをあげましょう。");
		} else if (this.stressManager.GetStressParam () >= 100) {
			int loseSize = this.GetLoseSize (25);
			DispLoseDialog (loseSize, "ストレスが溜まりすぎたようです……。\nこれからはこまめにさんぽに連れて行ってあげましょう。");
		} else {
			int growSize = this.GetGrowSize ();
			DispGrowDialog (growSize);
		}
	}

	void DispGrowDialog (int growSize)
	{
		if (growSize < 1) {
			return;
		}
		string name = FindObjectOfType<Player> ().GetPlayerName ();
		string title = name + "が成長しました！";
		string body = "見ていなかった間に\n" + growSize + "グラム\n大きくなりました！";
		Dialog.ShowNormalDialog (title, body, null);
	}

	void DispLoseDialog (int loseSize, string dialogText)
	{
		if (loseSize < 1) {
			return;
		}
		string name = FindObjectOfType<Player> ().GetPlayerName ();
		string title = name + "が" + loseSize + "グラム痩せてしまいました……";
		Dialog.ShowNormalDialog (title, dialogText, null);
	}

	public void UpdateSizeText ()
	{
		int playerSize = GetSize ();
		this.sizeText.text = playerSize.ToString () + "グラム";
	}

	public void UpdatePlayerScale ()
	{
		int playerSize = GetSize ();
		float scale = GetScaleFromSize (playerSize);
		float playerX = scale;
		// Negating x mirrors the sprite when isFlip is set without changing its size.
		if (player.GetComponent<Player>().isFlip) {
			playerX *= -1;
		}
		this.player.transform.localScale = new Vector3 (playerX, scale, scale);
	}

	private int GetGrowSize() {
		int currentSize = this.GetSize ();
		if (currentSize >= MAX_SIZE) {
			
			TimeManager.updateLastSaveDate(LAST_SIZE_SAVE_DATE_SAVE_KEY);
			return 0;
		}
		double passedSec = TimeManager.getPassedSecFromLastSaveDate (LAST_SIZE_SAVE_DATE_SAVE_KEY);
		// Growth is 2000 grams per 365 days of elapsed time; for example, 73 days gives
		// (int)(0.2*2000) = 400. The timestamp moves only when at least one gram was gained, so
		// shorter gaps keep adding up.
		int newSize = (int)(passedSec / (365 * 24 * 60 * 60) * 2000);
		if (newSize > 0) {
			int up = currentSize + newSize;
			// Clamping to MAX_SIZE trims the gain, and newSize is recomputed so the dialog reports
			// only the grams actually added.
			up = Mathf.Clamp(up , DEFAULT_SIZE , MAX_SIZE );
			newSize = up - currentSize;
			this.SetSize(up);
			TimeManager.updateLastSaveDate(LAST_SIZE_SAVE_DATE_SAVE_KEY);
		}
		return newSize;
	}

	private int GetLoseSize (int losePer = 25) {
		int currentSize = this.GetSize ();
		if (currentSize <= DEFAULT_SIZE) {
			TimeManager.updateLastSaveDate(LAST_SIZE_SAVE_DATE_SAVE_KEY);
			return 0;
		}
		double passedSec = TimeManager.getPassedSecFromLastSaveDate (LAST_SIZE_SAVE_DATE_SAVE_KEY);
		// No loss happens until 1440 minutes, one day, have passed since the timestamp.
		if (passedSec < 1440 * 60) {
			return 0;
		}
		// The loss is losePer percent of the size above the default; for example, 2000 grams at 25
		// loses 250.
		int newSize = (currentSize - DEFAULT_SIZE) * losePer / 100;
		if (newSize > 0) {
			int down = currentSize - newSize;
			down = Mathf.Clamp(down , DEFAULT_SIZE , MAX_SIZE );
			this.SetSize(down);
			TimeManager.updateLastSaveDate(LAST_SIZE_SAVE_DATE_SAVE_KEY);
		}
		return newSize;
	}

	private float GetScaleFromSize (int size) {
		// Scale rises linearly from 0.5 at 1000 grams to 1.0 at 3000 grams; for example, 2000
		// grams gives 0.5 + 0.5*0.5 = 0.75.
		float addScale = ((float)(size - DEFAULT_SIZE) / 2000);
		return DEFAULT_SCALE + (addScale * DEFAULT_SCALE);
	}

	private int GetSize () {
		return PlayerPrefs.GetInt (SIZE_SAVE_KEY, DEFAULT_SIZE);
	}

	private void SetSize (int size) {
		PlayerPrefs.SetInt (SIZE_SAVE_KEY, size);
		PlayerPrefs.Save ();
	}

	public void Initialize() {
		this.SetSize (DEFAULT_SIZE);
		TimeManager.updateLastSaveDate(LAST_SIZE_SAVE_DATE_SAVE_KEY);
	}

}

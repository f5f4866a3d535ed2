/*
 * Tracks a hunger value from 0 to 100, stored in PlayerPrefs together with the time of its last
 * write. Each read lowers it by the time that has passed, and eating raises it by 10. It also
 * spawns food objects and keeps a list of the live ones, from which each Food removes itself when
 * eaten. The on-screen percentage is refreshed every 60 seconds unless AppManager is in
 * CANT_UPDATE_WAITING or RESET.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class FoodManager : MonoBehaviour {

	public GameObject foodPrefab;
	public Text foodText;

	private float updateIntervalCount;
	private AppManager appManager;
	private Player player;
	private List<GameObject> foodObjList = new List<GameObject>(); 
	private string lastHungryParamUpdateDateSaveKey = "lastHungryParamUpdateDate";
	private string hungryParamSaveKey = "hungryParam";
	private float UPDATE_INTERVAL_SEC = 60f;
	

	// Use this for initialization
	void Start () {
		appManager = FindObjectOfType<AppManager>();
		player = FindObjectOfType<Player>();
	}
	
	// Update is called once per frame
	void Update () {
		updateIntervalCount += Time.deltaTime;
		// While those states block the refresh, the counter keeps growing and is not reset, so the
		// text is refreshed on the first frame after the state changes.
		if (updateIntervalCount > UPDATE_INTERVAL_SEC) {
			if (appManager.state == AppManager.STATE.CANT_UPDATE_WAITING || appManager.state == AppManager.STATE.RESET) {
				return;
			}
			updateIntervalCount = 0;
			_updateFoodText();
		}
	}

	public void updateFoodText() {
		_updateFoodText();
	}
	
	private void _updateFoodText() {
		int hungryParam = _getHungryParam ();
		foodText.text = hungryParam.ToString () + "%";
		if (hungryParam <= 50) {
			foodText.color = Color.red;
		} else {
			foodText.color = Color.black;
		}
	}
	


	public void PostFood () {

		// Food starts above the screen at a random x and falls to a random y with a bouncing ease.
		Vector2 pos = new Vector2(UnityEngine.Random.Range(-2.7f, 2.7f), 6f);
		//生成
		GameObject foodObj = (GameObject)Instantiate (foodPrefab, pos, transform.rotation);
		iTween.MoveTo(foodObj, iTween.Hash ("y", UnityEngine.Random.Range(-3.4f, 2.4f), "easeType", "easeOutBounce", "speed", 7f));
		AudioManager.Instance.PlaySe ("jump12", 0.8f, 0.6f);
		foodObj.name = "food";
		foodObj.transform.localScale = player.transform.localScale;
		
		// Food joins the list only 0.3 seconds after spawning, so IsFoodExist returns false during
		// that short window.
		InstantTimer.Instance.Wait (0.3f, () => {
			AddCurrentFood(foodObj);
		});
	}
	
	private void AddCurrentFood (GameObject foodObj) {
		foodObjList.Add (foodObj);
	}
	public void MinusCurrentFood (GameObject foodObj) {
		foodObjList.Remove (foodObj);
	}
	
	public void DestroyAllFood () {
		for (int i = 0; i < this.foodObjList.Count; i++) {
			Destroy (this.foodObjList[i]);
		}
		this.foodObjList.Clear ();
	}
	
	
	public bool IsFoodExist () {
		return this.foodObjList.Count > 0;
	}
	
	public List<GameObject> GetFoodObjList () {
		return this.foodObjList;
	}
	

	public void EatFood () {
		StartCoroutine (DelayAddHungryParam ());
		FindObjectOfType<Player> ().FoodEatEnd ();
	}

	IEnumerator DelayAddHungryParam () {
		// Hunger rises 1.6 seconds after eating. The value is read fresh so that time-based decay
		// is applied first, and reaching 100 opens the walk tutorial.
		yield return new WaitForSeconds(1.6f);
		int hungryParam = this._getHungryParam ();
		hungryParam += 10;
		this._setSavedHungryParam (hungryParam);
		this._updateFoodText ();

		if (hungryParam >= 100) {
			FindObjectOfType<WalkManager>().ShowWalkTutorial();
		}

	}




	private int _getSavedHungryParam () {
		return PlayerPrefs.GetInt (this.hungryParamSaveKey, 70);
	}

	private void _setSavedHungryParam(int num) {
		// Clamping keeps the stored value within 0..100, and each write also records the current
		// time as the new starting point for decay.
		num = Mathf.Clamp (num, 0, 100);
		PlayerPrefs.SetInt (this.hungryParamSaveKey, num);
		this._updateLastHungryParamUpdateDateString ();
	}

	private void _updateLastHungryParamUpdateDateString() {
		TimeManager.updateLastSaveDate (this.lastHungryParamUpdateDateSaveKey);
	}

	private double _getPassedSecFromLastHungryParamUpdateDate() {
		return TimeManager.getPassedSecFromLastSaveDate (this.lastHungryParamUpdateDateSaveKey);
	}

	private int _getHungryParam () {

		double passedSec = this._getPassedSecFromLastHungryParamUpdateDate ();
		int savedHungryParam = this._getSavedHungryParam ();

		// Decay is linear over four days, 100 points per 345600 seconds; for example, saved 70
		// with one day passed gives 70 - (int)(86400/345600*100) = 45. Writing back only when the
		// value changed keeps the old timestamp while less than one point has passed, so slow
		// decay still adds up.
		int calculatedHungryParam = savedHungryParam - (int)(passedSec / this._getDeathHungrySeconds () * 100);
		calculatedHungryParam = Mathf.Max(calculatedHungryParam, 0);
		if (calculatedHungryParam != savedHungryParam) {
			this._setSavedHungryParam(calculatedHungryParam);

		}
		return calculatedHungryParam;
	}

	public int GetHungryParam() {
		return this._getHungryParam ();
	}





	private double _getDeathHungrySeconds() {
		return 60 * 60 * 24 * 4;
	}

	public double getHungryNoticeSeconds(int per) {
		int hungryParam = this._getHungryParam ();

		int effectivePer = hungryParam - per;
		// Returns the seconds until hunger falls from its current value to per; for example,
		// current 70 and per 20 gives 345600/100*50 = 172800 seconds, and a per above the current
		// value gives a negative result.
		return this._getDeathHungrySeconds () / 100 * effectivePer;
		
	}






	public void Initialize() {
		// Resetting to 70 also stamps the current time, which restarts decay.
		this._setSavedHungryParam (70);
	}

}

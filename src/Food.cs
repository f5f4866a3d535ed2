/*
 * A food item that removes itself once it comes within 0.1 units of the mouse_pos object, after
 * telling FoodManager it was eaten and dropping itself from FoodManager's list.
 */
using UnityEngine;
using System.Collections;

public class Food : MonoBehaviour {

	private float distance;
	private GameObject mousePosObj;

	//動く速さ	
	private float speed = 0.1f;

	// Use this for initialization
	void Start () {
		mousePosObj = GameObject.Find ("mouse_pos");
		distance = 0.1f;	
	}
	
	// Update is called once per frame
	void Update () {
		if (isStartDestroy) {
			return;
		}
		if (Vector2.Distance (transform.position, mousePosObj.transform.position) < distance) {
			FindObjectOfType<FoodManager>().EatFood();
			FindObjectOfType<FoodManager>().MinusCurrentFood(gameObject);
			StartCoroutine(DelayDestroy());
		}
	}

	/// <summary>
	/// Set at the start of DelayDestroy so that Update stops triggering eating again while the
	/// destroy waits a frame.
	/// </summary>
	private bool isStartDestroy;

	IEnumerator DelayDestroy() {
		isStartDestroy = true;
		yield return new WaitForSeconds (0f);
		Destroy (gameObject);
	}
}

/*
 * Destroys the GameObject this component sits on whenever OnAnimationFinish is invoked.
 */
using UnityEngine;

public class Animation : MonoBehaviour
{
	void OnAnimationFinish()
	{
		Destroy(gameObject);
	}
}

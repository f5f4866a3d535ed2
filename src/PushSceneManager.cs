/*
 * Loads the scene named default 0.1 seconds after this scene starts.
 */
using UnityEngine;
using System.Collections;

public class PushSceneManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        StartCoroutine(delay(() =>
        {
            Application.LoadLevel("default");
        }));
    }

    private IEnumerator delay(System.Action callback)
    {
        yield return new WaitForSeconds(0.1f);
        callback();
    }
}

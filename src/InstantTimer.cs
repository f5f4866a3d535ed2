/*
 * Runs a callback after a delay on a lazily created singleton that survives scene loads, so
 * callers need no MonoBehaviour of their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InstantTimer : MonoBehaviour
{
    private static InstantTimer _instance;

    public static InstantTimer Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("InstantTimer").AddComponent<InstantTimer>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            return _instance;
        }
    }

    public void Wait(float sec, System.Action callback)
    {
        StartCoroutine(Delay(sec, callback));
    }

    private IEnumerator Delay(float sec, System.Action callback)
    {
        // WaitForSeconds counts scaled time, so a time scale of 0 holds the callback back.
        yield return new WaitForSeconds(sec);
        callback();
    }
}

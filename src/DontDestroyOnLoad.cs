/*
 * Keeps its GameObject alive across scene loads from the moment it wakes.
 */
using UnityEngine;

/// <summary>
/// 設置したオブジェクトをシーンを跨いでも破棄しないようにする
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}

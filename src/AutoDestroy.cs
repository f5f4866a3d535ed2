/*
 * Removes its whole GameObject once destroyWait seconds of scaled frame time have added up since
 * Start.
 */
using UnityEngine;

/// <summary>
/// 一定時間後にインスタンスが勝手に消える
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    // タイマー
    private float timer;

    // 破棄するまでの時間
    public float destroyWait = 0.5f;


    void Start()
    {
        timer = 0.0f;
    }

    void Update()
    {
        // タイマー更新
        timer += Time.deltaTime;

        if (timer >= destroyWait)
        {
            Destroy(this.gameObject);
        }
    }
}

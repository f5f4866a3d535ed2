using UnityEngine;

/// <summary>
/// 背景用カメラ
/// 生成されると自身を破棄する
/// </summary>
public class BgCamera : MonoBehaviour
{
    /// <summary>
    /// The object is destroyed as soon as it wakes, so nothing else in this class runs on it.
    /// </summary>
    private void Awake()
    {
        // ゲームオブジェクト破棄
        Destroy(this.gameObject);
    }

    /// <summary>
    /// iPhone SE、7、7 Plusの解像度ならtrue
    /// </summary>
    private bool IsMajorIPhoneDevice()
    {
        // Only exact portrait pixel sizes match; the same screens in landscape do not.
        if (Screen.width == 640 && Screen.height == 1136)   // iPhone SE
        {
            return true;
        }
        if (Screen.width == 750 && Screen.height == 1334)   // iPhone 7
        {
            return true;
        }
        if (Screen.width == 1080 && Screen.height == 1920)  // iPhone 7 Plus
        {
            return true;
        }

        return false;
    }
}

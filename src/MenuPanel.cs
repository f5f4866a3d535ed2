/*
 * Slide-in panel base class. Show activates the object and plays its position tween forward; the
 * close button plays the tween back and deactivates the object once the tween's duration has
 * passed.
 */
using UnityEngine;

public class MenuPanel : MonoBehaviour
{
    public UnityEngine.UI.Text titleText;
    public UnityEngine.UI.Text subText;
    public UnityEngine.UI.Image headerIconImage;
    public uTools.uTweenPosition utPosition;
    public GameObject contentNodeObj;
    /// <summary>
    /// Not set here; owners set it on their first build so that they attach OnCloseCallback only
    /// once.
    /// </summary>
    [HideInInspector] public bool isInitialized = false;

    public System.Action OnCloseCallback;

    protected virtual void Awake()
    {
    }

    /// <summary>
    /// パネルを表示する
    /// </summary>
    public void Show()
    {
        this.gameObject.SetActive(true);
        this.utPosition.Play(uTools.PlayDirection.Forward);
    }

    /// <summary>
    /// 閉じるボタンが押されたとき
    /// </summary>
    public void OnCloseButtonClick()
    {
        Hide();
    }

    /// <summary>
    /// パネルを隠す
    /// </summary>
    private void Hide()
    {
        this.utPosition.Play(uTools.PlayDirection.Reverse);
        InstantTimer.Instance.Wait(this.utPosition.duration, () =>
        {
            this.gameObject.SetActive(false);
        });

        // Runs immediately, before the delayed deactivation, while the panel is still sliding out.
        if (OnCloseCallback != null) OnCloseCallback();
    }
}

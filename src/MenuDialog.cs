/*
 * Shows a modal list of buttons built from a prefab. createInstance loads and instantiates the
 * dialog, SetData creates one button per title, and Show plays the opening tween and stores the
 * callback. A click plays the tween in reverse and waits its duration. It then hands the 1-based
 * button number to the callback and destroys the dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuDialog : MonoBehaviour
{
    private static string prefabPath = "Prefab/MenuDialog";

    public GameObject buttonPrefab;
    public GameObject buttonParentObj;
    public UnityEngine.UI.Text titleText;
    public GameObject closeButton;
    public uTools.uTweenScale utScale;
    private System.Action<int> buttonClickCallback;
    private List<GameObject> buttonObjList = new List<GameObject>();

    /// <summary>
    /// インスタンスを作成する
    /// </summary>
    public static MenuDialog createInstance()
    {
        GameObject prefab = (GameObject)Resources.Load(prefabPath);
        GameObject instance = Object.Instantiate(prefab);
        // The instance is created without a parent.
        return instance.GetComponent<MenuDialog>();
    }

    /// <summary>
    /// データの設定
    /// </summary>
    public void SetData(string title , List<string> buttonTitleList, bool isCanClose = true)
    {
        this.titleText.text = title;

        // Buttons are spaced 120 apart and centred on zero; with 3 titles the y values are -120, 0
        // and 120, and the first title gets the lowest.
        float buttonPosY = (buttonTitleList.Count - 1) * -60;
        float buttonPosYSpacer = 120;
        int count = 1;
        foreach (string buttonName in buttonTitleList)
        {
            GameObject button = GameObject.Instantiate(buttonPrefab);
            // Set before parenting; with worldPositionStays false, the same values become the
            // local position under buttonParentObj.
            button.GetComponent<Transform>().position = new Vector2(0, buttonPosY);
            button.transform.SetParent(buttonParentObj.transform, false);
            button.GetComponentInChildren<UnityEngine.UI.Text>().text = buttonName;
            // Names are 1-based and parsed back on click, so the callback receives 1 for the first
            // title.
            button.name = count.ToString();
            button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
            {
                OnButtonClick(int.Parse(button.name));
            });

            buttonPosY += buttonPosYSpacer;
            count++;

            buttonObjList.Add(button);
        }

        this.closeButton.SetActive(isCanClose);
    }

    /// <summary>
    /// ボタンオブジェクトのリストを返す
    /// </summary>
    public List<GameObject> GetButtonObjList()
    {
        return buttonObjList;
    }

    /// <summary>
    /// パネルを表示する
    /// </summary>
    public void Show(System.Action<int> callback)
    {
        this.utScale.Play(uTools.PlayDirection.Forward);
        // Stored after the tween starts; a click before Show finds no callback and only destroys
        // the dialog.
        this.buttonClickCallback = callback;
    }

    /// <summary>
    /// ボタンがクリックされたとき
    /// </summary>
    /// <param name="buttonNo">Button number.</param>
    public void OnButtonClick(int buttonNo = 0)
    {
        // buttonNo defaults to 0, which no generated button uses.
        this.utScale.Play(uTools.PlayDirection.Reverse);
        StartCoroutine(Delay(this.utScale.duration, () =>
        {
            // The callback and the destruction both wait for the closing tween to finish.
            if (buttonClickCallback != null) buttonClickCallback(buttonNo);
            Destroy(this.gameObject);
        }));
    }

    private IEnumerator Delay(float sec, System.Action callback)
    {
        yield return new WaitForSeconds(sec);
        callback();
    }

    /// <summary>
    /// ボタンに動きを付ける
    /// </summary>
    public void SetButtonTween(int buttonIndex)
    {
        // buttonIndex is 0-based into buttonObjList, so it is one less than the number passed to
        // the callback; out-of-range indices are ignored.
        if (buttonIndex < 0 || this.buttonObjList.Count <= buttonIndex) return;

        GameObject buttonObj = this.buttonObjList [buttonIndex];

        uTools.uTweenScale utwScale = buttonObj.AddComponent<uTools.uTweenScale>();
        utwScale.duration = 0.5f;
        utwScale.from = new Vector3 (1.02f, 1.02f , 1f);
        utwScale.to = Vector3.one;
        utwScale.easeType = uTools.EaseType.easeInQuad;
        // Ping-pongs between 102% and normal size so the chosen button pulses.
        utwScale.loopStyle = uTools.LoopStyle.PingPong;
    }
}

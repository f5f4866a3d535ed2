/*
 * Shows the coin balance in a UI Text with fixed text on either side, counting the shown number
 * toward a new balance over duration seconds. Update polls GameMoney every frame, and a change
 * restarts the count from whatever number is currently shown. The Text component on the same
 * object is fetched in Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameMoneyText : MonoBehaviour
{
    public string textBefore = string.Empty;
    public string textAfter = string.Empty;
    public float duration = 0.5f;

    //---------------------------------------------------------

    private Text selfText;

    /// <summary>数値変化させる際の開始数値</summary>
    private decimal from;
    /// <summary>数値変化させる際の終了数値</summary>
    private decimal to;
    /// <summary>現在の表示数値</summary>
    private decimal currentNum;
    /// <summary>数値切り替え時間用のタイマー</summary>
    private float timer;
    /// <summary>変化アニメーションが終了したか</summary>
    private bool isEnd = true;

    void Start()
    {
        // テキストコンポーネント
        selfText = gameObject.GetComponent<Text>();
        currentNum = GameMoney.Get();
        to = currentNum;
        UpdateText();
    }

    void Update()
    {
        // 数値更新があったかチェック
        if (to != GameMoney.Get())
        {
            to = GameMoney.Get();
            from = currentNum;

            // The timer restarts, so a count that interrupts another still takes a full duration.
            timer = 0;
            isEnd = false;
        }

        ExecTextChange();
    }

    /// <summary>
    /// テキストの変化
    /// </summary>
    private void ExecTextChange()
    {
        if (isEnd)
        {
            return;
        }

        // timerの更新
        timer += Time.deltaTime;

        // 指定した時間を過ぎたたら、値担保
        if (timer >= duration)
        {
            currentNum = to;
        }
        else
        {
            // Example: from 100 to 200 with duration 0.5 and timer 0.1 gives 100 + 100 × 0.2 =
            // 120, floored to a whole number.
            decimal before = currentNum;

            // fromとtoの間を移動
            currentNum = Math.Floor( from + (decimal)( (float)(to - from) * (timer / duration) ) );

            // 差分が出なかったら、数値を追加で動かす
            if (to > currentNum && before >= currentNum)
            {
                // Forces at least one step per frame toward the target when flooring made no
                // progress; counting 0 to 3 at 60 fps, the first frame computes 0.1, floors to 0
                // and is nudged to 1.
                currentNum = before + 1;
            }
            if (to < currentNum && before <= currentNum)
            {
                currentNum = before - 1;
            }
        }

        // 終了チェック
        if (currentNum == to)
        {
            // Setting timer to duration ends the count; Update only starts a new one when the
            // balance changes.
            timer = duration;
            isEnd = true;
        }

        UpdateText();
    }

    /// <summary>
    /// テキスト適用
    /// </summary>
    private void UpdateText()
    {
        selfText.text = textBefore + currentNum.ToString() + textAfter;
    }
}

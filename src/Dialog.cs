/*
 * Static helpers build a list of button labels, either a single OK or a pair, and hand title, body
 * and labels to a new DefaultDialog. The index of the pressed button, as DefaultDialog reports it,
 * is turned into a bool for the caller's callback. Overloads that take only one text put it in the
 * body and leave the title empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Dialog : MonoBehaviour
{
    /// <summary>カスタマイズできないダイアログを表示</summary>
    /// <param name="title">タイトル</param>
    /// <param name="callback">ボタン押下時に、押されたボタンに応じたtrue/falseで呼ばれます。</param>
    public static void ShowTitleDialog(string title, Action<bool> callback = null)
    {
        // The single text argument is shown as the body, with an empty title.
        List<string> buttonTitleList = new List<string> {"OK"};
        ShowDialog(string.Empty, title, buttonTitleList, callback);
    }

    /// <summary>カスタマイズできないダイアログを表示</summary>
    /// <param name="title">タイトル</param>
    /// <param name="body">本文</param>
    /// <param name="callback">ボタン押下時に、押されたボタンに応じたtrue/falseで呼ばれます。</param>
    public static void ShowNormalDialog(string title, string body, Action<bool> callback = null)
    {
        List<string> buttonTitleList = new List<string> {"OK"};
        ShowDialog(title, body, buttonTitleList, callback);
    }

    /// <summary>選択ダイアログを表示</summary>
    /// <param name="title">タイトル</param>
    /// <param name="callback">ボタン押下時に、押されたボタンに応じたtrue/falseで呼ばれます。</param>
    public static void ShowSelectDialog(string title, Action<bool> callback = null)
    {
        // Two buttons; which one yields true depends on the index DefaultDialog reports, as mapped
        // in ShowDialog.
        List<string> buttonTitleList = new List<string> {"OK", "キャンセル"};
        ShowDialog(string.Empty, title, buttonTitleList, callback);
    }

    /// <summary>選択ダイアログを表示</summary>
    /// <param name="title">タイトル</param>
    /// <param name="body">本文</param>
    /// <param name="callback">ボタン押下時に、押されたボタンに応じたtrue/falseで呼ばれます。</param>
    public static void ShowSelectDialog(string title, string body, Action<bool> callback = null)
    {
        List<string> buttonTitleList = new List<string> {"OK", "キャンセル"};
        ShowDialog(title, body, buttonTitleList, callback);
    }

    /// <summary>選択ダイアログを表示</summary>
    /// <param name="title">タイトル</param>
    /// <param name="body">本文</param>
    /// <param name="label1">ボタン1の文言</param>
    /// <param name="label2">ボタン2の文言</param>
    /// <param name="callback">ボタン押下時に、押されたボタンに応じたtrue/falseで呼ばれます。</param>
    public static void ShowSelectDialog(string title, string body, string label1, string label2, Action<bool> callback = null)
    {
        // Caller-supplied labels replace OK and the cancel label, in the order given.
        List<string> buttonTitleList = new List<string> {label1, label2};
        ShowDialog(title, body, buttonTitleList, callback);
    }

    private static void ShowDialog(string title, string body, List<string> buttonTitleList, Action<bool> callback = null)
    {
        // A new dialog instance is created on every call.
        DefaultDialog defaultDialog = DefaultDialog.createInstance();
        defaultDialog.SetData(title, body, buttonTitleList);
        defaultDialog.Show((clickButtonIndex) =>
        {
            if (callback != null)
            {
                // Only index 1 gives true; any other index gives false. With no callback the press
                // is ignored.
                bool isSuccess = clickButtonIndex == 1;
                callback(isSuccess);
            }
        });
    }
}

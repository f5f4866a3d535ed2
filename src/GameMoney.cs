/*
 * Keeps the coin balance as a decimal in PlayerPrefs, stored as a string because PlayerPrefs has
 * no decimal type, and saves to disk on every change. Add caps the balance at MAX_NUM and Set
 * floors it at zero.
 */
using UnityEngine;
using System;

/// <summary>
/// ゲームコインの取得、設定、加算、消費を扱う
/// </summary>
public class GameMoney : MonoBehaviour
{
    static string saveKey = "gameMoneyString";

    //最大値
    static decimal MAX_NUM = 9999000000000000000000000000m;


    /// <summary>
    /// ゲームコインの取得
    /// </summary>
    static public decimal Get()
    {
        // With no saved value this returns 0; decimal.Parse throws if the stored string is not a
        // number.
        return decimal.Parse( PlayerPrefs.GetString(saveKey, "0") );
    }

    /// <summary>
    /// ゲームコインの設定
    /// </summary>
    static public void Set(decimal num)
    {
        // 0以下になるなら0にする
        if (num < 0)
        {
            num = 0;
        }

        PlayerPrefs.SetString(saveKey, num.ToString());
        PlayerPrefs.Save();
    }
    
    /// <summary>
    /// ゲームコインの加算
    /// </summary>
    static public void Add(decimal addNum)
    {
        decimal num = GameMoney.Get() + addNum;

        // ゲームコインには上限がある
        num = Math.Min( num, MAX_NUM );

        GameMoney.Set(num);
    }

    /// <summary>
    /// ゲームコインの使用
    /// </summary>
    static public bool Use(decimal useNum)
    {
        // Example: with a balance of 50, Use(80) gives -30, so it returns false and the balance
        // stays 50; Use(50) leaves 0 and succeeds.
        decimal num = GameMoney.Get() - useNum;
        
        // 0以下にならないか
        if( num < 0 )
        {
            return false;
        }

        GameMoney.Set(num);

        return true;
    }

}

using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// 最終セーブ日時の保存と経過時間の計算
/// The date is kept in PlayerPrefs as an ISO-8601 round-trip string ("o") of the local time,
/// e.g. "2016-04-01T09:30:00.0000000+09:00", so it can be edited by hand to make time pass.
/// A key never saved, reset, or unparsable reads as the Unix epoch (1970-01-01 UTC).
/// </summary>
public static class TimeManager
{
    static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// 現在日時をkeyに保存する
    /// </summary>
    public static void updateLastSaveDate(string key)
    {
        PlayerPrefs.SetString(key, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// keyに保存した日時からの経過秒数。未来の日時なら負の値になる。
    /// </summary>
    public static double getPassedSecFromLastSaveDate(string key)
    {
        return (DateTime.UtcNow - getLastSaveDate(key)).TotalSeconds;
    }

    /// <summary>
    /// keyに保存した日時を消す（次からは1970年扱い）
    /// </summary>
    public static void resetLastSaveDate(string key)
    {
        PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 保存日時をUTCで返す。A date written without an offset is taken as local time.
    /// </summary>
    static DateTime getLastSaveDate(string key)
    {
        string text = PlayerPrefs.GetString(key, string.Empty);
        if (string.IsNullOrEmpty(text))
        {
            return EPOCH;
        }

        DateTime date;
        if (!DateTime.TryParse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date))
        {
            Debug.Log("TimeManager: can't parse the date of " + key + ": " + text);
            return EPOCH;
        }

        // Unspecified (no offset) is treated as local by ToUniversalTime.
        return date.Kind == DateTimeKind.Utc ? date : date.ToUniversalTime();
    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// マスターデータ1行の基底クラス
/// The *Master subclasses declare one property per CSV column, with a private setter.
/// </summary>
public class MasterBase
{
    /// <summary>
    /// CSVの1行を読み込む。key is the header name, value the cell text.
    /// A header with no property of that name is ignored. int and bool cells are trimmed;
    /// string cells are kept as they are. A bad int or bool throws FormatException.
    /// </summary>
    public void Load(Dictionary<string, string> data)
    {
        Type type = GetType();
        foreach (var pair in data)
        {
            // private set でも同じ型で宣言されていれば書き込める
            PropertyInfo property = type.GetProperty(pair.Key.Trim(), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property == null || !property.CanWrite)
            {
                continue;
            }

            string value = pair.Value;
            Type propertyType = property.PropertyType;
            if (propertyType == typeof(int))
            {
                property.SetValue(this, int.Parse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture), null);
            }
            else if (propertyType == typeof(bool))
            {
                property.SetValue(this, ParseBool(pair.Key, value), null);
            }
            else if (propertyType == typeof(string))
            {
                property.SetValue(this, value, null);
            }
            else
            {
                Debug.LogWarning(string.Format("MasterBase: unsupported type {0} of {1}.{2}", propertyType.Name, type.Name, property.Name));
            }
        }
    }

    /// <summary>
    /// true/false (大文字小文字を問わない) と 1/0 を受け付ける
    /// </summary>
    private static bool ParseBool(string key, string value)
    {
        string text = value.Trim();
        if (text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        if (text == "0" || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }
        throw new FormatException(string.Format("MasterBase: {0} is not a bool: \"{1}\"", key, value));
    }
}

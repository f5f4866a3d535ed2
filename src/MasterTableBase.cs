/*
 * Loads a CSV TextAsset from Resources into a list of T rows. The first line gives the column
 * names, quoted fields may span lines, and each row is passed to T.Load as a dictionary from
 * column name to value. All is null until Load runs, and each Load replaces it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class MasterTableBase<T> where T : MasterBase, new()
{
	protected List<T> masters;
	
	public List<T> All	{
		get { return masters; }
	}
	
	public void Load(string filePath)
	{
        TextAsset csv = Resources.Load(filePath, typeof(TextAsset)) as TextAsset;
        #region CSVの調整コード
        string text = csv.text;
        // Carriage returns are removed and a newline appended, so splitting leaves an empty final
        // line, which ParseLine skips as a one-element row.
        text = text.Trim().Replace("\r", string.Empty) + "\n";
        List<string> lines = text.Split('\n').ToList();
        string[] headerElements = lines[0].Split(',');
        lines.RemoveAt(0);
        
        for (int i = 0; i < lines.Count; i++)
        {
            int count = lines[i].Length - lines[i].Replace("\"", string.Empty).Length;
            // An odd number of quotes means a quoted field continues on the next line; the two
            // lines are joined with a newline and i-- checks the joined line again.
            if (count % 2 != 0)
            {
                lines[i] += "\n" + lines[i + 1];
                lines.RemoveAt(i + 1);
                i--;
            }
        }
        #endregion
        
        masters = new List<T>();

		foreach (var line in lines) {
			ParseLine(line, headerElements);
		}
	}

	private void ParseLine(string line, string[] headerElements)
	{
		// Only commas outside quotes split fields; the quotes themselves are dropped from the values.
		var elements = Regex.Split(line, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
        if (elements.Length == 1)   // 空行の要素数は1
        {
            return;
        }
		// Rows whose field count differs from the header's are logged and skipped.
		if (elements.Length != headerElements.Length)
		{
            Debug.LogWarning(string.Format("can't load: {0}", line));
			return;
		}
		var dic = new Dictionary<string, string>();
		for (int i = 0; i < elements.Length; i++) {
			dic.Add(headerElements[i], elements[i].Replace("\"", string.Empty));
		}
		var master = new T();
		master.Load(dic);
		masters.Add(master);
	}
}

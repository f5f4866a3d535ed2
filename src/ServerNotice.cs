/*
 * Fetches a notice list from a server and shows at most one notice the player hasn't seen yet.
 * CheckServerNotice starts the GetJson coroutine on the lazily created singleton. The callback
 * receives the parsed array, or an empty array after a network error or a body that doesn't look
 * like JSON. The first entry that has an id and no seen flag in PlayerPrefs is shown through
 * ServerNoticeDialog, flagged as seen, and reported to the caller as true; otherwise the caller
 * gets false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サーバーからのお知らせを管理
/// </summary>
public class ServerNotice : MonoBehaviour {
	private static ServerNotice _instance;

	public static ServerNotice Instance{
		get {
			if (_instance == null) {
				// The first access creates a GameObject carrying this component and keeps it
				// across scene loads, so later scenes reuse the same instance and its coroutines.
				_instance = new GameObject("ServerNotice").AddComponent<ServerNotice> ();
				DontDestroyOnLoad (_instance.gameObject);
			}
			return _instance;
		}
	}

	public void CheckServerNotice(System.Action<bool> callback)
	{
		Debug.Log ("CheckServerNotice");
        StartCoroutine(GetJson((serverNoticeData[] dataList) =>
        {
            Debug.Log(dataList.ToString());
            foreach (var data in dataList)
            {
                Debug.Log(data.text);
                // Entries with a null id are skipped because the seen-flag key is built from the
                // id. Returning after the first shown notice means the callback runs once per
                // check.
                if (data.id != null && !GetServerNoticeResult(data))
                {
                    DispServerNotice(data);
                    callback(true);
                    return;
                }
            }
            callback(false);
        }));
	}

    private void DispServerNotice(serverNoticeData data)
    {
        ServerNoticeDialog.Show(data);
        // The flag is saved as soon as the dialog opens, so a notice counts as seen even if the
        // player closes it without following the link.
        SetServerNoticeResult(data);
    }

    private bool GetServerNoticeResult(serverNoticeData data)
    {
        return PlayerPrefs.GetInt(GetServerNoticeResultSaveKey(data), 0) == 1;
    }

    private void SetServerNoticeResult(serverNoticeData data)
    {
        PlayerPrefs.SetInt(GetServerNoticeResultSaveKey(data), 1);
        PlayerPrefs.Save();
    }

    private string GetServerNoticeResultSaveKey(serverNoticeData data)
    {
        return "serverNoticeResult_" + data.id;
    }

    IEnumerator GetJson(System.Action<serverNoticeData[]> callback)
    {
        string serverNoticeUrl = "https://notice.example/?appid=shibainu&osname=android&version=2.6";
        WWW www = new WWW(serverNoticeUrl);
        yield return www;

        // IsJson only checks the brackets at both ends of the trimmed text, so a non-JSON body
        // with no error, such as an HTML page, takes the empty-array branch instead of reaching
        // JsonMapper.
        if (www.error == null && IsJson(www.text))
        {
			serverNoticeData[] result = LitJson.JsonMapper.ToObject<serverNoticeData[]>(www.text);
			callback(result);
		} else {
			Debug.Log(www.error);
			serverNoticeData[] result = new serverNoticeData[0];
			callback (result);
		}
		www.Dispose();
	}

    private bool IsJson(string input)
    {
        input = input.Trim();
         return (input.StartsWith("{") && input.EndsWith("}")) || (input.StartsWith("[") && input.EndsWith("]"));
    }
}

/// <summary>
/// サーバーNotice用クラス
/// </summary>
[System.Serializable]
public class serverNoticeData
{
	public string id;
	public string text;
	public string link_url;
	public string image_url;
}

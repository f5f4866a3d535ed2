/*
 * Lazily created singleton that loads the trick table in Awake and answers lookups by trickId.
 * Instance creates a GameObject kept across scene loads, and AddComponent runs Awake immediately,
 * so the table is loaded before the getter returns. Get and IsExist both scan the rows in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrickMasterManager : MonoBehaviour
{
    /// シングルトン　static val
    private static TrickMasterManager _instance;

    /// シングルトン　instance
    public static TrickMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("TrickMasterManager");
                _instance = gameObject.AddComponent<TrickMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private TrickMasterTable table;

    private void Awake()
    {
        table = new TrickMasterTable();
        table.Load();
	}

    public List<TrickMaster> GetAll()
    {
        return table.All;
    }

    public TrickMaster Get(int trickId)
    {
        foreach (var master in table.All)
        {
            if (trickId == master.trickId)
            {
                return master;
            }
        }

        Debug.Log("trickId " + trickId + " is not found!!!");
        // Missing ids are logged and answered with the first row; an empty table would make this
        // index throw.
        return table.All[0];
    }

    public bool IsExist(int trickId)
    {
        foreach (var master in table.All)
        {
            if (trickId == master.trickId)
            {
                return true;
            }
        }

        return false;
    }
}

/*
 * Lazily created singleton that loads the BGM table once in Awake and answers lookups over its
 * rows. The Instance getter builds a GameObject kept across scene loads, and AddComponent runs
 * Awake before returning, so the table is loaded by the time callers use it. Get and IsExist are
 * both linear scans by bgmId.
 */
using System.Collections.Generic;
using UnityEngine;

public class BgmMasterManager : MonoBehaviour
{
    /// シングルトン　static val
    private static BgmMasterManager _instance;

    /// シングルトン　instance
    public static BgmMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("BgmMasterManager");
                _instance = gameObject.AddComponent<BgmMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private BgmMasterTable table;

    private void Awake()
    {
        table = new BgmMasterTable();
        table.Load();
    }

    public List<BgmMaster> GetAll()
    {
        return table.All;
    }

    public BgmMaster Get(int bgmId)
    {
        foreach (var master in table.All)
        {
            if (bgmId == master.bgmId)
            {
                return master;
            }
        }

        Debug.Log("bgmId " + bgmId + " is not found!!!");
        // Unknown ids are logged and fall back to the first row; an empty table would make this
        // index throw.
        return table.All[0];
    }

    public bool IsExist(int bgmId)
    {
        foreach (var master in table.All)
        {
            if (bgmId == master.bgmId)
            {
                return true;
            }
        }

        return false;
    }
}

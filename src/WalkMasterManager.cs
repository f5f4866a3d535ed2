/*
 * Lazily created singleton that loads the walk route table in Awake and finds routes by walkId
 * with a linear scan. AddComponent inside Instance runs Awake at once, so the rows are ready when
 * the getter returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class WalkMasterManager : MonoBehaviour
{
    /// シングルトン　static val
    private static WalkMasterManager _instance;

    /// シングルトン　instance
    public static WalkMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("WalkMasterManager");
                _instance = gameObject.AddComponent<WalkMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private WalkMasterTable table;

    private void Awake()
    {
        table = new WalkMasterTable();
        table.Load();
    }

    public List<WalkMaster> GetAll()
    {
        return table.All;
    }

    public WalkMaster Get(int walkId)
    {
        foreach (var master in table.All)
        {
            if (walkId == master.walkId)
            {
                return master;
            }
        }

        Debug.Log("walkId " + walkId + " is not found!!!");
        // Missing ids are logged and answered with the first row, which must exist.
        return table.All[0];
    }
}

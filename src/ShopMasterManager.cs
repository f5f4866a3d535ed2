/*
 * Lazily created singleton that loads the shop table in Awake and finds rows by shopId with a
 * linear scan. AddComponent inside Instance runs Awake at once, so the table is ready when the
 * getter returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopMasterManager : MonoBehaviour
{
    /// シングルトン　static val
    private static ShopMasterManager _instance;

    /// シングルトン　instance
    public static ShopMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("ShopMasterManager");
                _instance = gameObject.AddComponent<ShopMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private ShopMasterTable table;

    private void Awake()
    {
        table = new ShopMasterTable();
        table.Load();
    }

    public List<ShopMaster> GetAll()
    {
        return table.All;
    }

    public ShopMaster Get(int shopId)
    {
        foreach (var master in table.All)
        {
            if (shopId == master.shopId)
            {
                return master;
            }
        }

        Debug.Log("shopId " + shopId + " is not found!!!");
        // Missing ids are logged and answered with the first row, which must exist.
        return table.All[0];
    }
}

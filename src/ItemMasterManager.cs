/*
 * Lazily created singleton that loads the item table in Awake and serves lookups, per-route lists
 * and weighted random draws. The walkId column links items to walk routes, and weight sets each
 * item's share of a draw within its route.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMasterManager : MonoBehaviour
{
    /// シングルトン　static val
    private static ItemMasterManager _instance;

    /// シングルトン　instance
    public static ItemMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("ItemMasterManager");
                _instance = gameObject.AddComponent<ItemMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private ItemMasterTable table;

    private void Awake()
    {
        table = new ItemMasterTable();
        table.Load();
    }

    public List<ItemMaster> GetAll()
    {
        return table.All;
    }

    public ItemMaster Get(int itemId)
    {
        foreach (var master in table.All)
        {
            if (itemId == master.itemId)
            {
                return master;
            }
        }

        // Unlike the other lookups, this fallback to the first row logs nothing.
        return table.All[0];
    }

    /// <summary>
    /// Sums the weights of the route's items, draws x in [0, sum) and returns the first item whose
    /// running total exceeds x; weights 3 and 1 give sum 4, so x 0 to 2 picks the first and x 3 the
    /// second.
    /// </summary>
    public ItemMaster GetRandomItem(int walkId)
    {
        List<ItemMaster> target = new List<ItemMaster>();
        int sumWeight = 0;
        foreach (var master in table.All)
        {
            if(walkId == master.walkId)
            {
                target.Add(master);
                sumWeight += master.weight;
            }
        }

        int x = Random.Range(0, sumWeight);
        sumWeight = 0;
        foreach (var master in target)
        {
            sumWeight += master.weight;
            if (x < sumWeight)
            {
                return master;
            }
        }

        // Reached when the route's weights sum to 0, for example when no item matches, so the
        // first row of the whole table is returned.
        return table.All[0];
    }

    public List<ItemMaster> GetItemListFromWalkId(int walkId)
    {
        List<ItemMaster> target = new List<ItemMaster>();
        foreach (var master in table.All)
        {
            if (walkId == master.walkId)
            {
                target.Add(master);
            }
        }
        return target;
    }
}

/*
 * Lazily created singleton that loads the video reward point table in Awake and picks an outcome
 * from it. GetRandomResult draws over every row by weight, while GetForceFirstResult returns the
 * first row flagged isForceFirst; both fall back to the first row.
 */
using System.Collections.Generic;
using UnityEngine;

public class VideoRewardPointMasterManager : MonoBehaviour
{
    /// シングルトン　static val
    private static VideoRewardPointMasterManager _instance;

    /// シングルトン　instance
    public static VideoRewardPointMasterManager Instance
    {
        get
        {
            if (_instance == null)
            {
                var gameObject = new GameObject("VideoRewardPointMasterManager");
                _instance = gameObject.AddComponent<VideoRewardPointMasterManager>();
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }

    private VideoRewardPointMasterTable table;

    private void Awake()
    {
        table = new VideoRewardPointMasterTable();
        table.Load();
    }

    public List<VideoRewardPointMaster> GetAll()
    {
        return table.All;
    }

    /// <summary>
    /// Draws x in [0, total weight) and returns the row whose running sum first exceeds x; weights
    /// 2, 5 and 3 give a total of 10, so x 0 to 1 picks row one, 2 to 6 row two, and 7 to 9 row
    /// three.
    /// </summary>
    public VideoRewardPointMaster GetRandomResult()
    {
        int sumWeight = 0;
        foreach (var master in table.All)
        {
            sumWeight += master.weight;
        }

        int x = Random.Range(0, sumWeight);
        sumWeight = 0;
        foreach (var master in table.All)
        {
            sumWeight += master.weight;
            if (x < sumWeight)
            {
                return master;
            }
        }

        return table.All[0];
    }
    
    public VideoRewardPointMaster GetForceFirstResult()
    {
        foreach (var master in table.All)
        {
            if(master.isForceFirst)
            {
                return master;
            }
        }

        return table.All[0];
    }
}

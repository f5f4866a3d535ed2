/*
 * Instantiates each listed prefab only on the first run recorded in PlayerPrefs, then removes this
 * component but keeps its GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

public class InitOnlyCreator : MonoBehaviour
{
    public List<GameObject> createPrefabList = new List<GameObject>();
    private const string INIT_CREATE_SAVE_KEY = "INIT_CREATE_SAVE_KEY";

    void Start()
    {
        // 初回生成か
        if (PlayerPrefs.GetInt(INIT_CREATE_SAVE_KEY, 0) == 0)
        {
            foreach( GameObject item in createPrefabList )
            {
                GameObject.Instantiate( item );
            }

            // 初回生成フラグON
            PlayerPrefs.SetInt(INIT_CREATE_SAVE_KEY, 1);
            // Saved right away so the flag persists on disk.
            PlayerPrefs.Save();
        }

        // 自身を破棄
        Destroy( this );
    }
}

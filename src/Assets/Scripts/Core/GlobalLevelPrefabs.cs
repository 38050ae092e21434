/*
 * Instantiates the given prefab once, keeps it across scene loads, and exposes its LevelPrefabs
 * component statically.
 */
using UnityEngine;

public class GlobalLevelPrefabs
{
    protected static GameObject _levelPrefabsObj = null;

    public static LevelPrefabs prefabs;

    public static void maybeInit(GameObject prefabObj){
        if(_levelPrefabsObj == null){
            _levelPrefabsObj = GameObject.Instantiate(prefabObj);
            GameObject.DontDestroyOnLoad(_levelPrefabsObj);
            prefabs = _levelPrefabsObj.GetComponent<LevelPrefabs>();
        }
    }

    public static Sprite getWallSprite(int wallIndex){
        // Index 0 is the default wall sprite, and index n reads wallSprites[n-1].
        if(wallIndex == 0){
            return prefabs.defaultWallSprite;
        }
        else{
            return prefabs.wallSprites[wallIndex-1];
        }
    }

}

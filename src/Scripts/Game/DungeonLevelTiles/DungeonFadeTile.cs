/*
 * Removes the creature-layer entry at this object's DungeonTile grid position, then destroys the
 * object.
 */
using UnityEngine;

public class DungeonFadeTile : MonoBehaviour {

    public void exitAfterFade() {
        DungeonTile thisTile = GetComponent<DungeonTile>();
		DungeonManager.instance.removeCreatureFromGrid(thisTile.gridPos);
        Destroy(gameObject);
    }
}

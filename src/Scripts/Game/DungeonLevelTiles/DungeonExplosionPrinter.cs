/*
 * Makes a printer that keeps the DungeonPrinter behaviour until its limited uses run out. When its
 * card window then closes, it blows up every non-player creature in the eight cells around it,
 * leaves ash where they stood, and removes itself.
 */
using UnityEngine;

public class DungeonExplosionPrinter : DungeonPrinter {

    public GameObject explosionPrefab;
    public GameObject ashTilePrefab;
    public Vector2[] freeSpotPoints;

    /// <summary>
    /// freeSpotPoints are offsets from the printer; e.g. a printer at (4,4) with offset (1,0) keeps
    /// (5,4) free of ash. A null array frees no cell.
    /// </summary>
    protected bool pointShouldBeFree(Vector2 point) {
        if (freeSpotPoints == null) {
            return false;
        }
        foreach (Vector2 freePoint in freeSpotPoints) {
            if (freePoint + _gridPos == point) {
                return true;
            }
        }
        return false;
    }

    public override void addCardWindowClosed () {
        if (limitedUses && numUses <= 0) {
            // Covers the 3 by 3 block around the printer, skipping the printer's own cell and any
            // cell outside the grid.
            for (int i = (int)_gridPos.x - 1; i <= (int)_gridPos.x + 1; ++i) {
                for (int j = (int)_gridPos.y - 1; j <= (int)_gridPos.y + 1; ++j) {
                    //explode around the printer
                    if (i == _gridPos.x && j == _gridPos.y) {
                        continue;
                    }
                    Vector2 pointToExplode = new Vector2(i,j);
                    if (!DungeonManager.instance.inGrid(pointToExplode)) {
                        continue;
                    }
                    DungeonTile occupant = DungeonManager.instance.creatureAtPoint(pointToExplode);
                    // The player is spared; each other creature gets an explosion effect, is
                    // removed from the grid and destroyed, and ash spawns only where a creature
                    // stood.
                    if (occupant != null && !occupant.hasType(DungeonTile.TileTypes.PLAYER)) {
                        Instantiate(explosionPrefab, occupant.transform.position - Vector3.forward, Quaternion.identity);
                        DungeonManager.instance.removeCreatureFromGrid(pointToExplode);
                        Destroy(occupant.gameObject);
                        if (!pointShouldBeFree(pointToExplode)) {
                            DungeonTile.spawnTile(ashTilePrefab, pointToExplode, DungeonManager.instance.transform);
                        }
                    }
                }
            }
            DungeonManager.instance.playExplosionSound();
            Instantiate(explosionPrefab, transform.position - Vector3.forward, Quaternion.identity);
            DungeonManager.instance.removeCreatureFromGrid(_gridPos);
            // The state returns to Running before the printer destroys itself.
            DungeonManager.instance.currentState = DungeonManager.GameState.Running;
            Destroy(gameObject);
        }
        else {
            base.addCardWindowClosed();
        }
    }
}

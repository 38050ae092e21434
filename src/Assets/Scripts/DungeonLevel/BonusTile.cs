/*
 * A floor tile that carries a bonus condition. Subclasses decide when it is met, and completing it
 * removes the tile from the dungeon grid and destroys its object.
 */
using UnityEngine;

public class BonusTile: DungeonTile
{
    public string bonusID;

    public override void init()
    {
        base.init();
        type = DungeonTile.TileTypes.BONUS | DungeonTile.TileTypes.FLOOR;
    }

    public virtual void onBonusCompleted()
    {
        Debug.Log("Bonus achieved!");
        DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
        Object.Destroy(gameObject);
    }

    public virtual void onBonusFailed()
    {
        Debug.Log("Bonus not met");
    }

    public virtual bool isBonusComplete() { return false; }
}

/*
 * Trap tile: init sets its type to TRAP after the base setup, and activateTrap swaps in the
 * pressed sprite if one is set.
 */
using UnityEngine;

public class DungeonTrap : DungeonTile
{
    public Sprite pressedSprite;

    public override void activateTrap()
    {
        if (pressedSprite != null)
        {
            GetComponent<SpriteRenderer>().sprite = pressedSprite;
        }
    }

    public override void init()
    {
        base.init();
        type = DungeonTile.TileTypes.TRAP;
    }
}

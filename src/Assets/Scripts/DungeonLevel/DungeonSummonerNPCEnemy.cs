/*
 * Summoner variant built on the NPC enemy. It marks itself as NPC in Start and as enemy in init,
 * and the later of the two writes decides its type. Its finishDie clears every summon circle in
 * both grid layers, as the plain summoner does, but then calls actuallyDie instead of the base
 * die. After that it removes itself, plays a zap and explosion and destroys its object.
 */
using UnityEngine;

public class DungeonSummonerNPCEnemy : DungeonNPCEnemy
{
    private void Start()
    {
        type = DungeonTile.TileTypes.NPC;
    }

    public override void finishDie()
    {
        for (int i = 0; i < DungeonManager.instance.gridWidth; i++)
        {
            for (int j = 0; j < DungeonManager.instance.gridHeight; j++)
            {
                Vector2 point = new Vector2(i, j);
                DungeonTile tile = DungeonManager.instance.creatureAtPoint(point);
                if (tile != null && tile.hasType(DungeonTile.TileTypes.SUMMON_CIRCLE))
                {
                    DungeonEnemy enemy = tile as DungeonEnemy;
                    enemy.die();
                }
                tile = DungeonManager.instance.floorAtPoint(point);
                if (tile != null && tile.hasType(DungeonTile.TileTypes.SUMMON_CIRCLE))
                {
                    DungeonEnemy enemy2 = tile as DungeonEnemy;
                    enemy2.die();
                }
            }
        }
        actuallyDie();
        DungeonManager.instance.removeEnemy(this);
        Instantiate(zapPrefab, transform.position - (Vector3.forward * 0.1f), Quaternion.identity);
        DungeonManager.instance.playExplosionSoundOneShot();
        Destroy(gameObject);
    }

    public override void init()
    {
        base.init();
        type = DungeonTile.TileTypes.ENEMY;
    }
}

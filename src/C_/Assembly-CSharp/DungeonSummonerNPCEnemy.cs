using System;
using UnityEngine;

public class DungeonSummonerNPCEnemy : DungeonNPCEnemy
{
    private void Start()
    {
        this.type = 8;
    }

    public override void finishDie()
    {
        for (int i = 0; i < DungeonManager.instance.gridWidth; i++)
        {
            for (int j = 0; j < DungeonManager.instance.gridHeight; j++)
            {
                Vector2 vector = new Vector2((float) i, (float) j);
                DungeonTile tile = DungeonManager.instance.creatureAtPoint(vector);
                if ((tile != null) && tile.hasType(0x100))
                {
                    DungeonEnemy enemy = tile as DungeonEnemy;
                    enemy.die();
                }
                tile = DungeonManager.instance.floorAtPoint(vector);
                if ((tile != null) && tile.hasType(0x100))
                {
                    DungeonEnemy enemy2 = tile as DungeonEnemy;
                    enemy2.die();
                }
            }
        }
        this.actuallyDie();
        DungeonManager.instance.removeEnemy(this);
        UnityEngine.Object.Instantiate(this.zapPrefab, this.transform.position - (Vector3.forward * 0.1f), Quaternion.identity);
        DungeonManager.instance.playExplosionSoundOneShot();
        UnityEngine.Object.Destroy(base.gameObject);
    }

    public override void init()
    {
        base.init();
        this.type = 4;
    }
}

/*
 * Polls each frame while the dungeon is running. Once no enemies remain, it spawns one exit tile
 * at the encounter room's exitPos, adds it to the dungeon grid with a zap effect and sound, and
 * sets _spawnedExit so this happens only once.
 */
using UnityEngine;

public class EncounterRoomQuest : MonoBehaviour
{
    public GameObject exitToSpawnPrefab;
    public GameObject zapPrefab;
    protected bool _spawnedExit = false;

    void Update()
    {
        if(DungeonManager.instance.currentState == DungeonManager.GameState.Running && !_spawnedExit)
        {
            if(DungeonManager.instance.enemies.Count <= 0)
            {
                // Casts currentGenerator to EncounterRoom to read where the exit belongs.
                Vector2 exitPos = (DungeonManager.instance.currentGenerator as EncounterRoom).exitPos;

                GameObject exitObject = GameObject.Instantiate (exitToSpawnPrefab) as GameObject;
                exitObject.transform.parent = DungeonManager.instance.transform;
                // Scale is reset after parenting to the dungeon manager's transform.
                exitObject.transform.localScale = Vector3.one;

                DungeonTile dungeonTile = exitObject.GetComponent<DungeonTile> ();
                // Grid position and world x and y are both set before init and addSelfToGrid.
                dungeonTile.gridPos = exitPos;

                Vector2 actualCoord = DungeonManager.instance.toActualCoord (exitPos);
                dungeonTile.x = actualCoord.x;
                dungeonTile.y = actualCoord.y;
                dungeonTile.init ();
                dungeonTile.addSelfToGrid ();

                // The zap is placed 0.1 units toward negative z from the exit.
                GameObject.Instantiate(zapPrefab, exitObject.transform.position - Vector3.forward * 0.1f, Quaternion.identity  );
                DungeonManager.instance.playZapSound();

                _spawnedExit = true;
            }
        }
    }
}

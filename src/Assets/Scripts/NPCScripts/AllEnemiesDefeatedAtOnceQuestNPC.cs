/*
 * Runs a quest that is done only when the summoner and every summon-circle enemy are gone
 * together, since isQuestComplete checks that DungeonManager's enemy list is empty. While the
 * dungeon is Running, the quest is unfinished and no pieces move, Update looks for a creature at
 * the summoner's grid point each frame. While one is there, it records which enemy object the
 * floor tile at each circle point holds. Once that point is empty, it opens the respawn chat and
 * hooks respawnAllEnemies to the chat-close event. That method rebuilds the summoner and every
 * circle, handing each circle the enemy object last recorded for its slot.
 */
using UnityEngine;

public class AllEnemiesDefeatedAtOnceQuestNPC : DungeonQuestNPC
{
    /// <summary>
    /// Grid points of the summon circles; index i here pairs with index i in circleEnemies, and the
    /// length sets that array's size in init.
    /// </summary>
    public Vector2[] pointsToRespawnCircles;
    /// <summary>
    /// Per-circle enemy objects refreshed by updateCircleEnemies and fed back to spawnCircle on
    /// respawn; an entry is null where no floor tile was found at its point.
    /// </summary>
    public GameObject[] circleEnemies;
    public Vector2 pointToRespawnSummoner;
    public GameObject circlePrefab;
    public GameObject summonerPrefab;
    public GameObject zapPrefab;
    public string questIntroFile;
    public string questRepeatFile;
    public string respawnFile;

    public override void onChat()
    {
        // The intro file is used for the first chat only and the repeat file for every later one,
        // set before base.onChat so the base call plays the chosen file.
        if (!_haveChatted)
        {
            questIncompleteFilename = questIntroFile;
            _haveChatted = true;
        }
        else
        {
            questIncompleteFilename = questRepeatFile;
        }
        base.onChat();
    }

    public override void init()
    {
        base.init();

        // Sized here, so init must run before Update or respawnAllEnemies index into it.
        circleEnemies = new GameObject[pointsToRespawnCircles.Length];
    }

    protected void updateCircleEnemies()
    {
        for (int i = 0; i < pointsToRespawnCircles.Length; i++)
        {
            Vector2 pos = pointsToRespawnCircles[i];
            DungeonTile t = DungeonManager.instance.floorAtPoint(pos);
            if (t != null)
            {
                // The floor at each circle point is read as a DungeonSummonCircle to take the
                // enemy object it holds.
                circleEnemies[i] = (t as DungeonSummonCircle).ourEnemyObj;
            }
            else
            {
                circleEnemies[i] = null;
            }
        }
    }

    public override void Update()
    {
        base.Update();
        // Only checked outside move animations, in the Running state and before completion, so a
        // respawn is never started mid-move or after the quest is done.
        if (DungeonManager.instance.currentState == DungeonManager.GameState.Running &&
            !isQuestComplete() && !DungeonManager.instance.piecesMoving)
        {
            DungeonTile summoner = DungeonManager.instance.creatureAtPoint(pointToRespawnSummoner);
            if (summoner == null)
            {
                // Subscribed before the chat opens so that closing it starts the respawn.
                DungeonManager.instance.chatWindowCloseEvent += respawnAllEnemies;
                DungeonManager.instance.activateChatWindow(respawnFile);
            }
            else
            {
                updateCircleEnemies();
            }
        }
    }

    public void respawnAllEnemies()
    {
        // Restores Running first, then spawns the summoner, then each circle in array order.
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        spawnEnemy(summonerPrefab, pointToRespawnSummoner);
        for (int i = 0; i < pointsToRespawnCircles.Length; i++)
        {
            Vector2 p = pointsToRespawnCircles[i];
            // A null entry leaves the new circle's ourEnemyObj as the prefab provides it.
            spawnCircle(p, circleEnemies[i]);
        }
    }

    protected override bool isQuestComplete()
    {
        return DungeonManager.instance.enemies.Count <= 0;
    }

    /// <summary>
    /// Instantiates a tile prefab under the DungeonManager, gives it grid and world coordinates,
    /// initializes it, registers it in the grid, then plays a zap effect and sound at its spot.
    /// </summary>
    protected void spawnEnemy(GameObject enemyPrefab, Vector2 point)
    {
        GameObject enemyObj = GameObject.Instantiate(enemyPrefab);
        enemyObj.transform.parent = DungeonManager.instance.transform;
        enemyObj.transform.localScale = Vector3.one;
        DungeonTile enemyTile = enemyObj.GetComponent<DungeonTile>();
        // Grid and world positions are set before init and addSelfToGrid are called.
        enemyTile.gridPos = point;
        Vector2 actualPoint = DungeonManager.instance.toActualCoord(point);
        enemyTile.x = actualPoint.x;
        enemyTile.y = actualPoint.y;
        enemyTile.init();
        enemyTile.addSelfToGrid();
        // The zap sits 0.1 lower on z than the enemy, e.g. an enemy at z 0 gets its zap at z -0.1.
        GameObject.Instantiate(zapPrefab, enemyObj.transform.position -
            Vector3.forward * .1f, Quaternion.identity);
        DungeonManager.instance.playZapSound();
    }

    protected void spawnCircle(Vector2 point, GameObject maybeExistingEnemy)
    {
        GameObject circleObj = GameObject.Instantiate(circlePrefab);
        circleObj.transform.parent = DungeonManager.instance.transform;
        circleObj.transform.localScale = Vector3.one;
        DungeonTile circleTile = circleObj.GetComponent<DungeonTile>();
        circleTile.gridPos = point;
        Vector2 actualPoint = DungeonManager.instance.toActualCoord(point);
        circleTile.x = actualPoint.x;
        circleTile.y = actualPoint.y;
        // The saved enemy is assigned before init runs.
        if (maybeExistingEnemy != null)
        {
            (circleTile as DungeonSummonCircle).ourEnemyObj = maybeExistingEnemy;
        }
        circleTile.init();
        circleTile.addSelfToGrid();
        GameObject.Instantiate(zapPrefab, circleObj.transform.position -
            Vector3.forward * .1f, Quaternion.identity);
        DungeonManager.instance.playZapSound();
    }
}

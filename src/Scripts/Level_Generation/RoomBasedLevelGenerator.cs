/*
 * Builds a dungeon level from a numXRooms by numYRooms grid of 7x7 rooms and loads the result into
 * DungeonManager. spawnRandomMazeRooms first carves a maze between room cells with a randomized
 * depth-first search over two wall maps. It then knocks out a few extra walls to add loops, and
 * asks one RoomGenerator per cell to build a room with the matching open sides. generateLevel then
 * merges every room's wall map into one tile grid with a one-tile border, passes the wall masks to
 * spawnWalls, moves each room's tiles into the global grid, and places the player, stairs,
 * enemies, deckbuilders and bonus tiles at shuffled candidate cells before destroying the room
 * generator objects. spawnCriticalPathRooms is a separate layout routine that walks a winding path
 * from the left column to the right column.
 */
using UnityEngine;
using System.Collections.Generic;
public class RoomBasedLevelGenerator : LevelGenerator
{
    /// <summary>
    /// Tiles per room on each axis; the global grid is rooms times this plus 2, so 4 rooms give 4 *
    /// 7 + 2 = 30 tiles.
    /// </summary>
    public const int roomWidth = 7;
    public const int roomHeight = 7;

    public int numXRooms = 4;
    public int numYRooms = 4;

    /// <summary>
    /// Each prefab must carry a RoomGenerator component; the exit prefabs are used only for the
    /// room cell chosen as the exit room.
    /// </summary>
    public GameObject[] roomGeneratorPrefabs;
    public GameObject[] exitRoomGeneratorPrefabs;
    /// <summary>
    /// Indexed [roomX, roomY] in room units and filled by spawnRandomMazeRooms; generateLevel
    /// dereferences every cell, so none may be left null.
    /// </summary>
    protected RoomGenerator[,] _rooms;

    /// <summary>
    /// When true, every spawned enemy is given enemyLevel as its level before init runs.
    /// </summary>
    public bool overrideEnemyLevels = true;
    public int enemyLevel = 1;

    /// <summary>
    /// Both bounds are inclusive because the upper bound is passed to Random.Range as max + 1; 3
    /// and 3 always yield 3.
    /// </summary>
    public int minNumEnemies = 3;
    public int maxNumEnemies = 3;
    /// <summary>
    /// The first spawned enemies take these prefabs in order, and later ones are drawn at random
    /// from maybeSpawnEnemies.
    /// </summary>
    public GameObject[] mustSpawnEnemies;
    public GameObject[] maybeSpawnEnemies;

    public int minNumDeckbuilders = 4;
    public int maxNumDeckbuilders = 4;
    public GameObject[] mustSpawnDeckbuilders;
    public GameObject[] maybeSpawnDeckbuilders;

    protected RoomGenerator _playerRoom;
    protected RoomGenerator _exitRoom;

    /// <summary>
    /// Standing walls between adjacent rooms that are removed after the maze is carved; it is
    /// capped by how many walls remain.
    /// </summary>
    public int numEdgesToRemove = 2;

    public int minNumBonusTiles = 3;
    public int maxNumBonusTiles = 5;
    public GameObject[] mustSpawnBonusTiles;
    public GameObject[] maybeSpawnBonusTiles;

    /// <summary>
    /// vertWallMap[x, y] is the wall on the left side of room (x, y) and [x + 1, y] its right side;
    /// horizontalWallMap[x, y] is its bottom side and [x, y + 1] its top, which maps to Dir.Up.
    /// true means the wall stands.
    /// </summary>
    protected bool[,] vertWallMap;
    protected bool[,] horizontalWallMap;

    public override void generateLevel()
    {
        // Prefabs are initialised first because the player and stairs prefabs are read from
        // GlobalLevelPrefabs further down.
        GlobalLevelPrefabs.maybeInit(levelPrefabsPrefab);
        // Allocated before spawnRandomMazeRooms, which writes into it.
        _rooms = new RoomGenerator[numXRooms, numYRooms];

        spawnRandomMazeRooms();

        // The extra 2 adds a one-tile border, so local tile (x, y) of room (rx, ry) lands at (rx *
        // 7 + x + 1, ry * 7 + y + 1); room (1, 0) tile (0, 0) becomes (8, 1).
        int gridWidth = numXRooms * roomWidth + 2;
        int gridHeight = numYRooms * roomHeight + 2;

        // true marks a non-floor tile; every cell starts true so the border ring never becomes
        // floor.
        bool[,] nonFloorArray = new bool[gridWidth, gridHeight];

        // The layers are replaced before any tile calls addSelfToGrid and before the creatureLayer
        // emptiness checks below.
        DungeonManager.instance.floorLayer = new DungeonTile[gridWidth, gridHeight];
        DungeonManager.instance.creatureLayer = new DungeonTile[gridWidth, gridHeight];

        for (int curGridX = 0; curGridX < gridWidth; ++curGridX)
        {
            for (int curGridY = 0; curGridY < gridHeight; ++curGridY)
            {
                nonFloorArray[curGridX, curGridY] = true;
            }
        }

        DungeonManager.instance.gridWidth = gridWidth;
        DungeonManager.instance.gridHeight = gridHeight;

        for (int roomGridX = 0; roomGridX < numXRooms; ++roomGridX)
        {
            for (int roomGridY = 0; roomGridY < numYRooms; ++roomGridY)
            {
                RoomGenerator curRoom = _rooms[roomGridX, roomGridY];
                for (int x = 0; x < roomWidth; ++x)
                {
                    for (int y = 0; y < roomHeight; ++y)
                    {
                        // Copies the room's own wall mask into the global grid with the room
                        // offset and the border shift.
                        nonFloorArray[roomGridX * roomWidth + x + 1, roomGridY * roomHeight + y + 1] = curRoom.wallMap[x, y];
                    }
                }
            }
        }

        // Keeps a non-floor tile true only if at least one of its eight neighbours is floor; fully
        // enclosed ones become false. Neighbours outside the grid are ignored, so border corner
        // (0, 0), whose three neighbours are all non-floor, ends false.
        bool[,] insideWallArray = new bool[gridWidth, gridHeight];
        for (int i = 0; i < gridWidth; ++i)
        {
            for (int j = 0; j < gridHeight; ++j)
            {
                insideWallArray[i, j] = nonFloorArray[i, j];
                // Floor tiles keep their false copy and need no neighbour test.
                if (!nonFloorArray[i, j])
                {
                    continue;
                }
                if (i > 0 && !nonFloorArray[i - 1, j])
                {
                    continue;
                }
                if (i < gridWidth - 1 && !nonFloorArray[i + 1, j])
                {
                    continue;
                }
                if (j > 0 && !nonFloorArray[i, j - 1])
                {
                    continue;
                }
                if (j < gridHeight - 1 && !nonFloorArray[i, j + 1])
                {
                    continue;
                }
                if (i > 0 && j > 0 && !nonFloorArray[i - 1, j - 1])
                {
                    continue;
                }
                if (i < gridWidth - 1 && j > 0 && !nonFloorArray[i + 1, j - 1])
                {
                    continue;
                }
                if (i > 0 && j < gridHeight - 1 && !nonFloorArray[i - 1, j + 1])
                {
                    continue;
                }
                if (i < gridWidth - 1 && j < gridHeight - 1 && !nonFloorArray[i + 1, j + 1])
                {
                    continue;
                }
                // Reached only when no in-grid neighbour was floor.
                insideWallArray[i, j] = false;
            }
        }

        // Must follow the neighbour pass, because spawnWalls receives both the full non-floor mask
        // and the neighbour-filtered mask.
        spawnWalls(nonFloorArray, insideWallArray, gridWidth, gridHeight);

        for (int roomGridX = 0; roomGridX < numXRooms; ++roomGridX)
        {
            for (int roomGridY = 0; roomGridY < numYRooms; ++roomGridY)
            {
                RoomGenerator curRoom = _rooms[roomGridX, roomGridY];
                for (int x = 0; x < roomWidth; ++x)
                {
                    for (int y = 0; y < roomHeight; ++y)
                    {
                        // The room generator already created these tiles; each one is re-homed
                        // under DungeonManager and given its global grid and world position before
                        // init and addSelfToGrid run.
                        DungeonTile floorTile = curRoom.floorLayer[x, y];
                        if (floorTile != null)
                        {
                            // Re-parenting can alter the scale, so it is reset to one afterwards.
                            floorTile.transform.parent = DungeonManager.instance.transform;
                            floorTile.transform.localScale = Vector3.one;
                            floorTile.gridPos = new Vector2(roomGridX * roomWidth + x + 1, roomGridY * roomHeight + y + 1);
                            Vector2 actualPos1 = DungeonManager.instance.toActualCoord(floorTile.gridPos);
                            floorTile.x = actualPos1.x;
                            floorTile.y = actualPos1.y;
                            floorTile.init();
                            floorTile.addSelfToGrid();
                        }

                        DungeonTile creatureTile = curRoom.creatureLayer[x, y];
                        if (creatureTile != null)
                        {
                            creatureTile.transform.parent = DungeonManager.instance.transform;
                            creatureTile.transform.localScale = Vector3.one;
                            creatureTile.gridPos = new Vector2(roomGridX * roomWidth + x + 1, roomGridY * roomHeight + y + 1);
                            Vector2 actualPos2 = DungeonManager.instance.toActualCoord(creatureTile.gridPos);
                            creatureTile.x = actualPos2.x;
                            creatureTile.y = actualPos2.y;
                            creatureTile.init();
                            creatureTile.addSelfToGrid();
                        }
                    }
                }
            }
        }
        
        // The player room is in column 0; its local candidate position is shifted into global grid
        // coordinates the same way as the tiles.
        Vector2 randomPlayerLocalPos = GlobalFuncs.getRandom<Vector2>(_playerRoom.possiblePlayerPositions);
        int playerGridX = _playerRoom.roomX * roomWidth + (int)randomPlayerLocalPos.x + 1;
        int playerGridY = _playerRoom.roomY * roomHeight + (int)randomPlayerLocalPos.y + 1;

        // The player and the stairs are added before enemy candidates are collected, so any
        // creatureLayer cell they fill is left out by the emptiness checks below.
        GameObject playerObj = GameObject.Instantiate(GlobalLevelPrefabs.prefabs.playerPrefab);
        playerObj.transform.parent = DungeonManager.instance.transform;
        playerObj.transform.localScale = Vector3.one;
        DungeonTile playerTile = playerObj.GetComponent<DungeonTile>();
        playerTile.gridPos = new Vector2(playerGridX, playerGridY);
        Vector2 actualPlayerPos = DungeonManager.instance.toActualCoord(playerTile.gridPos);
        playerTile.x = actualPlayerPos.x;
        playerTile.y = actualPlayerPos.y;
        playerTile.init();
        playerTile.addSelfToGrid();

        // The exit room is in the last column, as chosen in spawnRandomMazeRooms.
        Vector2 randomExitLocalPos = GlobalFuncs.getRandom<Vector2>(_exitRoom.possibleExitPositions);
        int exitGridX = _exitRoom.roomX * roomWidth + (int)randomExitLocalPos.x + 1;
        int exitGridY = _exitRoom.roomY * roomHeight + (int)randomExitLocalPos.y + 1;

        GameObject exitObj = GameObject.Instantiate(GlobalLevelPrefabs.prefabs.stairsPrefab);
        exitObj.transform.parent = DungeonManager.instance.transform;
        exitObj.transform.localScale = Vector3.one;
        DungeonTile exitTile = exitObj.GetComponent<DungeonTile>();
        exitTile.gridPos = new Vector2(exitGridX, exitGridY);
        Vector2 actualExitPos = DungeonManager.instance.toActualCoord(exitTile.gridPos);
        exitTile.x = actualExitPos.x;
        exitTile.y = actualExitPos.y;
        exitTile.init();
        exitTile.addSelfToGrid();

        int enemiesToSpawn = Random.Range(minNumEnemies, maxNumEnemies + 1);
        List<Vector2> possibleEnemyGridPositions = new List<Vector2>();
        for (int roomGridX = 0; roomGridX < numXRooms; ++roomGridX)
        {
            for (int roomGridY = 0; roomGridY < numYRooms; ++roomGridY)
            { 
                RoomGenerator curRoom = _rooms[roomGridX, roomGridY];
                foreach (Vector2 possibleEnemyLocalPos in curRoom.possibleEnemyPositions)
                {
                    int enemyGridX = roomGridX * roomWidth + (int)possibleEnemyLocalPos.x + 1;
                    int enemyGridY = roomGridY * roomHeight + (int)possibleEnemyLocalPos.y + 1;
                    // Only cells with no creature yet are candidates, so creatures placed by room
                    // generators, the player or the stairs are never overwritten.
                    if (DungeonManager.instance.creatureLayer[enemyGridX, enemyGridY] == null)
                        possibleEnemyGridPositions.Add(new Vector2(enemyGridX, enemyGridY));
                }
            }
        }
        
        // Shuffling and then taking the first N picks N distinct cells at random; with fewer
        // candidates than requested, fewer enemies spawn.
        if (possibleEnemyGridPositions.Count > 0)
            GlobalFuncs.shuffle<Vector2>(possibleEnemyGridPositions);

        for (int i = 0; i < possibleEnemyGridPositions.Count && i < enemiesToSpawn; ++i)
        {
            Vector2 curPos = possibleEnemyGridPositions[i];

            GameObject prefab = null;
            // With 2 must-spawn prefabs and 3 enemies to spawn, slots 0 and 1 use
            // mustSpawnEnemies[0] and [1] and slot 2 a random maybe prefab.
            if (i < mustSpawnEnemies.Length)
            {
                prefab = mustSpawnEnemies[i];
            }
            else
            {
                prefab = GlobalFuncs.getRandom<GameObject>(maybeSpawnEnemies);
            }
            GameObject enemyObj = GameObject.Instantiate(prefab);
            enemyObj.transform.parent = DungeonManager.instance.transform;
            enemyObj.transform.localScale = Vector3.one;
            DungeonTile enemyTile = enemyObj.GetComponent<DungeonTile>();
            enemyTile.gridPos = curPos;
            Vector2 actualEnemyPos = DungeonManager.instance.toActualCoord(curPos);
            enemyTile.x = actualEnemyPos.x;
            enemyTile.y = actualEnemyPos.y;

            // The as-cast requires enemy prefabs whose DungeonTile component is a DungeonEnemy.
            if (overrideEnemyLevels)
            {
                (enemyTile as DungeonEnemy).overrideDatabaseLevel = true;
                (enemyTile as DungeonEnemy).actualLevel = enemyLevel;
            }

            // init runs after the level override so that it sees the overridden level.
            enemyTile.init();
            enemyTile.addSelfToGrid();
        }

        // The candidate list is reused; because enemies are already registered, their cells fail
        // the emptiness check here.
        int deckBuildersToSpawn = Random.Range(minNumDeckbuilders, maxNumDeckbuilders + 1);
        possibleEnemyGridPositions.Clear();
        for (int roomGridX = 0; roomGridX < numXRooms; ++roomGridX)
        {
            for (int roomGridY = 0; roomGridY < numYRooms; ++roomGridY)
            {
                RoomGenerator curRoom = _rooms[roomGridX, roomGridY];
                foreach (Vector2 possibleDeckLocalPos in curRoom.possibleDeckBuilderPositions)
                {
                    int deckGridX = roomGridX * roomWidth + (int)possibleDeckLocalPos.x + 1;
                    int deckGridY = roomGridY * roomHeight + (int)possibleDeckLocalPos.y + 1;
                    if (DungeonManager.instance.creatureLayer[deckGridX, deckGridY] == null)
                        possibleEnemyGridPositions.Add(new Vector2(deckGridX, deckGridY));
                }
            }
        }

        if (possibleEnemyGridPositions.Count > 0)
            GlobalFuncs.shuffle<Vector2>(possibleEnemyGridPositions);

        for (int i = 0; i < possibleEnemyGridPositions.Count && i < deckBuildersToSpawn; ++i)
        {
            Vector2 curPos = possibleEnemyGridPositions[i];

            GameObject prefab = null;
            if (i < mustSpawnDeckbuilders.Length)
            {
                prefab = mustSpawnDeckbuilders[i];
            }
            else
            {
                prefab = GlobalFuncs.getRandom<GameObject>(maybeSpawnDeckbuilders);
            }
            GameObject enemyObj = GameObject.Instantiate(prefab);
            enemyObj.transform.parent = DungeonManager.instance.transform;
            enemyObj.transform.localScale = Vector3.one;
            DungeonTile enemyTile = enemyObj.GetComponent<DungeonTile>();
            enemyTile.gridPos = curPos;
            Vector2 actualEnemyPos = DungeonManager.instance.toActualCoord(curPos);
            enemyTile.x = actualEnemyPos.x;
            enemyTile.y = actualEnemyPos.y;
            enemyTile.init();
            enemyTile.addSelfToGrid();
        }

        // Bonus candidates are cells with neither a creature nor a floor tile that sit
        // orthogonally next to a tile of type ENEMY.
        int bonusTilesToSpawn = Random.Range(minNumBonusTiles, maxNumBonusTiles + 1);
        possibleEnemyGridPositions.Clear();
        for (int x = 0; x < gridWidth; ++x)
        {
            for (int y = 0; y < gridHeight; ++y)
            {
                if (DungeonManager.instance.creatureLayer[x, y] != null || DungeonManager.instance.floorLayer[x, y] != null)
                    continue;

                bool adjascentToEnemy = false;
                // Scans the 3x3 block, but the test below keeps only the four orthogonal
                // neighbours; the break ends the inner loop, and the !adjascentToEnemy condition
                // stops the rest of the scan.
                for (int nearX = x - 1; nearX <= x + 1; ++nearX)
                {
                    for (int nearY = y - 1; !adjascentToEnemy && nearY <= y + 1; ++nearY)
                    {
                        if ((nearX == x || nearY == y) && !(nearX == x && nearY == y))
                        {
                            // Border cells have neighbours outside the grid, so those are checked
                            // before the layer is indexed.
                            if (!DungeonManager.instance.inGrid(new Vector2(nearX, nearY)))
                                continue;


                            DungeonTile tempTile = DungeonManager.instance.creatureLayer[nearX, nearY];
                            if(tempTile != null)
                            {
                                if(tempTile.hasType(DungeonTile.TileTypes.ENEMY))
                                {
                                    adjascentToEnemy = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                if(adjascentToEnemy)
                {
                    possibleEnemyGridPositions.Add(new Vector2(x, y));
                }
            }
        }

        if(possibleEnemyGridPositions.Count > 0)
            GlobalFuncs.shuffle<Vector2>(possibleEnemyGridPositions);

        for(int i = 0; i < possibleEnemyGridPositions.Count && i < bonusTilesToSpawn; ++i)
        {
            Vector2 curPos = possibleEnemyGridPositions[i];
            GameObject prefab = null;
            // Both arrays are null-checked; when neither yields a prefab the slot is skipped, yet
            // it still counts toward bonusTilesToSpawn.
            if (mustSpawnBonusTiles != null && i < mustSpawnBonusTiles.Length)
            {
                prefab = mustSpawnBonusTiles[i];
            }
            else if(maybeSpawnBonusTiles != null && maybeSpawnBonusTiles.Length > 0)
            {
                prefab = GlobalFuncs.getRandom<GameObject>(maybeSpawnBonusTiles);
            }

            if(prefab != null)
            {
                GameObject tileObj = GameObject.Instantiate(prefab);
                tileObj.transform.parent = DungeonManager.instance.transform;
                tileObj.transform.localScale = Vector3.one;
                DungeonTile tile = tileObj.GetComponent<DungeonTile>();
                tile.gridPos = curPos;
                Vector2 worldPos = DungeonManager.instance.toActualCoord(curPos);
                tile.x = worldPos.x;
                tile.y = worldPos.y;
                tile.init();
                tile.addSelfToGrid();
            }
        }

        // Every tile was re-parented to DungeonManager above, so destroying the generator objects
        // does not take the placed tiles with them.
        for (int roomGridX = 0; roomGridX < numXRooms; ++roomGridX)
        {
            for (int roomGridY = 0; roomGridY < numYRooms; ++roomGridY)
            {
                if(_rooms[roomGridX, roomGridY] != null)
                    GameObject.Destroy(_rooms[roomGridX, roomGridY].gameObject);
            }
        }
    }

    protected void spawnRandomMazeRooms()
    {
        // One extra column of vertical walls and one extra row of horizontal walls close the right
        // and top edges of the room grid.
        vertWallMap = new bool[numXRooms + 1, numYRooms];
        horizontalWallMap = new bool[numXRooms, numYRooms + 1];

        for (int x = 0; x < numXRooms; ++x)
        {
            for (int y = 0; y < numYRooms; ++y)
            {
                vertWallMap[x, y] = true;

                // Only the last column and row reach index x + 1 or y + 1, so every wall, outer
                // edges included, starts standing.
                if (x == numXRooms - 1)
                {
                    vertWallMap[x + 1, y] = true;
                }

                horizontalWallMap[x, y] = true;

                if (y == numYRooms - 1)
                {
                    horizontalWallMap[x, y + 1] = true;
                }
            }            
        }

        // unvisitedVertices works as a stack; each vertex remembers the cell that discovered it,
        // and the wall to that parent is opened when the vertex is popped.
        List<SearchVertex> unvisitedVertices = new List<SearchVertex>();
        List<SearchVertex> visitedVertices = new List<SearchVertex>();

        Vector2 startPos = new Vector2(Random.Range(0, numXRooms), Random.Range(0, numYRooms));

        SearchVertex startVert = new SearchVertex();
        startVert.parent = null;
        startVert.gridPos = startPos;
        unvisitedVertices.Add(startVert);

        while(unvisitedVertices.Count > 0)
        {
            // Taking from the end makes the search depth-first, which yields long winding
            // corridors.
            SearchVertex curVert = unvisitedVertices[unvisitedVertices.Count - 1];
            unvisitedVertices.RemoveAt(unvisitedVertices.Count - 1);
            visitedVertices.Add(curVert);
            // Opening exactly one wall per vertex, toward its parent, carves a spanning tree in
            // which every room is reachable.
            removeParentEdgeForVertex(curVert);

            List<Vector2> unvisitedNeighborPositions = new List<Vector2>(4);
            for(int x = (int)curVert.gridPos.x - 1; x <= (int)curVert.gridPos.x + 1; ++x)
            {
                for(int y = (int)curVert.gridPos.y - 1; y <= (int)curVert.gridPos.y + 1; ++y)
                {
                    Vector2 gridPos = new Vector2(x, y);
                    // Skips diagonal cells and the cell itself, leaving the four orthogonal
                    // neighbours.
                    if ((x != (int)curVert.gridPos.x && y != (int)curVert.gridPos.y) || gridPos == curVert.gridPos)
                        continue;

                    if (!inGrid(x, y))
                        continue;

                    // Cells already visited or already queued are skipped, so each cell is pushed
                    // once and keeps the first parent that found it.
                    if (listContainsPoint(visitedVertices, gridPos) || listContainsPoint(unvisitedVertices, gridPos))
                    {
                        continue;
                    }

                    unvisitedNeighborPositions.Add(gridPos);
                }
            }

            if (unvisitedNeighborPositions.Count <= 0)
                continue;

            // Shuffling randomizes which neighbour is explored next, since the last one pushed is
            // popped first.
            GlobalFuncs.shuffle<Vector2>(unvisitedNeighborPositions);

            foreach(Vector2 curUnvisPos in unvisitedNeighborPositions)
            {
                SearchVertex newVert = new SearchVertex();
                newVert.parent = curVert;
                newVert.gridPos = curUnvisPos;
                unvisitedVertices.Add(newVert);
            }
        }

        // Collects every adjacent pair of rooms whose shared wall still stands; listContainsEdge
        // drops the reversed duplicate of each pair.
        List<Edge> possibleEdges = new List<Edge>();

        for(int x = 0; x < numXRooms; ++x)
        {
            for(int y = 0; y < numYRooms; ++y)
            {
                for (int otherX = x - 1; otherX <= x + 1; ++otherX)
                {
                    for (int otherY = y - 1; otherY <= y + 1; ++otherY)
                    {
                        if (otherX == x && otherY == y)
                            continue;

                        if (!inGrid(otherX, otherY))
                            continue;

                        if (otherX != x && otherY != y)
                            continue;

                        Edge curEdge = new Edge();
                        curEdge.vert1 = new Vector2(x, y);
                        curEdge.vert2 = new Vector2(otherX, otherY);

                        if(listContainsEdge(possibleEdges, curEdge.vert1, curEdge.vert2))
                            continue;

                        if(edgeStillThere(curEdge))
                            possibleEdges.Add(curEdge);
                    }
                }
            }
        }

        // A 4x4 grid has 24 inner walls and the tree opens 15, leaving 9 candidates; removing 2
        // leaves 7 walls and adds loops to the maze.
        GlobalFuncs.shuffle<Edge>(possibleEdges);

        for(int i = 0; i < numEdgesToRemove && i < possibleEdges.Count; ++i)
        {
            Edge edgeToRemove = possibleEdges[i];
            removeEdge(edgeToRemove);
        }

        // The exit is always in the rightmost column and the player in the leftmost, each in a
        // random row.
        int exitRoomX = numXRooms - 1;
        int exitRoomY = Random.Range(0, numYRooms);

        int playerRoomX = 0;
        int playerRoomY = Random.Range(0, numYRooms);

        List<LevelGenerator.Dir> openList = new List<LevelGenerator.Dir>(4);

        for (int x = 0; x < numXRooms; ++x)
        {
            for (int y = 0; y < numYRooms; ++y)
            {
                GameObject roomGenerator = GlobalFuncs.getRandom<GameObject>(roomGeneratorPrefabs);
                if(x == exitRoomX && y == exitRoomY)
                {
                    roomGenerator = GlobalFuncs.getRandom<GameObject>(exitRoomGeneratorPrefabs);
                }
                openList.Clear();
                
                // Outer walls never open, so openings only point toward neighbouring rooms.
                if(!horizontalWallMap[x, y + 1])
                {
                    openList.Add(LevelGenerator.Dir.Up);
                }

                if (!vertWallMap[x + 1, y])
                {
                    openList.Add(LevelGenerator.Dir.Right);
                }

                if (!horizontalWallMap[x, y])
                {
                    openList.Add(LevelGenerator.Dir.Down);
                }

                if (!vertWallMap[x, y])
                {
                    openList.Add(LevelGenerator.Dir.Left);
                }

                GameObject obj = GameObject.Instantiate(roomGenerator);
                RoomGenerator gen = obj.GetComponent<RoomGenerator>();

                // Room coordinates are set before generateRoom and are later used to place the
                // player and the exit.
                gen.roomX = x;
                gen.roomY = y;

                gen.generateRoom(openList.ToArray());

                _rooms[x, y] = gen;
            }
        }

        _playerRoom = _rooms[playerRoomX, playerRoomY];
        _exitRoom = _rooms[exitRoomX, exitRoomY];
    }

    /// <summary>
    /// A room cell in the depth-first search together with the vertex that discovered it; only the
    /// start vertex has a null parent.
    /// </summary>
    protected class SearchVertex
    {
        public Vector2 gridPos;
        public SearchVertex parent;
    }

    /// <summary>
    /// A pair of adjacent room cells; the order matters to removeEdge and edgeStillThere, which
    /// read the direction from vert1 to vert2.
    /// </summary>
    protected class Edge
    {
        public Vector2 vert1;
        public Vector2 vert2;
    }

    /// <summary>
    /// Matches in either order, so (a, b) and (b, a) count as the same wall.
    /// </summary>
    protected bool listContainsEdge(List<Edge> list, Vector2 vert1, Vector2 vert2)
    {
        foreach(Edge edge in list)
        {
            if ((vert1 == edge.vert1 && vert2 == edge.vert2) || (vert2 == edge.vert1 && vert1 == edge.vert2))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Maps the direction from vert1 to vert2 to their shared wall: vert1 (2, 1) with vert2 (2, 2)
    /// clears horizontalWallMap[2, 2], and with vert2 (1, 1) clears vertWallMap[2, 1]. Equal
    /// vertices change nothing.
    /// </summary>
    protected void removeEdge(Edge edge)
    {
        if(edge.vert2.y > edge.vert1.y)
        {
            int x = (int)edge.vert1.x;
            int y = (int)edge.vert1.y + 1;
            horizontalWallMap[x, y] = false;
        }
        else if(edge.vert2.x > edge.vert1.x)
        {
            int x = (int)edge.vert1.x + 1;
            int y = (int)edge.vert1.y;
            vertWallMap[x, y] = false;
        }
        else if(edge.vert2.y < edge.vert1.y)
        {
            int x = (int)edge.vert1.x;
            int y = (int)edge.vert1.y;
            horizontalWallMap[x, y] = false;
        }
        else if(edge.vert2.x < edge.vert1.x)
        {
            int x = (int)edge.vert1.x;
            int y = (int)edge.vert1.y;
            vertWallMap[x, y] = false;
        }
    }

    /// <summary>
    /// Same mapping as removeEdge, with the parent as the other end: parent (3, 0) and vertex (2,
    /// 0) clears vertWallMap[3, 0], the right wall of (2, 0).
    /// </summary>
    protected void removeParentEdgeForVertex(SearchVertex vertex)
    {
        if (vertex.parent == null)
            return;

        if (vertex.parent.gridPos.y > vertex.gridPos.y)
        {
            int x = (int)vertex.gridPos.x;
            int y = (int)vertex.gridPos.y + 1;
            horizontalWallMap[x, y] = false;
        }
        else if (vertex.parent.gridPos.x > vertex.gridPos.x)
        {
            int x = (int)vertex.gridPos.x + 1;
            int y = (int)vertex.gridPos.y;
            vertWallMap[x, y] = false;
        }
        else if (vertex.parent.gridPos.y < vertex.gridPos.y)
        {
            int x = (int)vertex.gridPos.x;
            int y = (int)vertex.gridPos.y;
            horizontalWallMap[x, y] = false;
        }
        else if (vertex.parent.gridPos.x < vertex.gridPos.x)
        {
            int x = (int)vertex.gridPos.x;
            int y = (int)vertex.gridPos.y;
            vertWallMap[x, y] = false;
        }
    }

    /// <summary>
    /// Reads the same wall that removeEdge would clear and returns false when both vertices are
    /// equal.
    /// </summary>
    protected bool edgeStillThere(Edge edge)
    {
        if (edge.vert2.y > edge.vert1.y)
        {
            int x = (int)edge.vert1.x;
            int y = (int)edge.vert1.y + 1;
            return horizontalWallMap[x, y];
        }
        else if (edge.vert2.x > edge.vert1.x)
        {
            int x = (int)edge.vert1.x + 1;
            int y = (int)edge.vert1.y;
            return vertWallMap[x, y];
        }
        else if (edge.vert2.y < edge.vert1.y)
        {
            int x = (int)edge.vert1.x;
            int y = (int)edge.vert1.y;
            return horizontalWallMap[x, y];
        }
        else if (edge.vert2.x < edge.vert1.x)
        {
            int x = (int)edge.vert1.x;
            int y = (int)edge.vert1.y;
            return vertWallMap[x, y];
        }
        return false;
    }

    /// <summary>
    /// Bounds are in room units, not tiles.
    /// </summary>
    protected bool inGrid(int gridX, int gridY)
    {
        return gridX >= 0 && gridX < numXRooms && gridY >= 0 && gridY < numYRooms;
    }

    /// <summary>
    /// Linear scan over the whole list, so the maze search costs grows with the square of the room
    /// count.
    /// </summary>
    protected bool listContainsPoint(List<SearchVertex> list, Vector2 point)
    {
        foreach(SearchVertex vert in list)
        {
            if(vert.gridPos == point)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks a path from a random row in column 0: it moves vertically, stepping right with 1-in-4
    /// odds or at the top or bottom edge, where it also reverses direction. It stops when a right
    /// step would leave the grid, and that last room uses an exit prefab.
    /// </summary>
    protected void spawnCriticalPathRooms()
    {
        int curRoomX = 0;
        int curRoomY = Random.Range(0, numYRooms);

        List<RoomGenerator> criticalRooms = new List<RoomGenerator>();

        // Duplicated entries weight the start: up and down two in five each, straight right one in
        // five.
        Dir[] directions = new Dir[]{ Dir.Up, Dir.Up, Dir.Down, Dir.Down, Dir.Right };

        Dir playerRoomOpening = GlobalFuncs.getRandom<Dir>(directions);
        Dir firstRoomOpening = Dir.None;

        bool stillLooking = true;
        while(stillLooking)
        {
            GameObject roomGenPrefab = GlobalFuncs.getRandom<GameObject>(roomGeneratorPrefabs);
            Dir nextRoomOpeningDir = Dir.None;
            int nextRoomX = curRoomX;
            int nextRoomY = curRoomY;
            // In Right mode the path runs straight to the last column and never turns.
            if (playerRoomOpening == Dir.Right)
            {
                if(curRoomX >= numXRooms - 1)
                {
                    stillLooking = false;
                }
                else
                {
                    nextRoomOpeningDir = Dir.Right;
                    nextRoomX += 1;
                }
            }
            else if (playerRoomOpening == Dir.Down)
            {
                if (curRoomY <= 0)
                {
                    if(curRoomX >= numXRooms - 1)
                    {
                        stillLooking = false;
                    }
                    else
                    {
                        nextRoomOpeningDir = Dir.Right;
                        playerRoomOpening = Dir.Up;
                        nextRoomX += 1;
                    }
                }
                else if (Random.Range(0, 4) == 0)
                {
                    if (curRoomX >= numXRooms - 1)
                    {
                        stillLooking = false;
                    }
                    else
                    {
                        nextRoomOpeningDir = Dir.Right;
                        nextRoomX += 1;
                    }
                }
                else{
                    nextRoomOpeningDir = Dir.Down;
                    nextRoomY -= 1;   

                }
            }
            else if (playerRoomOpening == Dir.Up)
            {
                if(curRoomY >= numYRooms - 1)
                {
                    if (curRoomX >= numXRooms - 1)
                    {
                        stillLooking = false;
                    }
                    else
                    {
                        nextRoomOpeningDir = Dir.Right;
                        playerRoomOpening = Dir.Down;
                        nextRoomX += 1;
                    }
                }
                else if (Random.Range(0, 4) == 0)
                {
                    if (curRoomX >= numXRooms - 1)
                    {
                        stillLooking = false;
                    }
                    else
                    {
                        nextRoomOpeningDir = Dir.Right;
                        nextRoomX += 1;
                    }
                }
                else
                {
                    nextRoomOpeningDir = Dir.Up;
                    nextRoomY += 1;
                }
            }

            // The room that ends the path is built from the exit prefabs.
            if (!stillLooking)
            {
                roomGenPrefab = GlobalFuncs.getRandom<GameObject>(exitRoomGeneratorPrefabs);
            }

            GameObject obj = GameObject.Instantiate(roomGenPrefab);
            RoomGenerator gen = obj.GetComponent<RoomGenerator>();

            gen.roomX = curRoomX;
            gen.roomY = curRoomY;

            // Each path room gets an opening toward the previous room and one toward the next; the
            // first room has none toward a previous one.
            gen.generateRoom(firstRoomOpening, nextRoomOpeningDir);

            _rooms[curRoomX, curRoomY] = gen;
            criticalRooms.Add(gen);

            curRoomX = nextRoomX;
            curRoomY = nextRoomY;

            // The next room's opening back is opposite to the step just taken, so a step Up gives
            // it a Down opening.
            if (nextRoomOpeningDir == Dir.Up)
                firstRoomOpening = Dir.Down;
            else if (nextRoomOpeningDir == Dir.Down)
                firstRoomOpening = Dir.Up;
            else if (nextRoomOpeningDir == Dir.Right)
                firstRoomOpening = Dir.Left;
            else
                firstRoomOpening = Dir.None;

        }

        // Cells off the path get rooms without openings.
        for (int x = 0; x < numXRooms; ++x)
        {
            for (int y = 0; y < numYRooms; ++y)
            {
                if (_rooms[x, y] == null)
                {
                    GameObject roomGenPrefab = GlobalFuncs.getRandom<GameObject>(roomGeneratorPrefabs);

                    GameObject obj = GameObject.Instantiate(roomGenPrefab);
                    RoomGenerator gen = obj.GetComponent<RoomGenerator>();

                    gen.generateRoom(Dir.None, Dir.None);
                    _rooms[x, y] = gen;
                }
            }
        }

        // The path's first room holds the player and its last the exit.
        _playerRoom = criticalRooms[0];
        _exitRoom = criticalRooms[criticalRooms.Count - 1];

    }
}

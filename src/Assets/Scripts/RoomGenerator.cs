using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds one 7x7 room from a comma-separated text grid, filling the wall map, both tile layers and
/// the candidate spawn lists.
/// </summary>
public class RoomGenerator : MonoBehaviour {
  public TextAsset roomGridFile;
  protected int _roomX;
  protected int _roomY;
  protected bool[,] _wallMap;
  protected DungeonTile[,] _floorLayer;
  protected DungeonTile[,] _creatureLayer;
  protected List<Vector2> _possiblePlayerPositions;
  protected List<Vector2> _possibleExitPositions;
  protected List<Vector2> _possibleEnemyPositions;
  protected List<Vector2> _possibleDeckBuilderPositions;
  public GameObject levelPrefabsPrefab;
  public GameObject[] localPrefabs;

  public int roomX { get { return _roomX; } set { _roomX = value; } }
  public int roomY { get { return _roomY; } set { _roomY = value; } }
  public bool[,] wallMap { get { return _wallMap; } }
  public DungeonTile[,] floorLayer { get { return _floorLayer; } }
  public DungeonTile[,] creatureLayer { get { return _creatureLayer; } }
  public List<Vector2> possiblePlayerPositions { get { return _possiblePlayerPositions; } }
  public List<Vector2> possibleExitPositions { get { return _possibleExitPositions; } }
  public List<Vector2> possibleEnemyPositions { get { return _possibleEnemyPositions; } }
  public List<Vector2> possibleDeckBuilderPositions { get { return _possibleDeckBuilderPositions; } }

  /// <summary>
  /// True when dir appears anywhere in dirs; an empty array gives false and duplicates change
  /// nothing.
  /// </summary>
  protected bool needExit(LevelGenerator.Dir dir, LevelGenerator.Dir[] dirs) {
    foreach (LevelGenerator.Dir requiredExit in dirs) {
      if (dir == requiredExit) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Exit and entrance are treated alike: each only opens the border wall on its side.
  /// </summary>
  public virtual void generateRoom(LevelGenerator.Dir requiredExit, LevelGenerator.Dir requiredEntrance) {
    generateRoom(new LevelGenerator.Dir[] { requiredExit, requiredEntrance });
  }

  public virtual void generateRoom(LevelGenerator.Dir[] requiredExits) {
    int roomWidth = 7;
    int roomHeight = 7;
    // Set up our tilemap
    _wallMap = new bool[roomWidth, roomHeight];
    _floorLayer = new DungeonTile[roomWidth, roomHeight];
    _creatureLayer = new DungeonTile[roomWidth, roomHeight];

    // Trimming the whole file drops a trailing newline, which would otherwise count as an eighth
    // line.
    string saveFileContents = roomGridFile.text.Trim();
    string[] lines = saveFileContents.Split('\n');

    if (lines.Length != roomHeight) {
      throw new UnityException(string.Format("Room height was not expected height. Expected: {0}, Got: {1}", roomHeight, lines.Length));
    }

    // Only the first row's width is checked; every later row must also hold at least 7 cells or
    // the copy below throws.
    int lineLength = lines[0].Split(',').Length;
    if (lineLength != roomWidth) {
      throw new UnityException(string.Format("Room width was not expected width. Expected: {0}, Got: {1}", roomWidth, lineLength));
    }

    // The import file goes from TOP left to BOTTOM right, let's reorder it.
    string[,] grid = new string[roomWidth, roomHeight];
    for (int y = 0; y < roomHeight; y++) {
      // Row 0 of the grid is the file's last line, so y grows upward: with 7 lines, y=0 reads
      // lines[6]. The per-line Trim also strips '\r' left by CRLF endings.
      string line = lines[roomHeight - y - 1].Trim();
      string[] split = line.Split(',');
      for (int x = 0; x < roomWidth; x++) {
        grid[x, y] = split[x];
      }
    }

    // Capacity 49 is the most cells any list can collect.
    _possiblePlayerPositions = new List<Vector2>(roomWidth * roomHeight);
    _possibleExitPositions = new List<Vector2>(roomWidth * roomHeight);
    _possibleEnemyPositions = new List<Vector2>(roomWidth * roomHeight);
    _possibleDeckBuilderPositions = new List<Vector2>(roomWidth * roomHeight);

    for (int x = 0; x < roomWidth; x++) {
      for (int y = 0; y < roomHeight; y++) {
        wallMap[x, y] = false;
      }
    }

    for (int x = 0; x < roomWidth; x++) {
      for (int y = 0; y < roomHeight; y++) {
        string tileCode = grid[x, y];
        // Exact codes are tested before the 'g'/'l' prefix branches, so "g1" becomes a wall and
        // never reaches the global spawner. Other unknown codes are ignored.
        if (tileCode == "xx") {
          // No wall spawned (no wall, floor, or anything)
        }
        else if (tileCode == "g1") {
          // Just spawn a normal wall
          wallMap[x, y] = true;
        }
        else if (tileCode == "w2") {
          // Chance to spawn a normal wall
          wallMap[x, y] = Random.value <= .5f;
        }
        else if (tileCode == "ub") {
          // Spawn a wall on top, unless we need a required entrance here
          wallMap[x, y] = !needExit(LevelGenerator.Dir.Up, requiredExits);
        }
        else if (tileCode == "rb") {
          // Spawn a wall to the right, unless we need a required entrance here
          wallMap[x, y] = !needExit(LevelGenerator.Dir.Right, requiredExits);
        }
        else if (tileCode == "db") {
          // Spawn a wall on the bottom, unless we need a required enterance here
          wallMap[x, y] = !needExit(LevelGenerator.Dir.Down, requiredExits);
        }
        else if (tileCode == "lb") {
          // Spawn a wall to the left, unless we need a required entrance here
          wallMap[x, y] = !needExit(LevelGenerator.Dir.Left, requiredExits);
        }
        else if (tileCode == "ex") {
          // Possible spawn point for the exit tile. No wall spawned
          _possibleExitPositions.Add(new Vector2(x, y));
        }
        else if (tileCode == "ee") {
          // Possible spawn point for an enemy. No wall spawned
          _possibleEnemyPositions.Add(new Vector2(x, y));
        }
        else if (tileCode == "dd") {
          // Possible spawn point for a deck builder. No wall spawned
          _possibleDeckBuilderPositions.Add(new Vector2(x, y));
        }
        else if (tileCode == "ed") {
          // Possible spawn point for an enemy OR a deck builder. No wall spawned
          _possibleEnemyPositions.Add(new Vector2(x, y));
          // The same cell can appear in both the enemy and the deck builder list.
          _possibleDeckBuilderPositions.Add(new Vector2(x, y));
        }
        else if (tileCode[0] == 'g') {
          // Spawn a tile from the global tile spawner, with the id given
          int spawnID = int.Parse(tileCode.Substring(1));

          // Ids 0 and 1 spawn nothing. From 2 up, the id is offset by one: "g5" spawns
          // allTiles[4].
          if (spawnID == 0 || spawnID == 1) {
            // Tile id is none or floor, no tile to spawn
            continue;
          }

          // Tile ids for normal tiles are their index + 1
          GameObject newTile = (GameObject)Instantiate(DungeonManager.instance.allTiles[spawnID - 1]);
          DungeonTile tileInfo = newTile.GetComponent<DungeonTile>();

          // Save this tile to the desired layer of our room map
          if (DungeonManager.isFloorTile(tileInfo)) {
            floorLayer[x, y] = tileInfo;
          }
          else {
            creatureLayer[x, y] = tileInfo;
          }
        }
        else if (tileCode[0] == 'l') {
          // Spawn a tile from this level's localprefabs list
          int prefabIndex = int.Parse(tileCode.Substring(1));

          // Local codes index localPrefabs with no offset: "l0" spawns localPrefabs[0]. A
          // non-numeric suffix makes int.Parse throw.
          GameObject newTile = (GameObject)Instantiate(localPrefabs[prefabIndex]);
          DungeonTile tileInfo = newTile.GetComponent<DungeonTile>();

          // Save this tile to the desired layer of our room map
          if (DungeonManager.isFloorTile(tileInfo)) {
            floorLayer[x, y] = tileInfo;
          }
          else {
            creatureLayer[x, y] = tileInfo;
          }
        }
      }
    }

    // Possible player spawn points are empty tiles without walls
    for (int x = 0; x < roomWidth; x++) {
      for (int y = 0; y < roomHeight; y++) {
        // Runs only after every cell is parsed, so walls and spawned tiles are known. Exit, enemy
        // and deck builder cells set no wall or tile, so they also qualify.
        if (!_wallMap[x, y] && floorLayer[x, y] == null && creatureLayer[x, y] == null
            && grid[x, y] != "w2") {
          // Possible spawn point, also no need for "w2" possibly spawning a wall
          Vector2 possibleSpawnPoint = new Vector2(x, y);
          _possiblePlayerPositions.Add(possibleSpawnPoint);
        }
      }
    }
  }
}

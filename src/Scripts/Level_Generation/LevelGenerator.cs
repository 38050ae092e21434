using UnityEngine;

// Builds a level into DungeonManager's grid. The base reads initialGridFile, a CSV grid of codes (top row first) or a
// Tiled map: xx nothing, g0 air, g1 wall, w2 wall half the time, gN DungeonManager.allTiles[N-1], lN localPrefabs[N],
// id:X the local prefab whose tileID is X, ex where the player comes in (ee, dd and ed are for the generators that
// spawn enemies and deck builders).
public class LevelGenerator : MonoBehaviour
{
	public enum Dir { Up, Right, Down, Left, None }

	public TextAsset initialGridFile;
	public bool isTiledFile;
	public GameObject levelPrefabsPrefab;
	public GameObject[] localPrefabs;
	public AudioClip battleMusic;

	protected bool[,] _wallMap;
	protected bool[,] _sparseWallMap;

	public virtual void generateLevel()
	{
		GlobalLevelPrefabs.maybeInit(levelPrefabsPrefab);

		string[,] grid = readGrid();
		int width = grid.GetLength(0);
		int height = grid.GetLength(1);
		DungeonManager.instance.gridWidth = width;
		DungeonManager.instance.gridHeight = height;
		DungeonManager.instance.floorLayer = new DungeonTile[width, height];
		DungeonManager.instance.creatureLayer = new DungeonTile[width, height];

		// Walls; the sparse map keeps only the walls next to something that is not a wall
		_wallMap = new bool[width, height];
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				_wallMap[x, y] = grid[x, y] == "g1" || (grid[x, y] == "w2" && Random.value <= 0.5f);
			}
		}
		_sparseWallMap = new bool[width, height];
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				for (int dx = -1; dx <= 1 && _wallMap[x, y]; dx++) {
					for (int dy = -1; dy <= 1; dy++) {
						int nx = x + dx;
						int ny = y + dy;
						if (nx >= 0 && ny >= 0 && nx < width && ny < height && !_wallMap[nx, ny]) {
							_sparseWallMap[x, y] = true;
						}
					}
				}
			}
		}
		spawnWalls(_wallMap, _sparseWallMap, width, height);

		Vector2 playerPos = new Vector2(-1, -1);
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				string code = grid[x, y];
				if (code == "ex") {
					playerPos = new Vector2(x, y);
				}
				else if (code[0] == 'g' && code != "g0" && code != "g1") {
					DungeonTile.spawnTile(DungeonManager.instance.allTiles[int.Parse(code.Substring(1)) - 1], new Vector2(x, y), DungeonManager.instance.transform);
				}
				else if (code[0] == 'l') {
					DungeonTile.spawnTile(getLocalPrefab(int.Parse(code.Substring(1))), new Vector2(x, y), DungeonManager.instance.transform);
				}
				else if (code.StartsWith("id:") && tilePrefabFromID(code.Substring(3)) != null) {
					DungeonTile.spawnTile(tilePrefabFromID(code.Substring(3)), new Vector2(x, y), DungeonManager.instance.transform);
				}
			}
		}

		if (DungeonManager.useCustomPlayerLocation) {
			playerPos = DungeonManager.customPlayerLocation;
		}
		DungeonTile.spawnTile(GlobalLevelPrefabs.prefabs.playerPrefab, playerPos, DungeonManager.instance.transform);
	}

	// The grid's codes by [x, y], y = 0 at the bottom
	protected string[,] readGrid()
	{
		string text = initialGridFile.text.Trim();
		string[,] grid;
		if (!isTiledFile) {
			string[] lines = text.Split('\n');
			grid = new string[lines[0].Split(',').Length, lines.Length];
			for (int y = 0; y < lines.Length; y++) {
				string[] codes = lines[lines.Length - y - 1].Trim().Split(',');
				for (int x = 0; x < grid.GetLength(0); x++) {
					grid[x, y] = codes[x].Trim();
				}
			}
			return grid;
		}

		JSONTilemap map = JsonUtility.FromJson<JSONTilemap>(text);
		grid = new string[map.width, map.height];
		for (int x = 0; x < map.width; x++) {
			for (int y = 0; y < map.height; y++) {
				grid[x, y] = "g0";
			}
		}
		foreach (JSONTilemapLayer layer in map.layers) {
			if (layer.type == "tilelayer") {
				for (int i = 0; i < layer.data.Length; i++) {
					if (layer.data[i] > 0) {
						grid[i % map.width, map.height - 1 - i / map.width] = TiledDatabase.tilePidFromId(layer.data[i] - 1);
					}
				}
			}
			else if (layer.type == "objectgroup") {
				foreach (JSONTilemapObject obj in layer.objects) {
					if (obj.properties != null && !string.IsNullOrEmpty(obj.properties.pid)) {
						int x = (int)(obj.x / (2f * CameraResize.PTMRatio));
						int y = (int)(obj.y / (2f * CameraResize.PTMRatio)) - 1;
						grid[x, map.height - y - 1] = obj.properties.pid;
					}
				}
			}
		}
		return grid;
	}

	// A wall tile on every wall piece, its sprite chosen by which of its four neighbours are walls too
	public void spawnWalls(bool[,] wallMap, bool[,] wallPieces, int width, int height)
	{
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				if (!wallPieces[x, y]) {
					continue;
				}
				int wallIndex = 0;
				if (y + 1 < height && wallMap[x, y + 1]) wallIndex += 1;
				if (x + 1 < width && wallMap[x + 1, y]) wallIndex += 2;
				if (y > 0 && wallMap[x, y - 1]) wallIndex += 4;
				if (x > 0 && wallMap[x - 1, y]) wallIndex += 8;
				if (wallIndex > GlobalLevelPrefabs.prefabs.wallSprites.Length) {
					wallIndex = 0;
				}

				GameObject wallObj = new GameObject("Wall");
				wallObj.transform.parent = DungeonManager.instance.transform;
				wallObj.AddComponent<SpriteRenderer>().sprite = GlobalLevelPrefabs.getWallSprite(wallIndex);
				DungeonTile wall = wallObj.AddComponent<DungeonTile>();
				wall.gridPos = new Vector2(x, y);
				Vector2 actualPos = DungeonManager.instance.toActualCoord(wall.gridPos);
				wall.x = actualPos.x;
				wall.y = actualPos.y;
				wall.init();
				wall.type = DungeonTile.TileTypes.WALL;
				wall.addSelfToGrid();
			}
		}
	}

	public GameObject tilePrefabFromID(string tileID)
	{
		foreach (GameObject localPrefab in localPrefabs) {
			if (localPrefab.GetComponent<DungeonTile>().tileID == tileID) {
				return localPrefab;
			}
		}
		return null;
	}

	public GameObject getLocalPrefab(int index)
	{
		return localPrefabs[index];
	}
}

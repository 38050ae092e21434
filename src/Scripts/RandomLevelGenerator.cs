using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds floors by letting random walkers ("floor makers") carve tiles around the origin, then
/// walls, player, enemies and exit.
/// </summary>
public class RandomLevelGenerator : LevelGenerator {
	// The tiles we can use to make floors
	public GameObject[] floorMakerProps;

	// The maximum number of floor tiles we will make before we stop
	public int maxNumFloors = 110;

	// The minimum number of enemies we'll spawn for this level
	public int minEnemies = 3;

	// The maximum number of enemies we'll spawn for this level
	public int maxEnemies = 3;

	// The minimum number of tiles away from the player the enemies must be to spawn
	public int minEnemyDistFromPlayer = 2;

	// The enemy prefabs that must be spawned in the level
	public GameObject[] mustSpawnEnemyPrefabs;

	// The enemy prefabs that may be spawned in the level
	public GameObject[] maybeSpawnEnemyPrefabs;

	// The locations of the floor tiles
	protected HashSet<Vector2> _floorLocations;

	// The position of the player for generation purposes
	protected Vector2 _playerPos;

	// Used to generate floors; the values must be tuned to properly generate floors
	protected class FloorMaker {
		// The current loc
		protected int _currentX;
		protected int _currentY;
		
		// The direction we're facing currently
		public LevelGenerator.Dir currentDir;
		
		// The chance that we'll make a smaller room instead of a single tile
		public float roomChance = 0.25f;
		
		// The width of the room we'll make
		public int roomWidth = 2;
		
		// The height of the room we'll make
		public int roomHeight = 2;
		
		// The chance that we will turn left
		public float turnLeftChance = 0.25f;
		
		// The chance that we will turn right
		public float turnRightChance = 0.25f;
		
		// The chance that we will turn 180
		public float turn180Chance = 0;

		// The maximum amount of floor makers we'll let exist at the same time
		public int maxFloorMakers = 3;

		// The chance we'll spawn a new floor maker
		public float spawnFloorMakerChance;

		// The number of floor makers that must exist before we'll delete ourselves
		public int minFloorMakersBeforeDelete = 3;

		// The chance we'll delete ourselves
		public float deleteChance = 0.2f;

		// Copy a floor maker with the properties from the descriptor
		public FloorMaker(FloorMakerDescriptor properties) {
			this.roomChance = properties.roomChance;
			this.roomWidth = properties.roomWidth;
			this.roomHeight = properties.roomHeight;
			this.turnLeftChance = properties.turnLeftChance;
			this.turnRightChance = properties.turnRightChance;
			this.turn180Chance = properties.turn180Chance;
			this.currentDir = properties.startingDir;
			this.maxFloorMakers = properties.maxFloorMakers;
			this.spawnFloorMakerChance = properties.spawnFloorMakerChance;
			this.minFloorMakersBeforeDelete = properties.minFloorMakersBeforeDelete;
			this.deleteChance = properties.deleteChance;
		}

		// Copy a floor maker with the properties from an existing floor maker
		public FloorMaker(FloorMaker makerToCopy) {
			this._currentX = makerToCopy._currentX;
			this._currentY = makerToCopy._currentY;
			this.roomChance = makerToCopy.roomChance;
			this.roomWidth = makerToCopy.roomWidth;
			this.roomHeight = makerToCopy.roomHeight;
			this.turnLeftChance = makerToCopy.turnLeftChance;
			this.turnRightChance = makerToCopy.turnRightChance;
			this.turn180Chance = makerToCopy.turn180Chance;
			this.currentDir = GlobalFuncs.getRandom(new LevelGenerator.Dir[] { LevelGenerator.Dir.Up, LevelGenerator.Dir.Right, LevelGenerator.Dir.Down, LevelGenerator.Dir.Left });
			this.maxFloorMakers = makerToCopy.maxFloorMakers;
			this.spawnFloorMakerChance = makerToCopy.spawnFloorMakerChance;
			this.minFloorMakersBeforeDelete = makerToCopy.minFloorMakersBeforeDelete;
			this.deleteChance = makerToCopy.deleteChance;
		}

		// A floor maker with default properties
		public FloorMaker() {}

		// Convert the make direction to a left turn
		protected static LevelGenerator.Dir turnLeft(LevelGenerator.Dir dir) {
			switch (dir) {
			case LevelGenerator.Dir.Up:
				return LevelGenerator.Dir.Left;
			case LevelGenerator.Dir.Right:
				return LevelGenerator.Dir.Up;
			case LevelGenerator.Dir.Down:
				return LevelGenerator.Dir.Right;
			case LevelGenerator.Dir.Left:
				return LevelGenerator.Dir.Down;
			}

			// Only reached for a value outside the four directions, which is returned unchanged.
			return dir;
		}

		// Convert the make direction to a right turn
		protected static LevelGenerator.Dir turnRight(LevelGenerator.Dir dir) {
			switch (dir) {
			case LevelGenerator.Dir.Up:
				return LevelGenerator.Dir.Right;
			case LevelGenerator.Dir.Right:
				return LevelGenerator.Dir.Down;
			case LevelGenerator.Dir.Down:
				return LevelGenerator.Dir.Left;
			case LevelGenerator.Dir.Left:
				return LevelGenerator.Dir.Up;
			}
			
			return dir;
		}

		// Convert a make direction to a 180 turn
		protected static LevelGenerator.Dir turnAround(LevelGenerator.Dir dir) {
			switch (dir) {
			case LevelGenerator.Dir.Up:
				return LevelGenerator.Dir.Down;
			case LevelGenerator.Dir.Right:
				return LevelGenerator.Dir.Left;
			case LevelGenerator.Dir.Down:
				return LevelGenerator.Dir.Up;
			case LevelGenerator.Dir.Left:
				return LevelGenerator.Dir.Right;
			}
			
			return dir;
		}

		// Make a step, adding the floor tiles the maker created to the HashSet
		public void floorMakerStep(HashSet<Vector2> floorLocations) {
			// Add the floor we're making based on our room chance
			if (Random.value < this.roomChance) {
				// The room grows toward +x and +y from the current tile. The default 2x2 adds 4
				// tiles, and overlaps collapse in the HashSet.
				for (int x = 0; x < this.roomWidth; x++) {
					for (int y = 0; y < this.roomHeight; y++) {
						floorLocations.Add(new Vector2(_currentX + x, _currentY + y));
					}
				}
			} else {
				floorLocations.Add(new Vector2(_currentX, _currentY));
			}

			// Move to the next tile
			if (this.currentDir == LevelGenerator.Dir.Up) {
				_currentY++;
			} else if (this.currentDir == LevelGenerator.Dir.Right) {
				_currentX++;
			} else if (this.currentDir == LevelGenerator.Dir.Down) {
				_currentY--;
			} else if (this.currentDir == LevelGenerator.Dir.Left) {
				_currentX--;
			}

			// Decide on our next direction
			float rand = Random.value;
			// One roll is split into cumulative bands. With defaults 0.25/0.25/0, below 0.25 turns
			// left, below 0.5 turns right, and the rest goes straight.
			if (rand < this.turnLeftChance) {
				this.currentDir = turnLeft(this.currentDir);
			} else if (rand < this.turnLeftChance + this.turnRightChance) {
				this.currentDir = turnRight(this.currentDir);
			} else if (rand < this.turnLeftChance + this.turnRightChance + this.turn180Chance) {
				this.currentDir = turnAround(this.currentDir);
			}
		}

		// Determine if we will spawn a new floor maker based on our current floor maker count
		public bool shouldSpawnNewFloorMaker(int numFloorMakers) {
			// Strictly below the cap, so the count never exceeds maxFloorMakers through this
			// check.
			return (numFloorMakers < this.maxFloorMakers && Random.value <= this.spawnFloorMakerChance);
		}

		// Determine if we will delete this floor maker
		public bool shouldDeleteFloorMaker(int numFloorMakers) {
			// Strictly more than the minimum, so the population can't drop below
			// minFloorMakersBeforeDelete this way.
			return (numFloorMakers > this.minFloorMakersBeforeDelete && Random.value <= this.deleteChance);
		}
	}

	public override void generateLevel () {
		// Set up the level prefab singleton
		GlobalLevelPrefabs.maybeInit(levelPrefabsPrefab);

		// Randomly generate the level around a center spot
		this._floorLocations = new HashSet<Vector2>();
		// Floor maker prefabs
		List<FloorMaker> floorMakers = new List<FloorMaker>();
		// Every prop needs a FloorMakerDescriptor. Every maker starts at (0,0), so the origin is
		// always floor.
		foreach (GameObject floorMakerPrefab in this.floorMakerProps) {
			// Get the floor descriptor
			FloorMakerDescriptor desc = floorMakerPrefab.GetComponent<FloorMakerDescriptor>();
			
			// Add this floor into the list of floor makers we can use
			FloorMaker gen = new FloorMaker(desc);
			floorMakers.Add(gen);
		}
		
		// If no floor descriptors were found, create a generic one for use
		if (floorMakers.Count == 0) {
			FloorMaker gen = new FloorMaker();
			floorMakers.Add(gen);
		}
		
		// Floors to remove and add
		List<FloorMaker> floorMakersToRemove = new List<FloorMaker>();
		List<FloorMaker> floorMakersToAdd = new List<FloorMaker>();
		// Keep generating floors until we reach the max
		while (this._floorLocations.Count <= this.maxNumFloors) {
			// Remove floors
			foreach (FloorMaker floorMaker in floorMakersToRemove) {
				floorMakers.Remove(floorMaker);
			}
			floorMakersToRemove.Clear();
			
			// Add floors
			foreach (FloorMaker floorMaker in floorMakersToAdd) {
				floorMakers.Add(floorMaker);
			}
			floorMakersToAdd.Clear();

			// Step each floor maker first
			foreach (FloorMaker floorMaker in floorMakers) {
				floorMaker.floorMakerStep(this._floorLocations);

				// Add floor makers
				int numFloorMakers = floorMakers.Count + floorMakersToAdd.Count - floorMakersToRemove.Count;
				if (floorMaker.shouldSpawnNewFloorMaker(numFloorMakers)) {
					floorMakersToAdd.Add(new FloorMaker(floorMaker));
					// The new child is counted before the delete check, so spawning can make the
					// parent eligible for deletion.
					numFloorMakers++;
				}

				// Remove the floor maker
				if (floorMaker.shouldDeleteFloorMaker(numFloorMakers)) {
					floorMakersToRemove.Add(floorMaker);
				}
			}
		}

		// Find the bounds of the floor
		int minX = 0;
		int minY = 0;
		int maxX = 0;
		int maxY = 0;
		foreach (Vector2 pos in this._floorLocations) {
			if ((int)pos.x < minX) {
				minX = (int)pos.x;
			}
			if ((int)pos.y < minY) {
				minY = (int)pos.y;
			}
			if ((int)pos.x > maxX) {
				maxX = (int)pos.x;
			}
			if ((int)pos.y > maxY) {
				maxY = (int)pos.y;
			}
		}

		// Span plus one, plus a wall border on each side. minX -5 and maxX 7 give width 15, and
		// zeroRow 6 maps x -5 to column 1. zeroRow is an x offset and zeroCol a y offset.
		int gridWidth = maxX - minX + 3;
		int zeroRow = 1 - minX;
		int gridHeight = maxY - minY + 3;
		int zeroCol = 1 - minY;

		bool[,] wallMap = new bool[gridWidth, gridHeight];
		for (int x = 0; x < gridWidth; x++) {
			for (int y = 0; y < gridHeight; y++) {
				// All spots in the walls start as true
				wallMap[x, y] = true;
			}
		}
		DungeonManager.instance.gridWidth = gridWidth;
		DungeonManager.instance.gridHeight = gridHeight;
		foreach (Vector2 pos in this._floorLocations) {
			int x = (int)pos.x + zeroRow;
			int y = (int)pos.y + zeroCol;
			wallMap[x, y] = false;
		}

		// Defines actual wall pieces
		bool[,] wallPieces = new bool[gridWidth, gridHeight];
		// A wall cell keeps a piece only if one of its 8 neighbours is floor. Solid interior wall
		// gets none, and the bounds checks guard the edges.
		for (int x = 0; x < gridWidth; x++) {
			for (int y = 0; y < gridHeight; y++) {
				wallPieces[x, y] = wallMap[x, y];
				if (!wallMap[x, y]) {
					continue;
				}
				if (x > 0 && !wallMap[x - 1, y]) {
					continue;
				}
				if (x < gridWidth - 1 && !wallMap[x + 1, y]) {
					continue;
				}
				if (y > 0 && !wallMap[x, y - 1]) {
					continue;
				}
				if (y < gridHeight - 1 && !wallMap[x, y + 1]) {
					continue;
				}
				if (x > 0 && y > 0 && !wallMap[x - 1, y - 1]) {
					continue;
				}
				if (x < gridWidth - 1 && y > 0 && !wallMap[x + 1, y - 1]) {
					continue;
				}
				if (x > 0 && y < gridHeight - 1 && !wallMap[x - 1, y + 1]) {
					continue;
				}
				if (x < gridWidth - 1 && y < gridHeight - 1 && !wallMap[x + 1, y + 1]) {
					continue;
				}
				wallPieces[x, y] = false;
			}
		}

		// The layers must exist before the player, enemies and exit are written into them.
		DungeonManager.instance.floorLayer = new DungeonTile[gridWidth, gridHeight];
		DungeonManager.instance.creatureLayer = new DungeonTile[gridWidth, gridHeight];

		// Spawn the walls
		spawnWalls(wallMap, wallPieces, gridWidth, gridHeight);

		// Spawn the player
		GameObject playerObj = (GameObject)GameObject.Instantiate(GlobalLevelPrefabs.prefabs.playerPrefab);
		playerObj.transform.parent = DungeonManager.instance.transform;
		playerObj.transform.localScale = Vector3.one;
		DungeonTile playerTile = playerObj.GetComponent<DungeonTile>();
		// The player stands on the origin, which is always floor.
		playerTile.gridPos = new Vector2(zeroRow, zeroCol);
		Vector2 actualPos = DungeonManager.instance.toActualCoord(playerTile.gridPos);
		playerTile.x = actualPos.x;
		playerTile.y = actualPos.y;
		playerTile.init();
		DungeonManager.instance.creatureLayer[zeroRow, zeroCol] = playerTile;
		this._playerPos = playerTile.gridPos;

		// Spawn the enemies
		int numDesiredEnemies = Random.Range(this.minEnemies, this.maxEnemies + 1);
		List<Vector2> emptySpots = new List<Vector2>(this._floorLocations.Count);
		// Spots are rebuilt for each enemy because the previous enemy now occupies a cell. The
		// distance rule is strict, so the default 2 means at least 3 steps away.
		for (int enemyNum = 0; enemyNum < numDesiredEnemies; enemyNum++) {
			emptySpots.Clear();
			for (int x = 0; x < gridWidth; x++) {
				for (int y = 0; y < gridHeight; y++) {
					// Make sure there's no wall here and no player here
					int distFromPlayer = (int)Mathf.Abs(x - playerTile.gridPos.x) + (int)Mathf.Abs(y - playerTile.gridPos.y);
					if (!wallMap[x, y] && DungeonManager.instance.creatureLayer[x, y] == null && distFromPlayer > this.minEnemyDistFromPlayer) {
						emptySpots.Add(new Vector2(x, y));
					}
				}
			}
			
			// Spawn the enemy if there are any spawn spots left
			if (emptySpots.Count > 0) {
				Vector2 pos = GlobalFuncs.getRandom(emptySpots);
				GameObject enemyPrefab = null;
				// Must-spawn prefabs go in order by enemy number. If no spot is free on that turn,
				// that prefab is not retried.
				if (enemyNum < this.mustSpawnEnemyPrefabs.Length) {
					enemyPrefab = this.mustSpawnEnemyPrefabs[enemyNum];
				} else {
					enemyPrefab = GlobalFuncs.getRandom(this.maybeSpawnEnemyPrefabs);
				}
				GameObject enemyObj = (GameObject)GameObject.Instantiate(enemyPrefab);
				enemyObj.transform.parent = DungeonManager.instance.transform;
				enemyObj.transform.localScale = Vector3.one;
				DungeonTile enemyTile = enemyObj.GetComponent<DungeonTile>();
				enemyTile.gridPos = pos;
				Vector2 enemyActualPos = DungeonManager.instance.toActualCoord(enemyTile.gridPos);
				enemyTile.x = enemyActualPos.x;
				enemyTile.y = enemyActualPos.y;
				enemyTile.init();
				// Handle the creature layer setup
				DungeonManager.instance.creatureLayer[(int)pos.x, (int)pos.y] = enemyTile;
			}
		}

		// Spawn the exit
		emptySpots.Clear();
		for (int x = 0; x < gridWidth; x++) {
			for (int y = 0; y < gridHeight; y++) {
				// Make sure there's no wall here and no player here
				int distFromPlayer = (int)Mathf.Abs(x - playerTile.gridPos.x) + (int)Mathf.Abs(y - playerTile.gridPos.y);
				if (!wallMap[x, y] && DungeonManager.instance.creatureLayer[x, y] == null && distFromPlayer > this.minEnemyDistFromPlayer) {
					emptySpots.Add(new Vector2(x, y));
				}
			}
		}
		// Shuffling first varies which of the equally distant cells come first. The sort then puts
		// the farthest first.
		GlobalFuncs.shuffle(emptySpots);
		emptySpots.Sort(new System.Comparison<Vector2>(exitPosComparison));
		float chance = 0.4f;
		int i;
		// Stops at each index with chance 0.4: index 0 is 40%, index 1 24%, index 2 14.4%, and the
		// last takes the remainder. At least one candidate must exist, or emptySpots[0] throws.
		for (i = 0; i < emptySpots.Count - 1; i++) {
			if (Random.value <= chance) {
				break;
			}
		}
		Vector2 exitPos = emptySpots[i];
		GameObject exitObj = (GameObject)GameObject.Instantiate(GlobalLevelPrefabs.prefabs.stairsPrefab);
		exitObj.transform.parent = DungeonManager.instance.transform;
		exitObj.transform.localScale = Vector3.one;
		DungeonTile exitTile = exitObj.GetComponent<DungeonTile>();
		exitTile.gridPos = exitPos;
		Vector2 exitActualPos = DungeonManager.instance.toActualCoord(exitTile.gridPos);
		exitTile.x = exitActualPos.x;
		exitTile.y = exitActualPos.y;
		exitTile.init();
		// The exit goes in the floor layer, so it does not block creature placement.
		DungeonManager.instance.floorLayer[(int)exitPos.x, (int)exitPos.y] = exitTile;

		// Center the camera on the player
		Camera.main.transform.position = new Vector3(playerTile.transform.position.x, playerTile.transform.position.y, Camera.main.transform.position.z);
	}

	// Compare two positions for how close they are to the player
	protected int exitPosComparison(Vector2 pos1, Vector2 pos2) {
		// Positions farther from the player sort first, so the exit
		// is more likely to be placed far away
		int pos1Dist = (int)(Mathf.Abs(pos1.x - this._playerPos.x) + Mathf.Abs(pos1.y - this._playerPos.y));
		int pos2Dist = (int)(Mathf.Abs(pos2.x - this._playerPos.x) + Mathf.Abs(pos2.y - this._playerPos.y));
		if (pos1Dist < pos2Dist) {
			return 1;
		} else if (pos1Dist > pos2Dist) {
			return -1;
		} else {
			return 0;
		}
	}
}

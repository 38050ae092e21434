/*
 * Builds an encounter room from a text grid asset, which is either comma-separated rows or a Tiled
 * JSON map, turning it into a grid of string codes indexed [x,y] with y=0 at the bottom.
 * generateLevel then works out the wall layout and resets the DungeonManager floor and creature
 * layers. It places walls, instantiates the tiles named by grid codes, fills marked spawn spots
 * with enemies and deck builders from the configured prefab arrays, and frames the grid with edge
 * objects. Spawn spots and the exit are collected during the tile pass, so the spawning steps
 * depend on that pass running first.
 */
using UnityEngine;
using System.Collections.Generic;

public class EncounterRoom : LevelGenerator {

	// Edge objects
	public GameObject topEdgePrefab;
	public GameObject topRightEdgePrefab;
	public GameObject rightEdgePrefab;
	public GameObject bottomRightEdgePrefab;
	public GameObject bottomEdgePrefab;
	public GameObject bottomLeftEdgePrefab;
	public GameObject leftEdgePrefab;
	public GameObject topLeftEdgePrefab;

	// Grid points, read in from special symbols in the initial grid
	protected List<Vector2> _possibleEnemyPositions;
	/// <summary>
	/// Cells marked "ed" go into both lists; enemies are placed first, so such a cell taken by an
	/// enemy is no longer free for a deck builder.
	/// </summary>
	protected List<Vector2> _possibleDeckBuilderPositions;

	// Settings:
	public bool overrideEnemyLevels = true;
	/// <summary>
	/// Applied only to randomly spawned enemies and only while overrideEnemyLevels is true; enemies
	/// placed directly by grid codes keep their own level.
	/// </summary>
	public int enemyLevel = 1;

	// Stuff to spawn:
	public GameObject[] mustSpawnEnemies;
	public GameObject[] maybeSpawnEnemies;
	public int minNumEnemies = 2;
	/// <summary>
	/// Both bounds are inclusive because the call site adds one to the max; the count actually
	/// spawned can be lower if spots or prefabs run out.
	/// </summary>
	public int maxNumEnemies = 2;
	//
	public GameObject[] mustSpawnDeckBuilders;
	/// <summary>
	/// Drawn through nextMaybeSpawnDeckBuilder, which walks the array in shuffled order and
	/// reshuffles when it reaches the end.
	/// </summary>
	public GameObject[] maybeSpawnDeckBuilders;
	public int minNumDeckBuilders = 2;
	public int maxNumDeckBuilders = 2;
	/// <summary>
	/// Next slot to hand out; reaching Length triggers a reshuffle and a restart at 0.
	/// </summary>
	protected int _maybeSpawnDeckBuilderIndex;
	//
	protected Vector2 _exitPos;


	/// <summary>
	/// Needs a non-empty array, which the caller checks. Example with three entries: successive
	/// calls return slots 0, 1 and 2, then the fourth call reshuffles and returns the new slot 0.
	/// </summary>
	protected GameObject nextMaybeSpawnDeckBuilder() {
		if( _maybeSpawnDeckBuilderIndex >= maybeSpawnDeckBuilders.Length ) {
			GlobalFuncs.shuffle( maybeSpawnDeckBuilders );
			_maybeSpawnDeckBuilderIndex = 0;
		}
		return maybeSpawnDeckBuilders[_maybeSpawnDeckBuilderIndex++];
	}


	public Vector2 exitPos {
		get { return _exitPos; }
	}


	// Generate the level from the file:
	public override void generateLevel() { 

		// Set up lists
		_possibleEnemyPositions = new List<Vector2>();
		_possibleDeckBuilderPositions = new List<Vector2>();

		// If we don't have it already, set up the global level descriptors:
		GlobalLevelPrefabs.maybeInit( levelPrefabsPrefab );

		// Split file into lines, map each coordinate to the point on the grid
		// (with 0 being at the bottom left) and then set up the tiles:
		string txt = initialGridFile.text.Trim();
		int width;
		int height;
		string[,] grid;
		if( !isTiledFile ) {
			// Each row is trimmed, which also drops a trailing carriage return. Width comes from
			// the first row's field count, so every later row needs at least that many fields.
			string[] lines = txt.Trim().Split('\n');
			width = lines[0].Split(',').Length;
			height = lines.Length;
			grid = new string[width,height];
			for( int y = 0; y < height; y++ ) {
				// Text rows run top to bottom, so grid row y reads line height-y-1: with height 3,
				// y=0 reads the last line and y=2 reads the first.
				string line = lines[height-y-1].Trim();
				string[] lineParts = line.Split(',');
				for( int x = 0; x < width; x++ ) {
					grid[x,y] = lineParts[x];
				}
			}
		}
		else {
			// Layers are applied in array order, so a later layer overwrites an earlier one at the
			// same cell.
			JSONTilemap jsonTilemap = JsonUtility.FromJson<JSONTilemap>( txt );
			width = jsonTilemap.width;
			height = jsonTilemap.height;
			grid = new string[width,height];
			// By default we represent nothingness with g0:
			for( int x = 0; x < width; x++ ) {
				for( int y = 0; y < height; y++ ) {
					grid[x,y] = "g0";
				}
			}
			// For each layer, do something special:
			foreach( JSONTilemapLayer layer in jsonTilemap.layers ) {

				// For tile layers, read the tile symbols from the data array:
				if( layer.type == "tilelayer" ) {
					for( int y = 0; y < height; y++ ) {
						// data runs row by row from the top, with index y*width+x; e.g. width 10,
						// x=3, y=2 reads entry 23 and writes grid row height-3.
						int actualY = height - y - 1;
						for( int x = 0; x < width; x++ ) {
							int i = y * width + x;

							int id = layer.data[i];
							// A zero or negative id leaves whatever an earlier layer or the g0
							// default put in the cell.
							if( id <= 0 ) {
								continue; // No tile here
							}
							// Ids in data are one above the index tilePidFromId takes, so id 5
							// looks up entry 4.
							id--;

							grid[x,actualY] = TiledDatabase.tilePidFromId( id );
						}
					}
				}
				// For object layers, read the properties from there:
				else if( layer.type == "objectgroup" ) {
					foreach( JSONTilemapObject obj in layer.objects ) {
						if( obj.properties.pid == string.Empty || obj.properties.pid == null ) {
							continue; // No tile here
						}
						// Pixel positions become cells by dividing by 2*PTMRatio and truncating. y
						// is shifted down one row before inversion; e.g. with height 10, a y that
						// divides to 4 becomes 3, then 10-3-1 = 6.
						int x = (int)(obj.x / (2f*CameraResize.PTMRatio));
						int y = (int)(obj.y / (2f*CameraResize.PTMRatio)) - 1;
						// Invert y:
						y = height - y - 1;
						grid[x,y] = obj.properties.pid;
					}
				}
			}
		}
		// Set before spawnWalls, the tile pass and spawnEdgeObjs run; spawnEdgeObjs reads these
		// values rather than the local ones.
		DungeonManager.instance.gridWidth = width;
		DungeonManager.instance.gridHeight = height;

		// Determine edges using a masking strategy. First locate every wall:
		bool[,] isWallAtPoint = new bool[width,height];
		// g1 is always a wall; each w2 cell becomes a wall with probability one half, rolled anew
		// on every generation, so one file can give different layouts.
		for( int x = 0; x < width; x++ ) {
			for( int y = 0; y < height; y++ ) {
				string tileID = grid[x,y];
				if( tileID == "g1" ) {
					isWallAtPoint[x,y] = true;
				}
				else if( tileID == "w2" ) {
					isWallAtPoint[x,y] = ( Random.value <= 0.5f );
				}
			}
		}
		// Look through for walls that don't reside between any floors:
		bool[,] removeMasksAtPoint = new bool[width,height];
		// The result is true for a wall that touches at least one non-wall among its eight
		// neighbours, and false for non-walls and for walls enclosed by walls. Neighbours outside
		// the grid count as walls, so a corner wall with only walls next to it comes out false.
		for( int x = 0; x < width; x++ ) {
			for( int y = 0; y < height; y++ ) {
				removeMasksAtPoint[x,y] = isWallAtPoint[x,y];
				if( !isWallAtPoint[x,y] ) {
					continue;
				}
				if( ( x > 0 ) && !isWallAtPoint[x-1,y] ) {
					continue;
				}
				if( ( x < width-1 ) && !isWallAtPoint[x+1,y] ) {
					continue;
				}
				if( ( y > 0 ) && !isWallAtPoint[x,y-1] ) {
					continue;
				}
				if( ( y < height-1 ) && !isWallAtPoint[x,y+1] ) {
					continue;
				}
				if( ( x > 0 ) && ( y > 0 ) && !isWallAtPoint[x-1,y-1] ) {
					continue;
				}
				if( ( x < width-1 ) && ( y > 0 ) && !isWallAtPoint[x+1,y-1] ) {
					continue;
				}
				if( ( x > 0 ) && ( y < height-1 ) && !isWallAtPoint[x-1,y+1] ) {
					continue;
				}
				if( ( x < width-1 ) && ( y < height-1 ) && !isWallAtPoint[x+1,y+1] ) {
					continue;
				}
				removeMasksAtPoint[x,y] = false;
			}
		}


		// Clear arrays
		DungeonManager.instance.floorLayer = new DungeonTile[width,height];
		DungeonManager.instance.creatureLayer = new DungeonTile[width,height];
		
		// Spawn in walls:
		spawnWalls( isWallAtPoint, removeMasksAtPoint, width, height );

		// Instantiate our tiles
		// Iterate forward so floor tiles will get laid down before other kinds of tiles:
		for( int x = 0; x < width; x++ ) {
			for( int y = 0; y < height; y++ ) {
 
				// See if the grid has something here:
				string gridValue = grid[x,y];

				if( gridValue == "xx" ) { // Empty
					continue;
				}
				else if( gridValue == "ee" ) { // Possible enemy spawn spot
					_possibleEnemyPositions.Add( new Vector2( x, y ) );
				}
				else if( gridValue == "dd" ) { // Possible deck builder spawn spot
					_possibleDeckBuilderPositions.Add( new Vector2( x, y ) );
				}
				else if( gridValue == "ed" ) { // Possible enemy or deck builder spawn spot
					_possibleEnemyPositions.Add( new Vector2( x, y ) );
					_possibleDeckBuilderPositions.Add( new Vector2( x, y ) );
				}
				else if( gridValue == "ex" ) { // Exit position
					_exitPos = new Vector2( x, y );
				}


				// Handle generic prefabs first:
				if( gridValue[0] == 'g' ) {
					// g codes are one-based into allTiles: g2 instantiates allTiles[1].
					int prefabIndex = int.Parse( gridValue.Substring(1) );
					if( ( prefabIndex == 0 ) || ( prefabIndex == 1 ) ) {
						// Skip air and wall tiles
						continue;
					}

					// gridPos and the toActualCoord position are set before init and addSelfToGrid
					// are called; every placement branch follows this order.
					GameObject newObj = Instantiate( DungeonManager.instance.allTiles[prefabIndex-1] );
					newObj.transform.parent = DungeonManager.instance.transform;
					newObj.transform.localScale = Vector3.one;
					DungeonTile newTile = newObj.GetComponent<DungeonTile>();
					newTile.gridPos = new Vector2( x, y );
					Vector2 actualGridPos = DungeonManager.instance.toActualCoord( newTile.gridPos );
					newTile.x = actualGridPos.x;
					newTile.y = actualGridPos.y;
					newTile.init();
					newTile.addSelfToGrid();
				}

				// Handle local prefabs:
				else if( gridValue[0] == 'l' ) {
					Debug.Log( gridValue );
					// l codes index localPrefabs from zero, unlike g codes: l0 is localPrefabs[0].
					int prefabIndex = int.Parse( gridValue.Substring(1) );

					GameObject newObj = Instantiate( localPrefabs[prefabIndex] );
					newObj.transform.parent = DungeonManager.instance.transform;
					newObj.transform.localScale = Vector3.one;
					DungeonTile newTile = newObj.GetComponent<DungeonTile>();
					newTile.gridPos = new Vector2( x, y );
					Vector2 actualGridPos = DungeonManager.instance.toActualCoord( newTile.gridPos );
					newTile.x = actualGridPos.x;
					newTile.y = actualGridPos.y;
					newTile.init();
					newTile.addSelfToGrid();
				}

				// Handle special prefabs:
				else if( gridValue.StartsWith( "id:" ) ) {
					// The first local prefab whose tileID matches is used; an unknown id places
					// nothing.
					string id = gridValue.Substring(3);
					// Search through known local prefabs:
					GameObject prefab = null;
					foreach( GameObject localPrefab in localPrefabs ) {
						if( localPrefab.GetComponent<DungeonTile>().tileID == id ) {
							prefab = localPrefab;
							break;
						}
					}
					if( prefab != null ) {
						GameObject newObj = Instantiate( prefab );
						newObj.transform.parent = DungeonManager.instance.transform;
						newObj.transform.localScale = Vector3.one;
						DungeonTile newTile = newObj.GetComponent<DungeonTile>();
						newTile.gridPos = new Vector2( x, y );
						Vector2 actualGridPos = DungeonManager.instance.toActualCoord( newTile.gridPos );
						newTile.x = actualGridPos.x;
						newTile.y = actualGridPos.y;
						newTile.init();
						newTile.addSelfToGrid();
					}
				}

			}
		}


		// Spawn enemies
		List<Vector2> possibleSpawnPoints = new List<Vector2>( width*height );
		// Integer Random.Range excludes its upper bound, hence +1: min 2 and max 4 give 2, 3 or 4.
		int numToSpawn = Random.Range( minNumEnemies, maxNumEnemies+1 );
		foreach( Vector2 point in _possibleEnemyPositions ) {
			// Spots already holding a creature from the tile pass are left out.
			if( DungeonManager.instance.creatureLayer[(int)point.x,(int)point.y] == null ) {
				possibleSpawnPoints.Add( point );
			}
		}
		if( possibleSpawnPoints.Count > 0 ) {
			// Shuffling decides which free spots are used when there are more spots than enemies.
			GlobalFuncs.shuffle<Vector2>( possibleSpawnPoints );
		}
		for( int i = 0; i < possibleSpawnPoints.Count && i < numToSpawn; i++ ) {
			Vector2 point = possibleSpawnPoints[i];
			// Get the prefab to spawn:
			GameObject prefab = null;
			// The first mustSpawnEnemies.Length spawns use those prefabs in order, and the rest
			// are random picks from maybeSpawnEnemies with repeats allowed. Example: two must
			// entries and a count of 4 give must[0], must[1] and then two random picks.
			if( i < mustSpawnEnemies.Length ) {
				prefab = mustSpawnEnemies[i];
			}
			else if( maybeSpawnEnemies.Length > 0 ) {
				prefab = GlobalFuncs.getRandom<GameObject>( maybeSpawnEnemies );
			}
			// Error checking:
			if( prefab == null ) {
				// Without a prefab every remaining spawn is abandoned.
				break;
			}
			// Spawn tile:
			GameObject newObj = Instantiate( prefab );
			newObj.transform.parent = DungeonManager.instance.transform;
			newObj.transform.localScale = Vector3.one;
			DungeonTile newTile = newObj.GetComponent<DungeonTile>();
			newTile.gridPos = point;
			Vector2 actualGridPos = DungeonManager.instance.toActualCoord( point );
			newTile.x = actualGridPos.x;
			newTile.y = actualGridPos.y;
			// Set level of enemies maybe:
			if( overrideEnemyLevels ) {
				(newTile as DungeonEnemy).overrideDatabaseLevel = true;
				(newTile as DungeonEnemy).actualLevel = enemyLevel;
			}
			newTile.init();
			newTile.addSelfToGrid();
		}


		// The list is reused here; creatureLayer now holds the enemies just placed, so their cells
		// are not offered to deck builders.
		possibleSpawnPoints.Clear();
		numToSpawn = Random.Range( minNumDeckBuilders, maxNumDeckBuilders+1 );
		foreach( Vector2 point in _possibleDeckBuilderPositions ) {
			if( DungeonManager.instance.creatureLayer[(int)point.x,(int)point.y] == null ) {
				possibleSpawnPoints.Add( point );
			}
		}
		if( possibleSpawnPoints.Count > 0 ) {
			GlobalFuncs.shuffle<Vector2>( possibleSpawnPoints );
		}
		GlobalFuncs.shuffle<GameObject>( maybeSpawnDeckBuilders );
		for( int i = 0; i < possibleSpawnPoints.Count && i < numToSpawn; i++ ) {
			Vector2 point = possibleSpawnPoints[i];
			// Get the prefab to spawn:
			GameObject prefab = null;
			// Same rule as for enemies, except that extra deck builders come from
			// nextMaybeSpawnDeckBuilder instead of independent random picks.
			if( i < mustSpawnDeckBuilders.Length ) {
				prefab = mustSpawnDeckBuilders[i];
			}
			else if( maybeSpawnDeckBuilders.Length > 0 ) {
				prefab = nextMaybeSpawnDeckBuilder();
			}
			// Error checking:
			if( prefab == null ) {
				break;
			}
			// Spawn tile:
			GameObject newObj = Instantiate( prefab );
			newObj.transform.parent = DungeonManager.instance.transform;
			newObj.transform.localScale = Vector3.one;
			DungeonTile newTile = newObj.GetComponent<DungeonTile>();
			newTile.gridPos = point;
			Vector2 actualGridPos = DungeonManager.instance.toActualCoord( point );
			newTile.x = actualGridPos.x;
			newTile.y = actualGridPos.y;
			newTile.init();
			newTile.addSelfToGrid();
		}


		// Spawn in edge objects:
		spawnEdgeObjs();
	}


	/// <summary>
	/// Uses DungeonManager's gridWidth and gridHeight, so it must run after they are set. Top
	/// pieces sit at y = gridHeight, one row above the grid, while the others sit on row 0, column
	/// 0 and column gridWidth-1. Example with width 5 and height 4: corners at (0,0), (0,4), (4,4)
	/// and (4,0); top and bottom pieces at x = 1 to 3; left and right pieces at y = 1 to 3.
	/// </summary>
	protected void spawnEdgeObjs() {
		GameObject newObj;
		Vector2 actualLoc;
		
		// Corner objects:
		actualLoc = DungeonManager.instance.toActualCoord( new Vector2( 0, 0 ) );
		newObj = Instantiate( bottomLeftEdgePrefab );
		newObj.transform.parent = DungeonManager.instance.transform;
		newObj.transform.localPosition = actualLoc;
		//
		actualLoc = DungeonManager.instance.toActualCoord( new Vector2( 0, DungeonManager.instance.gridHeight ) );
		newObj = Instantiate( topLeftEdgePrefab );
		newObj.transform.parent = DungeonManager.instance.transform;
		newObj.transform.localPosition = actualLoc;
		//
		actualLoc = DungeonManager.instance.toActualCoord( new Vector2( DungeonManager.instance.gridWidth-1, DungeonManager.instance.gridHeight ) );
		newObj = Instantiate( topRightEdgePrefab );
		newObj.transform.parent = DungeonManager.instance.transform;
		newObj.transform.localPosition = actualLoc;
		//
		actualLoc = DungeonManager.instance.toActualCoord( new Vector2( DungeonManager.instance.gridWidth-1, 0 ) );
		newObj = Instantiate( bottomRightEdgePrefab );
		newObj.transform.parent = DungeonManager.instance.transform;
		newObj.transform.localPosition = actualLoc;

		// Top objects:
		for( int x = 1; x < DungeonManager.instance.gridWidth-1; x++ ) {
			actualLoc = DungeonManager.instance.toActualCoord( new Vector2( x, DungeonManager.instance.gridHeight ) );
			newObj = Instantiate( topEdgePrefab );
			newObj.transform.parent = DungeonManager.instance.transform;
			newObj.transform.localPosition = actualLoc;
		}

		// Right objects:
		for( int y = 1; y < DungeonManager.instance.gridHeight; y++ ) {
			actualLoc = DungeonManager.instance.toActualCoord( new Vector2( DungeonManager.instance.gridWidth-1, y ) );
			newObj = Instantiate( rightEdgePrefab );
			newObj.transform.parent = DungeonManager.instance.transform;
			newObj.transform.localPosition = actualLoc;
		}

		// Bottom objects:
		for( int x = 1; x < DungeonManager.instance.gridWidth-1; x++ ) {
			actualLoc = DungeonManager.instance.toActualCoord( new Vector2( x, 0 ) );
			newObj = Instantiate( bottomEdgePrefab );
			newObj.transform.parent = DungeonManager.instance.transform;
			newObj.transform.localPosition = actualLoc;
		}

		// Left objects:
		for( int y = 1; y < DungeonManager.instance.gridHeight; y++ ) {
			actualLoc = DungeonManager.instance.toActualCoord( new Vector2( 0, y ) );
			newObj = Instantiate( leftEdgePrefab );
			newObj.transform.parent = DungeonManager.instance.transform;
			newObj.transform.localPosition = actualLoc;
		}
	}


}

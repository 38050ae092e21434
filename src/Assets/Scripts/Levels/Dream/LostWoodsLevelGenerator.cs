using UnityEngine;

public class LostWoodsLevelGenerator : LevelGenerator {
	public GameObject plantPrefab;

	/// <summary>
	/// Static so they carry across level switches. resetStatics clears index, directions and chat,
	/// but not the spawn position or direction. Those are only read when index &gt; 0, which
	/// initiateSwitch sets first.
	/// </summary>
	protected static int _currentWoodsIndex = 0;
	protected static Vector2 _nextPlayerSpawnPos;
	protected static ActiveDungeonTile.Dir _nextPlayerDir;
	/// <summary>
	/// 30 slots, filled from the deck on the first exit taken at index 0.
	/// </summary>
	protected static ActiveDungeonTile.Dir[] _expectedDirs = null;
	protected static int _resetChatIndex = 0;

	public GameObject darknessTilePrefab;
	protected DarknessTile[,] _darknessGrid;

	public static int currentWoodsIndex { get { return _currentWoodsIndex; }}

	public static int resetChatIndex { get { return _resetChatIndex; } set { _resetChatIndex = value; }}

	/// <summary>
	/// Call to reset our statics.
	/// </summary>
	public static void resetStatics() {
		_currentWoodsIndex = 0;
		_expectedDirs = null;
		_resetChatIndex = 0;
	}

	/// <summary>
	/// Generate the level! Optional overridden function(s) in DungeonManager
	///   that will be called (in this order):
	///   
	///   DungeonManager:       beforeLevelGenerated()
	///   DungeonManager:       beforeDeckGenerated()
	///   DungeonManager:       afterDeckGenerated()
	///   LevelGenerator:       generateLevel()
	///   LevelEvents:          onLevelFinishedLoaded()
	///   DungeonManager:       afterLevelGenerated()
	///   DungeonManager:       onLevelFinishedLoading()
	/// </summary>
	public override void generateLevel() {
		base.generateLevel();

		// Index > 0 means the player came through a correct exit. front_filer_3 is swapped for a
		// plant, and the player is placed at the spawn chosen in initiateSwitch.
		if (_currentWoodsIndex > 0) {
			DungeonTile frontFilerTile = DungeonManager.instance.findTileWithID("front_filer_3");
			// Position copied before the tile is destroyed.
			Vector2 gridPosBuffer = frontFilerTile.gridPos;
			DungeonManager.instance.removeCreatureFromGrid(frontFilerTile.gridPos);
			// By not calling removeSelfFromGrid, this is a bit riskier. We should be safe
			// as dungeonLevel should still be null, but be careful when changing that stuff.
			// This enemy shouldn't be dying ever, so it should be ok. :|
			Destroy(frontFilerTile.gameObject);

			DungeonTile.spawnTile(plantPrefab, gridPosBuffer, DungeonManager.instance.transform);

			// move our player to the next pos from the middle or bottom
			Vector2 actualPos = DungeonManager.instance.toActualCoord(_nextPlayerSpawnPos);
			DungeonManager.instance.player.x = actualPos.x;
			DungeonManager.instance.player.y = actualPos.y;
			DungeonManager.instance.player.movePosInGrid(_nextPlayerSpawnPos);
			DungeonManager.instance.player.gridPos = _nextPlayerSpawnPos;
			DungeonManager.instance.player.moveToPoint(actualPos, DungeonManager.instance.player.defaultMoveSpeed);
			DungeonManager.instance.player.faceDirection(_nextPlayerDir);
		} else {
			// Allocated once and reused. It is refilled in initiateSwitch whenever the index is
			// back at 0.
			if (_expectedDirs == null)
				_expectedDirs = new ActiveDungeonTile.Dir[30];

			// The deck must be in some sort of order, so shuffle it here!
			GlobalFuncs.shuffle(DungeonManager.instance.currentDeck);
			DungeonManager.instance.deck.updateDeck();
		}

		// now generate our darkness grid
		_darknessGrid = new DarknessTile[DungeonManager.instance.gridWidth,DungeonManager.instance.gridHeight];
		for (int x = 0; x < DungeonManager.instance.gridWidth; x++) {
			for (int y = 0; y < DungeonManager.instance.gridHeight; y++) {
				// Only the two outermost rings get darkness. For a 10x8 grid that is x in
				// {0,1,8,9} or y in {0,1,6,7}.
				if (x <= 1 || x >= DungeonManager.instance.gridWidth-2 || y <= 1 || y >= DungeonManager.instance.gridHeight-2) {
					GameObject darknessObj = GameObject.Instantiate(darknessTilePrefab);

					darknessObj.transform.parent = DungeonManager.instance.transform;
					Vector2 actualPos = DungeonManager.instance.toActualCoord(new Vector2(x, y));
					darknessObj.transform.localPosition = actualPos;
					
					DarknessTile tile = darknessObj.GetComponent<DarknessTile>();
					tile.gridX = x;
					tile.gridY = y;
					_darknessGrid[x, y] = tile;
				} else {
					_darknessGrid[x, y] = null;
				}
			}
		}

		// A separate pass, so each tile's updateSprites sees the fully built grid.
		for (int x = 0; x < DungeonManager.instance.gridWidth; x++) {
			for (int y = 0; y < DungeonManager.instance.gridHeight; y++) {
				if (_darknessGrid[x, y] != null)
					_darknessGrid[x, y].updateSprites(_darknessGrid);
			}
		}
	}

	/// <summary>
	/// Initiates the switch to the next level.
	/// </summary>
	/// <param name="exit">Exit.</param>
	public void initiateSwitch(LostWoodsExit exit) {
		// before others
		if (_currentWoodsIndex == 0) {
			// generate our expected directions for the next few levels
			int currentDirIndex = 0;
			// Walks the deck from last card to first. Each card adds numCards copies of its
			// direction; cards matching no prefix count as Up. For example, a last card "paper"
			// with SpecialValue2 of 2 yields Right, Right first. Counts must total at most 30, and
			// the attributes must parse as integers.
			for (int i = DungeonManager.instance.currentDeck.Count-1; i >= 0; i--) {
				string curCard = DungeonManager.instance.currentDeck[i];

				int numCards = 0;
				ActiveDungeonTile.Dir curDir = ActiveDungeonTile.Dir.Up;
				
				if (curCard.StartsWith("rock"))
					curDir = ActiveDungeonTile.Dir.Up;
				else if (curCard.StartsWith("paper"))
					curDir = ActiveDungeonTile.Dir.Right;
				else if (curCard.StartsWith("scissors"))
					curDir = ActiveDungeonTile.Dir.Down;

				// mana cards read SpecialValue instead of SpecialValue2.
				if (curCard.StartsWith("mana")) {
					curDir = ActiveDungeonTile.Dir.Left;
					numCards = int.Parse(CardsDatabase.getAttribute(curCard, "SpecialValue"));
				} else {
					numCards = int.Parse(CardsDatabase.getAttribute(curCard, "SpecialValue2"));
				}

				for (int j = 0; j < numCards; j++) {
					_expectedDirs[currentDirIndex] = curDir;
					currentDirIndex++;
				}
			}
		}
		// set our visual switch to whatever direction
		TransitionEffect.TransitionMode switchToMode = TransitionEffect.TransitionMode.Random;

		// figure out which direction player should spawn, and where they should appear
		if (exit.exitDirection == ActiveDungeonTile.Dir.Up) {
			switchToMode = TransitionEffect.TransitionMode.MainCameraPanUp;
			// Spawns sit one cell inside the darkness border on the side the player enters. With
			// width 10, an Up exit gives (5,2).
			_nextPlayerSpawnPos = new Vector2(DungeonManager.instance.gridWidth/2, 2);
		} else if (exit.exitDirection == ActiveDungeonTile.Dir.Right) {
			switchToMode = TransitionEffect.TransitionMode.MainCameraPanRight;
			_nextPlayerSpawnPos = new Vector2(2, DungeonManager.instance.gridHeight/2);
		}
		if (exit.exitDirection == ActiveDungeonTile.Dir.Down) {
			switchToMode = TransitionEffect.TransitionMode.MainCameraPanDown;
			_nextPlayerSpawnPos = new Vector2(DungeonManager.instance.gridWidth/2, DungeonManager.instance.gridHeight-3);
		}
		if (exit.exitDirection == ActiveDungeonTile.Dir.Left) {
			switchToMode = TransitionEffect.TransitionMode.MainCameraPanLeft;
			_nextPlayerSpawnPos = new Vector2(DungeonManager.instance.gridWidth-3, DungeonManager.instance.gridHeight/2);
		}

		_nextPlayerDir = exit.exitDirection;

		// now figure out what level we need to go to next
		if (exit.exitDirection == _expectedDirs[_currentWoodsIndex]) {
			_currentWoodsIndex++;
			if (_currentWoodsIndex < _expectedDirs.Length)
				DungeonManager.instance.currentLevelIndex--;
		} else {
			switchToMode = TransitionEffect.TransitionMode.Random;
			DungeonManager.instance.currentLevelIndex--;
			_currentWoodsIndex = 0;
		}

		// start the switch!
		DungeonManager.instance.startSwitchToNextLevel(switchToMode);
	}
}

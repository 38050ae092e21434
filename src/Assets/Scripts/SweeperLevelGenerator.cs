using UnityEngine;

/// <summary>
/// Adds a mine clue and an optional darkness tile over the open cells of the base level, and
/// reveals them as the player walks.
/// </summary>
public class SweeperLevelGenerator : LevelGenerator {
  public GameObject mineCluePrefab;
  public GameObject darknessPrefab;
  protected DarknessTile[,] _darknessGrid;
  protected MineClue[,] mineClueGrid;
  protected Vector2 lastPlayerPos;
  public bool showClues = true;
  public bool spawnCluesLocally;
  public int localMinX;
  public int localMaxX;
  public int localMinY;
  public int localMaxY;

  /// <summary>
  /// Null outside the grid or where no clue was spawned.
  /// </summary>
  public MineClue mineClueAtPoint(Vector2 point) {
    if (DungeonManager.instance.inGrid(point)) {
      return mineClueGrid[(int)point.x, (int)point.y];
    }
    return null;
  }

  public void maybeRevealClue(Vector2 point) {
    if (!showClues) {
      return;
    }
    
    MineClue clue = mineClueAtPoint(point);
    if (clue != null && clue.hidden) {
      clue.revealClue();
    }
  }

  public override void generateLevel() {
    base.generateLevel();

    mineClueGrid = new MineClue[DungeonManager.instance.gridWidth, DungeonManager.instance.gridHeight];
    _darknessGrid = new DarknessTile[DungeonManager.instance.gridWidth, DungeonManager.instance.gridHeight];
    for (int gridX = 0; gridX < DungeonManager.instance.gridWidth; gridX++) {
      for (int gridY = 0; gridY < DungeonManager.instance.gridHeight; gridY++) {
        Vector2 gridPoint = new Vector2(gridX, gridY);
        // We don't generate clues over any tile that has clue behavior (E.g. exit, collectables, warpstones, etc.)
        DungeonTile tile = DungeonManager.instance.floorAtPoint(gridPoint);
        // A floor tile without the Clue type blocks both the clue and the darkness. Empty floors
        // and Clue-type floors continue.
        if (tile != null && !tile.hasType(DungeonTile.Types.Clue)) {
          mineClueGrid[gridX, gridY] = null;
          _darknessGrid[gridX, gridY] = null;
          continue;
        }

        // If we were given a local grid bounds, check it to see if we need to skip this tile
        if (spawnCluesLocally) {
          // Local bounds are inclusive at both ends.
          if (gridX < localMinX || gridX > localMaxX || gridY < localMinY || gridY > localMaxY) {
            // Skip this tile
            mineClueGrid[gridX, gridY] = null;
            _darknessGrid[gridX, gridY] = null;
            continue;
          }
        }

        // Also don't generate darkness over walls
        if (_wallMap[gridX, gridY] && !_sparseWallMap[gridX, gridY]) {
          _darknessGrid[gridX, gridY] = null;
        }
        else if (darknessPrefab != null) {
          GameObject darkness = (GameObject)Instantiate(darknessPrefab);
          darkness.transform.parent = DungeonManager.instance.transform;
          Vector2 localPos = DungeonManager.instance.toActualCoord(new Vector2(gridX, gridY));
          darkness.transform.localPosition = localPos;
          DarknessTile darkTile = darkness.GetComponent<DarknessTile>();
          darkTile.gridX = gridX;
          darkTile.gridY = gridY;
          _darknessGrid[gridX, gridY] = darkTile;
        }

        // Also don't generate clues over credits, they screw with losing on the last tile
        DungeonTile creature = DungeonManager.instance.creatureAtPoint(gridPoint);
        // Credit cells keep their darkness but get no clue.
        if (creature != null && creature.hasType(DungeonTile.Types.Credit)) {
          mineClueGrid[gridX, gridY] = null;
          continue;
        }

        GameObject clue = (GameObject)Instantiate(mineCluePrefab);
        clue.transform.parent = DungeonManager.instance.transform;
        Vector2 local = DungeonManager.instance.toActualCoord(gridPoint);
        clue.transform.localPosition = new Vector2(local.x, local.y);
        MineClue mineClue = clue.GetComponent<MineClue>();
        mineClue.gridX = gridX;
        mineClue.gridY = gridY;
        mineClueGrid[gridX, gridY] = mineClue;
      }
    }

    // We reveal darkness tiles based on whether the player has walked next to them,
    // NOT if the user can see them already.
    lastPlayerPos = new Vector2(-1, -1);
	
	// set the darkness sprites based on walls
	for (int gridX = 0; gridX < DungeonManager.instance.gridWidth; gridX++) {
		for (int gridY = 0; gridY < DungeonManager.instance.gridHeight; gridY++) {
			if (_darknessGrid[gridX, gridY] != null) {
				_darknessGrid[gridX, gridY].updateSprites(_darknessGrid);
			}
		}
	}
  }

  public virtual void Update() {
    // Check if the player has walked this turn
    if (DungeonManager.instance.currentState == DungeonManager.GameState.Running) {
      if (DungeonManager.instance.player.gridPos != lastPlayerPos) {
        // Reveal the tile the player is standing on, and also the others if none was revealed
        int playerGridX = (int)DungeonManager.instance.player.gridPos.x;
        int playerGridY = (int)DungeonManager.instance.player.gridPos.y;
        // A zero clue also opens the 8 neighbours, one ring only: those calls do not spread
        // further. A -1 (no clue) does not trigger this.
        if (revealClueAtPoint(playerGridX, playerGridY) == 0) {
          for (int gridX = playerGridX - 1; gridX <= playerGridX + 1; gridX++) {
            for (int gridY = playerGridY - 1; gridY <= playerGridY + 1; gridY++) {
              if (playerGridX == gridX && playerGridY == gridY) {
                continue;
              }
              revealClueAtPoint(gridX, gridY);
            }
          }
        }
      }
      // Update the last remembered player position
      lastPlayerPos = DungeonManager.instance.player.gridPos;
    }
  }

  /// <summary>
  /// Has no grid bounds check, so x,y must lie in the grid. It only fills empty cells and leaves
  /// sprites stale until resetShadowSprites runs.
  /// </summary>
  public void maybeRestoreShadow(int x, int y) {
    if (darknessPrefab != null && _darknessGrid[x, y] == null) {
      GameObject darkness = (GameObject)Instantiate(darknessPrefab);
      darkness.transform.parent = DungeonManager.instance.transform;
      Vector2 localPos = DungeonManager.instance.toActualCoord(new Vector2(x, y));
      darkness.transform.localPosition = localPos;
      DarknessTile darkTile = darkness.GetComponent<DarknessTile>();
      darkTile.gridX = x;
      darkTile.gridY = y;
      _darknessGrid[x, y] = darkTile;
    }
  }

  public void resetShadowSprites() {
    for (int gridX = 0; gridX < DungeonManager.instance.gridWidth; gridX++) {
      for (int gridY = 0; gridY < DungeonManager.instance.gridHeight; gridY++) {
        if (_darknessGrid[gridX, gridY] != null) {
          _darknessGrid[gridX, gridY].updateSprites(_darknessGrid);
        }
      }
    }
  }

  // Returns the clue number or -1 for no clue
  protected int revealClueAtPoint(int gridX, int gridY) {
    if (!showClues) {
      return -1;
    }

    // Clue
    MineClue clue = mineClueAtPoint(new Vector2(gridX, gridY));
    if (clue != null && clue.hidden) {
      clue.revealClue();
    }
    if (darknessPrefab != null) {
      // Darkness
      if (DungeonManager.instance.inGrid(new Vector2(gridX, gridY)) && _darknessGrid[gridX, gridY] != null) {
        _darknessGrid[gridX, gridY].clearDarkness(_darknessGrid);
      }

      // Also reveal any surrounding darkness tiles that have creatures on them
      for (int x = gridX - 1; x <= gridX + 1; x++) {
        for (int y = gridY - 1; y <= gridY + 1; y++) {
          if (!DungeonManager.instance.inGrid(new Vector2(x, y))
              || (gridX == x && gridY == y)) {
            continue;
          }
          if (DungeonManager.instance.creatureAtPoint(new Vector2(x, y)) != null
              && _darknessGrid[x, y] != null) {
            _darknessGrid[x, y].clearDarkness(_darknessGrid);
          }
        }
      }
    }

    if (clue != null) {
      return clue.clueNumber;
    }
    return -1;
  }
}

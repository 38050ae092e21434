/*
 * An activatable tile that runs a minesweeper-style puzzle in a rectangle placed relative to its
 * own grid position. Start scatters up to numWarpTiles warp tiles over fully empty cells, skipping
 * forbidden offsets. resetPuzzle restores darkness and hides clues through the
 * SweeperLevelGenerator, reshuffles the same warp tiles onto creature-free cells, and opens the
 * next chat clue until the victory card is owned.
 */
using UnityEngine;
using System.Collections.Generic;

public class SweeperPuzzleSpawner : DungeonTile {

  public GameObject warpTilePrefab;
  public Vector2 relativeMinBound;
  public Vector2 relativeMaxBound;
  public Vector2[] forbiddenRelativePoints;
  public int numWarpTiles;
  public string victoryCardID = "ghost_card"; // no more clues are shown once the player has this card
  public string[] clueFiles = new string[] { "Levels/[lvl]/Chat/networking_mine_clue_0",
    "Levels/[lvl]/Chat/networking_mine_clue_1", "Levels/[lvl]/Chat/networking_mine_clue_2",
    "Levels/[lvl]/Chat/networking_mine_clue_3"};
  protected int _clueIndex = 0;
  /// <summary>
  /// Keeps the spawned tiles so resetPuzzle moves these same objects rather than spawning new ones.
  /// </summary>
  protected List<DungeonTile> _warpTiles = new List<DungeonTile>(); // for persistence across resets

  public override void init() {
    base.init();
    type = Types.Activatable;
  }
  
  // Use this for initialization
  void Start () {
    _warpTiles.Clear();

    // Bounds are inclusive. For example, _gridPos (10,4) with min (-2,-1) and max (2,1) gives x
    // 8..12 and y 3..5, which is 15 cells.
    int minX = (int)(_gridPos.x + relativeMinBound.x);
    int maxX = (int)(_gridPos.x + relativeMaxBound.x);
    int minY = (int)(_gridPos.y + relativeMinBound.y);
    int maxY = (int)(_gridPos.y + relativeMaxBound.y);

    // Find places we can spawn warp tiles
    List<Vector2> possibleRelativeWarpTiles = new List<Vector2>();
    for (int x = minX; x <= maxX; x++) {
      for (int y = minY; y <= maxY; y++) {
        Vector2 currentRelativePt = new Vector2(x, y);
        bool isForbidden = false;
        foreach (Vector2 forbiddenRelativePt in forbiddenRelativePoints) {
          // Forbidden points are offsets from the spawner, so they are made absolute before
          // comparison; the loop point already holds absolute grid coordinates.
          Vector2 forbiddenAbsolutePt = _gridPos + forbiddenRelativePt;
          if (currentRelativePt == forbiddenAbsolutePt) {
            isForbidden = true;
            break;
          }
        }
        if (isForbidden) {
          continue;
        }

        // Check if there's a tile there, don't want to spawn warp tiles over other enounter tiles
        DungeonTile creature = DungeonManager.instance.creatureAtPoint(currentRelativePt);
        DungeonTile floor = DungeonManager.instance.floorAtPoint(currentRelativePt);
        // At spawn time, both layers must be empty.
        if (creature == null && floor == null) {
          possibleRelativeWarpTiles.Add(currentRelativePt);
        }
      }
    }

    GlobalFuncs.shuffle<Vector2>(possibleRelativeWarpTiles);
    // If there are fewer candidates than numWarpTiles, fewer tiles appear; for example, 5
    // requested with 3 free cells spawns 3.
    for (int i = 0; i < numWarpTiles && i < possibleRelativeWarpTiles.Count; i++) {
      Vector2 warpPt = possibleRelativeWarpTiles[i];
      DungeonTile warpTile = DungeonTile.spawnTile(warpTilePrefab, warpPt, DungeonManager.instance.transform);
      (warpTile as DungeonEncounterWarpTeleporter).mySpawner = this;
      _warpTiles.Add(warpTile);
    }
  }
  
  public void resetPuzzle() {
    // Reset mine clue puzzle
    int minX = (int)(_gridPos.x + relativeMinBound.x);
    int maxX = (int)(_gridPos.x + relativeMaxBound.x);
    int minY = (int)(_gridPos.y + relativeMinBound.y);
    int maxY = (int)(_gridPos.y + relativeMaxBound.y);

    // Find places we can spawn warp tiles
    List<Vector2> freeRelativeTiles = new List<Vector2>();
    for (int x = minX; x <= maxX; x++) {
      for (int y = minY; y <= maxY; y++) {
        // Restore darkness if lost
        (DungeonManager.instance.currentGenerator as SweeperLevelGenerator).maybeRestoreShadow(x, y);

        Vector2 currentRelativePt = new Vector2(x, y);
        MineClue clue = (DungeonManager.instance.currentGenerator as SweeperLevelGenerator).mineClueAtPoint(currentRelativePt);
        bool isForbidden = false;
        foreach (Vector2 forbiddenRelativePt in forbiddenRelativePoints) {
          Vector2 forbiddenAbsolutePt = _gridPos + forbiddenRelativePt;
          if (currentRelativePt == forbiddenAbsolutePt) {
            isForbidden = true;
            break;
          }
        }
        if (isForbidden) {
          if (clue != null) clue.hideClue();
          continue;
        }

        // Check if there's a creature there, don't want to move warp tiles onto other enounter tiles
        DungeonTile creature = DungeonManager.instance.creatureAtPoint(currentRelativePt);
        // Only the creature layer is checked, so cells holding floor tiles, including floor-layer
        // warp tiles, remain candidates. Clues on occupied cells are left as they are.
        if (creature == null) {
          freeRelativeTiles.Add(currentRelativePt);
          if (clue != null) clue.hideClue();
        }
      }
    }

    (DungeonManager.instance.currentGenerator as SweeperLevelGenerator).resetShadowSprites();

    GlobalFuncs.shuffle<Vector2>(freeRelativeTiles);
    // The i-th shuffled cell goes to the i-th warp tile; any tiles beyond the free-cell count stay
    // where they are.
    for (int i = 0; i < _warpTiles.Count && i < freeRelativeTiles.Count; i++) {
      DungeonTile warpTile = _warpTiles[i];
      Vector2 nextPos = freeRelativeTiles[i];
      // A warp tile can sit on either layer, and the floor lookup at its position picks which grid
      // to move.
      if (DungeonManager.instance.floorAtPoint(warpTile.gridPos) == warpTile) {
        // A warp stone, move the tile
        DungeonManager.instance.moveFloorPoint(warpTile.gridPos, nextPos);
      }
      else {
        // An encounter, move the creature
        DungeonManager.instance.moveCreaturePoint(warpTile.gridPos, nextPos);
      }
      // The tile's own grid and world coordinates are updated after the manager move so they match
      // its new cell.
      warpTile.gridPos = nextPos;
      Vector2 newLocalPos = DungeonManager.instance.toActualCoord(nextPos);
      warpTile.x = newLocalPos.x;
      warpTile.y = newLocalPos.y;
      (warpTile as DungeonEncounterWarp).warpMovementTarget();
    }

    // The card counts as won whether it sits in the deck or the discard pile.
    bool playerHasWon = DungeonManager.instance.currentDeck.Contains(victoryCardID) || DungeonManager.instance.currentDiscard.Contains(victoryCardID);

    // Read next clue
    if (!playerHasWon) {
      DungeonManager.instance.activateChatWindow(clueFiles[_clueIndex]);
      _clueIndex++;
      // The index clamps at the last file, so once all clues have been shown, the final clue
      // repeats.
      if (_clueIndex >= clueFiles.Length) {
        _clueIndex = clueFiles.Length - 1;
      }
    }
  }
}

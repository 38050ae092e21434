/*
 * Elevator exit that can start open or closed and masks the neighbouring tiles its wide sprite
 * covers. init picks exit or wall behaviour, sets draw order from the grid row, drops side walls
 * near the grid edges and hides creature sprites beside it. Stepping on it opens a confirm prompt;
 * once confirmed, onExit plays the closing doors and a sound and runs the base exit a second
 * later.
 */
using UnityEngine;

public class DungeonElevatorExit : DungeonExit
{
    public Animator doorsAnim;
	public SpriteRenderer leftWall;
	public SpriteRenderer rightWall;
	public SpriteRenderer leftEmpty;
    public SpriteRenderer rightEmpty;
    public SpriteRenderer doors;

	public bool open = true;

    public string confirmMessage = "Leave this department?";

    public override void init()
    {
		base.init();

		// A closed elevator acts as a wall and shows closed doors. Sorting order is minus the row,
		// so row 5 gives -5 and lower rows draw in front.
		type = DungeonTile.TileTypes.EXIT_TILE;
		if (!open) {
			type = DungeonTile.TileTypes.WALL;
			doors.sortingOrder = -(int)_gridPos.y;
			doorsAnim.Play("DoorsClosed");
		}
		leftWall.sortingOrder = -(int)_gridPos.y;
		rightWall.sortingOrder = -(int)_gridPos.y;

        // Side walls near the edges are hidden: with gridWidth 20 the left wall goes for x 0 to 2
        // and the right wall for x 17 and up.
        if (_gridPos.x <= 2) {
			leftWall.enabled = false;
			leftEmpty.enabled = false;
		}
        if (_gridPos.x >= DungeonManager.instance.gridWidth - 3) {
			rightWall.enabled = false;
            rightEmpty.enabled = false;
		}


		// Hides the sprites of creatures one and two columns to each side, on this row and the row
		// above, eight cells in all; cells outside the grid or with no creature are skipped.
		Vector2 checkPoint = _gridPos - 2*Vector2.right;
		if (DungeonManager.instance.inGrid(checkPoint)) {
			DungeonTile tile = DungeonManager.instance.creatureAtPoint(checkPoint);
			if (tile != null && tile.GetComponent<SpriteRenderer>() != null) {
				tile.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		checkPoint = _gridPos - 1*Vector2.right;
		if (DungeonManager.instance.inGrid(checkPoint)) {
			DungeonTile tile = DungeonManager.instance.creatureAtPoint(checkPoint);
			if (tile != null && tile.GetComponent<SpriteRenderer>() != null) {
				tile.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		checkPoint = _gridPos - 2*Vector2.right + Vector2.up;
		if (DungeonManager.instance.inGrid(checkPoint)) {
			DungeonTile tile = DungeonManager.instance.creatureAtPoint(checkPoint);
			if (tile != null && tile.GetComponent<SpriteRenderer>() != null) {
				tile.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		checkPoint = _gridPos - 1*Vector2.right + Vector2.up;
		if (DungeonManager.instance.inGrid(checkPoint)) {
			DungeonTile tile = DungeonManager.instance.creatureAtPoint(checkPoint);
			if (tile != null && tile.GetComponent<SpriteRenderer>() != null) {
				tile.GetComponent<SpriteRenderer>().enabled = false;
			}
		}

		checkPoint = _gridPos + 2*Vector2.right;
		if (DungeonManager.instance.inGrid(checkPoint)) {
			DungeonTile tile = DungeonManager.instance.creatureAtPoint(checkPoint);
			if (tile != null && tile.GetComponent<SpriteRenderer>() != null) {
				tile.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		checkPoint = _gridPos + 1*Vector2.right;
		if (DungeonManager.instance.inGrid(checkPoint)) {
			DungeonTile tile = DungeonManager.instance.creatureAtPoint(checkPoint);
			if (tile != null && tile.GetComponent<SpriteRenderer>() != null) {
				tile.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		checkPoint = _gridPos + 1*Vector2.right + Vector2.up;
		if (DungeonManager.instance.inGrid(checkPoint)) {
			DungeonTile tile = DungeonManager.instance.creatureAtPoint(checkPoint);
			if (tile != null && tile.GetComponent<SpriteRenderer>() != null) {
				tile.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		checkPoint = _gridPos + 2*Vector2.right + Vector2.up;
		if (DungeonManager.instance.inGrid(checkPoint)) {
			DungeonTile tile = DungeonManager.instance.creatureAtPoint(checkPoint);
			if (tile != null && tile.GetComponent<SpriteRenderer>() != null) {
				tile.GetComponent<SpriteRenderer>().enabled = false;
			}
		}
	}

    public override void steppedOnExit() {
        DungeonManager.instance.activateExitConfirm(this, confirmMessage);
    }

    public override void onExit() {
        doorsAnim.Play("DoorsClosing");
		DungeonManager.instance.playZapSound();
		// Invoke finds finishClosingDoors by name, so renaming it stops the exit. The one-second
		// delay lets the closing animation play before leaving.
		Invoke("finishClosingDoors", 1.0f);
	}
	public void finishClosingDoors() {
		base.onExit();
	}
}

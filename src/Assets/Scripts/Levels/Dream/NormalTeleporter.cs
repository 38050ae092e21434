using UnityEngine;

public class NormalTeleporter : DungeonTile {
	/// <summary>
	/// Shared by all teleporters and zeroed in every init, so each level's count starts fresh.
	/// </summary>
	public static int numTeleports = 0;
	public Vector2 relativeWarpPos;
	/// <summary>
	/// When false, the teleporter moves the player without counting toward MoveOnAfterTeleports.
	/// </summary>
	public bool updateTeleports = true;

	/// <summary>
	/// Call initial functions (like setting your type) here.
	/// </summary>
	public override void init() {
		base.init();

		// set ourselves up as a trap
		type = DungeonTile.ACTIVATED_TRAP;

		// make sure our numTeleports is reset
		numTeleports = 0;
	}

	/// <summary>
	/// Override in subclasses to provide each Tile with an
	/// individual effect.
	/// </summary>
	public override void activateTrap() {
		// Relative to this tile: a tile at (3,4) with (0,5) sends the player to (3,9).
		Vector2 newPos = _gridPos+relativeWarpPos;
		if (updateTeleports)
			numTeleports++;

		DungeonPlayer player = DungeonManager.instance.player;
		// Offset captured before the move so the camera keeps the same offset after the jump.
		Vector3 camDiff = player.transform.position-Camera.main.transform.position;

		DungeonManager.instance.moveCreaturePoint(player.gridPos, newPos);
		player.gridPos = newPos;
		
		Vector2 newActualPos = DungeonManager.instance.toActualCoord(newPos);
		player.x = newActualPos.x;
		player.y = newActualPos.y;
		player.moveToPoint(newActualPos, player.defaultMoveSpeed);

		// move the camera
		Camera.main.transform.position = player.transform.position-camDiff;
	}
}

using UnityEngine;

/// <summary>
/// An exit tile whose exitDirection is checked against the expected sequence. activateTrap assumes
/// the current generator is a LostWoodsLevelGenerator.
/// </summary>
public class LostWoodsExit : DungeonTile {
	public ActiveDungeonTile.Dir exitDirection = ActiveDungeonTile.Dir.Up;

	/// <summary>
	/// Call initial functions (like setting your type) here.
	/// </summary>
	public override void init() {
		// The base init runs first, and the TRAP type is set after it so it is not overwritten.
		base.init();

		// set ourselves up as a checkpoint
		type = DungeonTile.TileTypes.TRAP;
	}

	/// <summary>
	/// Override in subclasses to provide each Tile with an
	/// individual effect.
	/// </summary>
	public override void activateTrap() {
		(DungeonManager.instance.currentGenerator as LostWoodsLevelGenerator).initiateSwitch(this);
	}
}

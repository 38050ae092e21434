/*
 * Makes a wall that fills its main cell and every additionalGridPos offset from it in the same
 * grid layer, so one object blocks several cells; offsets must stay inside the grid.
 */
using UnityEngine;

public class DungeonExtendedWall : DungeonTile {

	public Vector2[] additionalGridPos;
	
	public override void init () {
		base.init ();
		
		type = DungeonTile.TileTypes.WALL;
	}
	
	public override void addSelfToGrid () {
		base.addSelfToGrid ();
		
		foreach (Vector2 offset in additionalGridPos) {
			if (DungeonManager.isFloorTile(this)) {
				DungeonManager.instance.floorLayer[(int)(_gridPos.x + offset.x),(int)(_gridPos.y + offset.y)] = this;
			}
			else {
				DungeonManager.instance.creatureLayer[(int)(_gridPos.x + offset.x),(int)(_gridPos.y + offset.y)] = this;
			}
		}
	}
}

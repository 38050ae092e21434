using UnityEngine;

// This enemy is like the regular enemy, except it can zip around obstacles.
public class DungeonGhostEnemy : DungeonEnemy {
	public enum MoveType {
		Horizontal,
		Vertical,
		Random,
		Seek,
		None
	}
	public MoveType moveType = MoveType.None;

	protected ActiveDungeonTile.Dir moveDir;
	/// <summary>
	/// This holds the non-enemy tile the ghost is standing over in the creature layer, so it can be
	/// written back when the ghost moves off or is destroyed.
	/// </summary>
	protected DungeonTile _underTile;
	
	override public void init() {
		base.init();
		if (moveType == MoveType.Horizontal) {
			// The starting direction is a coin flip. After that it only changes when the way is
			// blocked.
			moveDir = ((UnityEngine.Random.value <= 0.5f) ? ActiveDungeonTile.Dir.Left : ActiveDungeonTile.Dir.Right);
		} else if (moveType == MoveType.Vertical) {
			moveDir = ((UnityEngine.Random.value <= 0.5f) ? ActiveDungeonTile.Dir.Down : ActiveDungeonTile.Dir.Up);
		}
	}
	
	// because we use the foreground layer as the creature layer, we need to re-add what was originally there when we're done.
	private void OnDestroy() {
		putUnderTileBack();
	}
	
	/// <summary>
	/// None ends the turn without moving, and Seek uses the base enemy movement. Horizontal and
	/// Vertical try the current direction first; if blocked, they reverse and try once more in the
	/// same turn.
	/// </summary>
	override public void takeTurn() {
		if (moveType == MoveType.None) {
			_isOurTurn = false;
		} else if (moveType == MoveType.Seek) {
			base.takeTurn();
		} else if (moveType == MoveType.Horizontal) {
			_isOurTurn = false;	
			Vector2 checkPoint = this._gridPos + Vector2.right;
			if (moveDir == ActiveDungeonTile.Dir.Left) {
				checkPoint = this._gridPos - Vector2.right;
			}
			
			if (!tryToMoveToPointOnTurn(checkPoint)) {
				// swap dirs and check the next point.
				if (moveDir == ActiveDungeonTile.Dir.Left) {
					moveDir = ActiveDungeonTile.Dir.Right;
					checkPoint = this._gridPos + Vector2.right;
				} else {
					moveDir = ActiveDungeonTile.Dir.Left;
					checkPoint = this._gridPos - Vector2.right;
				}
				// If both sides are blocked the ghost stays where it is, but it keeps the reversed
				// direction for its next turn.
				tryToMoveToPointOnTurn(checkPoint);
			}
			
		} else if (moveType == MoveType.Vertical) {
			_isOurTurn = false;	
			Vector2 checkPoint = this._gridPos + Vector2.up;
			if (moveDir == ActiveDungeonTile.Dir.Down) {
				checkPoint = this._gridPos - Vector2.up;
			}
			if (!tryToMoveToPointOnTurn(checkPoint)) {
				// swap dirs and check the next point.
				if (moveDir == ActiveDungeonTile.Dir.Down) {
					moveDir = ActiveDungeonTile.Dir.Up;
					checkPoint = this._gridPos + Vector2.up;
				} else {
					moveDir = ActiveDungeonTile.Dir.Down;
					checkPoint = this._gridPos - Vector2.up;
				}
				tryToMoveToPointOnTurn(checkPoint);
			}
		}
	}
	
	protected void putUnderTileBack() {
		if (_underTile != null) {
			// This writes into the cell at the current _gridPos, so it has to run before _gridPos
			// is changed to the new point.
			DungeonManager.instance.creatureLayer[(int)_gridPos.x, (int)_gridPos.y] = _underTile;
		}
	}
	
	override protected bool tryToMoveToPointOnTurn(Vector2 tryingToMovePoint) {
		// outside the dungeon, cant move here
        if (!DungeonManager.instance.inGrid(tryingToMovePoint)) {
			_isOurTurn = false;
            return false;
        }
		
		// check to see if there is a creature there - the point we're trying to move to
		DungeonTile creature = DungeonManager.instance.creatureAtPoint(tryingToMovePoint);
		
		// if this is null, we are free to take the turn.
		if (creature == null) {
			// move to the point. this involves a change in the grid space as well as a transition in the world.
			Vector2 actualMove = DungeonManager.instance.toActualCoord(tryingToMovePoint);
			moveToPoint(actualMove, defaultMoveSpeed);
			// The ghost's own grid entry moves first and _gridPos changes last, so the restored
			// under tile lands in the cell just left.
			DungeonManager.instance.moveCreaturePoint(_gridPos, tryingToMovePoint);
			
			//put the under tile back where it belongs
			putUnderTileBack();
			
			_underTile = null;
			
			// now stay out of that spot (for a whole turn)
			_gridPos = tryingToMovePoint;
			
			_isOurTurn = false;
			
			return true;
		}
		
		// if this is the player, we want to attack.
		if (creature.hasType(DungeonTile.TileTypes.PLAYER)) {
			// While either flag is set, the player is not attacked, but the turn still counts as
			// taken.
			if (DungeonManager.instance.enemyWillAttackPlayerOnQuiet || DungeonManager.instance.inBattle) {
				_isOurTurn = false;
				return true;
			}
			// otherwise, bam! attack the player
			DungeonManager.instance.enemyAttacks(this);
			_isOurTurn = false;
			return true;
		}
		
		// if this is an enemy that could still take its turn, defer ours until it has moved
		if (creature.hasType(DungeonTile.ENEMY) && (creature as DungeonEnemy).couldStillTakeTurn && !_deferredTurn) {
			_deferredTurn = true;
			return true;
		}
	
		// Any occupant that is neither the player nor an enemy is passed through: the ghost takes
		// its cell and keeps it as _underTile.
		if (!creature.hasType(DungeonTile.ENEMY)) {
			// move to the point. this involves a change in the grid space as well as a transition in the world.
			Vector2 actualMove = DungeonManager.instance.toActualCoord(tryingToMovePoint);
			moveToPoint(actualMove, defaultMoveSpeed);
			DungeonManager.instance.moveCreaturePoint(_gridPos, tryingToMovePoint);
			
			//save the floor tile
			putUnderTileBack();
			// The previous under tile is restored before this one is stored; in the other order
			// the old tile would be lost.
			_underTile = creature;
			
			
			
			// now stay out of that spot (for a whole turn)
			_gridPos = tryingToMovePoint;
			
			_isOurTurn = false;
			
			return true;
		}
		
		// couldn't move!
		return false;
	}
	
}

/*
 * Makes an enemy that patrols along its column, starting up or down at random and turning back
 * when blocked.
 */
using UnityEngine;

public class DungeonEnemyVertical : DungeonEnemy {

	protected Dir _currentDir;

	public override void init () {
		base.init ();

		_currentDir = GlobalFuncs.getRandom<Dir>(new Dir[] { Dir.Up, Dir.Down });
	}


    /// <summary>
    /// Tries one step in the current direction; any handled result from tryToMoveToPointOnTurn ends
    /// here. Otherwise the direction flips and is kept even if the reverse step also fails, in
    /// which case the turn ends without a move.
    /// </summary>
    public override void takeTurn() {
		bool needNewDir = false;
		
		Vector2 tryingToMovePoint = _gridPos;
		if (_currentDir == Dir.Up) {
			tryingToMovePoint = new Vector2(_gridPos.x, _gridPos.y + 1.0f);
		} else if (_currentDir == Dir.Down) {
			tryingToMovePoint = new Vector2(_gridPos.x, _gridPos.y - 1.0f);
		}

		if (tryToMoveToPointOnTurn (tryingToMovePoint)) {
			return;
		}

		needNewDir = true;

		if (needNewDir) {

			//switch direction
			if (_currentDir == Dir.Up) {
				_currentDir = Dir.Down;
				tryingToMovePoint = new Vector2(_gridPos.x, _gridPos.y - 1.0f);
			} else if (_currentDir == Dir.Down) {
				_currentDir = Dir.Up;
				tryingToMovePoint = new Vector2(_gridPos.x, _gridPos.y + 1.0f);
			}

			//try to move in new direction once
			if (tryToMoveToPointOnTurn (tryingToMovePoint)) {
				return;
			}

			//still can't move, just don't move
			_isOurTurn = false;
		}
	}
}

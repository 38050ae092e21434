/*
 * Makes an enemy that patrols along its row, starting in a random direction and turning back when
 * blocked.
 */
using UnityEngine;

public class DungeonEnemyHorizontal : DungeonEnemy {

	protected Dir _currentDir = Dir.Right;

	public override void init () {
		base.init ();

		_currentDir = GlobalFuncs.getRandom<Dir>(new Dir[] { Dir.Right, Dir.Left });
	}

    /// <summary>
    /// Tries one step in the current direction; any handled result from tryToMoveToPointOnTurn
    /// (move, reaching the player, deferral) ends here. Otherwise the direction flips and is kept
    /// even if the reverse step also fails, in which case the turn ends without a move.
    /// </summary>
    public override void takeTurn() {
		bool needNewDir = false;
		
		Vector2 tryingToMovePoint = _gridPos;
		if (_currentDir == Dir.Right) {
			tryingToMovePoint = new Vector2(_gridPos.x + 1.0f, _gridPos.y);
		} else if (_currentDir == Dir.Left) {
			tryingToMovePoint = new Vector2(_gridPos.x - 1.0f, _gridPos.y);
		}

		if (tryToMoveToPointOnTurn (tryingToMovePoint)) {
			return;
		}

		needNewDir = true;

		if (needNewDir) {

			//switch direction
			if (_currentDir == Dir.Right) {
				_currentDir = Dir.Left;
				tryingToMovePoint = new Vector2(_gridPos.x - 1.0f, _gridPos.y);
			} else if (_currentDir == Dir.Left) {
				_currentDir = Dir.Right;
				tryingToMovePoint = new Vector2(_gridPos.x + 1.0f, _gridPos.y);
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

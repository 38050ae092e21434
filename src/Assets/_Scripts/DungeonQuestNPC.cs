/*
 * NPC with three dialogue stages: before completion, on first completion and after.
 * isQuestComplete returns true here and is virtual. The first chat after completion sets
 * _completedQuest and hooks onCompletedQuest to the chat close event; that handler returns play to
 * Running and steps the NPC one cell in dirToMoveOnQuestEnd, updating the manager's grid.
 */
using UnityEngine;

public class DungeonQuestNPC : DungeonNPC
{
	public string questIncompleteFilename;
	public string questCompleteFilename;
	public string afterQuestFilename;

	protected bool _completedQuest = false;
	public ActiveDungeonTile.Dir dirToMoveOnQuestEnd = Dir.Up;

	public override void onChat()
	{
		if(isQuestComplete() == true && !_completedQuest)
		{
			_completedQuest = true;
			DungeonManager.instance.chatWindowCloseEvent += this.onCompletedQuest;
			
			chatFilename = questCompleteFilename;
			// The repeat file is replaced only when one is already set, so an NPC without repeat
			// text stays without it.
			if(repeatTextFile != null && repeatTextFile != string.Empty)
				repeatTextFile = questCompleteFilename;

			base.onChat();
		}
		else if(_completedQuest == true)
		{
			chatFilename = afterQuestFilename;
			if(repeatTextFile != null && repeatTextFile != string.Empty)
				repeatTextFile = afterQuestFilename;

			base.onChat();
		}
		else
		{
			chatFilename = questIncompleteFilename;
			base.onChat();
		}
	}

	public override void Update()
	{
		// Grid movement is updated before the base update each frame.
		updateFullMovement();
		base.Update();
	}

	protected virtual void onCompletedQuest()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		DungeonManager.instance.piecesMoving = true;

		Vector2 newPoint = _gridPos;
		if (dirToMoveOnQuestEnd == Dir.Up)
		{
			newPoint = new Vector2(_gridPos.x, _gridPos.y + 1);
		}
		else if (dirToMoveOnQuestEnd == Dir.Right)
		{
			newPoint = new Vector2(_gridPos.x + 1, _gridPos.y);
		}
		else if (dirToMoveOnQuestEnd == Dir.Down)
		{
			newPoint = new Vector2(_gridPos.x, _gridPos.y - 1);
		}
		else if (dirToMoveOnQuestEnd == Dir.Left)
		{
			newPoint = new Vector2(_gridPos.x - 1, _gridPos.y);
		}

		moveToPoint(DungeonManager.instance.toActualCoord(newPoint), defaultMoveSpeed);

		// The grid is updated while _gridPos still holds the old cell.
		DungeonManager.instance.moveCreaturePoint(_gridPos, newPoint);
		
		_gridPos = newPoint;
	}

	protected virtual bool isQuestComplete()
	{
		return true;
	}
}

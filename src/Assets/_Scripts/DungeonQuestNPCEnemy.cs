/*
 * NPC enemy that shows its tooltip and quest text. If the quest is complete and no battle has
 * started, closing the chat leads to startBattleConfirm; otherwise it leads to dontStartBattle.
 * startBattle sets _completedQuest, so later chats show the incomplete text.
 */
using UnityEngine;

public class DungeonQuestNPCEnemy : DungeonNPCEnemy 
{
	public string questIncompleteFilename;
	public string questCompleteFilename;

	protected bool _completedQuest;
	
	public override void onChat()
	{
		string textFilename = _introTextFile;
		DungeonManager.instance.activateEnemyTooltip(transform.position, level, hp, string.Empty);
		
		if(isQuestComplete() && _completedQuest == false)
		{
			DungeonManager.instance.chatWindowCloseEvent += this.startBattleConfirm;
			
			textFilename = questCompleteFilename;

			DungeonManager.instance.activateChatWindow(textFilename);
		}
		else
		{
			textFilename = questIncompleteFilename;
			DungeonManager.instance.chatWindowCloseEvent += this.dontStartBattle;
			
			DungeonManager.instance.activateChatWindow(textFilename);
		}
	}
	
	public override void startBattle()
	{
		_completedQuest = true;
		
		DungeonManager.instance.deactivateEnemyTooltip();
		DungeonManager.instance.enterBattle(this);
		DungeonManager.instance.piecesMoving = true;
	}

	protected virtual bool isQuestComplete()
	{
		return true;
	}
}

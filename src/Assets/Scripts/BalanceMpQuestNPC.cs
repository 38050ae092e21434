/*
 * Quest giver satisfied when MP gained equals MP spent. The first chat uses the intro files and
 * later chats the repeat files, each with complete and incomplete variants.
 */
using UnityEngine;

public class BalanceMpQuestNPC : DungeonQuestNPC 
{
	
	public string questIntroFile;
	public string questRepeatFile;
	
	public string questIntroFileComplete;
	public string questRepeatFileComplete;
	
	protected override bool isQuestComplete()
	{
		return DungeonManager.instance.totalMpGained == DungeonManager.instance.totalMpSpent;
	}
	
	public override void onChat() 
	{
		if(!_haveChatted)
		{
			questIncompleteFilename = questIntroFile;
			questCompleteFilename = questIntroFileComplete;
			_haveChatted=true;
		}
		else
		{
			questIncompleteFilename = questRepeatFile;
			questCompleteFilename = questRepeatFileComplete;
		}
		
		// Both MP totals are handed to the chat window before base.onChat shows the text.
		ChatWindow.val0 = DungeonManager.instance.totalMpGained.ToString();
		ChatWindow.val1 = DungeonManager.instance.totalMpSpent.ToString();

		base.onChat();
		
	}
	
		
}

/*
 * Quest giver satisfied when keys gained equal keys spent. The first chat uses the intro files and
 * later chats the repeat files, each with a complete and an incomplete variant.
 */
using UnityEngine;

public class BalanceKeyQuestNPC : DungeonQuestNPC 
{
	
	public string questIntroFile;
	public string questRepeatFile;
	
	public string questIntroFileComplete;
	public string questRepeatFileComplete;

	protected override bool isQuestComplete()
	{
		return DungeonManager.instance.totalKeysGained == DungeonManager.instance.totalKeysSpent;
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
		
		// Both totals are handed to the chat window before base.onChat shows the text.
		ChatWindow.val0 = DungeonManager.instance.totalKeysGained.ToString();
		ChatWindow.val1 = DungeonManager.instance.totalKeysSpent.ToString();

		base.onChat();
		
	}
	
		
}

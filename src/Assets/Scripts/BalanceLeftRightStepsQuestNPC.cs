/*
 * Quest giver satisfied when left and right step totals are equal. The first chat uses the intro
 * files and later chats the repeat files, each with complete and incomplete variants.
 */
using UnityEngine;

public class BalanceLeftRightStepsQuestNPC : DungeonQuestNPC {

	public string questIntroFile;
	public string questRepeatFile;
	public string questIntroFileComplete;
	public string questRepeatFileComplete;
	
	protected override bool isQuestComplete()
	{
		return DungeonManager.instance.totalStepsLeft == DungeonManager.instance.totalStepsRight;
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
		
		// Both step totals are handed to the chat window before base.onChat shows the text.
		ChatWindow.val0 = DungeonManager.instance.totalStepsLeft.ToString();
		ChatWindow.val1 = DungeonManager.instance.totalStepsRight.ToString();

		base.onChat();
		
	}
}

/*
 * Quest giver satisfied when money gained equals money spent, with both totals passed to the chat
 * text.
 */
using UnityEngine;

public class BalanceMoneyQuestNPC : DungeonQuestNPC 
{
	
	public string questIntroFile;
	public string questRepeatFile;

	/// <summary>
	/// Tracks the intro with its own flag; only the incomplete-quest file is switched here.
	/// </summary>
	protected bool _haveSeenIntro;
	
	protected override bool isQuestComplete()
	{
		return DungeonManager.instance.totalMoneyGained == DungeonManager.instance.totalMoneySpent;
	}
	
	public override void onChat() 
	{
		if(!_haveSeenIntro)
		{
			questIncompleteFilename = questIntroFile;
			_haveSeenIntro=true;
		}
		else
		{
			questIncompleteFilename = questRepeatFile;
		}
		
		ChatWindow.val0 = DungeonManager.instance.totalMoneyGained.ToString();
		ChatWindow.val1 = DungeonManager.instance.totalMoneySpent.ToString();

		base.onChat();
		
	}
	
		
}

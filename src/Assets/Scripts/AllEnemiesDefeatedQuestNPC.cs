/*
 * Quest giver whose quest counts as complete once the dungeon has no enemies left; the first chat
 * plays the intro file, later chats the repeat file.
 */
using UnityEngine;

public class AllEnemiesDefeatedQuestNPC : DungeonQuestNPC 
{
	
	public string questIntroFile;
	public string questRepeatFile;
	
	protected override bool isQuestComplete()
	{
		return DungeonManager.instance.enemies.Count == 0;
	}
	
	public override void onChat() 
	{
		if(!_haveChatted)
		{
			questIncompleteFilename = questIntroFile;
			_haveChatted=true;
		}
		else
		{
			questIncompleteFilename = questRepeatFile;
		}
		
		base.onChat();
		
	}
	
		
}

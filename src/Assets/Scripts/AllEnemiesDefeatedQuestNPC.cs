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
		if(!fi)
		{
			questIncompleteFilename = questIntroFile;
			fi=true;
		}
		else
		{
			questIncompleteFilename = questRepeatFile;
		}
		
		base.onChat();
		
	}
	
		
}

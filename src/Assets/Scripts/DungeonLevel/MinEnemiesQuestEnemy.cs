/*
 * Quest enemy that counts as complete once the shared min_enemies_quest event reports enough
 * defeats, e.g. 3 of the default 4 is not enough; init must run first, since it fetches that
 * event.
 */
using UnityEngine;

public class MinEnemiesQuestEnemy : DungeonQuestNPCEnemy {
	protected MinEnemiesQuest _minEnemiesInfo;
	
	public int minEnemiesToFightMe = 4;
	
	public override void init()
    {
		base.init();
		
		_minEnemiesInfo = DungeonManager.instance.getLevelEventsById("min_enemies_quest") as MinEnemiesQuest;
	}

	override protected bool isQuestComplete() {
		return _minEnemiesInfo.enemiesDefeated >= minEnemiesToFightMe;
	}
	
	public override void onChat() {
		ChatWindow.val0 = minEnemiesToFightMe.ToString();
		ChatWindow.val1 = _minEnemiesInfo.enemiesDefeated.ToString();

        base.onChat();
    }
}

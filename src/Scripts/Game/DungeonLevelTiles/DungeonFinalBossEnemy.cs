/*
 * Makes a final boss whose HP always equals the player's max HP. When onPlayerRetreated runs, it
 * starts a win or lose StageDirector sequence, chosen by BattleFinalEnemy.playerWon.
 */
using UnityEngine;

public class DungeonFinalBossEnemy : DungeonNPCEnemy {

    public string winLevelEventsID;
    public string loseLevelEventsID;

    public override void init () {
		base.init ();

        _hp = DungeonManager.instance.maxPlayerHp;
	}

    public override int maxHpForLevel(int level) {
        return DungeonManager.instance.maxPlayerHp;
    }

    public override void onPlayerRetreated() {
        DungeonManager.instance.removeEnemy(this);
        StageDirector stageDirector = null;
        // Both IDs must name StageDirector level events, since the result is cast with as and
        // started directly.
        if (BattleFinalEnemy.playerWon) {
            stageDirector = DungeonManager.instance.getLevelEventsById(winLevelEventsID) as StageDirector;
        }
        else {
            stageDirector = DungeonManager.instance.getLevelEventsById(loseLevelEventsID) as StageDirector;
        }
        stageDirector.beginEventSequence();
    }
}

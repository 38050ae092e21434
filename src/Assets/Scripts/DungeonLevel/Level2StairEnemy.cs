/*
 * A quest enemy whose quest counts as complete once the intro_level_2 level events have recorded
 * at least four defeated enemies.
 */
using UnityEngine;

public class Level2StairEnemy : DungeonQuestNPCEnemy {

    protected IntroLevel2 _levelInfo;

    public override void init ()
    {
        base.init ();

        _levelInfo = DungeonManager.instance.getLevelEventsById("intro_level_2") as IntroLevel2;
    }
    
    protected override bool isQuestComplete() {
        return _levelInfo.enemiesDefeated >= 4;
    }

}

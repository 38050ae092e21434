/*
 * Level events that count defeated enemies, adding one per onEnemyDefeated call; the stair enemy
 * reads this count.
 */
using UnityEngine;

public class IntroLevel2 : LevelEvents {

    protected int _enemiesDefeated = 0;
    
    public int enemiesDefeated {
        get { return _enemiesDefeated; }
        set { _enemiesDefeated = value; }
    }

    public override void onEnemyDefeated() {
        _enemiesDefeated++;
    }

}

/*
 * During battle start, turns on GameManager's manaOverdose and spawns a persistent magic effect on
 * the player. Switching to the next level clears DungeonManager's manaOverdose flag.
 */
using UnityEngine;

public class ManaOverdoseEvent : LevelEvents
{
    public override void onLevelFinishedLoad ()
    {
    }
    
    public override void onBattleStart ()
    {
        GameManager.instance.manaOverdose = true;
        GameManager.instance.spawnPersistentMagicEffect(GameManager.instance.playerTile, GameManager.instance.playerColor, false);
    }

    public override void onSwitchToNextLevel ()
    {
        DungeonManager.instance.manaOverdose = false;
    }
}

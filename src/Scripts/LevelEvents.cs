/*
 * Base for level scripts. Awake registers the component with DungeonManager.instance, and every
 * hook is an empty virtual that subclasses override only for the events they need.
 */
using UnityEngine;

public class LevelEvents : MonoBehaviour
{
    public string id;

    /// <summary>
    /// DungeonManager.instance must already exist when this runs, and subclasses that override
    /// Awake must call the base to stay registered.
    /// </summary>
    public virtual void Awake()
    {
        DungeonManager.instance.addLevelEvent (this);
    }

    public virtual void onEnemyInfoWindowClosed() {}
    public virtual void onEnemyFinishedDying() {}
    public virtual void onEnemyDefeated() {}
    public virtual void onEnemyExploded() {}
    public virtual void onEnemiesRespawnedByRoom() {}

    public virtual void onLevelFinishedLoad() {}
    public virtual void onReloadDungeonScene() {}
    public virtual void onLeaveDungeonScene() {}
    public virtual void onBattleStart() {}
    public virtual void onAttackChosen() {}
    public virtual void onEndOfAttack() {}

    public virtual void onCardDrawn() {}
    public virtual void onAuxDeckPush() {}
    public virtual void onAuxDeckPull() {}

    public virtual void onSwitchToNextLevel() {}

    public virtual void onChatTrigger(string triggerName) {}
}

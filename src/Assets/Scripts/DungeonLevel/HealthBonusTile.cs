/*
 * The bonus is met when duelsWon is at most zero. Completing it adds healthReward to playerHp,
 * then the base removes the tile.
 */
using UnityEngine;

public class HealthBonusTile : BonusTile
{
    public int healthReward = 2;

    public override void onBonusCompleted()
    {
        DungeonManager.instance.playerHp += healthReward;
        base.onBonusCompleted();
    }

    public override bool isBonusComplete()
    {
        return GameManager.instance.duelsWon <= 0;
    }
}

/*
 * The bonus is met when numRockUsed is at most zero. Completing it adds cashReward to playerMoney,
 * then the base removes the tile.
 */
using UnityEngine;

public class CashBonusTile : BonusTile
{
    public int cashReward = 50;

    public override void onBonusCompleted()
    {
        DungeonManager.instance.playerMoney += cashReward;
        base.onBonusCompleted();
    }

    public override bool isBonusComplete()
    {
        return GameManager.instance.numRockUsed <= 0;
    }
}

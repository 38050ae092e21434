/*
 * Duel enemy that grows stronger each time it wins a duel, adding increaseAmount to all three
 * starting powers.
 */
using UnityEngine;
using System.Globalization;

public class BattleBuffOnLoseEnemy : Enemy 
{
	public int increaseAmount = 2;
	
	public override void changeStatsBasedOnLevel (int level)
	{
		base.changeStatsBasedOnLevel (level);
		
		// Scales from level and the XScaling attribute, floored: level 3 with 0.5 gives 1.
		increaseAmount = Mathf.FloorToInt(level * float.Parse(EnemiesDatabase.getAttribute(enemyID, "XScaling"), CultureInfo.InvariantCulture));
	}
	
	public override void performPostDuelMove (GameManager.DuelResult lastDuelResult)
	{
		// Only a win by the enemy triggers the buff, and it stacks: two wins at 2 add 4.
		if(lastDuelResult == GameManager.DuelResult.EnemyWon)
		{
			startRockPower += increaseAmount;
			startPaperPower += increaseAmount;
			startScissorsPower += increaseAmount;

            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "+" + increaseAmount + "}", rockPowerText.gameObject);
            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "+" + increaseAmount + "}", paperPowerText.gameObject);
            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "+" + increaseAmount + "}", scissorsPowerText.gameObject);

            GameManager.instance.spawnMagicEffect(_spriteRender);
		}
	}
}

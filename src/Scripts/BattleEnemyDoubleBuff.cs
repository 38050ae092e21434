/*
 * After every duel, doubles all three starting powers, clamps each to maxPower and sends x2 fly
 * text toward each power label.
 */
using UnityEngine;

public class BattleEnemyDoubleBuff : Enemy {

	public int maxPower = 99;

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){
		startRockPower *= 2;
		startPaperPower *= 2;
		startScissorsPower *= 2;
		// Example: 60 doubles to 120 and is clamped to 99, while 40 becomes 80 and stays.
		if (startRockPower > maxPower){
			startRockPower = maxPower;
		}
		if (startPaperPower > maxPower){
			startPaperPower = maxPower;
		}
		if (startScissorsPower > maxPower){
			startScissorsPower = maxPower;
		}
		GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x2}", rockPowerText.gameObject);
	  	GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x2}", paperPowerText.gameObject);
	  	GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,"x2}", scissorsPowerText.gameObject);

		GameManager.instance.spawnMagicEffect(_spriteRender);
	}

}

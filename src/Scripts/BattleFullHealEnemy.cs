/*
 * After every duel, restores health to full and flies the amount healed toward the health text; at
 * max 10 and health 4 it shows +6.
 */
using UnityEngine;

public class BattleFullHealEnemy : Enemy {

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){
		int damageHealed = maxHp - _hp;
		_hp = maxHp;
		GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,string.Format("+{0}",damageHealed),healthText.gameObject,new Vector2(-2,-0.4f));
		GameManager.instance.spawnMagicEffect(_spriteRender);
	}

}

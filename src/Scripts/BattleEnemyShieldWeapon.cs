/*
 * Builds an enemy that starts shielded and drops its shield after a turn on which it chose
 * attackToSwitch. chooseAttack records the base choice. The post-duel move either raises the
 * shield again and restores the starting powers saved in init, or lowers it when the recorded
 * choice matches. A lowered shield therefore lasts one duel.
 */
using UnityEngine;

public class BattleEnemyShieldWeapon : Enemy {

	public GameManager.AttackType attackToSwitch;
	protected GameManager.AttackType _lastAttackChoice;

	public Sprite shieldUpSprite;
	public Sprite shieldDownSprite;

	protected int _baseRockPower;
	protected int _basePaperPower;
	protected int _baseScissorsPower;

	public override void init(){
		base.init();
		_baseRockPower = startRockPower;
		_basePaperPower = startPaperPower;
		_baseScissorsPower = startScissorsPower;
		_blocking = true;
		_spriteRender.sprite = shieldUpSprite;
	}

	public override void chooseAttack(){
		base.chooseAttack();
		_lastAttackChoice = _attackChoice;
	}

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){

		if (!_blocking)
		{
			_blocking = true;
			_spriteRender.sprite = shieldUpSprite;
			startRockPower = _baseRockPower;
			startPaperPower = _basePaperPower;
			startScissorsPower = _baseScissorsPower;
			GameManager.instance.spawnMagicEffect(_spriteRender);
			
		} else {
			if (_lastAttackChoice == attackToSwitch){
				_blocking = false;
				_spriteRender.sprite = shieldDownSprite;
				GameManager.instance.spawnMagicEffect(_spriteRender);
			}
		}

	}
}

/*
 * Adds a shield cycle to the power-wiping enemy: shielded turns with hitOnMiss set, then one open
 * turn, counted by _currentBlockCounter in the same way as the basic shield enemy. The post-duel
 * move updates the shield first and then calls the inherited move, so the player's powers are
 * still zeroed after every duel.
 */
using UnityEngine;


public class BattleShieldAndBuffEnemy : BattleErasePowerEnemy {

	public int turnsToBlock = 2;
	protected int _currentBlockCounter;

	public Sprite[] shieldUpSprites;
	public Sprite defaultShieldUpSprite;
	public Sprite shieldDownSprite;

	public override void init(){
		_currentBlockCounter = turnsToBlock;
		_blocking = true;

		if (shieldUpSprites.Length > _currentBlockCounter-1){
			_spriteRender.sprite = shieldUpSprites[_currentBlockCounter-1];
		}else{
			_spriteRender.sprite = defaultShieldUpSprite;
		}
		_currentBlockCounter--;
	}

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){

		if (_currentBlockCounter > 0){

			_blocking = true;
			hitOnMiss = true;
			if (shieldUpSprites.Length > _currentBlockCounter-1){
				_spriteRender.sprite = shieldUpSprites[_currentBlockCounter-1];
			}else{
				_spriteRender.sprite = defaultShieldUpSprite;
			}
		}else{
			_spriteRender.sprite = shieldDownSprite;
			_blocking = false;
			hitOnMiss = false;
		}
		_currentBlockCounter--;
		if (_currentBlockCounter < 0){
			_currentBlockCounter = turnsToBlock;
		}

		base.performPostDuelMove(lastDuelResult);
	}

}

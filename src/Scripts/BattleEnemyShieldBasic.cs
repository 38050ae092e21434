/*
 * Builds an enemy that alternates shielded turns with a charged turn. init and each post-duel move
 * share _currentBlockCounter. While the counter is above zero, the enemy blocks at blockPower and
 * shows the shield sprite for the turns left. At zero it drops the shield and attacks with
 * chargedPower, then the counter wraps back to turnsToBlock.
 */
using UnityEngine;
using System.Globalization;


public class BattleEnemyShieldBasic : Enemy {

	public int turnsToBlock = 2;
	public int chargedPower = 3;
	public int blockPower;
	public bool depreciated = true;
	protected int _currentBlockCounter;

	public Sprite[] shieldUpSprites;
	public Sprite defaultShieldUpSprite;
	public Sprite shieldDownSprite;
	protected GameObject _magicEffect;

	// override helps scale chargedPower
	public override void changeStatsBasedOnLevel(int level)
	{
		if (depreciated)
		{
			if (level <= 1)
				return;
			// Example for the older path: level 3 gives 2 cycles, so +4 max health, +2 charged
			// power and +20 reward money. From level 4 on, block power is also set to 1.
			int cycles = level - 1;
			maxHp += 2 * cycles;
			_hp = maxHp;
			if (level >= 4)
				blockPower = 1;
			chargedPower += 1 * cycles;
			_baseRewardMoney += 10 * cycles;
		} else {
			base.changeStatsBasedOnLevel(level);
			chargedPower = startRockPower;
			// blockPower is chargedPower times the XScaling attribute, rounded down. The attribute
			// is parsed with the invariant culture, so a decimal point reads the same in every
			// locale. Example: 5 with 0.5 gives 2.
			blockPower = Mathf.FloorToInt(chargedPower * float.Parse(EnemiesDatabase.getAttribute(enemyID,"XScaling"), CultureInfo.InvariantCulture));
		}
	}
	
	public override void init(){
		_currentBlockCounter = turnsToBlock;
		startRockPower = blockPower;
		startPaperPower = blockPower;
		startScissorsPower = blockPower;
		_blocking = true;

		// The sprite index is the counter minus one; when the array is too short, the default
		// shield sprite is used.
		if (shieldUpSprites.Length > _currentBlockCounter-1){
			_spriteRender.sprite = shieldUpSprites[_currentBlockCounter-1];
		}else{
			_spriteRender.sprite = defaultShieldUpSprite;
		}
		_currentBlockCounter--;
	}

	public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){

		if (_currentBlockCounter > 0){

			startRockPower = blockPower;
			startPaperPower = blockPower;
			startScissorsPower = blockPower;
			_blocking = true;
			if (_magicEffect != null){
				Destroy(_magicEffect);
			}
			if (shieldUpSprites.Length > _currentBlockCounter-1){
				_spriteRender.sprite = shieldUpSprites[_currentBlockCounter-1];
			}else{
				_spriteRender.sprite = defaultShieldUpSprite;
			}
		}else{
			startRockPower = chargedPower;
			startPaperPower = chargedPower;
			startScissorsPower = chargedPower;
			string message = "+" + chargedPower + "}";
			_spriteRender.sprite = shieldDownSprite;
			GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,message, rockPowerText.gameObject);
			GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,message, paperPowerText.gameObject);
			GameManager.instance.spawnRedFlyText(_spriteRender.transform.position,message, scissorsPowerText.gameObject);
			_magicEffect = GameManager.instance.spawnPersistentMagicEffect(_spriteRender);
			_blocking = false;
		}
		// With turnsToBlock 2: init shields and leaves 1, the next post-duel move shields and
		// leaves 0, and the one after that charges and wraps -1 back to 2. This gives two shielded
		// turns for each charged turn.
		_currentBlockCounter--;
		if (_currentBlockCounter < 0){
			_currentBlockCounter = turnsToBlock;
		}

	}

}

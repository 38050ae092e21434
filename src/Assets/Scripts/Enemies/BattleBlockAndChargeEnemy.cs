/*
 * Duel enemy that alternates between blocking turns, where its powers are low and the player's
 * powers are zeroed, and a charged turn with raised powers and a persistent magic effect. A
 * countdown in _currentBlockCounter, set by init and advanced after every duel, chooses the phase.
 * The depreciated flag picks one of two stat-scaling paths.
 */
using UnityEngine;
using System.Globalization;

public class BattleBlockAndChargeEnemy : Enemy
{
	public int turnsToBlock = 2;
	protected int _currentBlockCounter;
	
	public int blockPower;
	public int chargedPower = 3;
	
	public Sprite blockingSprite;
	public Sprite chargedSprite;
	
	protected GameObject _magicEffect;

    public bool depreciated = true;
    //eventually depreciate entirely
	
	public override void changeStatsBasedOnLevel (int level)
	{
        // Legacy scaling applies only above level 1, with adjusted = level - 1. Level 3 adds 4 max
        // hp, 2 charged power and 20 reward money, and from level 4 block power drops to 1.
        if (depreciated)
        {
            if (level <= 1)
                return;

            int adjustedLevel = level - 1;

            //+2 on hp per level
            maxHp += adjustedLevel * 2;

            _hp = maxHp;

            //On level 4, block decreases to 1
            if (level >= 4)
            {
                blockPower = 1;
            }

            chargedPower += adjustedLevel;

            //give more rewards for higher levels
            _baseRewardMoney += 10 * adjustedLevel;
        }
        else
        {
            // Otherwise charged power comes from the base rock power, and block power is that
            // times the XScaling attribute, floored.
            base.changeStatsBasedOnLevel(level);

            chargedPower = startRockPower;

            blockPower = Mathf.FloorToInt(chargedPower * float.Parse(EnemiesDatabase.getAttribute(enemyID, "XScaling"), CultureInfo.InvariantCulture));
        }

	}
	
	public override void init ()
	{
		// The counter starts one below turnsToBlock because init itself opens a blocking phase.
		// With 2, duels go block, block, charge, then block, block, charge again.
		_currentBlockCounter = turnsToBlock-1;
		
		startRockPower = blockPower;
		startPaperPower = blockPower;
		startScissorsPower = blockPower;

		_spriteRender.sprite = blockingSprite;
		
		//bit of a hack, but it invokes the alert sprite so we know that they are already deactivated
		if(GameManager.instance.currentActionMode == GameManager.ActionMode.Action)
		{
			GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0", GameManager.instance.playerRockPowerText.gameObject );
			GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0", GameManager.instance.playerPaperPowerText.gameObject );
			GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0", GameManager.instance.playerScissorsPowerText.gameObject ); 
		}
		else
		{			
			GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0",  GameManager.instance.spellCardPile.gameObject);
		}
			
		// The player's three powers are zeroed at the start of each blocking turn, and the "x0"
		// fly texts announce it.
		GameManager.instance.playerRockPower = 0;
		GameManager.instance.playerPaperPower= 0;
		GameManager.instance.playerScissorsPower = 0;
		
	}
	
	public override void performPostDuelMove (GameManager.DuelResult lastDuelResult)
	{
		
		if(_currentBlockCounter > 0)
		{
			// The counter equals turnsToBlock only on the first block after a charge, so the x0
			// notices show and the charge effect is removed then.
			if(_currentBlockCounter == turnsToBlock)
			{
				if(GameManager.instance.currentActionMode == GameManager.ActionMode.Action)
				{
					GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0", GameManager.instance.playerRockPowerText.gameObject );
					GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0", GameManager.instance.playerPaperPowerText.gameObject );
					GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0", GameManager.instance.playerScissorsPowerText.gameObject ); 
				}
				else
				{			
					GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0", GameManager.instance.spellCardPile.gameObject );
				}
				
				if(_magicEffect != null)
					Object.Destroy(_magicEffect);
				
			}
			
			startRockPower = blockPower;
			startPaperPower = blockPower;
			startScissorsPower = blockPower;
			
			_spriteRender.sprite = blockingSprite;
			
			GameManager.instance.playerRockPower = 0;
			GameManager.instance.playerPaperPower= 0;
			GameManager.instance.playerScissorsPower = 0;
		}
		else
		{
			// A counter of 0 means a charged turn, and all three powers become chargedPower.
			startRockPower = chargedPower;
            startPaperPower = chargedPower;
            startScissorsPower = chargedPower;
			
			string mod = "+"+chargedPower+"}";
			
            _spriteRender.sprite = chargedSprite;

            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, mod, rockPowerText.gameObject );
            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, mod, paperPowerText.gameObject );
            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, mod, scissorsPowerText.gameObject );

			_magicEffect = GameManager.instance.spawnPersistentMagicEffect(_spriteRender);
		}
		
		_currentBlockCounter--;
		
		// After the charge the counter reaches -1 and wraps to turnsToBlock, restarting the block
		// countdown.
		if(_currentBlockCounter < 0)
		{
			_currentBlockCounter = turnsToBlock;
		}
	}
	
}

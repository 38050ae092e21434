/*
 * Duel enemy that must be brought to exactly half health with rock attacks. It cannot be killed.
 * After each duel its remaining hp decides whether the linked AnvilDungeonEnemy grants a contract,
 * refuses one, or lets the fight continue.
 */
using UnityEngine;

public class BattleAnvilEnemy : Enemy 
{
	public string tooMuchDamageFile = "Levels/[lvl]/Chat/anvil_too_much_damage";
	public string justRightDamageFile = "Levels/[lvl]/Chat/anvil_just_right";
	
	public string wrongWeaponFile = "Levels/[lvl]/Chat/anvil_wrong_weapon";
	
	protected bool _correctDamage;
	
	public override void init ()
	{
		base.init ();

		stunned = true;

		// 4 × rock power + 2 is always even, so maxHp / 2 is exact: rock power 3 gives 14 hp and a
		// target of 7.
		maxHp = GameManager.instance.playerRockPower * 4 + 2;

		_hp = maxHp;
	}
	
	public override void receiveDamage (int damageAmount, GameManager.AttackType damageType)
	{

		// Non-rock attacks deal nothing and mark the hit as wrong; health is then floored at 1 so
		// the anvil never dies.
		if(damageType != GameManager.AttackType.Rock)
		{
			_correctDamage = false;
			
			GameManager.instance.enemyDamageText.setText("Blocked!");
			GameManager.instance.enemyDamageText.doFlipInAndOut(false);
		}
		else
		{
			_correctDamage = true;
			
			base.receiveDamage(damageAmount, damageType);
		}
		
		if(hp <= 0)
		{
			hp = 1;
		}
	}
	
	public override void performPostDuelMove (GameManager.DuelResult lastDuelResult)
	{
		GameManager.instance.currentState = GameManager.GameState.Text;
		// Exactly half grants the contract and anything lower refuses it; both paths end the
		// battle when the chat window closes.
		if(_hp == maxHp / 2)
		{
			(DungeonManager.instance.enemyWereFighting as AnvilDungeonEnemy).grantContractAfterBattle = true;
			
			GameManager.instance.chatWindowCloseEvent += leaveBattle;
			
			GameManager.instance.activateChatWindow(justRightDamageFile);
		
		}
		else if(_hp < maxHp / 2)
		{
			(DungeonManager.instance.enemyWereFighting as AnvilDungeonEnemy).grantContractAfterBattle = false;
						
			GameManager.instance.chatWindowCloseEvent += leaveBattle;
			
			GameManager.instance.activateChatWindow(tooMuchDamageFile);
		}
		else
		{
			// Above half, a correct hit costs the player 1 hp half a second later; a wrong weapon
			// only shows a hint.
			if(_correctDamage)
			{
				GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 0.5f, GameManager.instance.enemyColor, true);
				
				GameManager.instance.flavorText.setText("It's hot!");
				
				Invoke("finishPoison", 0.5f);
			}
			else
			{
				GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
				
				GameManager.instance.activateChatWindow(wrongWeaponFile);
			}
		}
		
		
		return;
	}
	
	/// <summary>
	/// Returns control to the player only if that damage left them alive.
	/// </summary>
	public void finishPoison()
	{
		GameManager.instance.receiveDamageOutsideDuel(1);
		
		if(GameManager.instance.playerHp > 0)
		{
			GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		}
	}
	
	public void leaveBattle()
	{
		GameManager.instance.retreatFromBattle();
	}
}

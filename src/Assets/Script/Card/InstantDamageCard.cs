/*
 * Deals SpecialValue magic damage to the current enemy, with a flash and a hit sound. If that
 * brings enemy HP to zero or below, the state becomes Won and the spell is finished half a second
 * later.
 */
using UnityEngine;

public class InstantDamageCard : Card
{
	protected int _damageAmount;
	protected float _oldEnemyX;
	
	public override void Start()
	{
		base.Start();
		_damageAmount = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}
	
	public override void performEffect()
	{
		GameManager.instance.currentEnemy.receiveDamage(_damageAmount, GameManager.AttackType.Magic);
		
		GameManager.instance.flash(0.1f, GameManager.instance.playerColor);
		GameManager.instance.playScissorsHitSound();
				
		// finishResolving is scheduled only when the enemy dies; otherwise this method ends
		// without calling it.
		if (GameManager.instance.currentEnemy.hp <= 0)
		{
			GameManager.instance.currentState = GameManager.GameState.Won;
			Invoke("finishResolving", 0.5F);
		}
	}

	public void finishResolving()
	{
		GameManager.instance.finishResolvingSpell();
	}
}

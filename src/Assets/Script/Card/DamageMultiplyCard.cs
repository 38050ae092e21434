/*
 * Multiplies one attack type's power by the integer in SpecialValue, for both the player and the
 * current enemy. The type comes from SpecialValue2. Two red texts fly from the card, one to the
 * enemy's power label and one to the player's label, or to the spell pile in spell mode.
 */
using UnityEngine;

public class DamageMultiplyCard : Card 
{
	protected GameManager.AttackType _attackToMultiply;
	/// <summary>
	/// An integer factor. For example, 2 turns a player power of 3 into 6 and an enemy power of 4
	/// into 8; 0 wipes both and 1 leaves them unchanged.
	/// </summary>
	protected int _multiplier;

	public override void Start()
	{
		base.Start();
		_multiplier = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
		string attackToMultiplyStr = CardsDatabase.getAttribute(cardID, "SpecialValue2");
		if (attackToMultiplyStr == "rock")
		{
			_attackToMultiply = GameManager.AttackType.Rock;
		}
		else if (attackToMultiplyStr == "paper")
		{
			_attackToMultiply = GameManager.AttackType.Paper;
		}
		else if (attackToMultiplyStr == "scissors")
		{
			_attackToMultiply = GameManager.AttackType.Scissors;
		}
	}

	public override void performEffect()
	{
		GameObject localText = null;
		GameObject enemyText = null;

		// Both sides are scaled in the same branch, so the ratio between player and enemy power
		// for that type is preserved.
		if (_attackToMultiply == GameManager.AttackType.Rock)
		{
			GameManager.instance.playerRockPower *= _multiplier;
			GameManager.instance.currentEnemy.rockPower *= _multiplier;
			localText = GameManager.instance.playerRockPowerText.gameObject;
			enemyText = GameManager.instance.currentEnemy.rockPowerText.gameObject;
		}
		else if (_attackToMultiply == GameManager.AttackType.Paper)
		{
			GameManager.instance.playerPaperPower *= _multiplier;
			GameManager.instance.currentEnemy.paperPower *= _multiplier;
			localText = GameManager.instance.playerPaperPowerText.gameObject;
			enemyText = GameManager.instance.currentEnemy.paperPowerText.gameObject;
		}
		else if (_attackToMultiply == GameManager.AttackType.Scissors)
		{
			GameManager.instance.playerScissorsPower *= _multiplier;
			GameManager.instance.currentEnemy.scissorsPower *= _multiplier;
			localText = GameManager.instance.playerScissorsPowerText.gameObject;
			enemyText = GameManager.instance.currentEnemy.scissorsPowerText.gameObject;
		}

		// Only the player's text target is redirected; the enemy text still goes to the enemy's
		// power label.
		if (GameManager.instance.currentActionMode == GameManager.ActionMode.Spell)
		{
			localText = GameManager.instance.spellCardPile.gameObject;
		}

		// The enemy text uses a 0.4 horizontal offset, while the player text below uses none.
		GameManager.instance.spawnRedFlyText(transform.position, 
			                                string.Format("x{0}}}", _multiplier),
			                                enemyText,
		                                 	new Vector2(0.4f, 0.0f), true);
		GameManager.instance.spawnRedFlyText(transform.position, 
			                                 string.Format("x{0}}}", _multiplier),
			                                 localText,
			                                 Vector2.zero, true);
	}
}

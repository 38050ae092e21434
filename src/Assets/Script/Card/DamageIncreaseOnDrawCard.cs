/*
 * When its effect runs, the card adds SpecialValue to the player's current power for the attack
 * named in SpecialValue2. It then flies a red text from the card to that power label, or to the
 * spell card pile while in spell mode.
 */
using UnityEngine;

public class DamageIncreaseOnDrawCard : Card 
{
	protected GameManager.AttackType _attackToIncrease;
	protected int _amountToIncrease;

	public override void Start()
	{
		base.Start();
		_amountToIncrease = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
		string attackToIncreaseStr = CardsDatabase.getAttribute(cardID, "SpecialValue2");
		if (attackToIncreaseStr == "rock")
		{
			_attackToIncrease = GameManager.AttackType.Rock;
		}
		else if (attackToIncreaseStr == "paper")
		{
			_attackToIncrease = GameManager.AttackType.Paper;
		}
		else if (attackToIncreaseStr == "scissors")
		{
			_attackToIncrease = GameManager.AttackType.Scissors;
		}
	}

	public override void performEffect()
	{
		// This stays null if the attack type matched no branch, so the text gets no target unless
		// spell mode replaces it below.
		GameObject localText = null;

		if (_attackToIncrease == GameManager.AttackType.Rock)
		{
			GameManager.instance.playerRockPower += _amountToIncrease;
			localText = GameManager.instance.playerRockPowerText.gameObject;
		}
		else if (_attackToIncrease == GameManager.AttackType.Paper)
		{
			GameManager.instance.playerPaperPower += _amountToIncrease;
			localText = GameManager.instance.playerPaperPowerText.gameObject;
		}
		else if (_attackToIncrease == GameManager.AttackType.Scissors)
		{
			GameManager.instance.playerScissorsPower += _amountToIncrease;
			localText = GameManager.instance.playerScissorsPowerText.gameObject;
		}

		// In spell mode the text targets the spell pile instead of the label chosen above; the
		// power change has already been applied either way.
		if (GameManager.instance.currentActionMode == GameManager.ActionMode.Spell)
		{
			localText = GameManager.instance.spellCardPile.gameObject;
		}
		
		// The text starts at the card's position and uses no offset from its target.
		GameManager.instance.spawnRedFlyText(transform.position, 
		                                     string.Format("+{0}}}", _amountToIncrease),
		                                     localText,
		                                     Vector2.zero, true);
	}
}

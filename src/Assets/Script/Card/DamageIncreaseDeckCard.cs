/*
 * A passive card that raises the player's power for one attack type while it sits in the deck.
 * Start parses the amount from SpecialValue and the type from SpecialValue2. onAddToDeck adds that
 * amount and onRemoveFromDeck subtracts the same amount, so a matching add/remove pair leaves the
 * power where it started. With a GameManager present, the starting power values are changed;
 * otherwise the DungeonManager's player power values are. performEffect does nothing.
 */
using UnityEngine;

public class DamageIncreaseDeckCard : Card 
{
	protected GameManager.AttackType _attackToIncrease;
	protected int _damageIncrease;

	public override void Start()
	{
		base.Start();
		// int.Parse throws on a non-numeric attribute, so Start stops before the attack type is
		// read.
		_damageIncrease = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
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
	
	// Gets called when this card gets added to the deck.
	public override void onAddToDeck()
	{
		// This presence test picks which store is adjusted. onRemoveFromDeck repeats the same
		// test, so an add and its matching remove only cancel out when both see the same manager.
		if (GameManager.instance != null)
		{
			if (_attackToIncrease == GameManager.AttackType.Rock)
			{
				GameManager.instance.startPlayerRockPower += _damageIncrease;
			}
			else if (_attackToIncrease == GameManager.AttackType.Paper)
			{
				GameManager.instance.startPlayerPaperPower += _damageIncrease;
			}
			else if (_attackToIncrease == GameManager.AttackType.Scissors)
			{
				GameManager.instance.startPlayerScissorsPower += _damageIncrease;
			}
		}
		else
		{
			if (_attackToIncrease == GameManager.AttackType.Rock)
			{
				DungeonManager.instance.playerRockPower += _damageIncrease;
			}
			else if (_attackToIncrease == GameManager.AttackType.Paper)
			{
				DungeonManager.instance.playerPaperPower += _damageIncrease;
			}
			else if (_attackToIncrease == GameManager.AttackType.Scissors)
			{
				DungeonManager.instance.playerScissorsPower += _damageIncrease;
			}
		}
	}

	// Gets called when this card gets removed from the deck.
	public override void onRemoveFromDeck()
	{
		// This mirrors onAddToDeck. For example, an increase of 2 on rock takes
		// startPlayerRockPower from 7 back to 5.
		if (GameManager.instance != null)
		{
			if (_attackToIncrease == GameManager.AttackType.Rock)
			{
				GameManager.instance.startPlayerRockPower -= _damageIncrease;
			}
			else if (_attackToIncrease == GameManager.AttackType.Paper)
			{
				GameManager.instance.startPlayerPaperPower -= _damageIncrease;
			}
			else if (_attackToIncrease == GameManager.AttackType.Scissors)
			{
				GameManager.instance.startPlayerScissorsPower -= _damageIncrease;
			}
		}
		else
		{
			if (_attackToIncrease == GameManager.AttackType.Rock)
			{
				DungeonManager.instance.playerRockPower -= _damageIncrease;
			}
			else if (_attackToIncrease == GameManager.AttackType.Paper)
			{
				DungeonManager.instance.playerPaperPower -= _damageIncrease;
			}
			else if (_attackToIncrease == GameManager.AttackType.Scissors)
			{
				DungeonManager.instance.playerScissorsPower -= _damageIncrease;
			}
		}
	}
	
	/// <summary>
	/// Left empty because the card's whole effect comes from the deck hooks.
	/// </summary>
	public override void performEffect()
	{
		
	}
}

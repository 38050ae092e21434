/*
 * Adds SpecialValue to the player's HP as soon as the card is burned and sends a fly text to the
 * health label, then flips and burns the card. On the resulting destroySelf, a burning card sets
 * the game back to PlayerTurn, leaves its slot, shifts the following cards back one slot and is
 * destroyed.
 */
using UnityEngine;

public class HealItemCard : Card 
{
	protected int _amountToHeal;
	protected bool _burning = false;

	public override void Start()
	{
		base.Start();
		_amountToHeal = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}

	public override void performBurnEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;
		GameManager.instance.playerHp += _amountToHeal;
		GameManager.instance.spawnRedFlyText(transform.position, 
		                                     string.Format("+{0}HP", _amountToHeal),
		                                     GameManager.instance.playerHealthText.gameObject,
		                                     new Vector2(2.0f, -0.4f));
		_burning = true;
		flipToBackAndBurn();
	}

	public override void destroySelf()
	{
		if (!_burning)
		{
			base.destroySelf();
		}
		else
		{
			// The turn is handed back here rather than in performBurnEffect, so input stays in
			// Transition until the burn finishes.
			GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
			int slotIdx = 0;
			for (int i = 0 ; i < GameManager.instance.cardSlots.Length ; i++)
			{
				if (GameManager.instance.cardSlots[i] == _ourSlot)
				{
					slotIdx = i;
					break;
				}
			}
			removeFromSlot();
			
			// For example, with cards in slots 0 to 4 and this card in slot 2, the cards in slots
			// 3 and 4 move to 2 and 3, leaving slot 4 empty.
			for (int i = slotIdx + 1 ; i < GameManager.instance.cardSlots.Length ; i++)
			{
				if (GameManager.instance.cardSlots[i].hasCard)
				{
					Card card = GameManager.instance.cardSlots[i].ourCard.GetComponent<Card>();
					card.removeFromSlot();
					card.moveToSlot(GameManager.instance.cardSlots[i-1]);
				}
			}

			base.destroySelf();
		}
	}
}

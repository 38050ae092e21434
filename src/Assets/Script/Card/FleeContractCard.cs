/*
 * Marks the card as burning and flips it when it is burned. The next destroySelf call then closes
 * the gap in the card slots and starts a coroutine. That coroutine hides the card, shows a flee
 * message and a magic effect on the player tile, waits 1.5 seconds, retreats from battle and
 * finally destroys the card. A card that is not burning is destroyed the base way.
 */
using UnityEngine;
using System.Collections;

public class FleeContractCard : Card 
{
	protected bool _burning = false;

	public override void performBurnEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;
		_burning = true;
		flipToBackAndBurn();
	}

	protected IEnumerator doContract()
	{
		GetComponent<SpriteRenderer>().enabled = false;
		
		GameManager.instance.flavorText.setText(string.Format("You flee from this battle!"));
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 1.5f,
		                                      GameManager.instance.playerColor, true);
		
		yield return new WaitForSeconds(1.5f);
		
		GameManager.instance.retreatFromBattle();

		base.destroySelf();
	}

	public override void destroySelf()
	{
		if (!_burning)
		{
			base.destroySelf();
		}
		else
		{
			// If our slot is not found, slotIdx stays 0 and every card from slot 1 onward shifts
			// down one slot.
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
			
			// Each later occupied slot moves its card back by one slot, closing the gap left by
			// this card.
			for (int i = slotIdx + 1 ; i < GameManager.instance.cardSlots.Length ; i++)
			{
				if (GameManager.instance.cardSlots[i].hasCard)
				{
					Card card = GameManager.instance.cardSlots[i].ourCard.GetComponent<Card>();
					card.removeFromSlot();
					card.moveToSlot(GameManager.instance.cardSlots[i-1]);
				}
			}
			
			StartCoroutine(doContract());
		}
	}
}

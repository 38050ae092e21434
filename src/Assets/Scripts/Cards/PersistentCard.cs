/*
 * Registers this card's ID with GlobalManager as an extra base card while it is in the deck, and
 * unregisters it on removal.
 */
using UnityEngine;

public class PersistentCard : Card {
	
	public override void performEffect()
	{
	}
	
	public override void onAddToDeck()
	{
		GlobalManager.instance.addExtraBaseCard(cardID);
	}
	
	public override void onRemoveFromDeck()
	{
		GlobalManager.instance.removeExtraBaseCard(cardID);
	}
}

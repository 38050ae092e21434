/*
 * Counts keys on DungeonManager: one gained when this card joins the deck, one spent when it
 * leaves.
 */
using UnityEngine;

public class KeyCard : Card {
	

	public override void onAddToDeck()
	{
		DungeonManager.instance.totalKeysGained++;
	}
	
	public override void onRemoveFromDeck()
	{
		DungeonManager.instance.totalKeysSpent++;
	}
	
	public override void performEffect()
	{
	}
}

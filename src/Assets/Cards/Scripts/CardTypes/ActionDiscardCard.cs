/*
 * A spell card that acts on the player's turn when there is enough MP and at least one filled
 * slot. It spends _mpCost and sends every slotted card to the discard pile.
 */
using UnityEngine;

public class ActionDiscardCard : SpellCard {

	public override void Start()
	{
		base.Start();
		cardText.color = DungeonManager.instance.playerColor;
	}

	public override void performEffect()
	{
		if(GameManager.instance == null || !GameManager.instance.isPlayerTurn || GameManager.instance.playerMp < _mpCost
		   || GameManager.instance.slotsAreEmpty())
		{
			return;
		}
		GameManager.instance.playerMp -= _mpCost;
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format ("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2f, -0.3f));

		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile);

		for(int i = 0; i < GameManager.instance.cardSlots.Length; i++)
		{
			if(GameManager.instance.cardSlots[i].hasCard)
			{
				// The delay grows with slot index, so the card in slot 2 goes after 0.2 s; empty
				// slots still count toward the index.
				GameManager.instance.discardPile.addCard(GameManager.instance.cardSlots[i].ourCard.GetComponent<Card>(), i * 0.1f);
			}
		}
	}
}

/*
 * This spell pays its MP cost to move the top card of the deck straight to the discard pile,
 * without that card's effect. It does nothing off the player's turn, when MP is short or when the
 * deck is empty.
 */
using UnityEngine;

public class SpellDiscardTopCard : SpellCard {
	
	public override void Start() {
		base.Start();
		cardText.color = DungeonManager.instance.playerColor;
	}
	
	public override void performEffect()
	{
		if(GameManager.instance == null || !GameManager.instance.isPlayerTurn || GameManager.instance.playerMp < _mpCost) {
			return;
		}
		
		if(GameManager.instance.deck.cardList.Count <= 0) {
			return;
		}
		
		GameManager.instance.playDrawCardSound();
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile);
		
		// The card is taken before the count check below, so that check sees the deck without it.
		Card card = GameManager.instance.deck.popCard();
		
		// The card is turned face up only if cards remain in the deck after it; the last card goes
		// to the discard pile as it is.
		if(GameManager.instance.deck.cardList.Count > 0) {
			card.flipToFrontNoEffect();
		}
		GameManager.instance.discardPile.addCard(card, 0.0f);
		// MP is paid only after the discard, so an empty deck costs nothing.
		GameManager.instance.playerMp -= _mpCost;
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2.0f, -0.3f));
	}
	
}

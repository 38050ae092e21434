/*
 * Burning this item grants its SpecialValue in MP at once and shows "+NMP". Once the burn calls
 * destroySelf, the card gives the turn back to the player, frees its slot and shifts later cards
 * one slot left before the base destroy.
 */
using UnityEngine;

public class ManaItemCard : Card {
	protected int _amountToGrant;
	
	protected bool _burning;
	
	public override void Start() {
		base.Start();
		_amountToGrant = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}
	
	public override void performBurnEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Transition;
		GameManager.instance.playerMp += _amountToGrant;
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("+{0}MP", _amountToGrant), GameManager.instance.playerMpText.gameObject, new Vector2(2.0f, -0.4f));
		
		_burning = true;
		flipToBackAndBurn();
	}
	
	public override void destroySelf()
	{
		// Cards leaving in any other way take the plain base path.
		if(!_burning) {
			base.destroySelf();
			return;
		}
		
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		
		// Stays 0 if no slot matches; later cards each move down one slot to fill the gap.
		int cardSlot = 0;
		for(int i = 0; i < GameManager.instance.cardSlots.Length; i++) {
			if(GameManager.instance.cardSlots[i] == _ourSlot) {
				cardSlot = i;
				break;
			}
		}

		removeFromSlot();

		for(int i = cardSlot + 1; i < GameManager.instance.cardSlots.Length; i++) {
			if(GameManager.instance.cardSlots[i].hasCard) {
				Card currCard = GameManager.instance.cardSlots[i].ourCard.GetComponent<Card>();
				currCard.removeFromSlot();
				currCard.moveToSlot(GameManager.instance.cardSlots[i - 1]);
			}
		}
	
		base.destroySelf();
	}
}

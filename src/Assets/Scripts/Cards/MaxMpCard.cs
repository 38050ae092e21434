/*
 * While in the deck, this card raises maximum MP by its SpecialValue, on GameManager in battle or
 * DungeonManager otherwise. Adding leaves current MP as it is; removing lowers the maximum and
 * cuts current MP down to it, so 9 MP under a maximum of 10 and an amount of 3 becomes 7 of 7.
 */
using UnityEngine;

public class MaxMpCard : Card {
	protected int _amountToIncreaseMaxMp;
	
	public override void Start() {
		base.Start();
		_amountToIncreaseMaxMp = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}
	
	public override void onAddToDeck()
	{
		if(GameManager.instance != null) {
			GameManager.instance.maxPlayerMp += _amountToIncreaseMaxMp;
		} else {
			DungeonManager.instance.maxPlayerMp += _amountToIncreaseMaxMp;
		}
	}
	
	public override void onRemoveFromDeck()
	{
		if(GameManager.instance != null) {
			GameManager.instance.maxPlayerMp -= _amountToIncreaseMaxMp;
		
			if(GameManager.instance.playerMp > GameManager.instance.maxPlayerMp) {
				GameManager.instance.playerMp = GameManager.instance.maxPlayerMp;
			}
		} else {
			DungeonManager.instance.maxPlayerMp -= _amountToIncreaseMaxMp;
			if(DungeonManager.instance.playerMp > DungeonManager.instance.maxPlayerMp) {
				DungeonManager.instance.playerMp = DungeonManager.instance.maxPlayerMp;
			}
		}
	}
	
	public override void performEffect()
	{
	}
}

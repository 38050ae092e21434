/*
 * While in the deck, this card raises maximum HP by its SpecialValue. It writes to GameManager
 * during a battle and to DungeonManager otherwise. Adding also raises current HP by the same
 * amount; removing lowers the maximum and cuts current HP down to it. With a maximum of 20, 18 HP
 * and an amount of 5, adding gives 25 and 23, and removing gives 20 and 20.
 */
using UnityEngine;

public class MaxHpCard : Card {
	protected int _amountToIncreaseMaxHp;
	
	public override void Start() {
		base.Start();
		_amountToIncreaseMaxHp = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}
	
	public override void onAddToDeck()
	{
		if(GameManager.instance != null) {
			GameManager.instance.maxPlayerHp += _amountToIncreaseMaxHp;
			GameManager.instance.playerHp += _amountToIncreaseMaxHp;
		} else {
			DungeonManager.instance.maxPlayerHp += _amountToIncreaseMaxHp;
			DungeonManager.instance.playerHp += _amountToIncreaseMaxHp;
		}
	}
	
	public override void onRemoveFromDeck()
	{
		if(GameManager.instance != null) {
			GameManager.instance.maxPlayerHp -= _amountToIncreaseMaxHp;
		
			if(GameManager.instance.playerHp > GameManager.instance.maxPlayerHp) {
				GameManager.instance.playerHp = GameManager.instance.maxPlayerHp;
			}
		} else {
			DungeonManager.instance.maxPlayerHp -= _amountToIncreaseMaxHp;
			if(DungeonManager.instance.playerHp > DungeonManager.instance.maxPlayerHp) {
				DungeonManager.instance.playerHp = DungeonManager.instance.maxPlayerHp;
			}
			
		} 
	}
	
	public override void performEffect()
	{
	}
}

/*
 * Playing this card adds its SpecialValue to the player's MP and flies a "+N" text toward the MP
 * display.
 */
using UnityEngine;

public class ManaCard : Card {

	protected int _amountToIncreaseMana;
	
	public override void Start() {
		base.Start();
		_amountToIncreaseMana = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
	}
	
	public override void performEffect()
	{
		int oldMp = GameManager.instance.playerMp;
		GameManager.instance.playerMp += _amountToIncreaseMana;
		
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("+{0}", _amountToIncreaseMana), GameManager.instance.playerMpText.gameObject, new Vector2(2.0f, -0.4f));
		
	}
}

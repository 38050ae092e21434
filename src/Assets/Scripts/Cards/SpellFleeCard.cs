/*
 * Pays the card's mana on the player's turn and shows the cost and a magic effect. It then holds
 * the game in the Transition state and, half a second later, retreats from the battle.
 */
using UnityEngine;

public class SpellFleeCard : SpellCard 
{
	public override void Start() 
	{
		base.Start();
		
		cardText.color = DungeonManager.instance.playerColor;
	}
	
	
	public override void performEffect()
	{		
		if (GameManager.instance == null || !GameManager.instance.isPlayerTurn || GameManager.instance.playerMp < _mpCost)
		{
			return;
		}
		
		GameManager.instance.playerMp -= _mpCost;
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2, -0.3f));

		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile);
		
		GameManager.instance.currentState = GameManager.GameState.Transition;
		// Invoke finds the method by its name string, so renaming finishRetreat silently stops the
		// retreat.
		Invoke("finishRetreat", 0.5f);
	}
	
	public void finishRetreat()
	{
		GameManager.instance.retreatFromBattle();
	}
}

/*
 * Spends a mana cost read from the card database to set the current enemy's showRealDistribution
 * flag, showing a magic effect and the cost as fly text.
 */
using UnityEngine;

public class SpellMindReadCard : SpellCard 
{
	public override void Start() 
	{
		base.Start();
		
		cardText.color = DungeonManager.instance.playerColor;
		_mpCost = int.Parse( CardsDatabase.getAttribute(cardID, "SpecialValue") );
	}
	
	
	public override void performEffect()
	{		
		if (GameManager.instance == null || !GameManager.instance.isPlayerTurn || GameManager.instance.playerMp < _mpCost)
		{
			return;
		}

		// Once the flag is set, further plays return here, so mana is never charged twice against
		// the same enemy.
		if (GameManager.instance.currentEnemy.showRealDistribution)
		{
			return;
		}
		
		GameManager.instance.currentEnemy.showRealDistribution = true;
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile);
		
		GameManager.instance.playerMp -= _mpCost;
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2, -0.3f));
	}
}

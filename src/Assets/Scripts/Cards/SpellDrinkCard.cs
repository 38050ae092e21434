/*
 * Spends the card's mana on the player's turn, shows the cost and a magic effect, then makes the
 * card free and relabels it, and sends a "Drank" chat trigger to every current level-events
 * object.
 */
using UnityEngine;

public class SpellDrinkCard : SpellCard 
{
	public override void Start () 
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

		// From here on the card costs nothing, so later plays always pass the mana check and
		// deduct zero.
		_mpCost = 0;
		cardText.text = "Drink";

		foreach (LevelEvents levelEvents in DungeonManager.instance.currentLevelEvents)
		{
			levelEvents.onChatTrigger("Drank");
		}
	}

}

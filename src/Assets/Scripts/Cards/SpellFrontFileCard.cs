/*
 * For a mana cost read from the card database, opens the move-to-front card window with this
 * card's object. The game state is parked in Text while the window is open, and
 * moveToFrontCardWindowClosed puts the saved state back.
 */
using UnityEngine;

public class SpellFrontFileCard : SpellCard 
{
	/// <summary>
	/// The state in force just before the window opened, kept for moveToFrontCardWindowClosed to
	/// restore.
	/// </summary>
	protected GameManager.GameState _lastState;
	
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

		// We need at least one card besides this one!
		if (GameManager.instance.deck.cardList.Count + GameManager.instance.discardPile.cardList.Count <= 1)
		{
			return;
		}
		
		GameManager.instance.playerMp -= _mpCost;
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2, -0.3f));

		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile);
		
		_lastState = GameManager.instance.currentState;
		GameManager.instance.currentState = GameManager.GameState.Text;
		GameManager.instance.moveToFrontWindow.activateMoveToFrontCardWindow(gameObject);
	}
	
	/// <summary>
	/// Only meaningful after performEffect has stored _lastState; called earlier, it writes the
	/// field's default value into currentState.
	/// </summary>
	public void moveToFrontCardWindowClosed()
	{
		GameManager.instance.currentState = _lastState;
	}
}

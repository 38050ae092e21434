/*
 * Wipes out everything on both sides when played. The player's mana and three powers and the
 * enemy's three powers drop to zero, as does an escort boss's mana, each shown with "x0" fly text.
 * The first play by each card instance also enters the Text state and opens a chat after one
 * second; closing it returns to the player's turn.
 */
using UnityEngine;

public class TemperanceCard : Card 
{
	/// <summary>
	/// A per-instance flag, unlike TowerCard's static one, so each new instance of this card shows
	/// the chat once again.
	/// </summary>
	protected bool _haveDrawnYet;
	public string cardDrawnChat = "Levels/[lvl]/Chat/escort_temp_card";
	
	public override void performEffect()
	{
		GameManager.instance.spawnBlueFlyText(transform.position, "x0", GameManager.instance.currentEnemy.rockPowerText.gameObject, new Vector2(0.4f, 0), true);
		GameManager.instance.spawnBlueFlyText(transform.position, "x0", GameManager.instance.currentEnemy.paperPowerText.gameObject, new Vector2(0.4f, 0), true);
		GameManager.instance.spawnBlueFlyText(transform.position, "x0", GameManager.instance.currentEnemy.scissorsPowerText.gameObject, new Vector2(0.4f, 0), true);

		// In Spell mode a single label over the spell pile takes the place of the three player
		// power labels.
		if (GameManager.instance.currentActionMode == GameManager.ActionMode.Spell) {
			GameManager.instance.spawnBlueFlyText(transform.position, "x0}", GameManager.instance.spellCardPile.gameObject, Vector2.zero, true);
		} else {
			GameManager.instance.spawnBlueFlyText(transform.position, "x0}", GameManager.instance.playerRockPowerText.gameObject, Vector2.zero, true);
			GameManager.instance.spawnBlueFlyText(transform.position, "x0}", GameManager.instance.playerPaperPowerText.gameObject, Vector2.zero, true);
			GameManager.instance.spawnBlueFlyText(transform.position, "x0}", GameManager.instance.playerScissorsPowerText.gameObject, Vector2.zero, true);
		}
		GameManager.instance.spawnBlueFlyText(transform.position, "x0", GameManager.instance.playerMpText.gameObject, new Vector2(2, -0.4f));
		
		// The "as" cast is null for any other enemy type, so only an escort boss gets the extra
		// text and has its mp cleared.
		if (GameManager.instance.currentEnemy as EscortBossEnemy != null)
		{
			GameManager.instance.spawnBlueFlyText(transform.position, "x0", ((EscortBossEnemy)GameManager.instance.currentEnemy).stats.manaText.gameObject, new Vector2(2, -0.4f));
			((EscortBossEnemy)GameManager.instance.currentEnemy).mp = 0;
		}
		
		GameManager.instance.playerMp = 0;
		GameManager.instance.playerRockPower = 0;
		GameManager.instance.playerPaperPower = 0;
		GameManager.instance.playerScissorsPower = 0;
		
		GameManager.instance.currentEnemy.rockPower = 0;
		GameManager.instance.currentEnemy.paperPower = 0;
		GameManager.instance.currentEnemy.scissorsPower = 0;

		if (!_haveDrawnYet)
		{
			_haveDrawnYet = true;
			GameManager.instance.currentState = GameManager.GameState.Text;
			Invoke("showChat", 1);
		}
	}
	
	public void showChat()
	{
		GameManager.instance.chatWindowCloseEvent += doneWithChat;

		GameManager.instance.activateChatWindow(cardDrawnChat);
	}
	
	public void doneWithChat()
	{
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
	}
}

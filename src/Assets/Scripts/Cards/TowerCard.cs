/*
 * Punishes the player when played: two damage outside the duel, a big screen shake, and +9 to each
 * of the current enemy's powers, shown with red fly text. On the first level of the Tower2 set it
 * also opens a chat once, holding the Text state until that chat closes.
 */
using UnityEngine;

public class TowerCard : Card 
{

	/// <summary>
	/// Static, so the chat shows only once across all TowerCard instances for as long as this field
	/// is not reset.
	/// </summary>
	public static bool haveDrawnYet = false;
	public string cardDrawnChat = "Levels/Tower2/Chat/tower_card_drawn";
	protected int _amountToIncreaseAttack = 9;
	protected int _amountToDamage = 2;
	
	public override void performEffect()
	{
		GameManager.instance.receiveDamageOutsideDuel(_amountToDamage);
		Camera.main.GetComponent<ScreenShake>().bigShake();
		
		
		GameManager.instance.currentEnemy.rockPower += _amountToIncreaseAttack;
		GameManager.instance.currentEnemy.paperPower += _amountToIncreaseAttack;
		GameManager.instance.currentEnemy.scissorsPower += _amountToIncreaseAttack;
		
		// The doubled brace escapes to a literal "}", giving "+9}".
		string flyString = string.Format("+{0}}}", _amountToIncreaseAttack);
		GameManager.instance.spawnRedFlyText(transform.position, flyString, GameManager.instance.currentEnemy.rockPowerText.gameObject, new Vector2(0.4f, 0), true);
		GameManager.instance.spawnRedFlyText(transform.position, flyString, GameManager.instance.currentEnemy.paperPowerText.gameObject, new Vector2(0.4f, 0), true);
		GameManager.instance.spawnRedFlyText(transform.position, flyString, GameManager.instance.currentEnemy.scissorsPowerText.gameObject, new Vector2(0.4f, 0), true);

		if (!haveDrawnYet && DungeonManager.currentLevelSetName == "Tower2" && DungeonManager.instance.currentLevelIndex == 0) {
			haveDrawnYet = true;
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

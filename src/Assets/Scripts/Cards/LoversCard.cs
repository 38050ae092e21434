/*
 * Playing this card holds the Text state, opens a chat after one second and retreats from battle
 * once that chat window closes.
 */
using UnityEngine;

public class LoversCard : Card {

	public string cardDrawnChat = "GeneralChat/lovers_activated";
	
	public override void performEffect()
	{
		GameManager.instance.currentState = GameManager.GameState.Text;
		
		// Invoke finds showChat by name, so renaming the method stops the chat from opening.
		Invoke("showChat", 1.0f);
	}
	
	public void showChat()
	{
		GameManager.instance.chatWindowCloseEvent += doneWithChat;
		GameManager.instance.activateChatWindow(cardDrawnChat);
	}
	
	public void doneWithChat()
	{
		GameManager.instance.retreatFromBattle();
		
	}
}

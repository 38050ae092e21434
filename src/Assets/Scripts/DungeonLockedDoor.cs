/*
 * An NPC door that, after its intro chat closes, opens a card-selection window asking for a KEY
 * and passes the window this gameObject. A key card is burned, which closes the window, and that
 * close destroys the door. Any other card is shaken and then returned.
 */
using UnityEngine;

// allows players to use the key without checking their deck for it.
public class DungeonLockedDoor : DungeonNPC {
	public GameObject zapPrefab;
	
	public string introFilename = "GeneralChat/locked_door";
	
	/// <summary>
	/// Set only when a key is chosen. It is read when the window closes, so the door is removed
	/// after the window is done and not during the selection.
	/// </summary>
	protected bool _destroyOnCardWindowClosed = false;
	
	override public void onChat() {
		DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(openCardWindow);
		chatFilename = introFilename;
		
		base.onChat();
	}
	
	public void openCardWindow() {
		DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
		string selectWindowText = string.Format("{0}Use a KEY?", GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor));
		DungeonManager.instance.selectCardWindow.activateSelectCardWindow(this.gameObject, selectWindowText);
	}
	
	public void selectCardWindowClosed() {
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		
		if (_destroyOnCardWindowClosed) {
			Instantiate(zapPrefab, transform.position - (0.1f * Vector3.forward), Quaternion.identity);
			DungeonManager.instance.playExplosionSound();
			die();
			Destroy(gameObject);
		}
	}
	
	public void selectCardWindowCardSelected() {
		// The card must have the exact cardID "key".
		if (DungeonManager.instance.selectCardWindow.selectedCard.cardID == "key") {
			_destroyOnCardWindowClosed = true;
			DungeonManager.instance.selectCardWindow.burnCard();
		} else {
			DungeonManager.instance.selectCardWindow.setExtraDescriptionText(string.Format("{0}Not a key!", GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
			DungeonManager.instance.selectCardWindow.shakeCard();
		}
	}
	
	public void selectCardWindowCardShaked() {
		DungeonManager.instance.selectCardWindow.returnCard();
	}
	
	public void selectCardWindowCardBurned() {
		DungeonManager.instance.selectCardWindow.closeSelectWindow();
	}
}

using UnityEngine;

// The game's named buttons over the keyboard: arrows or WASD to move, Return to confirm, X to cancel, Escape for the menu.
public static class InputMan {
	public static bool cancelConfirmUp = false;

	public static bool GetUpButton() { return Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W); }
	public static bool GetRightButton() { return Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D); }
	public static bool GetDownButton() { return Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S); }
	public static bool GetLeftButton() { return Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A); }

	// A confirm that a closing window has taken is not seen again when the key comes up.
	public static bool GetConfirmButtonDown() {
		if(Input.GetKeyDown(KeyCode.Return)) {
			cancelConfirmUp = false;
			return true;
		}
		return false;
	}

	public static bool GetConfirmButtonUp() {
		GetConfirmButtonDown();
		return !cancelConfirmUp && Input.GetKeyUp(KeyCode.Return);
	}

	public static bool GetCancelButtonDown() { return Input.GetKeyDown(KeyCode.X); }
	public static bool GetCancelButtonUp() { return Input.GetKeyUp(KeyCode.X); }
	public static bool GetMenuButtonDown() { return Input.GetKeyDown(KeyCode.Escape); }
	public static bool GetKey(KeyCode key) { return Input.GetKey(key); }
}

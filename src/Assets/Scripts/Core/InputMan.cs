using UnityEngine;

// The game's named buttons over the keyboard: arrows or WASD to move, Return to confirm, X to cancel, Escape for the menu.
public static class InputMan {
	/// <summary>
	/// Set from outside to swallow the next release of Return; cleared only when a new press is
	/// first seen in a frame.
	/// </summary>
	public static bool cancelConfirmUp = false;
	static int _confirmUpTakenFrame = -1;
	static int _confirmDownFrame = -1;

	public static bool GetUpButton() { return Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W); }
	public static bool GetRightButton() { return Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D); }
	public static bool GetDownButton() { return Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S); }
	public static bool GetLeftButton() { return Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A); }

	// A confirm that a closing window has taken is not seen again when the key comes up, nor by a second reader in
	// the frame that took it.
	public static bool GetConfirmButtonDown() {
		if(Input.GetKeyDown(KeyCode.Return)) {
			if(_confirmDownFrame != Time.frameCount) {
				cancelConfirmUp = false;
				_confirmDownFrame = Time.frameCount;
			}
			return true;
		}
		return false;
	}

	public static bool GetConfirmButtonUp() {
		// Polled here too, so a fresh press clears cancelConfirmUp even when no caller asked for
		// the down state this frame.
		GetConfirmButtonDown();
		if(cancelConfirmUp || !Input.GetKeyUp(KeyCode.Return) || _confirmUpTakenFrame == Time.frameCount) {
			return false;
		}
		// Only the first caller in a frame gets true for the release; later callers in that frame
		// get false.
		_confirmUpTakenFrame = Time.frameCount;
		return true;
	}

	public static bool GetCancelButtonDown() { return Input.GetKeyDown(KeyCode.X); }
	public static bool GetCancelButtonUp() { return Input.GetKeyUp(KeyCode.X); }
	public static bool GetMenuButtonDown() { return Input.GetKeyDown(KeyCode.Escape); }
	public static bool GetKey(KeyCode key) { return Input.GetKey(key); }
}

using UnityEngine;

public class LostWoodsEvents : LevelEvents {
	public string[] resetChatFiles;

	/// <summary>
	/// Called when the users see the level loaded. Deck should be loaded by now.
	/// </summary>
	public override void onLevelFinishedLoad() {
		// Plays one reset chat each time the player is back at woods index 0. The index is clamped
		// to the last entry, so with 3 files every reset after the third replays file 2.
		if (LostWoodsLevelGenerator.currentWoodsIndex == 0 && resetChatFiles != null && LostWoodsLevelGenerator.resetChatIndex < resetChatFiles.Length) {
			DungeonManager.instance.activateChatWindow(resetChatFiles[LostWoodsLevelGenerator.resetChatIndex]);
			LostWoodsLevelGenerator.resetChatIndex++;
			if (LostWoodsLevelGenerator.resetChatIndex >= resetChatFiles.Length)
				LostWoodsLevelGenerator.resetChatIndex = resetChatFiles.Length-1;
		}
	}
}

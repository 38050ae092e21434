/*
 * When play switches to the next level, turns camera follow and move input back on, shows the
 * pause button and allows the menu to open.
 */
using UnityEngine;

public class UnlockUIEvents : LevelEvents
{
    public override void onSwitchToNextLevel()
    {
        Camera.main.GetComponent<CameraFollowPlayer>().enabled = true;
        DungeonManager.instance.ignoreMoveInput = false;
        DungeonManager.instance.pauseMenuButton.SetActive(true);
        DungeonManager.instance.ignoreMenuOpen = false;
    }
}

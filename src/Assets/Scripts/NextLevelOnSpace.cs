/*
 * Hides the weapon and player stats panels on start, then starts a switch to the next level with a
 * random transition on each Space key press.
 */
using UnityEngine;

public class NextLevelOnSpace : MonoBehaviour {

	// Use this for initialization
	void Start () {
        DungeonManager.instance.weaponStats.gameObject.SetActive(false);
        DungeonManager.instance.playerStatsObj.SetActive(false);
    }

    void Update() {
        if(Input.GetKeyDown(KeyCode.Space)) {
            DungeonManager.instance.startSwitchToNextLevel(TransitionEffect.TransitionMode.Random);
        }
    }
}

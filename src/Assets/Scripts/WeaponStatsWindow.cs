/*
 * Each frame eases the panel out toward outWindowX on the dungeon map, in a trap or when
 * showWeaponStats is set, and back toward inWindowX otherwise, then rewrites the rock, paper and
 * scissors texts from the player's powers and colors them by rank.
 */
using UnityEngine;

//this is a little info box showing how many different attacks you have and the stats for each.
public class WeaponStatsWindow : MonoBehaviour {
	public float outWindowX = -10f;
	public float inWindowX = -12.9f;

	public float moveSpeed = 10f;

	public tk2dTextMesh rockText;
	public tk2dTextMesh paperText;
	public tk2dTextMesh scissorsText;

	protected bool shouldShowWeaponStats {
		get {
			return (DungeonManager.instance.currentState == DungeonManager.GameState.DungeonMap ||
				DungeonManager.instance.currentState == DungeonManager.GameState.Trap ||
				DungeonManager.instance.showWeaponStats == true);
		}
	}

	void Update() {
		if (shouldShowWeaponStats == true) {
			// Lerp with t = moveSpeed * deltaTime closes a fixed share of the gap each frame: at
			// 10 and a 0.016 s frame it moves 16 percent closer, easing in without landing
			// exactly.
			float newX = Mathf.Lerp(transform.localPosition.x, outWindowX, moveSpeed * Time.deltaTime);
			transform.localPosition = new Vector3(newX, transform.localPosition.y, transform.localPosition.z);

		}
		else {
			float newX = Mathf.Lerp(transform.localPosition.x, inWindowX, moveSpeed * Time.deltaTime);
			transform.localPosition = new Vector3(newX, transform.localPosition.y, transform.localPosition.z);
		}

		int rockPower = DungeonManager.instance.playerRockPower;
		int paperPower = DungeonManager.instance.playerPaperPower;
		int scissorsPower = DungeonManager.instance.playerScissorsPower;

		// The doubled brace is an escaped literal, so a power of 3 prints as R: 3}.
		rockText.text = string.Format("R: {0}}}", rockPower);
		paperText.text = string.Format("P: {0}}}", paperPower);
		scissorsText.text = string.Format("S: {0}}}", scissorsPower);

		//color the highest stat, white the middle, black the low
		if (rockPower > paperPower && rockPower > scissorsPower) {
			rockText.color = DungeonManager.instance.enemyColor;
		}
		else if (rockPower < paperPower && rockPower < scissorsPower) {
			rockText.color = DungeonManager.instance.playerColor;
		}
		else {
			rockText.color = DungeonManager.instance.neutralColor;
		}
		
		if (paperPower > rockPower && paperPower > scissorsPower) {
			paperText.color = DungeonManager.instance.enemyColor;
		}
		else if (paperPower < rockPower && paperPower < scissorsPower) {
			paperText.color = DungeonManager.instance.playerColor;
		}
		else {
			paperText.color = DungeonManager.instance.neutralColor;
		}
		
		if (scissorsPower > rockPower && scissorsPower > paperPower) {
			scissorsText.color = DungeonManager.instance.enemyColor;
		}
		else if (scissorsPower < rockPower && scissorsPower < paperPower) {
			scissorsText.color = DungeonManager.instance.playerColor;
		}
		else {
			scissorsText.color = DungeonManager.instance.neutralColor;
		}
	}
}

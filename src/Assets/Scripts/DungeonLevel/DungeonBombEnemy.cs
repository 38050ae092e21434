/*
 * Makes an enemy whose finished death, while the game is Running, first takes 1 HP from each other
 * qualifying enemy in turn, with the camera following each zap. Only after that does it run the
 * base death. The state is Text for the whole sequence and Running again afterwards.
 */
using UnityEngine;
using System.Collections;

public class DungeonBombEnemy : DungeonEnemy {

	public GameObject flipTextPrefab;
	public float timeBetweenZaps = 0.2f;
	
	public override void finishDie(){
		// If not Running, it returns without calling base.finishDie.
		if (DungeonManager.instance.currentState != DungeonManager.GameState.Running){
			return;
		}
		DungeonManager.instance.currentState = DungeonManager.GameState.Text;
		StartCoroutine (zapAllEnemies());
	}
	
	IEnumerator zapAllEnemies(){
		// With one enemy or fewer in the list, the opening pause is skipped.
		if (DungeonManager.instance.enemies.Count > 1){
			yield return new WaitForSeconds(timeBetweenZaps * 2);
		}
		float oldCameraFollowSpeed = Camera.main.GetComponent<CameraFollowPlayer>().followSpeed;
		Camera.main.GetComponent<CameraFollowPlayer>().followSpeed = oldCameraFollowSpeed / 160;
		foreach (DungeonEnemy enemy in DungeonManager.instance.enemies){
			// Skips itself, non-enemies and enemies marked STAY_AT_HALF_HP.
			if (enemy == this || enemy.hasType (DungeonTile.STAY_AT_HALF_HP) || !enemy.hasType (DungeonTile.ENEMY)){
				continue;
			}
			Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTarget(enemy.transform);
			Instantiate (zapPrefab, enemy.transform.position  - Vector3.forward * 0.1f, Quaternion.identity);
			DungeonManager.instance.playBurnSound();
			GameObject flipTextObj = (GameObject) Instantiate (flipTextPrefab, enemy.transform.position + Vector3.up * 2, Quaternion.identity);
			FlipText flipText = flipTextObj.GetComponent<FlipText> ();
			flipText.setText("-1");
			flipText.doFlipInAndOut();
			// Each target loses exactly 1 HP, matching the -1 label.
			enemy.hp--;
			yield return new WaitForSeconds(timeBetweenZaps);
		}
		// The base death runs only after every zap has finished.
		base.finishDie();
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTarget(DungeonManager.instance.player.transform);
		Camera.main.GetComponent<CameraFollowPlayer>().followSpeed = oldCameraFollowSpeed;
	}
	
}

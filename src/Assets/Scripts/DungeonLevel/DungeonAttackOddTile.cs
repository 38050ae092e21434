/*
 * Offers the player, through a chat window, a spell that sets to 0 the HP of every enemy whose HP
 * is odd, at a cost in MP. onChat collects the targets, shows HP labels over all enemies and
 * raises the camera offset. It then hooks activateNo or activateChoice to the chat close event,
 * depending on whether there are targets and enough MP. activateYes charges the MP and runs
 * destroyAllOdd, which zaps each target while the camera follows it. Both answers hide the labels
 * and reset the camera offset, and the game state returns to Running at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonAttackOddTile : DungeonEncounterSpellTile {
	/// <summary>
	/// Filled by onChat and filtered again in destroyAllOdd, so an enemy whose type or HP parity
	/// changed in between is skipped.
	/// </summary>
	protected List<DungeonEnemy> _enemiesToAttack = new List<DungeonEnemy>();
	/// <summary>
	/// Labels created by showAllEnemyHP and flipped out by hideAllEnemyHP.
	/// </summary>
	protected List<FlipText> _enemyHealthFlipText= new List<FlipText>();
	
	protected override string choiceString {
		get {
			return string.Format("Destroy enemies with odd HP for {0} MP?", mpCost);
		}
	}
	
	public override void onChat(){
		_enemiesToAttack.Clear();
		//check for existing enemies
		int numValidEnemies = 0;
		foreach (DungeonEnemy enemy in DungeonManager.instance.enemies){
			if  (!enemy.hasType (DungeonTile.ENEMY)){
				continue;
			}
			// Any non-zero remainder counts as odd, so -3 (remainder -1) and 5 (remainder 1) both
			// qualify, while 0 HP does not.
			if (enemy.hp % 2 != 0){
				numValidEnemies++;
				_enemiesToAttack.Add (enemy);
			}
		}
		ChatWindow.val0 = mpCost.ToString();
		showAllEnemyHP();
		// With 0 targets the no-enemies script wins even if MP is also short.
		if (numValidEnemies <= 0){
			DungeonManager.instance.chatWindowCloseEvent += activateNo;
			chatFilename = noEnemiesFilename;
		} else if (DungeonManager.instance.playerMp < mpCost){
			DungeonManager.instance.chatWindowCloseEvent += activateNo;
			chatFilename = notEnoughMpFilename;
		} else {
			DungeonManager.instance.chatWindowCloseEvent += activateChoice;
			chatFilename = introFilename;
		}
		DungeonManager.instance.activateChatWindow(chatFilename);
	}
	
	public override void activateYes(){
		hideAllEnemyHP();
		// onChat only offers the choice when playerMp was at least mpCost, so no second check is
		// made here.
		DungeonManager.instance.playerMp -= mpCost;
		DungeonManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}MP", (mpCost)), DungeonManager.instance.playerMpText.gameObject, new Vector2(2.0f, -0.4f));
		StartCoroutine(destroyAllOdd());
	}
	
	public override void activateNo(){
		hideAllEnemyHP();
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
	
	protected void showAllEnemyHP(){
		// Lifts the camera offset by 2 units while the labels are shown.
		Camera.main.GetComponent<CameraFollowPlayer>().offset = new Vector2(0,2.0f);
		_enemyHealthFlipText.Clear();
		foreach (DungeonEnemy enemy in DungeonManager.instance.enemies){
			if  (!enemy.hasType (DungeonTile.ENEMY)){
				continue;
			}
			GameObject flipTextObj = (GameObject) Instantiate (flipTextPrefab, enemy.transform.position + Vector3.up * 2, Quaternion.identity);
			FlipText flipText = flipTextObj.GetComponent<FlipText> ();
			flipText.setText(string.Format("{0}HP", enemy.hp));
			flipText.doFlipIn();
			_enemyHealthFlipText.Add (flipText);
		}
	}
	
	protected void hideAllEnemyHP(){
		// The offset goes back to zero, not to whatever value it had before showAllEnemyHP.
		Camera.main.GetComponent<CameraFollowPlayer>().offset = new Vector2();
		foreach(FlipText flipText in _enemyHealthFlipText){
			flipText.doFlipOut();
		}
		_enemyHealthFlipText.Clear();
	}
	
	IEnumerator destroyAllOdd(){
		// After a pause of two intervals, the follow speed drops to 1/160 for slow pans and is put
		// back once the loop ends.
		yield return new WaitForSeconds(timeBetweenZaps * 2);
		float oldCameraFollowSpeed = Camera.main.GetComponent<CameraFollowPlayer>().followSpeed;
		Camera.main.GetComponent<CameraFollowPlayer>().followSpeed = oldCameraFollowSpeed / 160;
		foreach (DungeonEnemy enemy in _enemiesToAttack){
			if  (!enemy.hasType (DungeonTile.ENEMY)){
				continue;
			}
			// Skips targets whose HP became even after onChat.
			if (enemy.hp % 2 == 0){
				continue;
			}
			Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTarget(enemy.transform);
			Instantiate (zapPrefab, enemy.transform.position  - Vector3.forward * 0.1f, Quaternion.identity);
			DungeonManager.instance.playBurnSound();
			GameObject flipTextObj = (GameObject) Instantiate (flipTextPrefab, enemy.transform.position + Vector3.up * 2, Quaternion.identity);
			FlipText flipText = flipTextObj.GetComponent<FlipText> ();
			flipText.setText(string.Format("-{0}", enemy.hp));
			flipText.doFlipInAndOut();
			// The label shows the HP removed, so an enemy at 7 HP shows -7 and is left at 0.
			enemy.hp = 0;
			yield return new WaitForSeconds(timeBetweenZaps);
		}
		// Reset only after the last zap's wait.
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTarget(DungeonManager.instance.player.transform);
		Camera.main.GetComponent<CameraFollowPlayer>().followSpeed = oldCameraFollowSpeed;
	}
	
	
	
}

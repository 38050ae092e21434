/*
 * Spell terminal that damages every eligible enemy for an MP cost. onChat counts targets and picks
 * one of three chat files; only the intro path hooks activateChoice to the chat close event, which
 * then opens a yes/no prompt. Yes spends the MP and runs zapAllEnemies, which pans the camera to
 * each target, hits it and finally restores camera and game state.
 */
using UnityEngine;
using System.Collections;

public class DungeonEncounterSpellTile : DungeonNPC
{
    public GameObject zapPrefab;
    public GameObject flipTextPrefab;
	public float timeBetweenZaps = .20f;
	public int mpCost = 1;


	public string introFilename = "GeneralChat/spell_computer_intro";
	public string notEnoughMpFilename = "GeneralChat/spell_computer_not_enough";
	public string noEnemiesFilename = "GeneralChat/spell_computer_no_enemies";

	virtual protected string choiceString { get { return string.Format("Attack all enemies for {0} MP?", mpCost); } }
	
	public override void onChat() {

		int numEnemies = 0;
		foreach (DungeonEnemy enemy in DungeonManager.instance.enemies) {
			// Same filter as in zapAllEnemies: encounter warps never count as targets.
			if (enemy.hasType(DungeonTile.TileTypes.ENCOUNTER_WARP) || !enemy.hasType(DungeonTile.TileTypes.ENEMY | DungeonTile.TileTypes.IT_ARM)) continue;
			numEnemies++;
		}
		
		// val0 carries the cost into whichever chat file is shown.
		ChatWindow.val0 = mpCost.ToString();
		if (numEnemies <= 0) {
			chatFilename = noEnemiesFilename;
		} else if (DungeonManager.instance.playerMp < mpCost) {
			chatFilename = notEnoughMpFilename;
		} else {
			DungeonManager.instance.chatWindowCloseEvent += activateChoice;
			chatFilename = introFilename;
		}

        base.onChat();
    }


	protected IEnumerator activateChoiceInOneFrame() {
		yield return 0;
		activateChoice();
	}
    public void activateChoice() {
        // The confirm window calls activateYes or activateNo on this object by name, so those
        // method names must stay unchanged.
        DungeonManager.instance.chatWindow.activateConfirmWindow(this.gameObject, choiceString, "activateYes", "activateNo");
    }
	virtual public void activateNo() {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }
	virtual public void activateYes() {
		DungeonManager.instance.playerMp -= mpCost;
		
		DungeonManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}MP", mpCost), DungeonManager.instance.playerMpText.gameObject, new Vector2(2f, -.4f));
		
		StartCoroutine(zapAllEnemies());
	}
	protected IEnumerator zapAllEnemies() {
		// Timing example: with timeBetweenZaps 0.2 and three targets, the sweep waits 0.4 s before
		// the first zap plus 0.2 s after each, 1.0 s in all.
		yield return new WaitForSeconds(timeBetweenZaps*2);
		
		float oldCameraFollowSpeed = Camera.main.GetComponent<CameraFollowPlayer>().followSpeed;
		// Camera follow is slowed to 1/160 of its speed during the sweep so it glides between
		// targets; the saved speed is put back at the end.
		Camera.main.GetComponent<CameraFollowPlayer>().followSpeed = oldCameraFollowSpeed/160f;
		foreach (DungeonEnemy enemy in DungeonManager.instance.enemies) {
			if (enemy.hasType(DungeonTile.TileTypes.ENCOUNTER_WARP) || !enemy.hasType(DungeonTile.TileTypes.ENEMY | DungeonTile.TileTypes.IT_ARM)) continue;
			
			Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTarget(enemy.transform);
			Instantiate(zapPrefab, enemy.transform.position - Vector3.forward*.10f, Quaternion.identity);
			DungeonManager.instance.playBurnSound();
			GameObject flipTextObj = (GameObject)Instantiate(flipTextPrefab, enemy.transform.position + Vector3.up*2, Quaternion.identity);
			FlipText flipText = flipTextObj.GetComponent<FlipText>();
			flipText.setText("-1");
			flipText.doFlipInAndOut();
			// Each target loses exactly one HP, whatever mpCost is.
			enemy.hp--;
			
			yield return new WaitForSeconds(timeBetweenZaps);
		}
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		Camera.main.GetComponent<CameraFollowPlayer>().updatePlayerTarget(DungeonManager.instance.player.transform);
		Camera.main.GetComponent<CameraFollowPlayer>().followSpeed = oldCameraFollowSpeed;
	}
}

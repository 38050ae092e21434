/*
 * Plays two scripted spell sequences from the sprite this component sits on: one refills the
 * player's HP, the other zeros the player's three powers. Each coroutine calls changeManagerState
 * on the current StageDirector, then shows a magic trail to one target, waits 1 s, and shows a
 * second trail to the player tile. After another 0.5 s it applies the change with fly text and
 * destroys both trails. Healing ends with freeManagerState, while the debuff ends by raising the
 * "debuffFinished" chat trigger. The public void methods start the coroutines on this component.
 */
using UnityEngine;
using System.Collections;

public class TutorialHealer : MonoBehaviour {
	public GameObject magicEffectPrefab;
	
	public void healingSequence() {
		StartCoroutine(doHealingSequence());
	}
	
	public IEnumerator doHealingSequence() {
		StageDirector.currentDirector.changeManagerState();
		
		GameObject magicObj = (GameObject) Instantiate(magicEffectPrefab);
		MagicTrail magic    = magicObj.GetComponent<MagicTrail>();
		// The first trail targets this object's own SpriteRenderer.
		magic.target        = this.GetComponent<SpriteRenderer>();
		
		yield return new WaitForSeconds(1f);
		
		// Measured before HP is reset. For example, max 10 with 6 remaining shows "+4", and a
		// player already at full HP shows "+0".
		int changeInPlayerHp = GameManager.instance.maxPlayerHp - GameManager.instance.playerHp;
		
		GameObject playerMagicObj = (GameObject) Instantiate(magicEffectPrefab);
		MagicTrail playerMagic    = playerMagicObj.GetComponent<MagicTrail>();
		playerMagic.target        = GameManager.instance.playerTile;
		// The trail to the player uses the player color; the debuff version uses the enemy color.
		playerMagic.colorOfTrail  = GameManager.instance.playerColor;
		
		yield return new WaitForSeconds(0.5f);
		
		// HP is set straight to the maximum rather than increased by the difference.
		GameManager.instance.playerHp = GameManager.instance.maxPlayerHp;
		GameManager.instance.spawnRedFlyText(GameManager.instance.playerDamageText.transform.position, string.Format("+{0}", changeInPlayerHp), GameManager.instance.playerHealthText.gameObject, new Vector2(2f, -0.4f));
		
		Destroy(magicObj);
		Destroy(playerMagicObj);
		
		StageDirector.currentDirector.freeManagerState();
	}
	
	public void debuffSequence() {
		StartCoroutine(doDebuffSequence());
	}
	
	public IEnumerator doDebuffSequence() {
		StageDirector.currentDirector.changeManagerState();
		
		GameObject magicObj = (GameObject) Instantiate(magicEffectPrefab);
		MagicTrail magic    = magicObj.GetComponent<MagicTrail>();
		// The first trail targets the enemy sprite.
		magic.target        = GameManager.instance.currentEnemy.enemySprite;
		
		yield return new WaitForSeconds(1f);
		
		GameObject playerMagicObj = (GameObject) Instantiate(magicEffectPrefab);
		MagicTrail playerMagic    = playerMagicObj.GetComponent<MagicTrail>();
		playerMagic.target        = GameManager.instance.playerTile;
		playerMagic.colorOfTrail  = GameManager.instance.enemyColor;
		
		yield return new WaitForSeconds(0.5f);
		
		
		//Get the player power amounts
		int rockPowerToNegate     = GameManager.instance.playerRockPower;
		// Read before zeroing so each fly text shows the amount removed.
		int paperPowerToNegate    = GameManager.instance.playerPaperPower;
		int scissorsPowerToNegate = GameManager.instance.playerScissorsPower;
		
		// Set them to 0
		GameManager.instance.startPlayerRockPower = 0;
		// Both start and current values are zeroed for all three powers.
		GameManager.instance.playerRockPower      = 0;
		GameManager.instance.startPlayerPaperPower = 0;
		GameManager.instance.playerPaperPower      = 0;
		GameManager.instance.startPlayerScissorsPower = 0;
		GameManager.instance.playerScissorsPower      = 0;
		
		Vector3 enemySpritePos = GameManager.instance.currentEnemy.enemySprite.transform.position;
		
		//Red colored fly text;  use enemySpritePos as the start position
		GameManager.instance.spawnRedFlyText(enemySpritePos, string.Format("-{0}}}", rockPowerToNegate), GameManager.instance.playerRockPowerText.gameObject);
		GameManager.instance.spawnRedFlyText(enemySpritePos, string.Format("-{0}}}", paperPowerToNegate), GameManager.instance.playerPaperPowerText.gameObject);
		GameManager.instance.spawnRedFlyText(enemySpritePos, string.Format("-{0}}}", scissorsPowerToNegate), GameManager.instance.playerScissorsPowerText.gameObject);
		
		Destroy(magicObj);
		Destroy(playerMagicObj);
		
		// Does not call freeManagerState; the stage's chat handling receives "debuffFinished"
		// instead.
		StageDirector.currentDirector.onChatTrigger("debuffFinished");
	}
}

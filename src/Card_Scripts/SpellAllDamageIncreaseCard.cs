/*
 * This spell raises the rock, paper and scissors power of both the player and the current enemy by
 * the same amount. Start reads the MP cost from SpecialValue and the amount from SpecialValue2.
 * performEffect pays the cost, applies the six increases and shows fly texts for them. It then
 * switches to action mode.
 */
using UnityEngine;
using System.Collections;

public class SpellAllDamageIncreaseCard : SpellCard {
	
	protected int _increaseDamageAmount;
	
	public override void Start() {
		base.Start();
		cardText.color = DungeonManager.instance.playerColor;
		_mpCost = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
		_increaseDamageAmount = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue2"));
	}
	
	public override void performEffect()
	{
		// Does nothing outside a battle, off the player's turn or when MP is below the cost; a
		// player with 2 MP cannot use a 3 MP spell.
		if(GameManager.instance == null || !GameManager.instance.isPlayerTurn || GameManager.instance.playerMp < _mpCost) {
			return;
		}
		
		GameManager.instance.playerMp -= _mpCost;
		
		GameManager.instance.playerRockPower += _increaseDamageAmount;
		GameManager.instance.playerPaperPower += _increaseDamageAmount;
		GameManager.instance.playerScissorsPower += _increaseDamageAmount;
		// The enemy's three powers rise as well, so both sides gain the same bonus.
		GameManager.instance.currentEnemy.rockPower += _increaseDamageAmount;
		GameManager.instance.currentEnemy.paperPower += _increaseDamageAmount;
		GameManager.instance.currentEnemy.scissorsPower += _increaseDamageAmount;
		
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2.0f, -0.3f));
		// The player's power texts may be inactive at this point, so each red text waits in a
		// coroutine until its target is shown.
		StartCoroutine(spawnFlyTextWhenTargetIsActive(GameManager.instance.playerRockPowerText.gameObject));
		StartCoroutine(spawnFlyTextWhenTargetIsActive(GameManager.instance.playerPaperPowerText.gameObject));
		StartCoroutine(spawnFlyTextWhenTargetIsActive(GameManager.instance.playerScissorsPowerText.gameObject));
		// The enemy's texts are sent at once, offset 0.4 units to the right.
		GameManager.instance.spawnRedFlyText(transform.position, string.Format("+{0}d", _increaseDamageAmount), GameManager.instance.currentEnemy.rockPowerText.gameObject, new Vector2(0.4f, 0.0f), true);
		GameManager.instance.spawnRedFlyText(transform.position, string.Format("+{0}d", _increaseDamageAmount), GameManager.instance.currentEnemy.paperPowerText.gameObject, new Vector2(0.4f, 0.0f), true);
		GameManager.instance.spawnRedFlyText(transform.position, string.Format("+{0}d", _increaseDamageAmount), GameManager.instance.currentEnemy.scissorsPowerText.gameObject, new Vector2(0.4f, 0.0f), true);
		GameManager.instance.switchToActionMode();
	}
	
	/// <summary>
	/// Checks the target once per frame and spawns the text on the first frame it is active in the
	/// hierarchy.
	/// </summary>
	protected IEnumerator spawnFlyTextWhenTargetIsActive(GameObject flyTextTarget) {
		while(!flyTextTarget.activeInHierarchy) {
			yield return 0;
		}
		
		GameManager.instance.spawnRedFlyText(transform.position, string.Format("+{0}d", _increaseDamageAmount), flyTextTarget, Vector2.zero, true);
	}
	
}

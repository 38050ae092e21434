/*
 * This spell adds a fixed amount to one of the player's rock, paper or scissors powers. Start
 * reads the cost from SpecialValue, the attack name from SpecialValue2 and the amount from
 * SpecialValue3. performEffect pays the cost, raises that power, sends a magic trail to the player
 * tile and shows a red text once its target is active. It then switches to action mode.
 */
using UnityEngine;
using System.Collections;

public class SpellDamageIncreaseCard : SpellCard {
	
	protected GameManager.AttackType _attackToIncrease;
	protected int _increaseDamageAmount;
	
	public GameObject magicTrailPrefab;
	
	public override void Start() {
		base.Start();
		cardText.color = DungeonManager.instance.playerColor;
		
		_mpCost = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
		
		string attackToIncrease = CardsDatabase.getAttribute(cardID, "SpecialValue2");
		_increaseDamageAmount = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue3"));
		
		// Only the lowercase names "rock", "paper" and "scissors" are matched; any other string
		// leaves _attackToIncrease at its default value.
		if(attackToIncrease == "rock") {
			_attackToIncrease = GameManager.AttackType.Rock;
		} else if(attackToIncrease == "paper") {
			_attackToIncrease = GameManager.AttackType.Paper;
		} else if(attackToIncrease == "scissors") {
			_attackToIncrease = GameManager.AttackType.Scissors;
		} 
	}
	
	public override void performEffect()
	{
		// Does nothing outside a battle, off the player's turn or when MP is below the cost.
		if(GameManager.instance == null || !GameManager.instance.isPlayerTurn || GameManager.instance.playerMp < _mpCost) {
			return;
		}
		
		GameManager.instance.playerMp -= _mpCost;
		
		GameObject flyTextTarget = null;
		if(_attackToIncrease == GameManager.AttackType.Rock) {
			GameManager.instance.playerRockPower += _increaseDamageAmount;
			flyTextTarget = GameManager.instance.playerRockPowerText.gameObject;
		} else if(_attackToIncrease == GameManager.AttackType.Paper) {
			GameManager.instance.playerPaperPower += _increaseDamageAmount;
			flyTextTarget = GameManager.instance.playerPaperPowerText.gameObject;
		} else if(_attackToIncrease == GameManager.AttackType.Scissors) {
			GameManager.instance.playerScissorsPower += _increaseDamageAmount;
			flyTextTarget = GameManager.instance.playerScissorsPowerText.gameObject;
		} 
		
		
		// In Spell action mode the red text flies to the spell card pile rather than to the power
		// text.
		if(GameManager.instance.currentActionMode == GameManager.ActionMode.Spell) {
			flyTextTarget = GameManager.instance.spellCardPile.gameObject;
		}
		
		GameManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}", _mpCost), GameManager.instance.playerMpText.gameObject, new Vector2(2.0f, -0.3f));
		
		GameObject magicTrail = (GameObject)Instantiate(magicTrailPrefab);
		magicTrail.GetComponent<MagicTrail>().target = GameManager.instance.playerTile;
		magicTrail.GetComponent<MagicTrail>().destroyAfterTime(1);
		
		// The target may be inactive at this point, so the red text waits in a coroutine until it
		// is shown.
		StartCoroutine(spawnFlyTextWhenTargetIsActive(flyTextTarget));
		
		GameManager.instance.switchToActionMode();
	}
	
	protected IEnumerator spawnFlyTextWhenTargetIsActive(GameObject flyTextTarget) {
		// Checks the target once per frame and spawns the text on the first frame it is active in
		// the hierarchy.
		while(!flyTextTarget.activeInHierarchy) {
			yield return 0;
		}
		GameManager.instance.spawnRedFlyText(transform.position, string.Format("+{0}}}", _increaseDamageAmount), flyTextTarget, Vector2.zero, true);
	}
	
}

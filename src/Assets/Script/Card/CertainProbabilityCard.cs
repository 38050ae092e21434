/*
 * A card that, when its effect runs, forces the current enemy onto a single attack type. Start
 * reads the card's "SpecialValue" attribute to pick rock, paper or scissors. performEffect then
 * zeroes the enemy's chance counts for the other two types and keeps at least one chance for the
 * chosen type. It spawns fly texts toward each distribution label and sets the enemy's
 * showRealDistribution flag. Start must run before performEffect, because the chosen type is only
 * assigned there.
 */
using UnityEngine;

public class CertainProbabilityCard : Card 
{
	/// <summary>
	/// The chosen attack type. If SpecialValue matches none of the three strings, it keeps the
	/// enum's default value.
	/// </summary>
	protected GameManager.AttackType _attackToMakeCertain;
	
	public override void Start()
	{
		base.Start();
		// The comparisons are exact and case-sensitive, so a value such as "Rock" matches none of
		// the branches.
		string attackToMakeCertainStr = CardsDatabase.getAttribute(cardID, "SpecialValue");
		if (attackToMakeCertainStr == "rock")
		{
			_attackToMakeCertain = GameManager.AttackType.Rock;
		}
		else if (attackToMakeCertainStr == "paper")
		{
			_attackToMakeCertain = GameManager.AttackType.Paper;
		}
		else if (attackToMakeCertainStr == "scissors")
		{
			_attackToMakeCertain = GameManager.AttackType.Scissors;
		}
	}

	public override void performEffect()
	{
		// Make this attack choice certain.
		float oldRockChance = GameManager.instance.currentEnemy.rockProbability;
		float oldPaperChance = GameManager.instance.currentEnemy.paperProbability;
		float oldScissorsChance = GameManager.instance.currentEnemy.scissorsProbability;

		// Exactly one branch runs, or none runs if the type was never matched in Start.
		if (_attackToMakeCertain == GameManager.AttackType.Rock)
		{
			// A non-positive count is raised to 1 so the chosen attack keeps some weight once the
			// other two are zeroed. An existing count such as 3 is kept, and the red text then
			// reads "3!".
			if (GameManager.instance.currentEnemy.rockChances <= 0)
				GameManager.instance.currentEnemy.rockChances = 1;
			GameManager.instance.currentEnemy.paperChances = 0;
			GameManager.instance.currentEnemy.scissorsChances = 0;
			string changeToATxt = string.Format("{0}!", GameManager.instance.currentEnemy.rockChances);
			string changeToMinusTxt = "0!";
			// A red text flies to the chosen type's label and blue "0!" texts fly to the two
			// zeroed labels, all with the same horizontal offset.
			GameManager.instance.spawnRedFlyText(transform.position, changeToATxt, GameManager.instance.currentEnemy.rockDistText.gameObject,
			                                     new Vector2(-0.4f, 0.0f));
			GameManager.instance.spawnBlueFlyText(transform.position, changeToMinusTxt, GameManager.instance.currentEnemy.paperDistText.gameObject,
			                                      new Vector2(-0.4f, 0.0f));
			GameManager.instance.spawnBlueFlyText(transform.position, changeToMinusTxt, GameManager.instance.currentEnemy.scissorsDistText.gameObject,
			                                      new Vector2(-0.4f, 0.0f));
		}
		else if (_attackToMakeCertain == GameManager.AttackType.Paper)
		{
			if (GameManager.instance.currentEnemy.paperChances <= 0)
				GameManager.instance.currentEnemy.paperChances = 1;
			GameManager.instance.currentEnemy.rockChances = 0;
			GameManager.instance.currentEnemy.scissorsChances = 0;
			string changeToATxt = string.Format("{0}!", GameManager.instance.currentEnemy.paperChances);
			string changeToMinusTxt = "0!";
			GameManager.instance.spawnRedFlyText(transform.position, changeToATxt, GameManager.instance.currentEnemy.paperDistText.gameObject,
				new Vector2(-0.4f, 0.0f));
			GameManager.instance.spawnBlueFlyText(transform.position, changeToMinusTxt, GameManager.instance.currentEnemy.rockDistText.gameObject,
				new Vector2(-0.4f, 0.0f));
			GameManager.instance.spawnBlueFlyText(transform.position, changeToMinusTxt, GameManager.instance.currentEnemy.scissorsDistText.gameObject,
				new Vector2(-0.4f, 0.0f));
		}
		else if (_attackToMakeCertain == GameManager.AttackType.Scissors)
		{
			if (GameManager.instance.currentEnemy.scissorsChances <= 0)
				GameManager.instance.currentEnemy.scissorsChances = 1;
			GameManager.instance.currentEnemy.paperChances = 0;
			GameManager.instance.currentEnemy.rockChances = 0;
			string changeToATxt = string.Format("{0}!", GameManager.instance.currentEnemy.scissorsChances);
			string changeToMinusTxt = "0!";
			GameManager.instance.spawnRedFlyText(transform.position, changeToATxt, GameManager.instance.currentEnemy.scissorsDistText.gameObject,
				new Vector2(-0.4f, 0.0f));
			GameManager.instance.spawnBlueFlyText(transform.position, changeToMinusTxt, GameManager.instance.currentEnemy.rockDistText.gameObject,
				new Vector2(-0.4f, 0.0f));
			GameManager.instance.spawnBlueFlyText(transform.position, changeToMinusTxt, GameManager.instance.currentEnemy.paperDistText.gameObject,
				new Vector2(-0.4f, 0.0f));
		}

		// This flag is set after the branches, so it is set even when no branch matched.
		GameManager.instance.currentEnemy.showRealDistribution = true;
	}
}

/*
 * Offers a choice to spend all MP; yes drains the MP and starts the zapAllEnemies coroutine.
 */
using UnityEngine;
using System;

public class DungeonITBossComputer : DungeonEncounterSpellTile
{
	protected override string choiceString
	{
		get
		{
			return "Spend ALL MP to Attack all enemies?";
		}
	}
	
	public override void activateYes()
	{
		DungeonManager dm = DungeonManager.instance;
		// Formatted before MP is zeroed, so it shows the amount spent.
		dm.spawnBlueFlyText(transform.position, String.Format("-{0}MP", dm.playerMp),
							dm.playerMpText.gameObject, new Vector2(2f, -0.4f));
		DungeonManager.instance.playerMp = 0;
		StartCoroutine(zapAllEnemies());
	}
}

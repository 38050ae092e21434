/*
 * In developer mode, once the level has loaded, overwrites the player's spell slots, money, hp, mp
 * and attack powers with the inspector values. It writes both DungeonManager's current values and
 * GlobalManager's base values. The static appliedStatsTest flag limits this to a single
 * application.
 */
using UnityEngine;

// something that just sets the story stats from within a stage, no .xml editing required

public class StatsTest : LevelEvents {
	public int maxHp = 10;
	public int maxMp = 10;
	
	public int rockPower = 2;
	public int paperPower = 2;
	public int scissorsPower = 2;
	
	public int money = 100;
	
	/// <summary>
	/// An empty spell field leaves that existing slot untouched.
	/// </summary>
	public string spell1 = string.Empty;
	public string spell2 = string.Empty;
	public string spell3 = string.Empty;

	public bool activateAuxDeck = true;

	/// <summary>
	/// Static, so it is shared by all instances. After any one of them applies its stats, every
	/// later load skips.
	/// </summary>
	public static bool appliedStatsTest = false;

	public override void onLevelFinishedLoad() {
		if (GlobalManager.devMode && !appliedStatsTest) {
			if (spell1 != string.Empty) {
				DungeonManager.instance.spellID1 = spell1;
			}
			if (spell2 != string.Empty) {
				DungeonManager.instance.spellID2 = spell2;
			}
			if (spell3 != string.Empty) {
				DungeonManager.instance.spellID3 = spell3;
			}

			DungeonManager.instance.playerMoney = money;

			DungeonManager.instance.maxPlayerHp = maxHp;
			// Current hp is filled to the new maximum.
			DungeonManager.instance.playerHp = maxHp;
			GlobalManager.instance.baseMaxHp = maxHp;
			DungeonManager.instance.maxPlayerMp = maxMp;
			GlobalManager.instance.baseMaxMp = maxMp;
			
			DungeonManager.instance.playerRockPower = rockPower;
			GlobalManager.instance.baseRockPower = rockPower;
			DungeonManager.instance.playerPaperPower = paperPower;
			GlobalManager.instance.basePaperPower = paperPower;
			DungeonManager.instance.playerScissorsPower = scissorsPower;
			GlobalManager.instance.baseScissorsPower = scissorsPower;

			if (activateAuxDeck) {
				// Reports the auxDeckActive sequence trigger to GlobalManager.
				GlobalManager.instance.justSawSequenceTrigger("auxDeckActive");
			}
			
			appliedStatsTest = true;
		}
	}
}

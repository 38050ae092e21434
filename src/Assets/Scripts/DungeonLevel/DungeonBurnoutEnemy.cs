/*
 * Computes this enemy's max HP from the player's cards and ignores the level argument. The result
 * is the rock power once, plus each rock, paper and scissors card's power summed over the deck and
 * the discard pile.
 */
using UnityEngine;

public class DungeonBurnoutEnemy : DungeonNPCEnemy {

	public override int maxHpForLevel (int level)	{
		int rockCount = 0;
		int paperCount = 0;
		int scissorsCount = 0;
		foreach (string s in DungeonManager.instance.currentDeck){
			// Cards are matched by ID prefix. IDs with none of the three prefixes add nothing.
			if (s.StartsWith("rock")){
				rockCount++;
			} else if (s.StartsWith("paper")){
				paperCount++;
			} else if (s.StartsWith("scissors")){
				scissorsCount++;
			}
		}
		foreach (string s in DungeonManager.instance.currentDiscard){
			if (s.StartsWith("rock")){
				rockCount++;
			} else if (s.StartsWith("paper")){
				paperCount++;
			} else if (s.StartsWith("scissors")){
				scissorsCount++;
			}
		}
		// Example: rock power 2, paper 3, scissors 1, with 2 rock and 1 paper card, gives 2 + 2*2
		// + 3*1 + 0 = 9.
		int total = DungeonManager.instance.playerRockPower;
		total += DungeonManager.instance.playerRockPower * rockCount;
		total += DungeonManager.instance.playerPaperPower * paperCount;
		total += DungeonManager.instance.playerScissorsPower * scissorsCount;
		return total;
	}
	
}

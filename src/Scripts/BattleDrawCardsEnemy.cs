/*
 * Blocks while the hand holds fewer than numCardsNeeded cards and is stunned otherwise; with the
 * default of 4, a hand of 3 blocks and a hand of 4 stuns.
 */
using UnityEngine;

public class BattleDrawCardsEnemy : Enemy {

     public int numCardsNeeded = 4;

	public override void Update(){
		int handSize = 0;
		foreach (CardSlot slot in GameManager.instance.cardSlots){
			if (slot.hasCard){
				handSize++;
			}
		}
       _blocking = handSize < numCardsNeeded;
       stunned = handSize >= numCardsNeeded;

       base.Update();
	}

}

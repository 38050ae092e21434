using UnityEngine;

public class DungeonLibraryChest : DungeonFinaleChest {
	public string levelSpellWasFoundIn = "Test";
	
	// either, the user has 1) seen this before and left, 2) has never been to this level, and this chest was just spawned, or 
	// 3) has granted the spell already. have a different chat window persona for each of these cases.
	public override void addSelfToGrid() {
		// If the level isn't complete and the spell isn't earned yet, the chest starts open with
		// the opened sprite. Otherwise forceSpell is turned off. Both paths then add to the grid
		// through the base.
		if (!GlobalManager.instance.haveWeSeenSequenceTrigger(string.Format("{0}-complete", levelSpellWasFoundIn)) &&
			!GlobalManager.instance.haveWeEarnedSpell(newSpellToGrant)) {
			_opened = true;
			_spriteRender.sprite = openedSprite;
			base.addSelfToGrid();
		} else {
			forceSpell = false;
			base.addSelfToGrid();
		}
	}
}

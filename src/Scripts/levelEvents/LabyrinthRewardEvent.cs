/*
 * Start scans every grid cell for the spell chest and the money chest, keeping the last match of
 * each. A spell chest gets a randomly chosen spell from possibleSpells that has not been earned
 * yet. If the list is empty or every spell is already earned, the chest is removed from the grid
 * and destroyed.
 */
using UnityEngine;

public class LabyrinthRewardEvent : LevelEvents
{   
    public string[] possibleSpells;

    void Start()
    {
        DungeonChest spellChest = null;
        DungeonMoneyChest moneyChest = null;
        for(int i = 0; i < DungeonManager.instance.gridWidth; ++i)
        {
            for(int j = 0; j < DungeonManager.instance.gridHeight; ++j)
            {
                DungeonTile dungeonTile = DungeonManager.instance.creatureAtPoint(new Vector2(i, j));
                if(dungeonTile != null)
                {
                    if(dungeonTile.tileID == "spell_chest") spellChest = dungeonTile as DungeonChest;
                    if(dungeonTile.tileID == "money_chest") moneyChest = dungeonTile as DungeonMoneyChest;
                }

            }
        }

        if(spellChest != null)
        {
            if(possibleSpells == null || possibleSpells.Length == 0)
            {
                // The chest leaves the grid before it is destroyed.
                DungeonManager.instance.removeCreatureFromGrid(spellChest.gridPos);
                Destroy (spellChest.gameObject);
            }
            else
            {
                // see if we have this spell already, if we do, give random spell
                GlobalFuncs.shuffle(possibleSpells);

                bool foundOne = false;
                for(int i = 0; i < (possibleSpells.Length); ++i)
                {
                    if(!GlobalManager.instance.haveWeEarnedSpell(possibleSpells[i]))
                    {
                        spellChest.newSpellToGrant = possibleSpells[i];
                        foundOne = true;
                        break;
                    }
                }

                if(!foundOne)
                {
                    DungeonManager.instance.removeCreatureFromGrid(spellChest.gridPos);
                    Destroy (spellChest.gameObject);
                }
            }
        }
    }
}

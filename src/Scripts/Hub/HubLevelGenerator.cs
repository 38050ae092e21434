/*
 * Picks the grid file indexed by day number, reusing the last file past the array's end; for
 * example, day 9 with 5 files uses index 4.
 */
using UnityEngine;
    
public class HubLevelGenerator : LevelGenerator
{
	public TextAsset[] gridFiles;
	
	public override void generateLevel()
	{
		int dayNumber = GlobalManager.instance.dayNumber;
		
		if (dayNumber >= gridFiles.Length)
		{
			initialGridFile = gridFiles[gridFiles.Length-1];
		}
		else
		{
			initialGridFile = gridFiles[dayNumber];
		}
		
		base.generateLevel();
	}
}

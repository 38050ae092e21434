/*
 * In dev mode, the first level load while the static flag is unset activates the auxDeckActive
 * trigger and sets starting money and two spells; the flag then stops later loads from repeating
 * it.
 */
using UnityEngine;

public class RADIntro : LevelEvents
{
	public static bool radIntroLoaded = false;

	public override void onLevelFinishedLoad()
	{
		if (GlobalManager.devMode)
		{
			if (!radIntroLoaded)
			{
				GlobalManager.instance.justSawSequenceTrigger("auxDeckActive");
				DungeonManager.instance.playerMoney = 200;
				DungeonManager.instance.spellID1 = "a_attack_1";
				DungeonManager.instance.spellID2 = "s_increase_rock";
				radIntroLoaded = true;
			}
		}
	}
}

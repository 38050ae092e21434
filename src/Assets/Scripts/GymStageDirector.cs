/*
 * Adds stat-raising commands to the XML-driven stage script. Each of the five recognised element
 * names reads an integer "amount". It adds that amount to the live stat in DungeonManager and to
 * the base stat in GlobalManager, shows fly text, then moves straight on to the next event. Any
 * other element goes to the base StageDirector.
 */
using UnityEngine;
using System.Xml;

public class GymStageDirector : StageDirector
{
	protected override void startEvent(XmlElement eventToStart)
	{
		if(eventToStart.Name == "increaseRockPower")
		{
			// A missing or non-numeric "amount" makes int.Parse throw. A negative amount lowers
			// the stat.
			int amt = int.Parse(eventToStart.GetAttribute("amount"));
			
			// Unlike the Gym buttons, these commands do not check the Gym caps.
			DungeonManager.instance.playerRockPower += amt;
			GlobalManager.instance.baseRockPower += amt;
			DungeonManager.instance.spawnRedFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}}}", amt), DungeonManager.instance.weaponStats.rockText.gameObject, new Vector2(0, -0.4f));		
			// Calling startNextEvent right away makes these commands instant, so they never wait
			// on player input.
			startNextEvent();					
		}
		else if(eventToStart.Name == "increasePaperPower")
		{
			int amt = int.Parse(eventToStart.GetAttribute("amount"));
			
			DungeonManager.instance.playerPaperPower += amt;
			GlobalManager.instance.basePaperPower += amt;
			DungeonManager.instance.spawnRedFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}}}", amt), DungeonManager.instance.weaponStats.paperText.gameObject, new Vector2(0, -0.4f));		
			startNextEvent();					
		}
		else if(eventToStart.Name == "increaseScissorsPower")
		{
			int amt = int.Parse(eventToStart.GetAttribute("amount"));
			
			DungeonManager.instance.playerScissorsPower += amt;
			GlobalManager.instance.baseScissorsPower += amt;
			DungeonManager.instance.spawnRedFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}}}", amt), DungeonManager.instance.weaponStats.scissorsText.gameObject, new Vector2(0, -0.4f));		
			startNextEvent();					
		}
		else if(eventToStart.Name == "increaseMaxHp")
		{
			int amt = int.Parse(eventToStart.GetAttribute("amount"));
			
			DungeonManager.instance.maxPlayerHp += amt;
			// As with the gym cardio purchase, current HP rises by the same amount as the maximum.
			DungeonManager.instance.playerHp += amt;
			GlobalManager.instance.baseMaxHp += amt;
			DungeonManager.instance.spawnRedFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}MAX", amt), DungeonManager.instance.playerHealthText.gameObject, new Vector2(2, -0.4f));		
			startNextEvent();					
		}
		else if(eventToStart.Name == "increaseMaxMp")
		{
			int amt = int.Parse(eventToStart.GetAttribute("amount"));
			
			DungeonManager.instance.maxPlayerMp += amt;
			GlobalManager.instance.baseMaxMp += amt;
			DungeonManager.instance.spawnBlueFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}MAX", amt), DungeonManager.instance.playerMpText.gameObject, new Vector2(2, -0.4f));		
			startNextEvent();					
		}
		else
		{
			// Unrecognised element names fall through to the base handler.
			base.startEvent(eventToStart);
		}
	}
}

/*
 * Runs the hub's opening scripted sequence and gives the computer window a list of email files
 * that depends on the day. beginEventSequence always rebuilds the list but plays the base sequence
 * only once, guarded by a static flag that onLeaveDungeonScene clears. The spawnTitleCard event
 * spawns a card and moves straight on. removeTitleCard waits for a transition callback before it
 * counts as done. openComputer faces the player right, sets Text state, opens the computer with
 * the emails and ends the sequence. activateComputerWindow reopens it later, and
 * computerWindowClosed returns the game to Running.
 */
using UnityEngine;
using System;
using System.Xml;

public class HubIntro : StageDirector
{
	/// <summary>
	/// Static, so it keeps its value across scene loads. Clearing it in onLeaveDungeonScene lets
	/// the intro play again.
	/// </summary>
	public static bool haveShownIntroAlready = false;
	
	public ComputerWindow computerWindow;
	
	// watch out, order matters!
	protected string[] _currentEmails;
	
	/// <summary>
	/// True from the removeTitleCard event until finishRemovingTitleCard runs. currentEventDone
	/// uses it to hold the sequence until then.
	/// </summary>
	protected bool _removingTitleCard;
	
	public GameObject titleCardPrefab;
	protected GameObject _titleCardObj;
	
	/**
	 * Overloaded function so that we can check our current email situation
	 */
	public override void beginEventSequence()
	{
		// Rebuilt on every call, even when the intro is skipped, so a later activateComputerWindow
		// shows the current day's emails.
		setCurrentEmails();
	
		if (!HubIntro.haveShownIntroAlready)
		{
			HubIntro.haveShownIntroAlready = true;
			base.beginEventSequence();
		}
	}
	
	
	/**
	 * This function should set all of the emails we want to appear depending on the
	 * game situation - for simplicity, it's simply based on what day it is
	 */
	protected void setCurrentEmails()
	{
		// Day 1 gets only the HR email before its day-specific block. Later days get progression
		// emails first, then their day-specific ones. Example: day 2 with no triggers seen gives
		// the gym, security and production emails, then the two day-2 emails.
		var emailQueue = new System.Collections.Generic.List<string>();
		
		// gotta start with the HR email...
		if (GlobalManager.instance.dayNumber == 1)
		{
			emailQueue.Add("Levels/Hub/Emails/hr_email");
		}
		else
		{
			if (GlobalManager.instance.dayNumber == 2)
			{
				emailQueue.Add("Levels/Hub/Emails/gym_email");
			}
			
			// add executive emails
			if (GlobalManager.instance.haveWeSeenSequenceTrigger("Legal-complete"))
			{
				// Only the first matching branch of this chain applies, checked in order: Legal
				// complete, then Dream complete, then IT and Networking both complete.
				emailQueue.Add("Levels/Hub/Emails/executive_intro_email");
				emailQueue.Add("Levels/Hub/Emails/executive_intro_email_2");
				emailQueue.Add("Levels/Hub/Emails/david_finale_email");
				emailQueue.Add("Levels/Hub/Emails/scott_email_1");
			}
			else if (GlobalManager.instance.haveWeSeenSequenceTrigger("Dream-complete"))
			{
				emailQueue.Add("Levels/Hub/Emails/legal_intro_email");
			}
			else if (GlobalManager.instance.haveWeSeenSequenceTrigger("IT-complete") &&
			         GlobalManager.instance.haveWeSeenSequenceTrigger("Networking-complete"))
			{
				emailQueue.Add("Levels/Hub/Emails/marketing_intro_email");
			}
			
			// conditional until you have the second tower branch
			if (!GlobalManager.instance.haveWeSeenSequenceTrigger("Tower2-complete"))
			{
				emailQueue.Add("Levels/Hub/Emails/security_email");
			}
			
			if (!GlobalManager.instance.haveWeSeenSequenceTrigger("Production-complete"))
			{
				emailQueue.Add("Levels/Hub/Emails/production_email");
			}
			
			// networking gets added from day 4
			if (GlobalManager.instance.dayNumber >= 4)
			{
				// From day 4, the networking email shows until Networking is complete. The
				// accounting email shows until Accounting is complete, and after that the IT intro
				// shows until IT is complete.
				if (!GlobalManager.instance.haveWeSeenSequenceTrigger("Networking-complete"))
				{
					// if any changes, dayX starting email should update too
					emailQueue.Add("Levels/Hub/Emails/networking_email");
				}
				
				if (!GlobalManager.instance.haveWeSeenSequenceTrigger("Accounting-complete"))
				{
					emailQueue.Add("Levels/Hub/Emails/accounting_email");
				}
				else if (!GlobalManager.instance.haveWeSeenSequenceTrigger("IT-complete"))
				{
					emailQueue.Add("Levels/Hub/Emails/it_intro_email");
				}
			}
		}
		
		// Days above 8 match none of these branches and get only the progression emails.
		if (GlobalManager.instance.dayNumber == 1)
		{		
			emailQueue.Add("Levels/Hub/Emails/kiki_email_1");
			
			emailQueue.Add("Levels/Hub/Emails/wizards_conference_email");
			
			emailQueue.Add("Levels/Hub/Emails/anti_monster_email_0");
		}
		else if (GlobalManager.instance.dayNumber == 2)
		{
		
			emailQueue.Add("Levels/Hub/Emails/it_email");
			emailQueue.Add("Levels/Hub/Emails/kiki_hint_0");
			
		}
		else if (GlobalManager.instance.dayNumber == 3)
		{
			emailQueue.Add("Levels/Hub/Emails/panel_email");
			
			emailQueue.Add("Levels/Hub/Emails/kiki_hint_1");
			emailQueue.Add("Levels/Hub/Emails/self_hint_0");
		}
		else if (GlobalManager.instance.dayNumber == 4)
		{		
			emailQueue.Add("Levels/Hub/Emails/derek_accounting_email");
			
			emailQueue.Add("Levels/Hub/Emails/anti_monster_email_1");
		}
		else if (GlobalManager.instance.dayNumber == 5)
		{
			emailQueue.Add("Levels/Hub/Emails/it_printer_email");
			
			emailQueue.Add("Levels/Hub/Emails/interview_email");
			
			emailQueue.Add("Levels/Hub/Emails/self_hint_1");
		}
		else if (GlobalManager.instance.dayNumber == 6)
		{
			// On day 6 this hint appears only while IT is unfinished; on day 5 it is added
			// unconditionally.
			if (!GlobalManager.instance.haveWeSeenSequenceTrigger("IT-complete"))
			{
				emailQueue.Add("Levels/Hub/Emails/self_hint_1");
			}
			
			emailQueue.Add("Levels/Hub/Emails/world_tree_email");
			
			emailQueue.Add("Levels/Hub/Emails/mom_email");
		}
		else if (GlobalManager.instance.dayNumber == 7)
		{
			emailQueue.Add("Levels/Hub/Emails/school_email");
			
			emailQueue.Add("Levels/Hub/Emails/kiki_brum_response");
			
			emailQueue.Add("Levels/Hub/Emails/dws_1");
		}
		else if (GlobalManager.instance.dayNumber == 8)
		{		
			emailQueue.Add("Levels/Hub/Emails/scott_email_0");
			emailQueue.Add("Levels/Hub/Emails/dws_0");
		}
		
		_currentEmails = emailQueue.ToArray();
	}
	
	protected override void startEvent(XmlElement eventToStart)
	{
		// Event names not handled here fall through to the base class.
		if (eventToStart.Name == "spawnTitleCard")
		{
			_titleCardObj = (GameObject)GameObject.Instantiate(titleCardPrefab);
			// Spawning completes at once, so the next event starts immediately.
			startNextEvent();
		}
		else if (eventToStart.Name == "removeTitleCard")
		{
			_removingTitleCard = true;
			
			// The transition calls finishRemovingTitleCard on this object when it is done. Until
			// then _removingTitleCard keeps the event open.
			TransitionEffect.instance.transitionIn(gameObject, "finishRemovingTitleCard", TransitionEffect.TransitionMode.Random);
		}
		else if (eventToStart.Name == "openComputer")
		{
			DungeonManager.instance.player.lastMoveDir = ActiveDungeonTile.Dir.Right;
				
			DungeonManager.instance.player.GetComponentInChildren<Animator>().SetInteger("Direction", 1);
			DungeonManager.instance.currentState = DungeonManager.GameState.Text;		
			// Unlike activateComputerWindow, this call passes true as the last flag. Setting
			// _doneWithSequence then ends the scripted sequence.
			computerWindow.activateComputerWindow(gameObject, _currentEmails, true, true);
			_doneWithSequence = true;
		}
		else
		{
			base.startEvent(eventToStart);
		}
	}
	
	public void finishRemovingTitleCard()
	{
		// Runs between transitionIn and transitionOut. Clearing the flag lets currentEventDone
		// report the event finished.
		GameObject.Destroy(_titleCardObj);
		TransitionEffect.instance.transitionOut();
		_removingTitleCard = false;
	}
	
	protected override bool currentEventDone()
	{
		// With no current event this reports not done, rather than asking the base class.
		if (_currentEvent == null)
		{
			return false;
		}
		
		if (_currentEvent.Name == "removeTitleCard")
		{
			return !_removingTitleCard;
		}
		
		return base.currentEventDone();
	}
	
	public override void onLeaveDungeonScene()
	{
		HubIntro.haveShownIntroAlready = false;
	}
	
	public void computerWindowClosed()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
	
	public void activateComputerWindow()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Text;		
		computerWindow.activateComputerWindow(gameObject, _currentEmails, true, false);
	}
}

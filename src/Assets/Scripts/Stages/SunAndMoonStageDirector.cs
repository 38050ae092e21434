/*
 * Directs a stage that spawns two cards face up off screen, slides each to y=0, and burns one, all
 * through named XML events. It then either moves to the next day or asks whether to continue. The
 * cards are parented to this director and kept in _sunCard and _moonCard, so "spawnCards" must run
 * before the enter and flip events. "startNextDay" sets DungeonManager's level fields and saves
 * before starting a transition.
 */
using System;
using UnityEngine;
using System.Xml;

public class SunAndMoonStageDirector : StageDirector {
	
	/// <summary>
	/// Filled by "spawnCards" and used by the enter and flip events.
	/// </summary>
	protected Card _sunCard;
	protected Card _moonCard;
	
	
	
	
	
	//////// VARIABLES ////////
	
	public string sunCardID  = "the_sun";
	/// <summary>
	/// Card IDs passed to deck.spawnCard.
	/// </summary>
	public string moonCardID = "the_moon";

	
	
	
	
	
	//////// EVENT HANDLING ////////
	
	protected override void startEvent(XmlElement eventToStart) {
		//You can manipulate things to suit the needs of your stage in this function.
		//
		//Usage:
		// if (eventToStart.Name == "attribute name") ...
		
		if (eventToStart.Name == "spawnCards") {
			// The sun card starts below the view at y=-15 and the moon above it at y=15, both at
			// x=-8. The enter events tween them to y=0 over 0.5 s.
			_sunCard = DungeonManager.instance.deck.spawnCard(sunCardID).GetComponent<Card>();
			_sunCard.showFront();
			_sunCard.transform.parent   = this.transform;
			_sunCard.transform.position = new Vector3(-8f, -15f, 0f);
			
			_moonCard = DungeonManager.instance.deck.spawnCard(moonCardID).GetComponent<Card>();
			_moonCard.showFront();
			_moonCard.transform.parent   = this.transform;
			_moonCard.transform.position = new Vector3(-8f, 15f, 0f);
			
			startNextEvent();
			
		} else if (eventToStart.Name == "moonCardEnter") {
			DungeonManager.instance.playCardClickSound();
			iTween.MoveTo(_moonCard.gameObject, iTween.Hash("y", 0f, "time", 0.5f));
			startNextEvent();

		} else if (eventToStart.Name == "moonCardFlip") {
			DungeonManager.instance.playBurnSound();
			_moonCard.flipToBackAndBurn();
			startNextEvent();
		
		} else if (eventToStart.Name == "sunCardEnter") {
			DungeonManager.instance.playCardClickSound();
			iTween.MoveTo(_sunCard.gameObject, iTween.Hash("y", 0f, "time", 0.5f));
			startNextEvent();

		} else if (eventToStart.Name == "startNextDay") {
			startNextDay();

		} else if (eventToStart.Name == "activateIntermissionChoice") {
			// Passes this object and the names of the two public methods below as the choices for
			// the confirm window.
			DungeonManager.instance.chatWindow.activateConfirmWindow(this.gameObject, "Continue playing?", "continuePlaying", "quitToTitle");

		} else {
			base.startEvent(eventToStart);
		}
	}
	
	
	public void continuePlaying() {
		DungeonManager.instance.startSwitchToNextLevel(TransitionEffect.TransitionMode.Random);
	}
	public void quitToTitle() {
		DungeonManager.instance.goToTitle();
	}
	
	/// <summary>
	/// Defaults to the "Hub" level set; on day 3 it switches to "NarrativeTest". Both branches load
	/// level index 0.
	/// </summary>
	protected void startNextDay() {
		string nextLevelName = "Hub";
		int nextLevelIndex = 0;
		
		if (GlobalManager.instance.dayNumber == 3) {
			nextLevelName = "NarrativeTest";
			nextLevelIndex = 0;
		}
		
		// The level fields are set before saveGame is called and before the transition names
		// finishChangingWorld as its callback on this object.
		DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
		DungeonManager.currentLevelSetName                = nextLevelName;
		DungeonManager.loadingSpecificLevelIndex          = true;
		DungeonManager.specificLevelIndexToLoad           = nextLevelIndex;
		DungeonManager.instance.currentLevelIndex         = nextLevelIndex;
		GlobalManager.instance.saveGame();
		TransitionEffect.instance.transitionIn(this.gameObject, "finishChangingWorld", TransitionEffect.TransitionMode.Random);
		
	}
	
	
	/// <summary>
	/// Returns false while there is no current event; otherwise it defers to the base class.
	/// </summary>
	protected override bool currentEventDone() {
		if (_currentEvent == null) { return false; }
		
		return base.currentEventDone();
	}
}

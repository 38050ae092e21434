/*
 * Runs the first tutorial stage as a sequence of XML events. startEvent carries out the action
 * named by each element, and currentEventDone reports when the current one has finished. Events
 * that finish at once call startNextEvent themselves. Waiting events set one of the _waiting flags
 * and return, and the battle callbacks (onBattleStart, onAttackChosen, onEndOfAttack, onCardDrawn)
 * clear that flag later. The tutorial battle is scripted by fixing the deck, zeroing the player's
 * powers, switching which buttons respond, and setting the fake enemy's move chances so each
 * round's enemy move is decided in advance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class StartTutorialDirector : StageDirector {

	/// <summary>
	/// Started by the startTutorialMusic event through GlobalAudio.
	/// </summary>
	public AudioClip tutorialMusic;

	public GameObject blankTitleCardPrefab;
	/// <summary>
	/// The enemy passed to enterBattle by the startBattle event.
	/// </summary>
	public DungeonEnemy fakeEnemyToFight;

	/// <summary>
	/// Assigned to the player tile's sprite during setupTutorialBattle.
	/// </summary>
	public Sprite tutorialPlayerSprite;

	/// <summary>
	/// Instantiated by spawnIntern. It must carry a DungeonTile component, because the GetComponent
	/// result is used without a check.
	/// </summary>
	public GameObject internPrefab;

	/// <summary>
	/// Each waiting event in startEvent sets its flag to true, and the matching callback sets it
	/// back to false. currentEventDone reports the event finished once its flag is false. All three
	/// waitForEndOf*Attack events share _waitingForEndOfAttack.
	/// </summary>
	protected bool _waitingForBattleToStart = false;
	protected bool _waitingForAttackChoice = false;
	protected bool _waitingForEndOfAttack = false;
	protected bool _waitingForDrawnCard = false;
	protected bool _waitingToLeaveBattle = false;
	protected bool _waitingToEndDemoIntro = false;

	/// <summary>
	/// Destroyed by finishEndingDemoIntro before the fade back in.
	/// </summary>
	protected GameObject _titleCardObj;

	/// <summary>
	/// Clearing the flag lets a pending startBattle event complete. changeManagerState is also
	/// called here, as soon as the battle has begun.
	/// </summary>
	public override void onBattleStart() {
		_waitingForBattleToStart = false;
		changeManagerState();
	}

	/// <summary>
	/// Lets waitForAttack complete once the player has picked an attack.
	/// </summary>
	public override void onAttackChosen() {
		_waitingForAttackChoice = false;
	}
	/// <summary>
	/// Clears the shared flag, so whichever waitForEndOf*Attack event is current completes.
	/// </summary>
	public override void onEndOfAttack() {
		_waitingForEndOfAttack = false;
	}

	/// <summary>
	/// Lets waitForDrawnCard complete after the player draws.
	/// </summary>
	public override void onCardDrawn() {
		_waitingForDrawnCard = false;
	}

	/// <summary>
	/// Clears the flag that maybeEndDemoIntro waits on, then removes the title card and starts the
	/// transition out.
	/// </summary>
	public void finishEndingDemoIntro() {
		_waitingToEndDemoIntro = false;

		Destroy(_titleCardObj);
		
		// fade back in
		TransitionEffect.instance.transitionOut();
	}

	/// <summary>
	/// Named as the "yes" callback in demoChatConfirm. Setting _chatDone is what lets
	/// maybeStartDemoIntro report done.
	/// </summary>
	public void demoConfirmYes() {
		_chatDone = true;
	}
	/// <summary>
	/// Puts DungeonManager into its Transition state and starts a transition that calls
	/// finishGoingToTitle on this object when it completes.
	/// </summary>
	public void demoConfirmNo() {
		DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
		TransitionEffect.instance.transitionIn(gameObject, "finishGoingToTitle", TransitionEffect.TransitionMode.Random);
	}
	/// <summary>
	/// Callback of the transition started in demoConfirmNo. It deletes the dungeon, loads
	/// TitleScene, and then starts the transition out.
	/// </summary>
	public void finishGoingToTitle() {
		DungeonLoader.instance.deleteDungeonAndSwitchScene("TitleScene");
		TransitionEffect.instance.transitionOut();
	}

	/// <summary>
	/// The callbacks are passed by method name as strings, so renaming demoConfirmYes or
	/// demoConfirmNo silently breaks this window.
	/// </summary>
	public void demoChatConfirm() {
		DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, "Still want to play?", "demoConfirmYes", "demoConfirmNo");
	}

	/// <summary>
	/// Dispatches on the element name. Names not handled here fall through to
	/// StageDirector.startEvent.
	/// </summary>
	protected override void startEvent(XmlElement eventToStart) {
		if (eventToStart.Name == "activateOverlay") {
			// The invariant culture makes "0.5" parse the same on every locale. GetAttribute
			// returns an empty string for a missing attribute, and float.Parse throws on that, so
			// all four of t, r, b and l must be present.
			float tHoleVal = float.Parse(eventToStart.GetAttribute("t"), CultureInfo.InvariantCulture);
			float rHoleVal = float.Parse(eventToStart.GetAttribute("r"), CultureInfo.InvariantCulture);
			float bHoleVal = float.Parse(eventToStart.GetAttribute("b"), CultureInfo.InvariantCulture);
			float lHoleVal = float.Parse(eventToStart.GetAttribute("l"), CultureInfo.InvariantCulture);

			GameManager.instance.holeOverlay.formHoleViaBorders(tHoleVal, rHoleVal, bHoleVal, lHoleVal);
			
			startNextEvent();
		}
		else if (eventToStart.Name == "activateTutorialMode"){
			// Turns on tutorial mode and clears the global collections before the tutorial content
			// starts.
			DungeonManager.instance.tutorialMode = true;
			GlobalManager.instance.clearCollections();
			startNextEvent();
		}
		else if (eventToStart.Name == "maybeStartDemoIntro"){
			startNextEvent();
		}
		else if (eventToStart.Name == "maybeEndDemoIntro"){
			startNextEvent();
		}
		else if (eventToStart.Name == "startTutorialMusic") {
			GlobalAudio.instance.stageStartDungeonMusic(tutorialMusic);
			startNextEvent();
		}
		else if (eventToStart.Name == "stopTutorialMusic") {
			GlobalAudio.instance.stageFadeOutDungeonAudio();
			startNextEvent();
		}
		else if (eventToStart.Name == "deactivateOverlay") {
			GameManager.instance.holeOverlay.deactivateOverlay();
			startNextEvent();
		}
		else if (eventToStart.Name == "prepareTutorialDeck") {
			// The spell slot is emptied so that no spell can be cast during the tutorial battle.
			DungeonManager.instance.spellID1 = string.Empty; // use no spells during tut

			// The list is DungeonManager's own instance, not a copy, so Clear and Add rewrite the
			// real deck in place. The result is these ten cards in this order, and updateDeck is
			// called only after the list is final.
			List<string> deckToMake = DungeonManager.instance.currentDeck;
			deckToMake.Clear();
			deckToMake.Add("rock_3");
			deckToMake.Add("rock_4");
			deckToMake.Add("paper_4");
			deckToMake.Add("scissors_3");
			deckToMake.Add("mana_3");
			deckToMake.Add("paper_3");
			deckToMake.Add("scissors_2");
			deckToMake.Add("paper_2");
			deckToMake.Add("rock_2");
			deckToMake.Add("scissors_4");
			DungeonManager.instance.deck.updateDeck();

			startNextEvent();
		}
		else if (eventToStart.Name == "startBattle") {
			// This event does not advance itself. It ends only when onBattleStart clears the flag.
			// noInfoWindow is set before enterBattle is called.
			_waitingForBattleToStart = true;

			DungeonManager.instance.noInfoWindow = true;
			DungeonManager.instance.enterBattle(fakeEnemyToFight);
		}
		else if (eventToStart.Name == "setupTutorialBattle") {
			// Both the starting and the current value of each power are set to 0. The discard pile
			// and the deck each have two button components, and both are disabled so neither can
			// be used.
			GameManager.instance.allowTooltips = false;
			GameManager.instance.playerTile.sprite = tutorialPlayerSprite; // switch player's sprite to this

			GameManager.instance.startPlayerRockPower = 0;
			GameManager.instance.playerRockPower = 0; // no power

			GameManager.instance.startPlayerPaperPower = 0;
			GameManager.instance.playerPaperPower = 0;

			GameManager.instance.startPlayerScissorsPower = 0;
			GameManager.instance.playerScissorsPower = 0;

			GameManager.instance.discardPile.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			GameManager.instance.discardPile.GetComponent<SelranexButton>().enabled = false;

			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled = false;

			startNextEvent();
		}
		else if (eventToStart.Name == "waitForAttack") {
			// Setting PlayerTurn lets the player act. onAttackChosen then clears the flag.
			_waitingForAttackChoice = true; // wait for player's attack choice first

			GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		}
		else if (eventToStart.Name == "waitForEndOfFirstAttack") {
			// update enemy's chances
			GameManager.AttackType choiceSoFar = GameManager.instance.playerAttackChoice;
			// Gives the enemy a chance of 1 for the move that beats the player's pick under
			// rock-paper-scissors and 0 for the others. For example, Rock sets paperChances to 1.
			// If the choice is none of the three, the chances are left unchanged.
			if (choiceSoFar == GameManager.AttackType.Rock) {
				GameManager.instance.currentEnemy.rockChances = 0;
				GameManager.instance.currentEnemy.paperChances = 1;
				GameManager.instance.currentEnemy.scissorsChances = 0;
			}
			else if (choiceSoFar == GameManager.AttackType.Paper) {
				GameManager.instance.currentEnemy.rockChances = 0;
				GameManager.instance.currentEnemy.paperChances = 0;
				GameManager.instance.currentEnemy.scissorsChances = 1;
			}
			else if (choiceSoFar == GameManager.AttackType.Scissors) {
				GameManager.instance.currentEnemy.rockChances = 1;
				GameManager.instance.currentEnemy.paperChances = 0;
				GameManager.instance.currentEnemy.scissorsChances = 0;
			}

			// Holds until onEndOfAttack reports that the exchange has resolved.
			_waitingForEndOfAttack = true;
		}
		else if (eventToStart.Name == "setupDrawCardsTutorial") {
			// Disables all three attack buttons and enables the deck, so drawing a card is the
			// only move the player can make.
			GameManager.instance.playerRockObjs.GetComponentInChildren<SelranexButton>().enabled = false;
			GameManager.instance.playerRockObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = false;
			GameManager.instance.playerPaperObjs.GetComponentInChildren<SelranexButton>().enabled = false;
			GameManager.instance.playerPaperObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = false;
			GameManager.instance.playerScissorsObjs.GetComponentInChildren<SelranexButton>().enabled = false;
			GameManager.instance.playerScissorsObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = false;

			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = true;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled = true;

			freeManagerState();

			startNextEvent();
		}
		else if (eventToStart.Name == "waitForDrawnCard") {
			// onCardDrawn clears this flag.
			_waitingForDrawnCard = true;
		}
		else if (eventToStart.Name == "setupSecondAttack") {
			// Only the rock attack and its mode button stay active, and the deck is locked again.
			GameManager.instance.playerRockObjs.GetComponentInChildren<SelranexButton>().enabled = true;
			GameManager.instance.playerRockObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = true;
			GameManager.instance.playerPaperObjs.GetComponentInChildren<SelranexButton>().enabled = false;
			GameManager.instance.playerPaperObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = false;
			GameManager.instance.playerScissorsObjs.GetComponentInChildren<SelranexButton>().enabled = false;
			GameManager.instance.playerScissorsObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = false;

			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled = false;

			freeManagerState();
			startNextEvent();
		}
		else if (eventToStart.Name == "waitForEndOfSecondAttack") {
			// update enemy's chances
			GameManager.instance.currentEnemy.rockChances = 0;
			// Unlike the first attack, the enemy here always plays scissors, whatever the player
			// picks.
			GameManager.instance.currentEnemy.paperChances = 0;
			GameManager.instance.currentEnemy.scissorsChances = 1;

			_waitingForEndOfAttack = true;
		}
		else if (eventToStart.Name == "setupThirdAttack") {
			// Only the scissors attack stays active for the third exchange.
			GameManager.instance.playerRockObjs.GetComponentInChildren<SelranexButton>().enabled = false;
			GameManager.instance.playerRockObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = false;
			GameManager.instance.playerPaperObjs.GetComponentInChildren<SelranexButton>().enabled = false;
			GameManager.instance.playerPaperObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = false;
			GameManager.instance.playerScissorsObjs.GetComponentInChildren<SelranexButton>().enabled = true;
			GameManager.instance.playerScissorsObjs.GetComponentInChildren<ButtonOnlyActiveOnMode>().enabled = true;

			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled = false;

			freeManagerState();
			startNextEvent();
		}
		else if (eventToStart.Name == "waitForEndOfThirdAttack") {
			// update enemy's chances
			GameManager.instance.currentEnemy.rockChances = 0;
			// The enemy is again fixed to scissors for this round.
			GameManager.instance.currentEnemy.paperChances = 0;
			GameManager.instance.currentEnemy.scissorsChances = 1;

			_waitingForEndOfAttack = true;
		}
		else if (eventToStart.Name == "leaveBattle") {
			DungeonManager.instance.currentState = DungeonManager.GameState.StageDirection; // allow changing state again, so that leaveBattleNoSideEffects can access it
			GameManager.instance.leaveBattleNoSideEffects(); // finish the entire tutorial
		}
		else if (eventToStart.Name == "spawnIntern") {
			// int.Parse uses the current culture here, unlike the float parsing above.
			int posX = int.Parse(eventToStart.GetAttribute("x"));
			int posY = int.Parse(eventToStart.GetAttribute("y"));

			GameObject internObj = (GameObject) Instantiate(internPrefab);
			// Parenting happens before the scale reset, so localScale is relative to
			// DungeonManager.
			internObj.transform.parent = DungeonManager.instance.transform;
			internObj.transform.localScale = Vector3.one; // just in case

			DungeonTile tile = internObj.GetComponent<DungeonTile>();
			// gridPos must be set first because toActualCoord reads it. The x and y values must be
			// set before init and addSelfToGrid.
			tile.gridPos = new Vector2(posX, posY);
			Vector2 actualPos = DungeonManager.instance.toActualCoord(tile.gridPos);
			tile.x = actualPos.x;
			tile.y = actualPos.y;
			tile.init();
			tile.addSelfToGrid();

			startNextEvent();
		}
		else if (eventToStart.Name == "block"){
			// Never completes (see currentEventDone), so the sequence stops at this event.
			changeManagerState();
		}
		else {
			base.startEvent(eventToStart);
		}
	}
	
	/// <summary>
	/// Checked to decide whether the current event has finished. With no current event it answers
	/// false. Names not listed here are left to StageDirector.
	/// </summary>
	protected override bool currentEventDone() {
		if (_currentEvent == null) {
			return false;
		}
		
		// The overlay is formed synchronously in startEvent, so this event is finished at once.
		if (_currentEvent.Name == "activateOverlay"){
			return true;
		}
		else if (_currentEvent.Name == "startBattle") {
			return !_waitingForBattleToStart;
		}
		else if (_currentEvent.Name == "waitForAttack") {
			return !_waitingForAttackChoice;
		}
		else if (_currentEvent.Name == "waitForEndOfFirstAttack") {
			return !_waitingForEndOfAttack;
		}
		else if (_currentEvent.Name == "waitForDrawnCard") {
			return !_waitingForDrawnCard;
		}
		else if (_currentEvent.Name == "waitForEndOfSecondAttack") {
			return !_waitingForEndOfAttack;
		}
		else if (_currentEvent.Name == "waitForEndOfThirdAttack") {
			return !_waitingForEndOfAttack;
		}
		else if (_currentEvent.Name == "leaveBattle") {
			// Counts as done only once GameManager.instance is null, that is, once the battle's
			// manager no longer exists.
			return (GameManager.instance == null);
		}
		else if (_currentEvent.Name == "maybeStartDemoIntro") {
			// Waits for demoConfirmYes to set _chatDone.
			return _chatDone;
		}
		else if (_currentEvent.Name == "maybeEndDemoIntro") {
			return !_waitingToEndDemoIntro;
		}
		else if (_currentEvent.Name == "block"){
			// Always false, which keeps the director parked on this event.
			return false;
		}
		return base.currentEventDone();
	}
}

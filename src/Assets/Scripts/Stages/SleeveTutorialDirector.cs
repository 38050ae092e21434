/*
 * Runs a scripted tutorial stage by handling named XML events on top of StageDirector. It builds a
 * fixed ten-card deck, starts a battle against a set enemy, and places a second sprite beside that
 * enemy. It then switches battle buttons on and off so each lesson accepts only the input it
 * teaches. Events that finish at once call startNextEvent, while wait-style events set a flag that
 * currentEventDone reports on. Each flag is cleared by the onCardDrawn, onBattleStart,
 * onAuxDeckPush or onAuxDeckPull callbacks, or at the end of the debuff and drain coroutines.
 * Objects created by one event are kept in fields so later events, such as "startSmooch", can
 * reuse or destroy them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Globalization;


/// <summary>
/// Each wait flag below pairs with one event name in currentEventDone, which returns the flag's
/// negation so the sequence holds on that event until the flag is cleared.
/// </summary>
public class SleeveTutorialDirector : StageDirector {
	public AudioClip tutorialMusic;

	// a sacrificial lamb
	public DungeonEnemy fakeEnemyToFight;

	/// <summary>
	/// Instantiated by "setupTutorialBattle"; the instance is kept in _loverSpriteObj.
	/// </summary>
	public GameObject loverSpritePrefab;

	/// <summary>
	/// Instantiated by "startSmooch" and placed between the enemy and the lover sprite.
	/// </summary>
	public GameObject heartAnimPrefab;



	/// <summary>
	/// Set by "startBattle" and cleared by onBattleStart, so that event completes as soon as the
	/// battle begins.
	/// </summary>
	protected bool _waitingForBattleToStart;

	/// <summary>
	/// Shared by doDebuffSequence and doDrainSequence: each sets it true on entry and false after
	/// its last step, and it gates both "removeAttackPower" and "drainMana".
	/// </summary>
	protected bool _waitingForCoroutineEnd;

	/// <summary>
	/// Set by "waitForDrawnCard" and cleared by onCardDrawn.
	/// </summary>
	protected bool _waitingForDrawnCard;

	/// <summary>
	/// Set by "waitForPush" and cleared by onAuxDeckPush.
	/// </summary>
	protected bool _waitingForPush;

	/// <summary>
	/// Set by "waitForPull" and cleared by onAuxDeckPull.
	/// </summary>
	protected bool _waitingForPull;



	/// <summary>
	/// Persistent effect on the player tile created by doDrainSequence; "startSmooch" destroys it
	/// if it exists.
	/// </summary>
	protected GameObject _manaCurseEffect;

	protected GameObject _drinkCurseEffect;

	/// <summary>
	/// Read by "startSmooch" to find the heart's x position, so "setupTutorialBattle" must have run
	/// first.
	/// </summary>
	protected GameObject _loverSpriteObj;



	/// <summary>
	/// Spell ID passed to spawnOneSpellInMiddleOfBattle by the "replaceSpells" event.
	/// </summary>
	public string spellToSpawn = "s_drink";




	
	
	//////// EVENT MANAGEMENT ////////
	
	public override void onCardDrawn() {
		// A draw that happens before "waitForDrawnCard" leaves no lasting effect, because that
		// event sets the flag to true again.
		_waitingForDrawnCard = false;
	}

	public override void onBattleStart() { 
		_waitingForBattleToStart = false;
		// Also calls changeManagerState when the battle begins; the later setup events call
		// freeManagerState.
		changeManagerState ();
	}

	/// <summary>
	/// Cleared on every push or pull; only "waitForPush" and "waitForPull" set them again, so
	/// earlier actions never satisfy a later wait.
	/// </summary>
	public override void onAuxDeckPush()    { _waitingForPush    = false; }
	public override void onAuxDeckPull()    { _waitingForPull    = false; }


	/// <summary>
	/// Runs on the current enemy via StartCoroutine. It shows an effect on the enemy, waits 1 s,
	/// shows one on the player tile, and waits 0.5 s. It then removes all three player powers, so
	/// "removeAttackPower" finishes about 1.5 s after it starts.
	/// </summary>
	protected IEnumerator doDebuffSequence() {
		_waitingForCoroutineEnd = true;
		
		GameManager.instance.spawnMagicEffect(GameManager.instance.currentEnemy.enemySprite, 1f, GameManager.instance.enemyColor, true);
		yield return new WaitForSeconds(1f);
		
		GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 0.5f, GameManager.instance.enemyColor, true);
		yield return new WaitForSeconds(0.5f);
		
		//Get the player power amounts
		int rockPowerToNegate     = GameManager.instance.playerRockPower;
		// Values are read before zeroing so the fly text can show how much was taken, e.g. rock
		// power 4 gives a text of -4.
		int paperPowerToNegate    = GameManager.instance.playerPaperPower;
		int scissorsPowerToNegate = GameManager.instance.playerScissorsPower;
		
		// Set them to 0
		GameManager.instance.startPlayerRockPower = 0;
		// Both the start value and the current value are zeroed for each of rock, paper and
		// scissors.
		GameManager.instance.playerRockPower      = 0;
		GameManager.instance.startPlayerPaperPower = 0;
		GameManager.instance.playerPaperPower      = 0;
		GameManager.instance.startPlayerScissorsPower = 0;
		GameManager.instance.playerScissorsPower      = 0;
		
		Vector3 enemySpritePos = GameManager.instance.currentEnemy.enemySprite.transform.position;
		
		// Each fly text starts at the enemy sprite and uses the matching power label's object as
		// its third argument.
		GameManager.instance.spawnRedFlyText(enemySpritePos, string.Format("-{0}}}", rockPowerToNegate), GameManager.instance.playerRockPowerText.gameObject);
		GameManager.instance.spawnRedFlyText(enemySpritePos, string.Format("-{0}}}", paperPowerToNegate), GameManager.instance.playerPaperPowerText.gameObject);
		GameManager.instance.spawnRedFlyText(enemySpritePos, string.Format("-{0}}}", scissorsPowerToNegate), GameManager.instance.playerScissorsPowerText.gameObject);
		
		// Clearing the flag only after the texts are spawned keeps currentEventDone false for the
		// whole sequence.
		_waitingForCoroutineEnd = false;
	}
	

	/// <summary>
	/// Same timing as doDebuffSequence, but it takes all of the player's MP and leaves a lasting
	/// effect on the player tile.
	/// </summary>
	protected IEnumerator doDrainSequence() {
		_waitingForCoroutineEnd = true;
		
		GameManager.instance.spawnMagicEffect(GameManager.instance.currentEnemy.enemySprite, 1f, GameManager.instance.enemyColor, true);
		yield return new WaitForSeconds(1f);
		
		// Kept in a field rather than a local so "startSmooch" can destroy it later.
		_manaCurseEffect = GameManager.instance.spawnPersistentMagicEffect(GameManager.instance.playerTile, GameManager.instance.enemyColor, true);
		yield return new WaitForSeconds(0.5f);
		
		//Get the player power amounts
		int manaToDrain     = GameManager.instance.playerMp;
		
		// Set them to 0
		GameManager.instance.playerMp = 0;
		
		// Assigning the Vector3 position to a Vector2 drops its z component.
		Vector2 enemySpritePos = GameManager.instance.currentEnemy.enemySprite.transform.position;
		
		// Blue fly text showing the drained MP, aimed at the MP label, with an extra offset vector
		// of (2, -0.4).
		GameManager.instance.spawnBlueFlyText(enemySpritePos, string.Format("-{0}", manaToDrain), GameManager.instance.playerMpText.gameObject, new Vector2(2f, -0.4f));
		
		_waitingForCoroutineEnd = false;
	}
	

	//////// EVENT HANDLING ////////
	
	protected override void startEvent(XmlElement eventToStart) {
		//You can manipulate things to suit the needs of your stage in this function.
		//
		//Usage:
		// if (eventToStart.Name == "attribute name") ...
		
		//Activates one side of the overlay.
		if (eventToStart.Name == "activateOverlay") {
			// Each of the t, r, b and l attributes must parse as a number or float.Parse throws.
			// InvariantCulture makes "0.25" parse the same in every locale.
			float topPerc    = float.Parse(eventToStart.GetAttribute("t"), CultureInfo.InvariantCulture);
			float rightPerc  = float.Parse(eventToStart.GetAttribute("r"), CultureInfo.InvariantCulture);
			float bottomPerc = float.Parse(eventToStart.GetAttribute("b"), CultureInfo.InvariantCulture);
			float leftPerc   = float.Parse(eventToStart.GetAttribute("l"), CultureInfo.InvariantCulture);
			
			// The four percentages are passed in top, right, bottom, left order.
			GameManager.instance.holeOverlay.formHoleViaBorders(topPerc, rightPerc, bottomPerc, leftPerc);
			
			startNextEvent();
			
		//Sets up the fixed tutorial deck
		} else if (eventToStart.Name == "prepareTutorialDeck") {
			// Paired with "restoreSpells", which calls applyCurrentSpells once the tutorial is
			// done with the spell slots.
			GlobalManager.instance.updateCurrentSpells();
			DungeonManager.instance.spellID1 = string.Empty;
			DungeonManager.instance.spellID2 = string.Empty;
			DungeonManager.instance.spellID3 = string.Empty;
			
			// The manager's list is edited in place, so the ten IDs below replace whatever deck
			// the player had.
			List<string> currentDeck = DungeonManager.instance.currentDeck;
			currentDeck.Clear();
			
			currentDeck.Add("rock_3");
			currentDeck.Add("rock_4");
			currentDeck.Add("paper_4");
			currentDeck.Add("scissors_3");
			currentDeck.Add("paper_3");
			currentDeck.Add("scissors_2");
			currentDeck.Add("paper_2");
			currentDeck.Add("rock_2");
			currentDeck.Add("scissors_4");
			currentDeck.Add("mana_3");
			
			// Called after the list edits so the deck object reflects the new contents.
			DungeonManager.instance.deck.updateDeck();
			
			startNextEvent();
		
		//Fade to new music
		} else if (eventToStart.Name == "startTutorialMusic") {
			GlobalAudio.instance.stageStartDungeonMusic(tutorialMusic);
			startNextEvent();
			
		//Fade out
		} else if (eventToStart.Name == "stopTutorialMusic") {
			GlobalAudio.instance.stageFadeOutDungeonAudio();
			startNextEvent();
			
		//Disables tutorial overlay
		} else if (eventToStart.Name == "deactivateOverlay") {
			GameManager.instance.holeOverlay.deactivateOverlay();
			startNextEvent();
			
		//Starts a battle.  The battle includes the tutorial-specific deck-building activity.
		} else if (eventToStart.Name == "startBattle") {
			// The flag is set before enterBattle, so an onBattleStart raised during that call
			// still finds it true and clears it.
			_waitingForBattleToStart = true;
			DungeonManager.instance.noInfoWindow = true;
			// No startNextEvent here; currentEventDone holds this event until
			// _waitingForBattleToStart is cleared.
			DungeonManager.instance.enterBattle(fakeEnemyToFight);//Game automatically waits until battle ends to go to next event
			
		//Special set-ups for the tutorial battle.  Can't run on "startBattle" because TransitionEffect will override it.
		} else if (eventToStart.Name == "setupTutorialBattle") {
			// Tooltips stay off for the rest of the stage; nothing shown here turns them back on.
			GameManager.instance.allowTooltips = false;
			
			//Move enemy to the left
			GameManager.instance.currentEnemy.enemySprite.transform.position -= 1.2f * Vector3.right;
			
			//Instantiate the lover
			_loverSpriteObj = (GameObject) Instantiate(loverSpritePrefab);
			// The lover starts at the enemy's already shifted position and is then moved back 1.2
			// units right and 0.1 up. For example, an enemy at x=0 moves to -1.2 and the lover
			// lands at x=0.
			_loverSpriteObj.transform.position = GameManager.instance.currentEnemy.enemySprite.transform.position;
			_loverSpriteObj.transform.position += 1.2f * Vector3.right + 0.1f * Vector3.up;
			
			// The discard pile and draw deck stop responding to clicks until a later setup event
			// turns them back on.
			GameManager.instance.discardPile.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled   = false;
			GameManager.instance.discardPile.GetComponent<SelranexButton>().enabled                     = false;
			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled          = false;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled                            = false;
			
			startNextEvent();
			
		} else if (eventToStart.Name == "removeAttackPower") {
			// Completion is driven by _waitingForCoroutineEnd, so no startNextEvent is called
			// here.
			GameManager.instance.currentEnemy.StartCoroutine(doDebuffSequence());
		
		} else if (eventToStart.Name == "replaceSpells") {
			GameManager.instance.spawnOneSpellInMiddleOfBattle(spellToSpawn);
			startNextEvent();
			
		} else if (eventToStart.Name == "setupDrawCardTutorial") {
			((ButtonOnlyActiveOnMode) (GameManager.instance.spellCardButton1.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode)))).enabled   = false;
			((SelranexButton) (GameManager.instance.spellCardButton1.GetComponentInChildren(typeof(SelranexButton)))).enabled                             = false;
			
			 (GameManager.instance.playerRockObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						                  = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerRockObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled    = false;
			
			 (GameManager.instance.playerPaperObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						      = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerPaperObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled    = false;
			
			 (GameManager.instance.playerScissorsObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						      = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerScissorsObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled = false;
			
			// Of the controls set in this branch, only the draw deck is enabled, so the player can
			// only draw a card.
			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled          = true;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled                            = true;
			
			GameManager.instance.auxDeck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled       = false;
			GameManager.instance.auxDeck.GetComponent<SelranexButton>().enabled                         = false;
			
			GameManager.instance.auxDeck.pushButton.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			GameManager.instance.auxDeck.pushButton.GetComponent<SelranexButton>().enabled                   = false;
			
			
			// Frees the manager state taken by onBattleStart before moving on to the
			// "waitForDrawnCard" step.
			freeManagerState();
			
			startNextEvent();
			
		} else if (eventToStart.Name == "waitForDrawnCard") {
			_waitingForDrawnCard = true;
			
		} else if (eventToStart.Name == "drainMana") {
			GameManager.instance.currentEnemy.StartCoroutine(doDrainSequence());
			
		} else if (eventToStart.Name == "revealSleeve") {
			// The aux deck is placed at y=-20 before being activated, so it slides up to y=-5.2
			// over 0.25 s instead of popping in.
			GameManager.instance.auxDeck.transform.position = new Vector3(GameManager.instance.auxDeck.transform.position.x, -20f, GameManager.instance.auxDeck.transform.position.z);
			GameManager.instance.auxDeck.gameObject.SetActive(true);
			iTween.MoveTo(GameManager.instance.auxDeck.gameObject, iTween.Hash("y", -5.2f, "time", 0.25f));
			
			startNextEvent();
			
		} else if (eventToStart.Name == "setupPush") {
			((ButtonOnlyActiveOnMode) (GameManager.instance.spellCardButton1.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode)))).enabled   = false;
			((SelranexButton) (GameManager.instance.spellCardButton1.GetComponentInChildren(typeof(SelranexButton)))).enabled                             = false;
			
			 (GameManager.instance.playerRockObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						                  = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerRockObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled    = false;
			
			 (GameManager.instance.playerPaperObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						       = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerPaperObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled     = false;
			
			 (GameManager.instance.playerScissorsObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						       = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerScissorsObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled  = false;
			
			// Disables card, power, deck and aux-deck clicks.
			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled          = false;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled                            = false;
			
			GameManager.instance.auxDeck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled       = false;
			GameManager.instance.auxDeck.GetComponent<SelranexButton>().enabled                         = false;
			GameManager.instance.auxDeck.pushButton.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			// The push button's SelranexButton is the one control turned on. Unlike
			// "setupDrawCardTutorial", this branch does not call startNextEvent, so advancing is
			// left to base.currentEventDone.
			GameManager.instance.auxDeck.pushButton.GetComponent<SelranexButton>().enabled              = true;
			
			freeManagerState();
			
		} else if (eventToStart.Name == "waitForPush") {
			// Holds until onAuxDeckPush clears the flag.
			_waitingForPush = true;
			
		} else if (eventToStart.Name == "startSmooch") {
			GameManager.instance.currentEnemy.enemySprite.flipX = true;
			
			// The enemy is flipped to face the lover and nudged 0.3 right. After the earlier -1.2
			// shift, an enemy that started at x=0 ends at -0.9.
			GameManager.instance.currentEnemy.enemySprite.transform.position = GameManager.instance.currentEnemy.enemySprite.transform.position + (Vector3.right * 0.3f);
			
			
			GameObject heartAnimObj  = (GameObject) Instantiate(heartAnimPrefab);
			// With the enemy at -0.9 and the lover at 0, the heart goes to x=-0.45, one unit above
			// the enemy sprite, at z=0.
			float xMidpoint = (GameManager.instance.currentEnemy.enemySprite.transform.position.x + _loverSpriteObj.transform.position.x) / 2f;
			
			float spriteYPosn = GameManager.instance.currentEnemy.enemySprite.transform.position.y + 1f;
			heartAnimObj.transform.position = new Vector3(xMidpoint, spriteYPosn, 0f);//midpoint between both sprites
			
			// The null check covers runs where "drainMana" never created the effect.
			if (_manaCurseEffect != null) { Destroy(_manaCurseEffect); }
			
			startNextEvent();
			
		} else if (eventToStart.Name == "setupPull") {
			((ButtonOnlyActiveOnMode) (GameManager.instance.spellCardButton1.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode)))).enabled   = false;
			((SelranexButton) (GameManager.instance.spellCardButton1.GetComponentInChildren(typeof(SelranexButton)))).enabled                             = false;
			
			 (GameManager.instance.playerRockObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						                  = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerRockObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled    = false;
			
			 (GameManager.instance.playerPaperObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						      = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerPaperObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled    = false;
			
			 (GameManager.instance.playerScissorsObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						      = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerScissorsObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled = false;
			
			// Deck and push button are off here, in contrast to "setupPush".
			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled          = false;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled                            = false;
			
			GameManager.instance.auxDeck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled       = false;
			// Only the aux deck's SelranexButton is enabled, so the player can pull a card but not
			// push.
			GameManager.instance.auxDeck.GetComponent<SelranexButton>().enabled                         = true;
			
			GameManager.instance.auxDeck.pushButton.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			GameManager.instance.auxDeck.pushButton.GetComponent<SelranexButton>().enabled              = false;
			
			freeManagerState();
			
		} else if (eventToStart.Name == "waitForPull") {
			// Holds until onAuxDeckPull clears the flag.
			_waitingForPull = true;
			
		// Very similar to setupPush, but we want the player to have the ability to click the drink spell
		} else if (eventToStart.Name == "setupDrink") {
			((ButtonOnlyActiveOnMode) (GameManager.instance.spellCardButton1.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode)))).enabled   = false;
			((SelranexButton) (GameManager.instance.spellCardButton1.GetComponentInChildren(typeof(SelranexButton)))).enabled                             = true;
			
			 (GameManager.instance.playerRockObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						                  = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerRockObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled    = false;
			
			 (GameManager.instance.playerPaperObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						      = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerPaperObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled    = false;
			
			 (GameManager.instance.playerScissorsObjs.GetComponentInChildren(typeof(SelranexButton)) as SelranexButton).enabled						      = false;
			((ButtonOnlyActiveOnMode) (GameManager.instance.playerScissorsObjs.GetComponentInChildren(typeof(ButtonOnlyActiveOnMode))) ).enabled = false;
			
			// The buttons match "setupPull", except that the spell card's SelranexButton is
			// enabled as well.
			GameManager.instance.deck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled          = false;
			GameManager.instance.deck.GetComponent<SelranexButton>().enabled                            = false;
			
			GameManager.instance.auxDeck.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled       = false;
			GameManager.instance.auxDeck.GetComponent<SelranexButton>().enabled                         = true;
			
			GameManager.instance.auxDeck.pushButton.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			GameManager.instance.auxDeck.pushButton.GetComponent<SelranexButton>().enabled              = false;
			
			freeManagerState();
			
		} else if (eventToStart.Name == "restoreSpells") {
			// Restores the spells noted by "prepareTutorialDeck"; this branch does not call
			// startNextEvent.
			GlobalManager.instance.applyCurrentSpells();
			
		//Defer to parent
		} else {
			// Any event name not matched above goes to StageDirector's handling.
			base.startEvent(eventToStart);
		}
	}
	
	/// <summary>
	/// Returns false while there is no current event. Otherwise each wait-style event reports the
	/// negation of its flag, and all other events defer to the base class.
	/// </summary>
	protected override bool currentEventDone() {
		if (_currentEvent == null) { return false; }
		
		// make sure the battle has ended before proceeding
		if (_currentEvent.Name == "startBattle") {
			return !_waitingForBattleToStart;
			
		} else if (_currentEvent.Name == "removeAttackPower") {
			return !_waitingForCoroutineEnd;
			
		} else if (_currentEvent.Name == "waitForDrawnCard") {
			return !_waitingForDrawnCard;

		} else if (_currentEvent.Name == "drainMana") {
			return !_waitingForCoroutineEnd;

		} else if (_currentEvent.Name == "waitForPush") {
			return !_waitingForPush;
			
		} else if (_currentEvent.Name == "waitForPull") {
			return !_waitingForPull;
			
		//Defer to parent
		} else {
			return base.currentEventDone();
		}
	}
}

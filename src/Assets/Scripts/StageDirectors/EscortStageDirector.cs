/*
 * Runs the escort battles and their dungeon script, where the player picks Scott's spells. A
 * static EscortBattleState is the tutorial's progress and persists between dungeon and battle
 * scenes, along with Scott's HP, MP and distrust. Battle hooks such as onBattleStart and
 * onEndOfAttack build the battle UI and advance tutorial states. The three override methods check
 * each spell pick against the current state and enemy power, and refused picks open a chat and
 * raise distrust. Once distrust reaches the threshold, or a SwitchToAutomated event is reached,
 * the state becomes Automated and doAutomatedAttack picks the spells. startEvent and
 * currentEventDone add escort-specific XML events to the base event runner.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Minigame About: escort battle where Scott fights alongside you and you pick his spells.
/// Many tricky components are in here such as the tutorial where you select things, Scott's distrust that can make him take over, and some UI conflicts.
/// </summary>
public class EscortStageDirector : StageDirector {
	/// <summary>
	/// The shown transitions run Init to BoltOnly, LearningShield1 to LearningShield2 to
	/// BoltAndShield, and LearningCharge to LearningCharge2, LearningCharge3, FinishLearningCharge,
	/// then AllOptions. Dungeon events can also jump straight to most states.
	/// </summary>
	public enum EscortBattleState {
		Init,
		BoltOnly,			// Bolt OR Primitives only - Tutorial
		LearningShield1,	// Tutorial for Shield
		LearningShield2,	// Tutorial for Shield
		LearningShield3,	// Tutorial for Shield
		BoltAndShield,		// Shield AND Bolt
		LearningCharge,		// Tutorial for Charge
		LearningCharge2,	// Tutorial for Charge
		LearningCharge3,	// Tutorial for Charge
		FinishLearningCharge,// Tutorial for Charge
		AllOptions,			// Bolt, Shield, and Charge
		SwitchToAutomated,
		Automated,			// Scott chooses the attacks
		Done,				// Used for the end
	}
	
	/// <summary>
	/// Variables that persist from dungeon to battle to dungeon
	/// </summary>
	public static int scottHp = 3;
	public static int maxScottHp = 3;
	public static int scottMp = 200;
	public static int maxScottMp = 200;
	/// <summary>
	/// Raised by one for each pick that an override method refuses. It is reset by the
	/// resetScottStats event and can be set directly by setScottDistrust.
	/// </summary>
	protected static int scottDistrust = 0;
	/// <summary>
	/// checkSwitchToAutomated compares with &gt;=, so with a threshold of 10 the mistake that
	/// raises distrust from 9 to 10 starts the take-over.
	/// </summary>
	protected static int scottDistrustThreshold = 10;
	/// <summary>
	/// Static, so the tutorial step carries over from one battle to the next. Dungeon events set
	/// it, and the override methods and battle hooks advance it.
	/// </summary>
	protected static EscortBattleState _currentBattleState = EscortBattleState.Init;
	/// <summary>
	/// Scott's stats panel shown in the dungeon. It is created by spawnDungeonStats and destroyed
	/// by returnPlayerStats.
	/// </summary>
	public static GameObject dungeonStatsObj = null;
	
	/// <summary>
	/// Public variables
	/// </summary>
	public GameObject boltSpellButtonPrefab;
	public GameObject shieldSpellButtonPrefab;
	public GameObject chargeButtonPrefab;
	public GameObject scottStatsPrefab;
	
	/// <summary>
	/// Opponent
	/// </summary>
	protected bool _waitingToStartBattle = false;
	/// <summary>
	/// Holds the waitForEnemyDefeated event open in currentEventDone until onEnemyDefeated clears
	/// it.
	/// </summary>
	protected bool _waitingForEnemyToDie = false;
	/// <summary>
	/// Holds the returnPlayerStats event open until that coroutine finishes its animation.
	/// </summary>
	protected bool _waitingForPlayerStatsReturn = false;
	public Sprite escortBattleSprite;
	public GameObject playerBattleSpritePrefab;
	
	/// <summary>
	/// Member variables
	/// </summary>
	protected GameObject _playerBattleSpriteObj;
	protected GameObject _scottStatsBackObj;
	protected ScottStats _scottStats;
	protected GameObject _scottBoltSpellObj;
	protected GameObject _scottShieldSpellObj;
	protected GameObject _scottChargeObj;
	protected bool _fullBattle;
	protected bool _hasShield;
	protected bool _hasCharge;
	/// <summary>
	/// Set when an Automated battle starts outside PlayerTurn, so the first automatic attack waits
	/// for the enemy info window to close.
	/// </summary>
	protected bool _chooseAttackWhenInfoWindowClosed;
	/// <summary>
	/// Null means Scott has no shield up. Every shield check compares the enemy's highest power
	/// against currentCharge.
	/// </summary>
	protected ThunderShield _thunderShield = null;
	
	/// <summary>
	/// Assigned in Awake; the most recently awoken director is the one returned by instance.
	/// </summary>
	protected static EscortStageDirector _instance;
	/// <summary>
	/// Chat file chosen by the rock, paper or scissors handler and played first by
	/// replaceUISequence.
	/// </summary>
	protected string _firstWeaponFilename;
	
	/// <summary>
	/// Constants
	/// </summary>
	public const int SHIELD_COST = 10;
	public const int BOLT_COST = 20;
	
	/// <summary>
	/// Public getters/setter
	/// </summary>
	public ScottStats scottStats {
		get { return _scottStats; }
	}
	public ThunderShield thunderShield {
		get { return _thunderShield; }
		set { _thunderShield = value; }
	}
	
	public static EscortStageDirector instance {
		get {
			return _instance;
		}
	}
	
	public override void Awake () {
		_instance = this;
		base.Awake();
	}

	/// <summary>
	/// LearningShield2 is only reached through the LearningShield1 bolt, so the shield intro plays
	/// after that bolt lands. In LearningCharge, the state only moves on here; the charge intro
	/// starts on the next bolt press. In Automated, the next spell is chosen half a second later.
	/// </summary>
	public override void onEndOfAttack() {
		if (_currentBattleState == EscortBattleState.LearningShield2) {
			GameManager.instance.StartCoroutine(spawnShieldSequence());
		}
		else if (_currentBattleState == EscortBattleState.LearningCharge) {
			_currentBattleState = EscortBattleState.LearningCharge2;
		}
		else if (_currentBattleState == EscortBattleState.Automated) {
			GameManager.instance.StartCoroutine(chooseAttackInABit(0.5f));
		}
	}
	
	public override void onEnemyFinishedDying() {
		// Automated battles end without player input. This is skipped while a Transition sequence
		// is playing.
		if (_currentBattleState == EscortBattleState.Automated && GameManager.instance.currentState != GameManager.GameState.Transition) {
			GameManager.instance.doneButtonPressed();
		}
	}
	
	// Basically release Scott from the designated battle sequence
	public override void onEnemyDefeated () {
		// This releases the dungeon script, which is waiting in currentEventDone.
		_waitingForEnemyToDie = false; // This is for the dungeon event
	}
	
	public override void onBattleStart () {
		// Done means the escort is over, so no escort UI is built.
		if (_currentBattleState == EscortBattleState.Done) {
			return;
		}
		// Moved to AllOptions before the setup branches, so a battle that follows the charge
		// tutorial gets all three spells and the normal checks.
		if (_currentBattleState == EscortBattleState.FinishLearningCharge) {
			_currentBattleState = EscortBattleState.AllOptions;
		}
		
		// Init gets only the player sprite, since the first pick uses the normal cards. BoltOnly
		// and LearningShield1 get Bolt only, while BoltAndShield and LearningCharge add Shield.
		// All other states, SwitchToAutomated included, get all three buttons.
		if (_currentBattleState == EscortBattleState.Init)
			setupEscortBattle();
		else if (_currentBattleState == EscortBattleState.BoltOnly || _currentBattleState == EscortBattleState.LearningShield1)
			setupFullEscortBattle(false, false);
		else if (_currentBattleState == EscortBattleState.BoltAndShield || _currentBattleState == EscortBattleState.LearningCharge)
			setupFullEscortBattle(true, false);
		else if (_currentBattleState == EscortBattleState.Automated) {
			setupFullEscortBattle(true, true);
			// Attacking at once only works on the player's turn. Otherwise the flag defers the
			// attack to onEnemyInfoWindowClosed.
			if (GameManager.instance.currentState == GameManager.GameState.PlayerTurn) {
				GameManager.instance.StartCoroutine(chooseAttackInABit(0.5f));
			}
			else {
				_chooseAttackWhenInfoWindowClosed = true;
			}
		}
		else
			setupFullEscortBattle(true, true);
	}
	
	public override void onEnemyInfoWindowClosed() {
		// The flag is cleared first, so a battle's deferred attack is scheduled only once.
		if (_chooseAttackWhenInfoWindowClosed) {
			_chooseAttackWhenInfoWindowClosed = false;
			GameManager.instance.StartCoroutine(chooseAttackInABit(0.5f));
		}
	}
	
	/// <summary>
	/// Sets PerformingAttack immediately, so input is blocked during the wait. After the wait, the
	/// loop keeps yielding only while it is not the player's turn and the state has moved off
	/// PerformingAttack. If the state is unchanged, it exits at once.
	/// </summary>
	protected IEnumerator chooseAttackInABit(float timeToWait) {
		GameManager.instance.flavorText.setText("Scott E chooses an attack!");
		GameManager.instance.currentState = GameManager.GameState.PerformingAttack;
		yield return new WaitForSeconds(timeToWait);
		while (!GameManager.instance.isPlayerTurn && GameManager.instance.currentState != GameManager.GameState.PerformingAttack) {
			yield return 0;
		}
		doAutomatedAttack();
	}
	
	/// <summary>
	/// Sets up an escort battle (where Scott can only use Bolt or Primitives) :  Tutorial level 1
	/// </summary>
	protected void setupEscortBattle () {
		GameManager.instance.isEscortBattle = true;
		
		// Setup the player
		GameManager.instance.playerTile.transform.position += Vector3.right*1;
		GameManager.instance.playerTile.sprite = escortBattleSprite;
		
		_playerBattleSpriteObj = (GameObject)Instantiate(playerBattleSpritePrefab);
		_playerBattleSpriteObj.transform.position = GameManager.instance.playerTile.transform.position - Vector3.right*1.5f;
		
		_waitingToStartBattle = false;
	}
	
	/// <summary>
	/// Sets up the full escort battle involving spawning Scott: Tutorial level 2-4
	/// </summary>
	protected void setupFullEscortBattle (bool spawnShield=true, bool spawnCharge=true) {
		GameManager.instance.isEscortBattle = true;
		
		// SET UP PLAYER
		GameManager.instance.playerTile.transform.position += Vector3.right*1;
		GameManager.instance.playerTile.sprite = escortBattleSprite;
		_playerBattleSpriteObj = (GameObject)Instantiate(playerBattleSpritePrefab);
		_playerBattleSpriteObj.transform.position = GameManager.instance.playerTile.transform.position - Vector3.right*1.5f;
		
		// SET UP THE PLAYER'S STATS
		GameManager.instance.playerHealthText.transform.parent = GameManager.instance.playerStatsBack.transform;
		GameManager.instance.playerMpText.transform.parent = GameManager.instance.playerStatsBack.transform;
		GameManager.instance.playerMoneyText.transform.parent = GameManager.instance.playerStatsBack.transform;
		
		Vector3 playerStatsTargetPos = new Vector3(-20.9f, 7.2f, 0);
		GameManager.instance.playerStatsBack.transform.position = playerStatsTargetPos;
		
		// SPAWN SCOTT'S STATS
		_scottStatsBackObj = (GameObject)Instantiate(scottStatsPrefab);
		// Only the root and its direct children get the Default layer; deeper descendants keep
		// their prefab layers.
		_scottStatsBackObj.layer = LayerMask.NameToLayer("Default");
		foreach (Transform child in _scottStatsBackObj.transform) {
			child.gameObject.layer = LayerMask.NameToLayer("Default");
		}
		_scottStatsBackObj.transform.position = new Vector3(-12.9f, 7.2f, 0);
		_scottStats = _scottStatsBackObj.GetComponent<ScottStats>();
		
		// HIDE STUFF
		GameManager.instance.spellCardPile.transform.position = new Vector3(0, -20, 0);
		foreach (Transform idleLocation in GameManager.instance.idleSlot1) {
			idleLocation.parent = null;
			idleLocation.transform.position = new Vector3(0, -20, 0);
		}
		foreach (Transform idleLocation in GameManager.instance.idleSlot2) {
			idleLocation.parent = null;
			idleLocation.transform.position = new Vector3(0, -20, 0);
		}
		foreach (Transform idleLocation in GameManager.instance.idleSlot3) {
			idleLocation.parent = null;
			idleLocation.transform.position = new Vector3(0, -20, 0);
		}
		foreach (Transform idleLocation in GameManager.instance.idleSlot4) {
			idleLocation.parent = null;
			idleLocation.transform.position = new Vector3(0, -20, 0);
		}
		
		// Bolt is always spawned. Shield and Charge depend on the flags, and each button gets this
		// director as myDirector.
		_scottBoltSpellObj = (GameObject)Instantiate(boltSpellButtonPrefab);
		_scottBoltSpellObj.transform.parent = GameManager.instance.idleSlot1;
		_scottBoltSpellObj.transform.localPosition = Vector3.zero;
		_scottBoltSpellObj.GetComponent<BoltSpell>().myDirector = this;
		
		if (spawnShield) {
			_scottShieldSpellObj = (GameObject)Instantiate(shieldSpellButtonPrefab);
			_scottShieldSpellObj.transform.parent = GameManager.instance.idleSlot2;
			_scottShieldSpellObj.transform.localPosition = Vector3.zero;
			_scottShieldSpellObj.GetComponent<ThunderShieldSpell>().myDirector = this;
		}
		
		if (spawnCharge) {
			_scottChargeObj = (GameObject)Instantiate(chargeButtonPrefab);
			_scottChargeObj.transform.parent = GameManager.instance.idleSlot3;
			_scottChargeObj.transform.localPosition = Vector3.zero;
			_scottChargeObj.GetComponent<Charge>().myDirector = this;
		}
		
		_waitingToStartBattle = false;
	}
	
	/// <summary>
	/// Added to chatWindowCloseEvent before each tutorial chat. The waiting coroutine loops until
	/// it sets _chatDone.
	/// </summary>
	public void tempChatFinished () {
		_chatDone = true;
	}
	
	/// <summary>
	/// Charge intro, started by a bolt press in LearningCharge2. The Transition state holds the
	/// battle while two chats play and the button rises from local y -20 to 0.
	/// </summary>
	protected IEnumerator spawnChargeSequence () {
		GameManager.instance.currentState = GameManager.GameState.Transition;
		
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		GameManager.instance.activateChatWindow ("Levels/[lvl]/Chat/escort_battle_3_0");
		while (!_chatDone) {
			yield return 0;
		}
		
		_scottChargeObj = (GameObject)Instantiate(chargeButtonPrefab);
		_scottChargeObj.transform.parent = GameManager.instance.idleSlot3;
		_scottChargeObj.transform.localPosition = new Vector3(0, -20, 0);
		_scottChargeObj.GetComponent<Charge>().myDirector = this;
		
		GameManager.instance.spawnMagicEffect(_scottChargeObj.GetComponentInChildren<SpriteRenderer>(), 0.6f, GameManager.instance.playerColor);
		iTween.MoveTo(_scottChargeObj, iTween.Hash(
				"islocal", true,
				"y", 0,
				"time", 0.5f
			));
		
		yield return new WaitForSeconds(1);
		
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		GameManager.instance.activateChatWindow ("Levels/[lvl]/Chat/escort_battle_3_1");
		while (!_chatDone) {
			yield return 0;
		}
		
		// LearningCharge3 makes the next Charge press take the tutorial branch of chargeOverride.
		_currentBattleState = EscortBattleState.LearningCharge3;
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
	}
	
	/// <summary>
	/// Shield intro started by onEndOfAttack. It leaves the state at LearningShield2, so
	/// shieldSpellOverride takes the correct-pick branch and a bolt gets the incorrect chat.
	/// </summary>
	protected IEnumerator spawnShieldSequence () {
		GameManager.instance.currentState = GameManager.GameState.Transition;
		
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		GameManager.instance.activateChatWindow ("Levels/[lvl]/Chat/escort_battle_2_0");
		while (!_chatDone) {
			yield return 0;
		}
		
		_scottShieldSpellObj = (GameObject)Instantiate(shieldSpellButtonPrefab);
		_scottShieldSpellObj.transform.parent = GameManager.instance.idleSlot2;
		_scottShieldSpellObj.transform.localPosition = new Vector3(0, -20, 0);
		_scottShieldSpellObj.GetComponent<ThunderShieldSpell>().myDirector = this;
		
		GameManager.instance.spawnMagicEffect(_scottShieldSpellObj.GetComponentInChildren<SpriteRenderer>(), 0.6f, GameManager.instance.playerColor);
		iTween.MoveTo(_scottShieldSpellObj, iTween.Hash(
				"islocal", true,
				"y", 0,
				"time", 0.5f
			));
		
		yield return new WaitForSeconds(1);
		
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		GameManager.instance.activateChatWindow ("Levels/[lvl]/Chat/escort_battle_2_1");
		while (!_chatDone) {
			yield return 0;
		}
		
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
	}
	
	/// <summary>
	/// Plays after the first rock, paper or scissors pick. The state stays Init, so the following
	/// bolt press goes to the Init branch of boltSpellOverride.
	/// </summary>
	protected IEnumerator replaceUISequence () {
		GameManager.instance.currentState = GameManager.GameState.Transition;
		
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		GameManager.instance.activateChatWindow (_firstWeaponFilename);
		while (!_chatDone) {
			yield return 0;
		}
		
		yield return new WaitForSeconds(1);
		
		// Slot contents drop to y -20 with delays of 0, 0.3, 0.6 and 0.9 seconds. The last one
		// ends at 0.9 plus 0.5, that is 1.4 seconds, inside the 1.5 second wait below.
		foreach (Transform idleLocation in GameManager.instance.idleSlot1) {
			idleLocation.parent = null;
			iTween.MoveTo(idleLocation.gameObject, iTween.Hash(
					"y", -20,
					"time", 0.5f
				));
		}
		foreach (Transform idleLocation in GameManager.instance.idleSlot2) {
			idleLocation.parent = null;
			iTween.MoveTo(idleLocation.gameObject, iTween.Hash(
					"y", -20,
					"time", 0.5f,
					"delay", 0.3f
				));
		}
		foreach (Transform idleLocation in GameManager.instance.idleSlot3) {
			idleLocation.parent = null;
			iTween.MoveTo(idleLocation.gameObject, iTween.Hash(
					"y", -20,
					"time", 0.5f,
					"delay", 0.6f
				));
		}
		foreach (Transform idleLocation in GameManager.instance.idleSlot4) {
			idleLocation.parent = null;
			iTween.MoveTo(idleLocation.gameObject, iTween.Hash(
					"y", -20,
					"time", 0.5f,
					"delay", 0.9f
				));
		}
		
		iTween.MoveTo(GameManager.instance.spellCardPile.gameObject, iTween.Hash(
				"y", -20,
				"time", 0.5f,
				"delay", 0.9f
			));
		
		yield return new WaitForSeconds(1.5f);
		GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_1_1_half");
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		while (!_chatDone) {
			yield return 0;
		}
		
		// The new Bolt button starts 20 units above its slot and slides down to local y 0.
		_scottBoltSpellObj = (GameObject)Instantiate(boltSpellButtonPrefab);
		_scottBoltSpellObj.transform.parent = GameManager.instance.idleSlot1;
		_scottBoltSpellObj.transform.localPosition = new Vector3(0, 20, 0);
		_scottBoltSpellObj.GetComponent<BoltSpell>().myDirector = this;
		
		GameManager.instance.spawnMagicEffect(_scottBoltSpellObj.GetComponentInChildren<SpriteRenderer>(), 0.6f, GameManager.instance.playerColor);
		iTween.MoveTo(_scottBoltSpellObj, iTween.Hash(
				"islocal", true,
				"y", 0,
				"time", 0.5f
			));
		
		yield return new WaitForSeconds(0.5f);
		
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		GameManager.instance.activateChatWindow ("Levels/[lvl]/Chat/escort_battle_1_1");
		while (!_chatDone) {
			yield return 0;
		}
		
		
		yield return new WaitForSeconds(0.5f);
		
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		GameManager.instance.activateChatWindow ("Levels/[lvl]/Chat/escort_battle_1_2");
		while (!_chatDone) {
			yield return 0;
		}
		
		
		yield return new WaitForSeconds(0.5f);
		
		GameManager.instance.playerHealthText.transform.parent = GameManager.instance.playerStatsBack.transform;
		GameManager.instance.playerMpText.transform.parent = GameManager.instance.playerStatsBack.transform;
		GameManager.instance.playerMoneyText.transform.parent = GameManager.instance.playerStatsBack.transform;
		
		iTween.MoveTo(GameManager.instance.playerStatsBack, iTween.Hash(
				"x", 0,
				"y", -20.9f,
				"time", 0.9f
			));
		// Spins at 2160 degrees per second while the stats fall. It is removed after 1.2 seconds,
		// once the 0.9 second move is over.
		ConstantRotate tempRotate = GameManager.instance.playerStatsBack.AddComponent<ConstantRotate>();
		tempRotate.rotateSpeed = 2160;
		yield return new WaitForSeconds(1.2f);
		Destroy(tempRotate);
		
		// Scott's stats appear where the player's stats were (x -20.9) and slide to -12.9, ending
		// in the layout used by setupFullEscortBattle.
		_scottStatsBackObj = (GameObject)Instantiate(scottStatsPrefab);
		_scottStatsBackObj.layer = LayerMask.NameToLayer("Default");
		foreach (Transform child in _scottStatsBackObj.transform) {
			child.gameObject.layer = LayerMask.NameToLayer("Default");
		}
		_scottStatsBackObj.transform.position = new Vector3(-20.9f, 7.2f, 0);
		_scottStats = _scottStatsBackObj.GetComponent<ScottStats>();
		
		iTween.MoveTo(_scottStatsBackObj, iTween.Hash(
				"x", -12.9f,
				"time", 0.5f
			));
		
		yield return new WaitForSeconds(0.5f);
		
		_chatDone = false;
		GameManager.instance.chatWindowCloseEvent += tempChatFinished;
		GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_1_3");
		while (!_chatDone) {
			yield return 0;
		}
		
		GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
	}
	
	/// <summary>
	/// Each of the three handlers picks the opening chat and starts the same sequence on
	/// GameManager's MonoBehaviour.
	/// </summary>
	public void rockAttackChosen () {
		_firstWeaponFilename = "Levels/[lvl]/Chat/escort_battle_1_rock";
		GameManager.instance.StartCoroutine(replaceUISequence());
	}
	
	public void paperAttackChosen () {
		_firstWeaponFilename = "Levels/[lvl]/Chat/escort_battle_1_paper";
		GameManager.instance.StartCoroutine(replaceUISequence());
	}
	
	public void scissorsAttackChosen () {
		_firstWeaponFilename = "Levels/[lvl]/Chat/escort_battle_1_scissors";
		GameManager.instance.StartCoroutine(replaceUISequence());
	}
	
	
	// Switch to automated
	protected string _takeOverChat = "Levels/[lvl]/Chat/escort_battle_take_over_1";
	/// <summary>
	/// Only acts in AllOptions. It does not switch immediately; it waits until the next chat window
	/// closes, which is the complaint chat its caller has just opened.
	/// </summary>
	protected void checkSwitchToAutomated () {
		if (_currentBattleState != EscortBattleState.AllOptions) {
			return;
		}
		if (scottDistrust >= scottDistrustThreshold) {
			GameManager.instance.chatWindowCloseEvent += startSwitchToAutomated;
		}
	}
	protected void startSwitchToAutomated () {
		_currentBattleState = EscortBattleState.Automated;
		GameManager.instance.StartCoroutine(addFinishSwitchInOneFrame());
		GameManager.instance.activateChatWindow(_takeOverChat);
	}
	/// <summary>
	/// The handler is added one frame later, after startSwitchToAutomated, itself run from a chat
	/// close event, has returned. It then answers the take-over chat's close.
	/// </summary>
	protected IEnumerator addFinishSwitchInOneFrame () {
		yield return 0;
		GameManager.instance.chatWindowCloseEvent += finishSwitchToAutomated;
	}
	protected void finishSwitchToAutomated () {
		GameManager.instance.StartCoroutine(chooseAttackInABit(0.5f));
	}
	/// <summary>
	/// Priority order: Charge if MP is below 10, Shield if the shield is missing or weaker than the
	/// enemy's best power, Charge if MP is below 20, otherwise Bolt. With powers 3, 5 and 2, a
	/// shield charge of 6 and 15 MP, the shield is not needed, 15 is under 20, so Charge is cast.
	/// </summary>
	protected void doAutomatedAttack () {
		int highestEnemyPower = GameManager.instance.currentEnemy.rockPower;
		if (GameManager.instance.currentEnemy.paperPower > highestEnemyPower)
			highestEnemyPower = GameManager.instance.currentEnemy.paperPower;
		if (GameManager.instance.currentEnemy.scissorsPower > highestEnemyPower)
			highestEnemyPower = GameManager.instance.currentEnemy.scissorsPower;
		
		bool needsShield = thunderShield == null || highestEnemyPower > thunderShield.currentCharge;
		if (scottMp < SHIELD_COST) {
			castCharge();
		}
		else if (needsShield) {
			castShield();
		}
		else if (scottMp < BOLT_COST) {
			castCharge();
		}
		else {
			castBolt();
		}
	}
	
	
	/// <summary>
	/// Init: blocks input, casts the bolt once chat 1_4 closes, and moves to BoltOnly.
	/// LearningShield1: the bolt goes ahead, with damage set to the enemy's hp minus 1 so the enemy
	/// is left at 1 HP; for hp 5 the bolt does 4. LearningShield2 then makes onEndOfAttack start
	/// the shield intro.
	/// </summary>
	public bool boltSpellOverride () {
		if (_currentBattleState == EscortBattleState.Init) {
			GameManager.instance.currentState = GameManager.GameState.PerformingAttack;
			GameManager.instance.chatWindowCloseEvent += castBolt;
			GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_1_4");
			
			_currentBattleState = EscortBattleState.BoltOnly;
			return true;
		}
		else if (_currentBattleState == EscortBattleState.LearningShield1) {
			_currentBattleState = EscortBattleState.LearningShield2;
			_scottBoltSpellObj.GetComponent<BoltSpell>().nextBoltDamage = GameManager.instance.currentEnemy.hp - 1;
			
			return false;
		}
		else if (_currentBattleState == EscortBattleState.LearningShield2) {
			GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_2_incorrect");
			scottDistrust++;
			checkSwitchToAutomated();
			return true;
		}
		else if (_currentBattleState == EscortBattleState.BoltAndShield || _currentBattleState == EscortBattleState.LearningCharge || _currentBattleState == EscortBattleState.LearningCharge3 || _currentBattleState == EscortBattleState.AllOptions || _currentBattleState == EscortBattleState.FinishLearningCharge) {
			int highestEnemyPower = GameManager.instance.currentEnemy.rockPower;
			if (GameManager.instance.currentEnemy.paperPower > highestEnemyPower)
				highestEnemyPower = GameManager.instance.currentEnemy.paperPower;
			if (GameManager.instance.currentEnemy.scissorsPower > highestEnemyPower)
				highestEnemyPower = GameManager.instance.currentEnemy.scissorsPower;
			
			if (scottMp < SHIELD_COST) {
				GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_need_charge");
				scottDistrust++;
				checkSwitchToAutomated();
				return true;
			}
			else if (_thunderShield == null || highestEnemyPower > _thunderShield.currentCharge) {
				GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_need_shield");
				scottDistrust++;
				checkSwitchToAutomated();
				return true;
			}
			if (scottMp < BOLT_COST) {
				GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_need_charge");
				scottDistrust++;
				checkSwitchToAutomated();
				return true;
			}
			return false;
		}
		else if (_currentBattleState == EscortBattleState.LearningCharge2) {
			GameManager.instance.StartCoroutine(spawnChargeSequence());
			return true;
		}
		else if (_currentBattleState == EscortBattleState.SwitchToAutomated) {
			_takeOverChat = "Levels/[lvl]/Chat/escort_battle_take_over_2";
			startSwitchToAutomated();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Also used as a chat-close handler. BoltSpell's castBolt is invoked by name half a second
	/// later.
	/// </summary>
	public void castBolt () {
		_scottBoltSpellObj.GetComponent<BoltSpell>().Invoke("castBolt", 0.5f);
	}
	
	/// <summary>
	/// LearningShield2: the shield is cast after the correct-pick chat, and the tutorial moves to
	/// BoltAndShield. In the later states a shield pick is refused when MP is under 10 or the
	/// shield is not needed. It returns false only when the shield is needed and affordable.
	/// </summary>
	public bool shieldSpellOverride () {
		if (_currentBattleState == EscortBattleState.LearningShield2) {
			GameManager.instance.currentState = GameManager.GameState.PerformingAttack;
			GameManager.instance.chatWindowCloseEvent += castShield;
			GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_2_correct");
			
			_currentBattleState = EscortBattleState.BoltAndShield;
			return true;
		}
		else if (_currentBattleState == EscortBattleState.BoltAndShield || _currentBattleState == EscortBattleState.LearningCharge || _currentBattleState == EscortBattleState.LearningCharge2 || _currentBattleState == EscortBattleState.LearningCharge3 || _currentBattleState == EscortBattleState.AllOptions || _currentBattleState == EscortBattleState.FinishLearningCharge) {
			int highestEnemyPower = GameManager.instance.currentEnemy.rockPower;
			if (GameManager.instance.currentEnemy.paperPower > highestEnemyPower)
				highestEnemyPower = GameManager.instance.currentEnemy.paperPower;
			if (GameManager.instance.currentEnemy.scissorsPower > highestEnemyPower)
				highestEnemyPower = GameManager.instance.currentEnemy.scissorsPower;
			
			if (scottMp < SHIELD_COST) {
				GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_need_charge");
				scottDistrust++;
				checkSwitchToAutomated();
				return true;
			}
			bool needsShield = _thunderShield == null || highestEnemyPower > _thunderShield.currentCharge;
			// The "also needs charge" wording is skipped in LearningCharge2, so that state gets
			// the plain "don't need shield" chat.
			if (!needsShield && scottMp < BOLT_COST && _currentBattleState != EscortBattleState.LearningCharge2) {
				GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_dont_need_shield_need_charge");
				scottDistrust++;
				checkSwitchToAutomated();
				return true;
			}
			else if (!needsShield) {
				GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_dont_need_shield");
				scottDistrust++;
				checkSwitchToAutomated();
				return true;
			}
		}
		else if (_currentBattleState == EscortBattleState.SwitchToAutomated) {
			_takeOverChat = "Levels/[lvl]/Chat/escort_battle_take_over_2";
			startSwitchToAutomated();
			return true;
		}
		return false;
	}
	public void castShield () {
		_scottShieldSpellObj.GetComponent<ThunderShieldSpell>().Invoke("castShield", 0.5f);
	}

	
	/// <summary>
	/// LearningCharge3: the charge is cast after chat 3_2, and the state becomes
	/// FinishLearningCharge, which onBattleStart turns into AllOptions. In AllOptions, a charge is
	/// refused when an affordable shield is needed or when the shield is fine and a bolt is
	/// affordable. With the shield fine and 15 MP, neither applies, so it returns false.
	/// </summary>
	public bool chargeOverride () {
		if (_currentBattleState == EscortBattleState.LearningCharge3) {
			GameManager.instance.chatWindowCloseEvent += castCharge;
			GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_3_2");
			_currentBattleState = EscortBattleState.FinishLearningCharge;
			return true;
		}
		else if (_currentBattleState == EscortBattleState.AllOptions || _currentBattleState == EscortBattleState.FinishLearningCharge) {
			int highestEnemyPower = GameManager.instance.currentEnemy.rockPower;
			if (GameManager.instance.currentEnemy.paperPower > highestEnemyPower)
				highestEnemyPower = GameManager.instance.currentEnemy.paperPower;
			if (GameManager.instance.currentEnemy.scissorsPower > highestEnemyPower)
				highestEnemyPower = GameManager.instance.currentEnemy.scissorsPower;
			
			bool needsShield = _thunderShield == null || highestEnemyPower > _thunderShield.currentCharge;
			if (scottMp >= SHIELD_COST && needsShield) {
				GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_need_shield");
				scottDistrust++;
				checkSwitchToAutomated();
				return true;
			}
			else if (scottMp >= BOLT_COST && !needsShield) {
				GameManager.instance.activateChatWindow("Levels/[lvl]/Chat/escort_battle_dont_need_charge_need_bolt");
				scottDistrust++;
				checkSwitchToAutomated();
				return true;
			}
		}
		else if (_currentBattleState == EscortBattleState.SwitchToAutomated) {
			_takeOverChat = "Levels/[lvl]/Chat/escort_battle_take_over_2";
			startSwitchToAutomated();
			return true;
		}
		return false;
	}
	/// <summary>
	/// Charge's castCharge is invoked by name after 0.5 seconds, matching the other cast methods.
	/// </summary>
	public void castCharge () {
		_scottChargeObj.GetComponent<Charge>().Invoke("castCharge", 0.5f);
	}
	
	/// <summary>
	/// Dungeon Portion!
	/// </summary>
	protected IEnumerator returnPlayerStats () {
		if (dungeonStatsObj == null)
			yield break;
		
		_waitingForPlayerStatsReturn = true;
		
		float statsX = dungeonStatsObj.transform.position.x;
		iTween.MoveTo(dungeonStatsObj, iTween.Hash(
				"x", 0,
				"y", -20.9f,
				"time", 0.9f
			));
		ConstantRotate tempRotate = dungeonStatsObj.AddComponent<ConstantRotate>();
		tempRotate.rotateSpeed = 2160;
		yield return new WaitForSeconds(1.2f);
		Destroy(dungeonStatsObj);
		dungeonStatsObj = null;
		
		iTween.MoveTo(DungeonManager.instance.playerStatsObj, iTween.Hash(
				"x", statsX,
				"time", 0.5f
			));
		yield return new WaitForSeconds(0.7f);
		
		DungeonManager.instance.weaponStats.transform.parent = DungeonManager.instance.playerStatsObj.transform.parent;
		
		_waitingForPlayerStatsReturn = false;
	}
	
	/// <summary>
	/// Most escort events set a value and call startNextEvent at once. enterBattle,
	/// waitForEnemyDefeated and returnPlayerStats do not; currentEventDone finishes them when their
	/// flags clear. Unknown names go to the base director.
	/// </summary>
	protected override void startEvent (XmlElement eventToStart) {
		if (eventToStart.Name == "activateEnemyTooltip") {
			string id = eventToStart.GetAttribute("id");
			DungeonEnemy enemy = _sceneObjects[id].GetComponent<DungeonEnemy>();
			enemy.activateTooltip();
			startNextEvent();
		}
		/*
		 *  NEW ESCORT METHODS
		 */
		else if (eventToStart.Name == "resetScottStats") {
			// Max values are left as they are. The dungeon stats reference is dropped without
			// destroying the object.
			scottHp = 3;
			scottMp = 200;
			scottDistrust = 0;
			_currentBattleState = EscortBattleState.Init;
			dungeonStatsObj = null;
			startNextEvent();
		}
		else if (eventToStart.Name == "enterBattle") {
			// Cleared by either battle setup method, so the event ends once the battle UI exists.
			// Scott faces the enemy: an enemy at (5,2) and Scott at (3,2) give a target of (2,0).
			_waitingToStartBattle = true;
			string id = eventToStart.GetAttribute("id");
			DungeonEnemy enemy = _sceneObjects[id].GetComponent<DungeonEnemy>();
			ActiveDungeonTile scott = _sceneObjects["scott"].GetComponent<ActiveDungeonTile>();
			scott.spriteTarget = new Vector2(enemy.x-scott.x,enemy.y-scott.y);
			DungeonManager.instance.deactivateEnemyTooltip();
			DungeonManager.instance.enterBattle(enemy);
		}
		else if (eventToStart.Name == "startBoltOnly") {
			// Only this event and startSwitchToAutomated leave Automated in place; the other start
			// events overwrite it.
			if (_currentBattleState != EscortBattleState.Automated) { // Automated is death-sentence
				_currentBattleState = EscortBattleState.BoltOnly;
			}
			startNextEvent();
		}
		else if (eventToStart.Name == "startLearningShield") {
			_currentBattleState = EscortBattleState.LearningShield1;
			startNextEvent();
		}
		else if (eventToStart.Name == "startLearningCharge") {
			_currentBattleState = EscortBattleState.LearningCharge;
			startNextEvent();
		}
		else if (eventToStart.Name == "startBoltAndShield") {
			_currentBattleState = EscortBattleState.BoltAndShield;
			startNextEvent();
		}
		else if (eventToStart.Name == "startAutomated") {
			_currentBattleState = EscortBattleState.Automated;
			startNextEvent();
		}
		else if (eventToStart.Name == "startAllOptions") {
			_currentBattleState = EscortBattleState.AllOptions;
			startNextEvent();
		}
		else if (eventToStart.Name == "startSwitchToAutomated") {
			if (_currentBattleState != EscortBattleState.Automated) { // Automated is death-sentence
				_currentBattleState = EscortBattleState.SwitchToAutomated;
			}
			startNextEvent();
		}
		else if (eventToStart.Name == "setupInitialDeck") {
			for (int i=0; i<DungeonManager.instance.currentDeck.Count; i++) {
				string currentSpell = DungeonManager.instance.currentDeck[i];
				if (currentSpell.StartsWith("mana")) {
					string temp = DungeonManager.instance.currentDeck[0];
					DungeonManager.instance.currentDeck[0] = currentSpell;
					DungeonManager.instance.currentDeck[i] = temp;
					break;
				}
			}
			
			DungeonManager.instance.deck.updateDeck();
			startNextEvent();
		}
		else if (eventToStart.Name == "waitForEnemyDefeated") {
			// No startNextEvent here; onEnemyDefeated releases the event.
			_waitingForEnemyToDie = true;
		}
		else if (eventToStart.Name == "setScottMp") {
			// int.Parse throws if the value attribute is not a whole number.
			int value = int.Parse(eventToStart.GetAttribute("value"));
			scottMp = value;
			startNextEvent();
		}
		else if (eventToStart.Name == "setScottDistrust") {
			int value = int.Parse(eventToStart.GetAttribute("value"));
			scottDistrust = value;
			startNextEvent();
		}
		else if (eventToStart.Name == "finishEscort") {
			_currentBattleState = EscortBattleState.Done;
			startNextEvent();
		}
		else if (eventToStart.Name == "spawnDungeonStats") {
			// Only one dungeon panel is created. weaponStats is parented to the player's stats so
			// it moves off-screen with them to x -20, while Scott's panel takes their place.
			if (dungeonStatsObj == null) {
				dungeonStatsObj = (GameObject)Object.Instantiate(scottStatsPrefab, DungeonManager.instance.playerStatsObj.transform.position, Quaternion.identity);
				DungeonManager.instance.weaponStats.transform.parent = DungeonManager.instance.playerStatsObj.transform;
				DungeonManager.instance.playerStatsObj.transform.position = new Vector3(-20, DungeonManager.instance.playerStatsObj.transform.position.y, DungeonManager.instance.playerStatsObj.transform.position.z);
				dungeonStatsObj.transform.parent = DungeonManager.instance.playerStatsObj.transform.parent;
			}
			startNextEvent();
		}
		else if (eventToStart.Name == "returnPlayerStats") {
			// Runs on this director; currentEventDone waits for the coroutine's flag.
			StartCoroutine(returnPlayerStats());
		}
		else if (eventToStart.Name == "removeScott") {
			// Calls die on Scott's tile before the object is destroyed in the same step.
			GameObject scott = _sceneObjects["scott"];
			scott.GetComponent<ActiveDungeonTile>().die();
			Destroy(scott);
			startNextEvent();
		}
		else
			base.startEvent(eventToStart);
	}
	
	protected override bool currentEventDone () {
		// With no current event it reports not done. Escort events that wait for something report
		// done only once their flag is cleared.
		if (_currentEvent == null){
			return false;
		}
		if (_currentEvent.Name == "enterBattle") {
			return !_waitingToStartBattle;
		}
		else if (_currentEvent.Name == "waitForEnemyDefeated") {
			return !_waitingForEnemyToDie;
		}
		else if (_currentEvent.Name == "returnPlayerStats") {
			return !_waitingForPlayerStatsReturn;
		}
		else
			return base.currentEventDone();
	}
}

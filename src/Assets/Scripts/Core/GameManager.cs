/*
 * Runs one rock-paper-scissors card battle. Start copies the player's stats from DungeonManager,
 * spawns the enemy and the spell cards, and _currentState decides which input, tooltips and menus
 * are allowed each frame. A duel starts when a rock, paper or scissors handler calls attackChosen,
 * which moves the player tile forward and schedules the enemy's chooseAttack. Once
 * beginResolveAttacks is called, resolveAttacks picks a winner and starts iTween moves. Their
 * oncomplete callbacks apply damage and finish in actuallyFinishResolvingAttack, which either
 * returns to PlayerTurn or ends the battle. Leaving the scene goes through TransitionEffect
 * callbacks that clear the static instance before loading another scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake. Every scene-leaving method below sets it back to null before loading another
	/// scene, so instance only points at the battle that is currently loaded.
	/// </summary>
	protected static GameManager _instance;

	public static GameManager instance {
		get { return _instance; }
	}

	// AudioClips
	public AudioClip attackChosenSound;
	public AudioClip rockHitSound;
	public AudioClip paperHitSound;
	public AudioClip scissorsHitSound;
	public AudioClip drawCardSound;
	public AudioClip shuffleCardsSound;
	public AudioClip normalClickSound;
	public AudioClip cardClickSound;
	public AudioClip spellWarmupSound;
	public AudioClip burnSound;

	public AudioClip victorySound;
	public AudioClip victoryMusic;

	/// <summary>
	/// Each play*Sound helper hands its clip to GlobalAudio as a one-shot, so sounds can overlap
	/// and none of them is tracked afterwards.
	/// </summary>
	public void playNormalClickSound() {
		GlobalAudio.instance.playOneShot(normalClickSound);
	}
	public void playCardClickSound() {
		GlobalAudio.instance.playOneShot(cardClickSound);
	}
	public void playAttackChosenSound() {
		GlobalAudio.instance.playOneShot(attackChosenSound);
	}
	public void playRockHitSound() {
		GlobalAudio.instance.playOneShot(rockHitSound);
	}
	public void playPaperHitSound() {
		GlobalAudio.instance.playOneShot(paperHitSound);
	}
	public void playScissorsHitSound() {
		GlobalAudio.instance.playOneShot(scissorsHitSound);
	}
	public void playDrawCardSound() {
		GlobalAudio.instance.playOneShot(drawCardSound);
	}
	public void playShuffleSound() {
		GlobalAudio.instance.playOneShot(shuffleCardsSound);
	}

	public void playSpellWarmupSound() {
		GlobalAudio.instance.playOneShot(spellWarmupSound);
	}
	public void playBurnSound() {
		GlobalAudio.instance.playOneShot(burnSound);
	}


	// Prefabs
	public GameObject basicEnemyPrefab;
	/// <summary>
	/// spawnCard uses this prefab for every card ID that CardsDatabase does not report as special,
	/// and only sets its cardID.
	/// </summary>
	public GameObject fortuneCardPrefab;
	/// <summary>
	/// spawnTokenCard swaps this controller into the spawned card's Animator, so tokens animate
	/// differently from normal cards.
	/// </summary>
	public RuntimeAnimatorController tokenCardAnimator;

	/// <summary>
	/// The spawnNeutral/Blue/RedFlyText overloads choose one of these three prefabs; the rest of
	/// the setup is the same for all three.
	/// </summary>
	public GameObject neutralFlyTextPrefab;
	public GameObject blueFlyTextPrefab;
	public GameObject redFlyTextPrefab;

	/// <summary>
	/// spawnMagicEffect and spawnPersistentMagicEffect instantiate this prefab, and it must carry a
	/// MagicTrail component.
	/// </summary>
	public GameObject magicEffectPrefab;

	// Card Stuff
	public CardSlot[] cardSlots;
	public Deck deck;
	public DiscardPile discardPile;
	public AuxDeck auxDeck;

	/// <summary>
	/// Scans the slots in array order and returns false at the first slot that holds a card; with
	/// an empty slot array it returns true.
	/// </summary>
	public bool slotsAreEmpty() {
		foreach(CardSlot c in cardSlots) {
			if(c.hasCard) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Counts occupied slots without stopping early, so the result ranges from 0 to
	/// cardSlots.Length.
	/// </summary>
	public int numCardsInSlots() {
		int count = 0;
		foreach(CardSlot c in cardSlots) {
			if(c.hasCard) {
				count ++;
			}
		}
		return count;
	}

	// Miscellaneous popup menus
	public ChatWindow chatWindow;
	public DeckDisplayWindow deckDisplayWindow;
	public BattleMoveToFrontCardWindow moveToFrontWindow;
	public EnemyInfoWindow enemyInfoWindow;
	public GameObject enemyInfoButton;
	public PauseMenu pauseMenu;
	public GameObject pauseMenuButton;

	// Other gui things
	public HoleOverlay holeOverlay;
	/// <summary>
	/// Parent of playerTile. playerAttackRetreat puts the tile back under it, and the Losing state
	/// shakes and drops this whole transform.
	/// </summary>
	public Transform playerObjs;

	// Player stats gui
	public tk2dTextMesh playerHealthText;
	public tk2dTextMesh playerMpText;
	public tk2dTextMesh playerMoneyText;
	public GameObject playerStatsBack;
	public StatusEffectsBar playerStatusEffects;

	public ScrollText flavorText;
	public GameObject tooltip;
	public tk2dTextMesh tooltipText;
	public ExpandableTooltip expandableTooltip;

	public FlipText playerDamageText;
	public FlipText enemyDamageText;
	public FlipText karmaText;

	public GameObject doneButton;
	public tk2dTextMesh doneButtonText;

	/// <summary>
	/// Update colors each power label with these: enemyColor marks the strictly highest power,
	/// playerColor the strictly lowest, neutralColor any tie. The mode switch and flash effects
	/// reuse the same colors.
	/// </summary>
	public Color playerColor;
	public Color enemyColor;
	public Color neutralColor;

	// Enemy gui
	public tk2dTextMesh enemyDistributionText;
	public tk2dTextMesh enemyHealthText;
	public StatusEffectsBar enemyStatusEffectsBar;
	public GameObject enemyRockObjs;
	public GameObject enemyPaperObjs;
	public GameObject enemyScissorsObjs;
	public SpriteRenderer enemyRockIcon;
	public SpriteRenderer enemyPaperIcon;
	public SpriteRenderer enemyScissorsIcon;
	public tk2dTextMesh enemyRockPowerText;
	public tk2dTextMesh enemyPaperPowerText;
	public tk2dTextMesh enemyScissorsPowerText;
	public tk2dTextMesh enemyRockDistText;
	public tk2dTextMesh enemyPaperDistText;
	public tk2dTextMesh enemyScissorsDistText;
	public Card enemyActionCard;

	// Reward gui
	public tk2dTextMesh rewardMoneyText;
	public SelranexButton firstRewardSlot;
	public SelranexButton secondRewardSlot;
	public SelranexButton thirdRewardSlot;

	// Player gui
	public SpriteRenderer playerTile;
	public Sprite playerDefeatedSprite;
	public GameObject playerRockObjs;
	public GameObject playerPaperObjs;
	public GameObject playerScissorsObjs;
	public SpriteRenderer playerRockIcon;
	public SpriteRenderer playerPaperIcon;
	public SpriteRenderer playerScissorsIcon;
	public tk2dTextMesh playerRockPowerText;
	public tk2dTextMesh playerPaperPowerText;
	public tk2dTextMesh playerScissorsPowerText;

	/// <summary>
	/// attackChosen reparents playerTile under this slot and tweens it to local (0,0), which is the
	/// lunge start point for a duel.
	/// </summary>
	public Transform playerDuelSlot;
	public Transform enemyDuelSlot;

	// Mode switch gui
	public tk2dTextMesh modeSwitchText;
	public SpriteRenderer modeSwitchSprite;
	/// <summary>
	/// switchToSpellMode shows actionModeSprite and switchToActionMode shows spellModeSprite, so
	/// the button always offers the mode that is not active.
	/// </summary>
	public Sprite actionModeSprite;
	public Sprite spellModeSprite;


	// OTHER ////////////////////////////////////////////////////////
	public enum ActionMode {
		Action,
		Spell
	}

	/// <summary>
	/// Only switchToSpellMode and switchToActionMode change this, and both refuse while a single
	/// face-up spell is in use.
	/// </summary>
	protected ActionMode _currentActionMode = ActionMode.Action;
	public delegate void BasicEvent();
	/// <summary>
	/// One-shot callback: chatWindowClosed calls it once and clears it. While it is set, that
	/// callback replaces the automatic return to the state saved before the chat.
	/// </summary>
	protected BasicEvent _chatWindowCloseEvent = null;
	/// <summary>
	/// One-shot callback: it runs and is cleared only at the end of an ordinary duel that did not
	/// finish the battle and in which the player's cards went back to the discard pile.
	/// </summary>
	protected BasicEvent _postDuelEvent = null;

	public ActionMode currentActionMode {
		get { return _currentActionMode; }
	}

	public BasicEvent chatWindowCloseEvent {
		get { return _chatWindowCloseEvent; }
		set { _chatWindowCloseEvent = value; }
	}

	public BasicEvent postDuelEvent {
		get { return _postDuelEvent; }
		set { _postDuelEvent = value; }
	}

	/// <summary>
	/// receiveDamage and receiveDamageOutsideDuel read these flags, and Update mirrors them to the
	/// status effect icons every frame. Neither damage method clears them.
	/// </summary>
	protected bool _playerBlocking = false;
	protected bool _playerEnduring = false;
	protected bool _isFinalBattle = false;
	protected bool _isEscortBattle = false;

	/// <summary>
	/// While true, the playerMp getter reports 100 and any write below 100 triggers
	/// performManaOverdose instead of changing stored MP.
	/// </summary>
	protected bool _manaOverdose = false;

	public bool manaOverdose {
		get { return _manaOverdose; }
		set { _manaOverdose = value; }
	}

	public bool playerBlocking {
		get { return _playerBlocking; }
		set { _playerBlocking = value; }
	}

	public bool playerEnduring {
		get { return _playerEnduring; }
		set { _playerEnduring = value; }
	}

	/// <summary>
	/// Has no reverse in this class. In a final battle receiveDamage ignores all duel damage, and
	/// attackChosen doubles Time.timeScale.
	/// </summary>
	public void startFinalBattle() {
		_isFinalBattle = true;
	}

	public bool isFinalBattle {
		get { return _isFinalBattle; }
	}

	public bool isEscortBattle {
		get { return _isEscortBattle; }
		set { _isEscortBattle = value; }
	}

	/// <SUMMARY>
	///   Possible states the game can be in
	/// </SUMMARY>
	public enum GameState {
		/// <summary>
		/// Only PlayerTurn accepts attack choices, Escape, the pause menu and the enemy info
		/// window; Text, Transition and the others block them.
		/// </summary>
		Paused,
		PlayerTurn,
		PerformingAttack,
		JustLost,
		Losing,		// Player is "rumbling" as they die
		Lost,		// finished rumbling
		Won,
		Transition,
		Text,
		StageDirection,	// Choosing to focus on the scrolling text in STAGE style battle
		TimerPause		// game is paused on an internal timer
	};

	/// <summary>
	/// None marks a side that chose no attack: resolveAttacks treats an enemy with None as stunned
	/// and a player with None as having skipped.
	/// </summary>
	public enum AttackType { Rock, Paper, Scissors, Special, Magic, None };
	/// <summary>
	/// Stored in _lastDuelResult and handed to the enemy's performPostDuelMove after an ordinary
	/// duel.
	/// </summary>
	public enum DuelResult { PlayerWon, Draw, EnemyWon };

	///////////////////////////
	///  State Functions    ///
	///////////////////////////
	protected GameState _currentState = GameState.PlayerTurn;

	/// <summary>
	/// Public setter: other objects can change the state directly, with no checks.
	/// </summary>
	public GameState currentState {
		get { return _currentState; }
		set { _currentState = value; }
	}

	public bool isPaused {
		get { return _currentState == GameState.Paused; }
	}

	public bool isPlayerTurn {
		get { return _currentState == GameState.PlayerTurn; }
	}

	/// <summary>
	/// True only on the player's turn and only when DungeonManager has not turned off menu opening.
	/// </summary>
	public bool menuCanOpen {
		get { return isPlayerTurn && !DungeonManager.instance.ignoreMenuOpen; }
	}

	///////////////////////////
	///  Tooltip Functions  ///
	///////////////////////////
	protected bool _allowTooltips = true;

	public bool allowTooltips {
		get { return _allowTooltips; }
		set { _allowTooltips = value; }
	}

	/// <summary>
	/// Tooltips need both the allow flag and the PlayerTurn state; Update hides the tooltip object
	/// at the start of every frame.
	/// </summary>
	public bool canShowTooltip {
		get { return _allowTooltips && _currentState == GameState.PlayerTurn; }
	}

	/// <summary>
	/// Spell tooltips also show in Action mode when the single face-up spell layout is in use.
	/// </summary>
	public bool canShowSpellTooltip {
		get { return canShowTooltip && ( _usingOneSpell || currentActionMode == ActionMode.Spell); }
	}

	public bool canShowRewardTooltip {
		get { return _currentState == GameState.Won; }
	}

	/////////////
	///  HP   ///
	/////////////
	protected int _numActionsLeft = 4;
	/// <summary>
	/// Start overwrites this and maxPlayerHp with DungeonManager's values, so these defaults only
	/// apply if Start has not run.
	/// </summary>
	protected int _playerHp = 10;
	public int maxPlayerHp = 10;

	/// <summary>
	/// The setter clamps only above maxPlayerHp. Lower and negative values are stored as given, and
	/// setting this never checks for defeat; only the two damage methods switch to JustLost.
	/// </summary>
	public int playerHp {
		get { return _playerHp; }
		set {
			_playerHp = value;
			if(_playerHp > maxPlayerHp) {
				_playerHp = maxPlayerHp;
			}
		}
	}

	/// <summary>
	/// Checks run in a fixed order: a final battle ignores the hit, an escort battle sends it to
	/// the escort target, blocking cancels it, endure keeps the player at 1 HP, and HP at or below
	/// 0 starts the loss.
	/// </summary>
	public void receiveDamage(int damage) {
		if(_isFinalBattle) {
			return;
		}

		if(_isEscortBattle) {
			// the thunder shield soaks up damage first
			if(EscortStageDirector.instance != null && EscortStageDirector.instance.thunderShield != null) {
				// The shield's charge is lowered by the full damage, and only the excess reaches
				// the escort HP. For example, charge 3 and damage 5 passes 2 on; charge 5 and
				// damage 3 gives -2, which is clamped to 0.
				int shieldCharge = EscortStageDirector.instance.thunderShield.currentCharge;
				EscortStageDirector.instance.thunderShield.currentCharge -= damage;
				damage -= shieldCharge;
				if(damage < 0) {
					damage = 0;
				}
			}
			// Escort damage never touches _playerHp or damageReceived, and never starts the
			// player's loss from this method.
			EscortStageDirector.scottHp -= damage;

			if(damage > 0) {
				playerDamageText.setText(String.Format("-{0}", damage));
			}
			else {
				// Non-positive damage is shown as the bare number, such as "0", with no minus sign
				// added.
				playerDamageText.setText(damage.ToString());
			}
			playerDamageText.doFlipInAndOut(false);
			return;
		}

		// The "Blocked!" text is set before damage is zeroed, so the flip text shows the block and
		// not a number.
		if(_playerBlocking) {
			playerDamageText.setText("Blocked!");
			playerStatusEffects.blockingEffect.shake();
			damage = 0;
		}
		else if(damage > 0) {
			playerDamageText.setText(String.Format("-{0}", damage));
		}
		else {
			playerDamageText.setText(damage.ToString());
		}
		playerDamageText.doFlipInAndOut(false);

		// Counted after the block check, so blocked hits add 0 to the damage statistic.
		_damageReceived += damage;
		_playerHp -= damage;

		// Endure stops any hit that would take HP to 0 or below at 1 HP, and it does not use up
		// the endure flag.
		if(_playerEnduring && _playerHp <= 0) {
			_playerHp = 1;
			playerStatusEffects.endureEffect.shake();
		}

		// JustLost only marks the loss. The loss animation starts when
		// actuallyFinishResolvingAttack later sees JustLost at the end of the duel's callback
		// chain.
		if(_playerHp <= 0) {
			_currentState = GameState.JustLost;
			GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Same block, endure and statistic rules as receiveDamage, but with no final-battle or escort
	/// handling. It plays its own flash and hit sound because no duel animation is running.
	/// </summary>
	public void receiveDamageOutsideDuel(int damageToPlayer) {
		if(_playerBlocking) {
			playerDamageText.setText("Blocked!");
			playerStatusEffects.blockingEffect.shake();
			damageToPlayer = 0;
		}
		else if(damageToPlayer > 0) {
			playerDamageText.setText(String.Format("-{0}", damageToPlayer));
		}
		else {
			playerDamageText.setText(damageToPlayer.ToString());
		}
		playerDamageText.doFlipInAndOut(false);

		flash(0.2f, enemyColor);
		playScissorsHitSound();

		_playerHp -= damageToPlayer;
		_damageReceived += damageToPlayer;

		if(_playerEnduring && _playerHp <= 0) {
			_playerHp = 1;
			playerStatusEffects.endureEffect.shake();
		}

		// With no duel callback chain to finish the loss, the loss sequence is scheduled directly;
		// finishStartingLose must keep this exact name for Invoke.
		if(_playerHp <= 0) {
			_currentState = GameState.JustLost;
			Invoke("finishStartingLose", 0.75f);
		}
	}

	/// <summary>
	/// Does the JustLost work of actuallyFinishResolvingAttack and also discards the slot cards
	/// itself, each delayed by 0.1 s times its slot index (0, 0.1, 0.2 ...).
	/// </summary>
	public void finishStartingLose() {
		for(int i = 0; i < cardSlots.Length; i ++) {
			if(cardSlots[i].hasCard) {
				discardPile.addCard(cardSlots[i].ourCard.GetComponent<Card>(), i * 0.1f);
			}
		}

		GetComponent<AudioSource>().Play();

		flavorText.setText("You are defeated!");
		// Saves the starting point so Update can apply a fresh random rumble around it each frame
		// instead of adding offsets up.
		_dieStartX = playerObjs.position.x;
		_dieFallY = playerObjs.position.y;
		_currentState = GameState.Losing;

		doneButtonText.text = "Dang!";
		// The button is placed off-screen at x = -23 and slides to -5.1 after 0.75 s; the win path
		// uses +23 to 10 instead.
		GlobalFuncs.setGlobalX(doneButton.transform, -23f);
		iTween.MoveTo(doneButton, iTween.Hash("x", -5.1f, "time", 0.25f, "delay", 0.75f));

		Invoke("fadeBattleMusic", 0.75f);
	}

	/////////////
	///  MP   ///
	/////////////
	protected int _playerMp;
	public int maxPlayerMp = 25;

	/// <summary>
	/// Reused on every overdose: it is cleared first and then filled with the stats that are still
	/// allowed to drop.
	/// </summary>
	private List<string> _maybeStatsToDecay = new List<string>(4);

	/// <SUMMARY>
	///   With unlimited mana, every spell permanently costs one point of a random stat
	/// </SUMMARY>
	protected void performManaOverdose() {
		// A stat is a candidate only while it is above its floor: max HP above 8, each start power
		// above 1. For example, max HP 8 with rock 1, paper 3 and scissors 1 leaves only paper;
		// with no candidates nothing changes.
		_maybeStatsToDecay.Clear();
		if(maxPlayerHp > 8) {
			_maybeStatsToDecay.Add("hp");
		}
		if(startPlayerRockPower > 1) {
			_maybeStatsToDecay.Add("rock");
		}
		if(startPlayerPaperPower > 1) {
			_maybeStatsToDecay.Add("paper");
		}
		if(startPlayerScissorsPower > 1) {
			_maybeStatsToDecay.Add("scissors");
		}

		if(_maybeStatsToDecay.Count == 0) {
			return;
		}

		// One candidate is picked through GlobalFuncs.getRandom, and each branch then lowers that
		// stat by exactly 1.
		string statToDecay = GlobalFuncs.getRandom<string>(_maybeStatsToDecay);
		if(statToDecay == "hp") {
			maxPlayerHp --;
			// The current value is lowered as well when it would exceed the new cap, such as HP
			// 10/10 becoming 9/9.
			if(_playerHp > maxPlayerHp) {
				_playerHp = maxPlayerHp;
			}
			playerDamageText.setText("-1MAX");
			playerDamageText.doFlipInAndOut(false);
		}
		else if(statToDecay == "rock") {
			startPlayerRockPower --;
			if(_playerRockPower > startPlayerRockPower) {
				_playerRockPower = startPlayerRockPower;
			}
			// The fly text is delayed 0.25 s by method name, so the *OverdoseFlyText methods must
			// keep these names.
			Invoke("rockOverdoseFlyText", 0.25f);
		}
		else if(statToDecay == "paper") {
			startPlayerPaperPower --;
			if(_playerPaperPower > startPlayerPaperPower) {
				_playerPaperPower = startPlayerPaperPower;
			}
			Invoke("paperOverdoseFlyText", 0.25f);
		}
		else if(statToDecay == "scissors") {
			startPlayerScissorsPower --;
			if(_playerScissorsPower > startPlayerScissorsPower) {
				_playerScissorsPower = startPlayerScissorsPower;
			}
			Invoke("scissorsOverdoseFlyText", 0.25f);
		}
	}

	public void hpOverdoseFlyText() {
		spawnRedFlyText(playerMpText.transform.position + new Vector3(2f, -0.3f), "-1", playerHealthText.gameObject, new Vector2(2f, -0.3f));
	}

	/// <summary>
	/// Each overdose fly text starts 2 units right of and 0.3 units below the MP text and flies to
	/// the power label it affects.
	/// </summary>
	public void rockOverdoseFlyText() {
		spawnRedFlyText(playerMpText.transform.position + new Vector3(2f, -0.3f), "-1}", playerRockPowerText.gameObject);
	}

	public void paperOverdoseFlyText() {
		spawnRedFlyText(playerMpText.transform.position + new Vector3(2f, -0.3f), "-1}", playerPaperPowerText.gameObject);
	}

	public void scissorsOverdoseFlyText() {
		spawnRedFlyText(playerMpText.transform.position + new Vector3(2f, -0.3f), "-1}", playerScissorsPowerText.gameObject);
	}

	public int playerMp {
		get {
			// During overdose the getter ignores _playerMp and always reports 100.
			if(!_manaOverdose) {
				return _playerMp;
			}
			return 100;
		}
		set {
			// Stores the value capped at maxPlayerMp and records the real change. From 20 with max
			// 25, writing 30 stores 25 and adds 5 to mpGained; dropping from 25 to 18 adds 7 to
			// mpSpent. No lower bound is applied.
			if(!_manaOverdose) {
				int oldMp = _playerMp;
				_playerMp = value;
				if(_playerMp > maxPlayerMp) {
					_playerMp = maxPlayerMp;
				}

				int dif = _playerMp - oldMp;
				if(dif > 0) {
					mpGained += dif;
				}
				else if(dif < 0) {
					mpSpent -= dif;
				}
			}
			else if(100 - value > 0) {
				performManaOverdose();
			}
		}
	}

	////////////////
	///  Money   ///
	////////////////
	protected int _playerMoney;
	/// <summary>
	/// Reward rates read by doRewardTextChunks: each card drawn lowers the enemy's base reward, and
	/// each karma point raises it.
	/// </summary>
	public int moneyPerCardDrawn = 5;
	public int moneyPerKarma = 10;

	/// <summary>
	/// Capped at GlobalManager.MAX_MONEY, with only the amount actually changed recorded as gained
	/// or spent. No lower bound is applied.
	/// </summary>
	public int playerMoney {
		get { return _playerMoney; }
		set {
			int oldMoney = _playerMoney;
			_playerMoney = value;
			if(_playerMoney > GlobalManager.MAX_MONEY) {
				_playerMoney = GlobalManager.MAX_MONEY;
			}

			int dif = _playerMoney - oldMoney;
			if(dif > 0) {
				moneyGained += dif;
			}
			else if(dif < 0) {
				moneySpent -= dif;
			}
		}
	}

	////////////////////
	///  Attack Power ///
	////////////////////
	protected int _startPlayerRockPower = 1;
	/// <summary>
	/// The start* values are the battle's base powers. resetPlayerStats copies them into the
	/// current powers after each duel, so changes to current powers last one duel.
	/// </summary>
	protected int _playerRockPower = 1;
	protected int _startPlayerPaperPower = 1;
	protected int _playerPaperPower = 1;
	protected int _startPlayerScissorsPower = 1;
	protected int _playerScissorsPower = 1;

	public int startPlayerRockPower {
		get { return _startPlayerRockPower; }
		set { _startPlayerRockPower = value; }
	}

	public int playerRockPower {
		get { return _playerRockPower; }
		// The public setters keep each current power within 0 to 99; code that writes the fields
		// directly skips this clamp.
		set { _playerRockPower = value; if(_playerRockPower < 0) _playerRockPower = 0; if(_playerRockPower > 99) _playerRockPower = 99; }
	}

	public int startPlayerPaperPower {
		get { return _startPlayerPaperPower; }
		set { _startPlayerPaperPower = value; }
	}

	public int playerPaperPower {
		get { return _playerPaperPower; }
		set { _playerPaperPower = value; if(_playerPaperPower < 0) _playerPaperPower = 0; if(_playerPaperPower > 99) _playerPaperPower = 99; }
	}

	public int startPlayerScissorsPower {
		get { return _startPlayerScissorsPower; }
		set { _startPlayerScissorsPower = value; }
	}

	public int playerScissorsPower {
		get { return _playerScissorsPower; }
		set { _playerScissorsPower = value; if(_playerScissorsPower < 0) _playerScissorsPower = 0; if(_playerScissorsPower > 99) _playerScissorsPower = 99; }
	}

	// Battle Stats
	protected int _duelsWon;
	protected int _duelsLost;
	protected int _duelsDrawn;
	protected int _damageReceived;
	protected int _damageDealt;
	protected int _spellsCast;
	protected int _mpSpent;
	protected int _mpGained;
	protected int _moneySpent;
	protected int _moneyGained;

	/// <summary>
	/// Only increases are added to GlobalManager's lifetime count, while decreases just change the
	/// local value.
	/// </summary>
	public int duelsWon {
		get { return _duelsWon; }
		set {
			if(value > _duelsWon) {
				int dif = value - _duelsWon;
				GlobalManager.instance.numDuelsWon += dif;
			}
			_duelsWon = value;
		}
	}
	public int duelsLost {
		get { return _duelsLost; }
		set {
			if(value > _duelsLost) {
				int dif = value - _duelsLost;
				GlobalManager.instance.numDuelsLost += dif;
			}
			_duelsLost = value;
		}
	}

	/// <summary>
	/// Read-only: resolveAttacks increments the field directly, so draws are not forwarded to any
	/// global total.
	/// </summary>
	public int duelsDrawn {
		get { return _duelsDrawn; }
	}

	public int damageReceived {
		get { return _damageReceived; }
		set { _damageReceived = value; }
	}

	public int damageDealt {
		get { return _damageDealt; }
		set {_damageDealt = value; }
	}

	public int spellsCast {
		get { return _spellsCast; }
	}

	/// <summary>
	/// Any difference, including a negative one, is passed on to DungeonManager's running total
	/// before the local value is stored; mpGained, moneySpent and moneyGained follow the same
	/// pattern.
	/// </summary>
	public int mpSpent {
		get { return _mpSpent; }
		set {
			int dif = value - _mpSpent;
			DungeonManager.instance.totalMpSpent += dif;
			_mpSpent = value;
		}
	}

	public int mpGained {
		get { return _mpGained; }
		set {
			int dif = value - _mpGained;
			DungeonManager.instance.totalMpGained += dif;
			_mpGained = value;
		}
	}

	public int moneySpent {
		get { return _moneySpent; }
		set {
			int dif = value - _moneySpent;
			DungeonManager.instance.totalMoneySpent += dif;
			_moneySpent = value;
		}
	}

	public int moneyGained {
		get { return _moneyGained; }
		set {
			int dif = value - _moneyGained;
			DungeonManager.instance.totalMoneyGained += dif;
			_moneyGained = value;
		}
	}

	public int numRockUsed {
		get { return _numRockUsed; }
	}
	public int numPaperUsed {
		get { return _numPaperUsed; }
	}
	public int numScissorsUsed {
		get { return _numScissorsUsed; }
	}

	public int cardsDrawn {
		get { return _cardsDrawn; }
		set { _cardsDrawn = value; }
	}

	/// <summary>
	/// Only increases are added to GlobalManager.karmaGained; the local value drives the reward
	/// bonus.
	/// </summary>
	public int karma {
		get { return _karma; }
		set {
			if(value > _karma) {
				int dif = value - _karma;
				GlobalManager.instance.karmaGained += dif;
			}

			_karma = value;
		}
	}

	/////////////////////////
	/* Unity Functions */
	/////////////////////////
	protected Vector3 enemyHealthTextStartPos;
	protected Vector3 enemyRockObjsStartPos;
	protected Vector3 enemyPaperObjsStartPos;
	protected Vector3 enemyScissorsObjsStartPos;

	/// <summary>
	/// Awake runs before any Start, so objects can read GameManager.instance in their own Start;
	/// GlobalManager is initialised before the instance is published.
	/// </summary>
	void Awake() {
		GlobalManager.maybeInit();
		_instance = this;
	}

	public virtual void Start() {
		// With menus disabled, the pause button is hidden and the flavor text moves 2 units left
		// into the freed space.
		if(DungeonManager.instance.ignoreMenuOpen) {
			pauseMenuButton.SetActive(false);
			flavorText.transform.position -= Vector3.right * 2f;
		}

		// Grab player stats from the dungeon
		_playerHp = DungeonManager.instance.playerHp;
		maxPlayerHp = DungeonManager.instance.maxPlayerHp;
		_playerMp = DungeonManager.instance.playerMp;
		maxPlayerMp = DungeonManager.instance.maxPlayerMp;
		_playerMoney = DungeonManager.instance.playerMoney;
		_startPlayerRockPower = DungeonManager.instance.playerRockPower;
		_startPlayerPaperPower = DungeonManager.instance.playerPaperPower;
		_startPlayerScissorsPower = DungeonManager.instance.playerScissorsPower;
		// Starts the current powers equal to the loaded base powers.
		resetPlayerStats();

		enemyHealthTextStartPos = enemyHealthText.transform.position;
		enemyRockObjsStartPos = enemyRockObjs.transform.position;
		enemyPaperObjsStartPos = enemyPaperObjs.transform.position;
		enemyScissorsObjsStartPos = enemyScissorsObjs.transform.position;

		// Battle music
		if(!GlobalAudio.instance.isBattleMusicPlaying()) {
			if(DungeonManager.instance.enemyWereFighting.battleMusic != null) {
				GlobalAudio.instance.startBattleMusic(DungeonManager.instance.enemyWereFighting.battleMusic);
			}
			else if(DungeonManager.instance.currentGenerator.battleMusic != null) {
				GlobalAudio.instance.startBattleMusic(DungeonManager.instance.currentGenerator.battleMusic);
			}
			else if(DungeonManager.instance.currentLevelDescriptor.battleMusic != null) {
				GlobalAudio.instance.startBattleMusic(DungeonManager.instance.currentLevelDescriptor.battleMusic);
			}
		}

		// Spawn the enemy
		GameObject newEnemy = spawnEnemy(DungeonManager.instance.enemyWereFighting.battleEnemyID);
		newEnemy.transform.position = new Vector3(12f, 0, 0);
		_currentEnemy = newEnemy.GetComponent<Enemy>();
		_currentEnemy.healthText = enemyHealthText;

		// While the info window is up the state is Text, so attack buttons and Escape stay
		// inactive until something returns the state to PlayerTurn.
		if(!DungeonManager.instance.noInfoWindow && _currentEnemy.description != String.Empty) {
			_currentState = GameState.Text;
			enemyInfoWindow.activateWindow(_currentEnemy, false);
			enemyInfoButton.SetActive(true);
		}

		// Spell cards
		spellCardToSpawn1 = DungeonManager.instance.spellID1;
		spellCardToSpawn2 = DungeonManager.instance.spellID2;
		spellCardToSpawn3 = DungeonManager.instance.spellID3;

		// Null or empty IDs count as no spell; how many spells exist decides between no pile, one
		// face-up card, or a stacked pile.
		bool hasSpell1 = !String.IsNullOrEmpty(spellCardToSpawn1);
		bool hasSpell2 = !String.IsNullOrEmpty(spellCardToSpawn2);
		bool hasSpell3 = !String.IsNullOrEmpty(spellCardToSpawn3);

		// All three buttons start hidden, and each branch below re-enables only the buttons that
		// get a card.
		spellCardButton1.gameObject.SetActive(false);
		spellCardButton2.gameObject.SetActive(false);
		spellCardButton3.gameObject.SetActive(false);

		if(!hasSpell1 && !hasSpell2 && !hasSpell3) {
			spellCardPile.gameObject.SetActive(false);
		}
		else if(hasSpell1 && !hasSpell2 && !hasSpell3) {
			// only one spell, so it sits face up beside the attacks
			_usingOneSpell = true;
			spellCardPile.gameObject.SetActive(false);

			GameObject newCard = spawnCard(spellCardToSpawn1);
			newCard.GetComponent<Card>().showFront();
			newCard.transform.parent = spellCardButton1.transform;
			newCard.transform.localPosition = Vector3.zero;
			spellCardButton1.targetObject = newCard;
			spellCardButton1.spriteRender = newCard.GetComponentInChildren<SpriteRenderer>();
			spellCardButton1.gameObject.SetActive(true);
		}
		else {
			// In the pile layout each card is nested in its button, and the button is stacked in
			// the pile at local z = 1 until a mode switch moves it.
			if(hasSpell1) {
				GameObject newCard = spawnCard(spellCardToSpawn1);
				newCard.transform.parent = spellCardButton1.transform;
				newCard.transform.localPosition = Vector3.zero;
				spellCardButton1.GetComponent<ButtonOnlyActiveOnMode>().expectedMode = ActionMode.Spell;
				spellCardButton1.targetObject = newCard;
				spellCardButton1.spriteRender = newCard.GetComponentInChildren<SpriteRenderer>();
				spellCardButton1.gameObject.SetActive(true);
				spellCardButton1.transform.parent = spellCardPile;
				spellCardButton1.transform.localPosition = new Vector3(0f, 0f, 1f);
			}
			if(hasSpell2) {
				GameObject newCard = spawnCard(spellCardToSpawn2);
				newCard.transform.parent = spellCardButton2.transform;
				newCard.transform.localPosition = Vector3.zero;
				spellCardButton2.targetObject = newCard;
				spellCardButton2.spriteRender = newCard.GetComponentInChildren<SpriteRenderer>();
				spellCardButton2.gameObject.SetActive(true);
				spellCardButton2.transform.parent = spellCardPile;
				spellCardButton2.transform.localPosition = new Vector3(0f, 0f, 1f);
			}
			if(hasSpell3) {
				GameObject newCard = spawnCard(spellCardToSpawn3);
				newCard.transform.parent = spellCardButton3.transform;
				newCard.transform.localPosition = Vector3.zero;
				spellCardButton3.targetObject = newCard;
				spellCardButton3.spriteRender = newCard.GetComponentInChildren<SpriteRenderer>();
				spellCardButton3.gameObject.SetActive(true);
				spellCardButton3.transform.parent = spellCardPile;
				spellCardButton3.transform.localPosition = new Vector3(0f, 0f, 1f);
			}
		}

		flavorText.setText("Choose your action!");

		// Level events get their battle-start hook after all battle objects exist.
		foreach(LevelEvents levelEvent in DungeonManager.instance.currentLevelEvents) {
			levelEvent.onBattleStart();
		}
	}

	/// <summary>
	/// The loss fall uses these: each frame adds a random offset of up to ±0.5 and drops by
	/// dieFallSpeed until the Y reaches dieYLocation. From y = 0 at speed 10, reaching -23 takes
	/// about 2.3 s.
	/// </summary>
	protected float _maxRumbleOffset = 0.5f;
	public float dieFallSpeed = 10f;
	public float dieYLocation = -23f;
	protected float _dieStartX;
	protected float _dieFallY;

	public virtual void Update() {
		// The tooltip is switched off at the start of every Update, so it is visible only in
		// frames where other code turns it back on.
		tooltip.SetActive(false);

		// Status effects
		if(_playerBlocking) {
			playerStatusEffects.blockingEffect.activateEffect(0);
		} else {
			playerStatusEffects.blockingEffect.deactivateEffect();
		}

		if(_playerEnduring) {
			playerStatusEffects.endureEffect.activateEffect(0);
		} else {
			playerStatusEffects.endureEffect.deactivateEffect();
		}

		// Stats text
		playerHealthText.text = String.Format("HP: {0}/{1}", _playerHp, maxPlayerHp);

		if(_manaOverdose) {
			playerMpText.text = "MP: Unlimited";
		} else {
			playerMpText.text = String.Format("MP: {0}/{1}", _playerMp, maxPlayerMp);
		}

		// Once the battle is won, the money label stops updating here; grantRewardMoney writes it
		// when the reward lands.
		if(_currentState != GameState.Won) {
			if(_playerMoney < 1000) {
				playerMoneyText.text = String.Format("Budget: ${0}", _playerMoney);
			} else {
				playerMoneyText.text = String.Format("$$: ${0}", _playerMoney);
			}
		}

		// Attack power text, colored by which is strongest / weakest
		if(_playerRockPower > _playerPaperPower && _playerRockPower > _playerScissorsPower) {
			playerRockPowerText.color = enemyColor;
		} else if(_playerRockPower < _playerPaperPower && _playerRockPower < _playerScissorsPower) {
			playerRockPowerText.color = playerColor;
		} else {
			playerRockPowerText.color = neutralColor;
		}
		// In String.Format the doubled closing brace prints a single literal '}' after the number.
		playerRockPowerText.text = String.Format("Rock: {0}}}", _playerRockPower);

		if(_playerPaperPower > _playerRockPower && _playerPaperPower > _playerScissorsPower) {
			playerPaperPowerText.color = enemyColor;
		} else if(_playerPaperPower < _playerRockPower && _playerPaperPower < _playerScissorsPower) {
			playerPaperPowerText.color = playerColor;
		} else {
			playerPaperPowerText.color = neutralColor;
		}
		playerPaperPowerText.text = String.Format("Paper: {0}}}", _playerPaperPower);

		if(_playerScissorsPower > _playerRockPower && _playerScissorsPower > _playerPaperPower) {
			playerScissorsPowerText.color = enemyColor;
		} else if(_playerScissorsPower < _playerRockPower && _playerScissorsPower < _playerPaperPower) {
			playerScissorsPowerText.color = playerColor;
		} else {
			playerScissorsPowerText.color = neutralColor;
		}

		// Scissors powers of 10 or more use the short "S:" label.
		if(_playerScissorsPower > 9) {
			playerScissorsPowerText.text = String.Format("S: {0}}}", _playerScissorsPower);
		} else {
			playerScissorsPowerText.text = String.Format("Scissors: {0}}}", _playerScissorsPower);
		}

		// Escape works only on the player's turn. It opens the pause menu when allowed, otherwise
		// in tutorial mode it asks to exit, calling goToTitle or confirmNo by name.
		if(_currentState == GameState.PlayerTurn) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				if(menuCanOpen) {
					activatePauseMenu();
					return;
				}
				if(DungeonManager.instance.tutorialMode) {
					_currentState = GameState.Text;
					chatWindow.activateConfirmWindow(gameObject, "Exit to title screen?", "goToTitle", "confirmNo");
				}
			}
		}
		else if(_currentState == GameState.Losing) {
			// rumble and fall
			float offsetX = Random.Range(-_maxRumbleOffset, _maxRumbleOffset);
			float offsetY = Random.Range(-_maxRumbleOffset, _maxRumbleOffset);
			_dieFallY -= dieFallSpeed * Time.deltaTime;
			playerObjs.position = new Vector3(_dieStartX + offsetX, _dieFallY + offsetY, transform.position.z);

			if(_dieFallY <= dieYLocation) {
				_currentState = GameState.Lost;
				GetComponent<AudioSource>().Stop();
			}
		}

		// The active stage director's Update is forwarded from here every frame, even while paused
		// or losing.
		if(StageDirector.currentDirector != null) {
			StageDirector.currentDirector.Update();
		}
	}

	//////////////////////
	/* Battle Functions */
	//////////////////////

	protected Enemy _currentEnemy;

	public Enemy currentEnemy {
		get { return _currentEnemy; }
		set { _currentEnemy = value; }
	}

	/// <summary>
	/// Set by the rock, paper and scissors handlers and read by every hit callback to decide which
	/// power and sound to use.
	/// </summary>
	protected AttackType _playerAttackChoice;
	protected Transform _playerAttackCard;

	public AttackType playerAttackChoice {
		get { return _playerAttackChoice; }
		set { _playerAttackChoice = value; }
	}

	/// <summary>
	/// Resolution starts 0.3 s after this call; resolveAttacks reads the enemy's attackChoice at
	/// that moment.
	/// </summary>
	public void beginResolveAttacks() {
		Invoke("resolveAttacks",0.3f);
	}

	/// <summary>
	/// Set only when both sides chose an attack, and passed on to the enemy's performPostDuelMove.
	/// </summary>
	protected DuelResult _lastDuelResult;

	/// <summary>
	/// A one-time replacement for the stun message: resolveAttacks shows it once and clears it.
	/// </summary>
	protected string _stunAttackMessage = String.Empty;

	public string stunAttackMessage {
		get { return _stunAttackMessage; }
		set { _stunAttackMessage = value; }
	}

	/// <SUMMARY>
	/// Rock Paper Scissors Fight!
	/// 
	/// Resolves attacks and initiates (or ends) the retreat animations for both Enemy and Player
	/// </SUMMARY>
	public void resolveAttacks() {
		// Enemy never chose a move (i.e. stunned Enemy)
		if (_currentEnemy.attackChoice == AttackType.None) {

			// A stunned enemy always loses the duel: the player lunges and
			// returnFromPlayerHitOnStun applies the player's hit.
			if(_stunAttackMessage != String.Empty) {
				flavorText.setText(_stunAttackMessage);
				_stunAttackMessage = String.Empty;
			}
			else {
				flavorText.setText("Your opponent is stunned!");
			}
			iTween.MoveTo(playerTile.gameObject, iTween.Hash("x", _currentEnemy.enemySprite.transform.position.x, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo, "delay", 0.5f, "oncompletetarget", gameObject, "oncomplete", "returnFromPlayerHitOnStun"));
			duelsWon++;

		// Player never chose a move
		} else if ( _playerAttackChoice == AttackType.None) {

			// A player with no choice always loses, and no karma is given.
			flavorText.setText("Your opponent attacks!");
			duelsLost++;
			iTween.MoveTo(_currentEnemy.enemySprite.gameObject, iTween.Hash("x", playerTile.transform.position.x, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo, "delay", 0.5f, "oncompletetarget", gameObject, "oncomplete", "returnFromEnemyHit"));

		} else {
			// +1 means the player won, -1 the enemy won, 0 a draw; an equal or unmatched pair
			// keeps the preset Draw result.
			int winner = 0;

			_lastDuelResult = DuelResult.Draw;

			// Player Wins
			if (_playerAttackChoice == AttackType.Rock && _currentEnemy.attackChoice == AttackType.Scissors ||
			    _playerAttackChoice == AttackType.Paper && _currentEnemy.attackChoice == AttackType.Rock ||
			    _playerAttackChoice == AttackType.Scissors && _currentEnemy.attackChoice == AttackType.Paper) {

				winner = 1;
				_lastDuelResult = DuelResult.PlayerWon;
			}
			// Enemy Wins
			else if(_playerAttackChoice == AttackType.Rock && _currentEnemy.attackChoice == AttackType.Paper ||
			        _playerAttackChoice == AttackType.Paper && _currentEnemy.attackChoice == AttackType.Scissors ||
			        _playerAttackChoice == AttackType.Scissors && _currentEnemy.attackChoice == AttackType.Rock) {

				winner = -1;
				_lastDuelResult = DuelResult.EnemyWon;
			}

			// Undo player victory if hitOnMiss
			if(winner == 1 && _currentEnemy.hitOnMiss) {
				// hitOnMiss turns a player win into the draw path below, while _lastDuelResult
				// still says PlayerWon.
				winner = 0;
				_currentEnemy.statusEffects.hitOnMissEffect.shake();
			}

			// Player Victory (Enemy hit!)
			if (winner > 0) {
				// "Your opponent misses!" is shown on a player win; "You miss!" is shown when the
				// enemy wins.
				flavorText.setText("Your opponent misses!");
				duelsWon++;
				iTween.MoveTo(playerTile.gameObject, iTween.Hash("x", _currentEnemy.enemySprite.transform.position.x, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo, "delay", 0.5f, "oncompletetarget", gameObject, "oncomplete", "returnFromPlayerHit"));

			// Enemy Victory
			} else if (winner < 0) {
				flavorText.setText("You miss!");
				duelsLost ++;

				// Enemy gains karma?
				if(_currentEnemy.attackChoiceIsLeastLikely()) {
					// Karma is paid only when the enemy won with its least likely attack. It
					// equals that attack's power, with a minimum of 1: winning with paper at power
					// 3 gives +3, at power 0 gives +1.
					int karmaChosen = 1;
					if(_currentEnemy.attackChoice == AttackType.Rock) {
						karmaChosen = _currentEnemy.rockPower;
					}
					else if(_currentEnemy.attackChoice == AttackType.Paper) {
						karmaChosen = _currentEnemy.paperPower;
					}
					else if(_currentEnemy.attackChoice == AttackType.Scissors) {
						karmaChosen = _currentEnemy.scissorsPower;
					}

					int actualKarma = 1;
					if(karmaChosen > actualKarma) {
						actualKarma = karmaChosen;
					}

					karmaText.setText(String.Format("+{0} Karma", actualKarma));
					karmaText.doFlipInAndOut(false);
					karma += actualKarma;
				}

				iTween.MoveTo(_currentEnemy.enemySprite.gameObject, iTween.Hash("x", playerTile.transform.position.x, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo, "delay", 0.5f, "oncompletetarget", gameObject, "oncomplete", "returnFromEnemyHit"));

			// Draw
			} else {

				// In a draw both sides hit: the player lunges at once, and the enemy strikes back
				// after a 1 s delay only if it survives.
				_duelsDrawn ++;

				// Takes the current power of the player's chosen attack.
				int myRockPower = 1;
				if(_playerAttackChoice == AttackType.Rock) {
					myRockPower = _playerRockPower;
				}
				else if(_playerAttackChoice == AttackType.Paper) {
					myRockPower = _playerPaperPower;
				}
				else if(_playerAttackChoice == AttackType.Scissors) {
					myRockPower = _playerScissorsPower;
				}
				iTween.MoveTo(playerTile.gameObject, iTween.Hash("x", _currentEnemy.enemySprite.transform.position.x, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo, "delay", 0.5f, "oncompletetarget", gameObject, "oncomplete", "returnFromPlayerHitNoFinish"));

				// Compares the enemy's HP with its projectedDamage for this hit. With HP 5, a
				// projected 3 leads to an exchange of blows, while a projected 5 or more is a
				// final hit with no counter-attack.
				myRockPower = _currentEnemy.projectedDamage(myRockPower, _playerAttackChoice);
				if(_currentEnemy.hp > myRockPower) {
					flavorText.setText("You exchange blows!");
					// The tween's target is the enemy's own current x, so it works as a timer that
					// calls returnFromEnemyHitOnDraw about 1.25 s later.
					iTween.MoveTo(_currentEnemy.enemySprite.gameObject, iTween.Hash("x", _currentEnemy.enemySprite.transform.position.x, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo, "delay", 1f, "oncompletetarget", gameObject, "oncomplete", "returnFromEnemyHitOnDraw"));
				}
				else {
					// this will be a win/lose situation
					flavorText.setText("Final hit!");
				}
			}
		}

	}

	/// <summary>
	/// The draw-path hit: applies the player's damage, then ends the duel on a kill or steps back
	/// slightly and waits for the enemy's counter-attack to finish it.
	/// </summary>
	public void returnFromPlayerHitNoFinish() {
		flash(0.2f, playerColor);

		// Have player Attack
		int myRockPower = 1;
		// Plays the sound of the chosen attack; a choice outside rock, paper and scissors deals 1
		// with no sound.
		if (_playerAttackChoice == AttackType.Rock) {
			myRockPower = _playerRockPower;
			playRockHitSound();
		} else if (_playerAttackChoice == AttackType.Paper) {
			myRockPower = _playerPaperPower;
			playPaperHitSound();
		} else if (_playerAttackChoice == AttackType.Scissors) {
			myRockPower = _playerScissorsPower;
			playScissorsHitSound();
		}
		_currentEnemy.receiveDamage(myRockPower, playerAttackChoice);

		// Did the hit finish the enemy?
		if(_currentEnemy.hp <= 0) {
			_currentState = GameState.Won;
			_currentEnemy.attackRetreat();
			iTween.MoveTo(playerTile.gameObject, iTween.Hash("islocal", true, "x", 0, "time", 0.25f,
				"oncompletetarget", gameObject, "oncomplete", "finishResolvingAttack"));
		} else {
			// The enemy does not fully retreat, because it still has to counter-attack from its
			// position.
			_currentEnemy.attackFakeRetreat();
		}
	}


	/// <summary>
	/// The player-win hit. The player returns home and finishResolvingAttack runs from the tween
	/// whether or not the enemy died.
	/// </summary>
	public void returnFromPlayerHit() {
		flash(0.2f, playerColor);

		// Have player Attack
		int myRockPower = 1;
		if(_playerAttackChoice == AttackType.Rock) {
			myRockPower = _playerRockPower;
			playRockHitSound();
		}
		else if(_playerAttackChoice == AttackType.Paper) {
			myRockPower = _playerPaperPower;
			playPaperHitSound();
		}
		else if(_playerAttackChoice == AttackType.Scissors) {
			myRockPower = _playerScissorsPower;
			playScissorsHitSound();
		}
		_currentEnemy.receiveDamage(myRockPower, playerAttackChoice);
		
		// Setting Won here makes any pending enemy callbacks exit early and makes
		// actuallyFinishResolvingAttack take the victory branch.
		if(_currentEnemy.hp <= 0) {
			_currentState = GameState.Won;
		}

		// Return player to starting position
		iTween.MoveTo(playerTile.gameObject, iTween.Hash("islocal", true, "x", 0, "time", 0.25f,
			"oncompletetarget", gameObject, "oncomplete", "finishResolvingAttack"));

		// Enemy retreats
		_currentEnemy.attackRetreat();
	}

	/// <summary>
	/// Like returnFromPlayerHit, but the enemy is knocked back 1 unit and only retreats when the
	/// player's return tween completes.
	/// </summary>
	public void returnFromPlayerHitOnStun() {
		flash(0.2f, playerColor);
		
		// Have player Attack
		int myRockPower = 1;
		if(_playerAttackChoice == AttackType.Rock) {
			myRockPower = _playerRockPower;
			playRockHitSound();
		}
		else if(_playerAttackChoice == AttackType.Paper) {
			myRockPower = _playerPaperPower;
			playPaperHitSound();
		}
		else if(_playerAttackChoice == AttackType.Scissors) {
			myRockPower = _playerScissorsPower;
			playScissorsHitSound();
		}
		_currentEnemy.receiveDamage(myRockPower, playerAttackChoice);

		if(_currentEnemy.hp <= 0) {
			_currentState = GameState.Won;
		}

		// Return player to starting position
		iTween.MoveTo(playerTile.gameObject, iTween.Hash("islocal", true, "x", 0, "time", 0.25f,
			"oncompletetarget", gameObject, "oncomplete", "finishResolvingStun"));

		// Enemy is knocked back
		iTween.MoveTo(_currentEnemy.enemySprite.gameObject, iTween.Hash("x", _currentEnemy.enemySprite.transform.position.x + 1f, "time", 0.15f));

	}
	
	/// <summary>
	/// Runs when the player's return tween ends, so the knockback can play before the enemy moves
	/// back.
	/// </summary>
	public void finishResolvingStun() {
		_currentEnemy.attackRetreat();
		finishResolvingAttack();
	}

	/// <summary>
	/// The enemy-win hit. It returns early once the battle is won, then deals the enemy's chosen
	/// power to the player and finishes when the enemy's return tween completes.
	/// </summary>
	public void returnFromEnemyHit() {
		if(_currentState == GameState.Won) {
			return;
		}
		flash(0.2f, enemyColor);

		// Have Enemy attack (if they choose a move)
		int enemyRockPower = 1;
		if(_currentEnemy.attackChoice == AttackType.Rock) {
			enemyRockPower = _currentEnemy.rockPower;
			playRockHitSound();
		}
		else if(_currentEnemy.attackChoice == AttackType.Paper) {
			enemyRockPower = _currentEnemy.paperPower;
			playPaperHitSound();
		}
		else if(_currentEnemy.attackChoice == AttackType.Scissors) {
			enemyRockPower = _currentEnemy.scissorsPower;
			playScissorsHitSound();
		}
		// This can set JustLost, which the following finishResolvingAttack turns into the loss
		// sequence.
		receiveDamage(enemyRockPower);
		

		// Return enemy to starting position
		iTween.MoveTo(_currentEnemy.enemySprite.gameObject, iTween.Hash("islocal", true, "x", 0, "time", 0.25f,
			"oncompletetarget", gameObject, "oncomplete", "finishResolvingAttack"));
		
		// Player returns to starting position
		playerAttackRetreat();

		Camera.main.GetComponent<ScreenShake>().smallShake();

	}

	/// <SUMMARY>
	///   Enemy comes back after being hit on a DRAW, where it's hp > choice
	/// </SUMMARY>
	public void returnFromEnemyHitOnDraw() {
		// The draw counter-attack: like returnFromEnemyHit, but the player only steps back to
		// where it stood.
		if(_currentState == GameState.Won) {
			return;
		}
		flash(0.2f, enemyColor);
		
		// Have Enemy attack (if they choose a move)
		int enemyRockPower = 1;
		if(_currentEnemy.attackChoice == AttackType.Rock) {
			enemyRockPower = _currentEnemy.rockPower;
			playRockHitSound();
		}
		else if(_currentEnemy.attackChoice == AttackType.Paper) {
			enemyRockPower = _currentEnemy.paperPower;
			playPaperHitSound();
		}
		else if(_currentEnemy.attackChoice == AttackType.Scissors) {
			enemyRockPower = _currentEnemy.scissorsPower;
			playScissorsHitSound();
		}
		receiveDamage(enemyRockPower);
		
		
		// Return enemy to starting position
		iTween.MoveTo(_currentEnemy.enemySprite.gameObject, iTween.Hash("islocal", true, "x", 0, "time", 0.25f,
			"oncompletetarget", gameObject, "oncomplete", "finishResolvingAttack"));
		
		// Player returns to where it stood
		playerAttackFakeRetreat();
		
		Camera.main.GetComponent<ScreenShake>().smallShake();
	}

	/// <summary>
	/// Waits 0.5 s after the last tween before cleanup so the return animations can settle.
	/// </summary>
	public void finishResolvingAttack() {
		Invoke("actuallyFinishResolvingAttack",0.5f);
	}

	/// <summary>
	/// Normal attacks pass false, so the slot cards always go to the discard pile or burn.
	/// </summary>
	public void actuallyFinishResolvingAttack() {
		actuallyFinishResolvingAttack(false);
	}

	/// <summary>
	/// Spells pass true, so the slot cards stay unless the battle has been won with finishing
	/// enabled or is being lost.
	/// </summary>
	public void finishResolvingSpell() {
		actuallyFinishResolvingAttack(true);
	}

	protected int _rewardMoneyToSpawn = 0;

	/// <summary>
	/// The victory music plays only after a win outside an encounter room, when no stage director
	/// controls music and battle music is playing. Otherwise battle audio fades out, except in
	/// encounter rooms.
	/// </summary>
	public void fadeBattleMusic() {
		if(_currentState == GameState.Won && !DungeonManager.instance.inEncounterRoom && !GlobalAudio.instance.stageDirectorControlsMusic && GlobalAudio.instance.isBattleMusicPlaying()) {
			GlobalAudio.instance.transitionToBattleAudio( victoryMusic, victorySound );
		}
		else if(!DungeonManager.instance.inEncounterRoom) {
			GlobalAudio.instance.fadeOutBattleAudio();
		}
	}

	/// <summary>
	/// Animates the reward breakdown after 0.85 s. The cards-drawn count, then the karma count,
	/// rise one step at a time, and a mouse release skips to the final figures.
	/// </summary>
	protected IEnumerator doRewardTextChunks() {

		yield return new WaitForSeconds(0.85f);

		// The payout: base minus the card penalty, floored at 0, then plus the karma bonus. Base
		// 50, 5 per card and 12 cards gives -10, floored to 0; with 2 karma at 10 each the payout
		// is 20.
		_rewardMoneyToSpawn = _currentEnemy.baseRewardMoney - moneyPerCardDrawn * _cardsDrawn;
		if(_rewardMoneyToSpawn < 0) {
			_rewardMoneyToSpawn = 0;
		}

		_rewardMoneyToSpawn += moneyPerKarma * _karma;
		if(_rewardMoneyToSpawn < 0) {
			_rewardMoneyToSpawn = 0;
		}

		int totalReward = _currentEnemy.baseRewardMoney;
		int currentCardsDrawn = 0;
		int currentKarma = 0;

		bool chunkingCardValues = true;
		bool shouldChunkKarma = true;

		float currentDelayTime = 0.25f;

		// Each step waits 0.25 s, and from the second step on the wait drops by 0.05 s down to
		// about 0.05 s: roughly 0.25, 0.20, 0.15, 0.10, 0.05, 0.05 ...
		while(chunkingCardValues) {
			totalReward = _currentEnemy.baseRewardMoney - (moneyPerCardDrawn * currentCardsDrawn) + (moneyPerKarma * currentKarma);
			if(totalReward < 0) {
				totalReward = 0;
			}
				rewardMoneyText.text = String.Format("{0}${1}\n-${2}x{3} Cards Drawn\n+${4}x{5} Karma\n-----------------\n{6}${7} Reward", GlobalFuncs.ColorToStr(neutralColor), 
			                                     _currentEnemy.baseRewardMoney, moneyPerCardDrawn, currentCardsDrawn, moneyPerKarma, currentKarma, GlobalFuncs.ColorToStr(enemyColor), totalReward);

			if(currentCardsDrawn < _cardsDrawn) {
				currentCardsDrawn ++;

				if(currentCardsDrawn >= 2) {
					currentDelayTime -= 0.05f;
					if(currentDelayTime <= 0f) {
						currentDelayTime = 0.05f;
					}
				}

				float time = currentDelayTime;
				while(time > 0) {
					time -= Time.deltaTime;
					// A mouse release ends both loops, so the karma count is skipped too, and the
					// final text shows the real totals.
					if(Input.GetMouseButtonUp(0)) {
						chunkingCardValues = false;
						shouldChunkKarma = false;
						break;
					}
					yield return 0;
				}
			}
			else {
				chunkingCardValues = false;
			}
		}

		// The karma count starts its own pacing again at 0.25 s.
		currentDelayTime = 0.25f;

		bool chunkingKarma = shouldChunkKarma;
		while(chunkingKarma) {
			totalReward = _currentEnemy.baseRewardMoney - (moneyPerCardDrawn * currentCardsDrawn) + (moneyPerKarma * currentKarma);
			if(totalReward < 0) {
				totalReward = 0;
			}
				rewardMoneyText.text = String.Format("{0}${1}\n-${2}x{3} Cards Drawn\n+${4}x{5} Karma\n-----------------\n{6}${7} Reward", GlobalFuncs.ColorToStr(neutralColor), 
			                                     _currentEnemy.baseRewardMoney, moneyPerCardDrawn, currentCardsDrawn, moneyPerKarma, currentKarma, GlobalFuncs.ColorToStr(enemyColor), totalReward);            

			if (currentKarma < _karma) {
				currentKarma ++;
				
				if(currentKarma >= 2) {
					currentDelayTime -= 0.05f;
					if(currentDelayTime <= 0f) {
						currentDelayTime = 0.05f;
					}
				}
				
				float time = currentDelayTime;
				while(time > 0) {
					time -= Time.deltaTime;
					if(Input.GetMouseButtonUp(0)) {
						chunkingKarma = false;
						break;
					}
					yield return 0;
				}
			}
			else {
				chunkingKarma = false;
			}
		}
		
		// final chunk
		rewardMoneyText.text = String.Format("{0}${1}\n-${2}x{3} Cards Drawn\n+${4}x{5} Karma\n-----------------\n{6}${7} Reward", GlobalFuncs.ColorToStr(neutralColor), 
		                                     _currentEnemy.baseRewardMoney, moneyPerCardDrawn, _cardsDrawn, moneyPerKarma, _karma, GlobalFuncs.ColorToStr(enemyColor), _rewardMoneyToSpawn);

		// Escort battles show the reward but add no money.
		if(!_isEscortBattle) {
			playerMoney += _rewardMoneyToSpawn;
			grantRewardMoney();
		}
		
		// The done button slides in from x = 23 to x = 10 once the reward is final.
		doneButtonText.text = "Okay!";		
		GlobalFuncs.setGlobalX(doneButton.transform, 23f);
		iTween.MoveTo(doneButton, iTween.Hash("x", 10f, "time", 0.25f));
	}

	/// <SUMMARY>
	/// Move cards back to their slots and allow further action
	/// </SUMMARY>
	public void actuallyFinishResolvingAttack(bool justUsedSpell) {

		// If we just used a spell, and the victory conditions were NOT met, don't move the card
		bool justMovePlayerCards = !justUsedSpell || (_currentState == GameState.Won && _finishBattleOnEnemyDie) || _currentState == GameState.JustLost;

		// Cards leave the slots after a normal attack. After a spell they leave only if the battle
		// is won with finishing enabled, or the player is losing.
		if(justMovePlayerCards) {
			// Move cards back to discard pile
			bool didBurnCards = false;
			// Each slot's card is either burned or discarded with a delay of 0.1 s per slot index,
			// so the cards leave one after another.
			for(int i = 0; i < cardSlots.Length; i ++) {
				if(cardSlots[i].hasCard) {
					if(_burnCardsInsteadOfDiscard) {
						didBurnCards = true;
						cardSlots[i].ourCard.GetComponent<Card>().flipToBackAndBurn();
						cardSlots[i].ourCard.GetComponent<Card>().removeFromSlot();
					} else {
						discardPile.addCard(cardSlots[i].ourCard.GetComponent<Card>(), i * 0.1f);
					}
				}
			}

			// In burn mode the burn sound plays if slot cards burned or the aux deck still had
			// cards, and then both the aux deck and the discard pile are burned too.
			if(_burnCardsInsteadOfDiscard) {
				// play burn sound if cards were burned from the slots or the aux deck has cards
				if(didBurnCards || auxDeck.cardList.Count > 0) {
					playBurnSound();
				}
				auxDeck.burnAllCards();
				discardPile.burnAllCards();
			}
		}



		// Read if we won, lost, or are just going to continue duel
		if(_currentState == GameState.Won) {
			// On a win, finishBattleOnEnemyDie decides whether rewards and the done button appear;
			// the enemy's die() runs either way.
			flavorText.setText("Your opponent is defeated!");
			if(_finishBattleOnEnemyDie) {
				if(auxDeck.gameObject.activeInHierarchy) {
					auxDeck.sendAllToDiscard();
				}
				// The reward appears when Random.value, a number from 0 to 1, is at or below the
				// enemy's chance, so a chance of 1 always pays.
				if(Random.value <= _currentEnemy.chanceOfSpawningReward) {
					// The reward text slides in after 0.85 s, matching the wait at the start of
					// doRewardTextChunks.
					iTween.MoveTo(rewardMoneyText.gameObject, iTween.Hash("y", 5.0f, "time", 0.25f, "delay", 0.85f));
					StartCoroutine(doRewardTextChunks());
					Invoke("setRewardText", 0.75f);
					
					Invoke("fadeBattleMusic", 0.75f);
				}
				else {
					doneButtonText.text = "Okay!";		
					GlobalFuncs.setGlobalX(doneButton.transform, 23f);
					iTween.MoveTo(doneButton, iTween.Hash("x", 10f, "time", 0.25f, "delay", 0.75f));
					
					Invoke("fadeBattleMusic", 0.75f);
				}
			}

			_currentEnemy.die();
			if(justMovePlayerCards) {
				playerAttackRetreat();
				resetPlayerStats();
			}
			
		}
		else if(_currentState == GameState.JustLost) {
			// This repeats finishStartingLose except for discarding, which the block above already
			// did.
			flavorText.setText("You are defeated!");
			_dieStartX = playerObjs.position.x;
			_dieFallY = playerObjs.position.y;
			_currentState = GameState.Losing;

			doneButtonText.text = "Dang!";		
			GlobalFuncs.setGlobalX(doneButton.transform, -23f);
			iTween.MoveTo(doneButton, iTween.Hash("x", -5.1f, "time", 0.25f, "delay", 0.75f));
			
			Invoke("fadeBattleMusic", 0.75f);
		}
		else {
			// An ordinary duel ends: powers reset, the one-shot postDuelEvent runs, and the enemy
			// makes its post-duel move and resets its distribution. All of this is skipped after a
			// spell that did not end the battle.
			flavorText.setText("Choose your action!");
			if(justMovePlayerCards) {
				playerAttackRetreat();
				_currentEnemy.attackRetreat();
				
				// return player card values to normal
				resetPlayerStats();

				// any post duel stuff that needs to be done!
				if(_postDuelEvent != null) {
					_postDuelEvent();
					_postDuelEvent = null;
				}

				_currentEnemy.performPostDuelMove(_lastDuelResult);
				_currentEnemy.resetDistribution();
			}

			// A Transition state set by the time this line runs is kept, so a pending scene change
			// or mode switch is not overridden.
			if(_currentState != GameState.Transition) {
				_currentState = GameState.PlayerTurn;
			}

			foreach(LevelEvents levelEvent in DungeonManager.instance.currentLevelEvents) {
				levelEvent.onEndOfAttack();
			}
		}

	}

	/// <summary>
	/// Sends the payout as fly text to the money label and refreshes that label, because Update
	/// stops writing it once the battle is won.
	/// </summary>
	public void grantRewardMoney() {
		spawnRedFlyText(rewardMoneyText.transform.position + new Vector3(-4.5f,-4), String.Format("+${0}", _rewardMoneyToSpawn), playerMoneyText.gameObject, new Vector2(2,-0.4f));
		playerMoneyText.text = String.Format("Budget: ${0}", _playerMoney);
	}

	/////////////////////////
	/* Scene button calls */
	/////////////////////////
	public void switchModes() {
		playNormalClickSound();

		if(currentActionMode == ActionMode.Action) {
			switchToSpellMode();	
		} else {
			switchToActionMode();
		}
	}

	public Transform spellCardPile;
	public SelranexButton spellCardButton1;
	public SelranexButton spellCardButton2;
	public SelranexButton spellCardButton3;
	public string spellCardToSpawn1;
	public string spellCardToSpawn2;
	public string spellCardToSpawn3;

	/// <summary>
	/// Home slots for whichever set of cards is active: the attack objects in Action mode, the
	/// spell buttons in Spell mode.
	/// </summary>
	public Transform idleSlot1;
	public Transform idleSlot2;
	public Transform idleSlot3;
	public Transform idleSlot4;

	/// <summary>
	/// Swaps the layouts: the spell buttons move to the idle slots and the three attack objects
	/// stack into the pile at z 6, 5 and 4. The Transition state blocks attack choices for 0.2 s.
	/// </summary>
	public void switchToSpellMode() {
		if(currentActionMode == ActionMode.Spell || _usingOneSpell) {
			return;
		}

		_currentActionMode = ActionMode.Spell;
		_currentState = GameState.Transition;
		Invoke("returnToPlayerTurn",0.2f);

		if(spellCardButton1.gameObject.activeInHierarchy) {
			spellCardButton1.transform.parent = idleSlot1;
			GlobalFuncs.setLocalZ(spellCardButton1.transform, 0f);
			// Stopping earlier tweens first keeps quick repeated switches from fighting each
			// other.
			iTween.Stop(spellCardButton1.gameObject);
			iTween.MoveTo(spellCardButton1.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		}
		if(spellCardButton2.gameObject.activeInHierarchy) {
			spellCardButton2.transform.parent = idleSlot2;
			GlobalFuncs.setLocalZ(spellCardButton2.transform, 0f);
			iTween.Stop(spellCardButton2.gameObject);
			iTween.MoveTo(spellCardButton2.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		}
		if(spellCardButton3.gameObject.activeInHierarchy) {
			spellCardButton3.transform.parent = idleSlot3;
			GlobalFuncs.setLocalZ(spellCardButton3.transform, 0f);
			iTween.Stop(spellCardButton3.gameObject);
			iTween.MoveTo(spellCardButton3.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		}

		playerRockObjs.transform.parent = spellCardPile;
		GlobalFuncs.setLocalZ(playerRockObjs.transform, 6f);
		iTween.Stop(playerRockObjs);
		iTween.MoveTo(playerRockObjs, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));

		playerPaperObjs.transform.parent = spellCardPile;
		GlobalFuncs.setLocalZ(playerPaperObjs.transform, 5f);
		iTween.Stop(playerPaperObjs);
		iTween.MoveTo(playerPaperObjs, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));

		playerScissorsObjs.transform.parent = spellCardPile;
		GlobalFuncs.setLocalZ(playerScissorsObjs.transform, 4f);
		iTween.Stop(playerScissorsObjs);
		iTween.MoveTo(playerScissorsObjs, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));

		// The button label names the mode it switches to next.
		modeSwitchText.text = "Attacks";
		modeSwitchText.color = neutralColor;
		modeSwitchSprite.sprite = actionModeSprite;
	}

	/// <summary>
	/// The reverse of switchToSpellMode: spell buttons stack into the pile at z 6, 5 and 4, and the
	/// attack objects return to the idle slots at z 0.
	/// </summary>
	public void switchToActionMode() {
		if(currentActionMode == ActionMode.Action || _usingOneSpell) {
			return;
		}
		
		_currentActionMode = ActionMode.Action;
		_currentState = GameState.Transition;
		Invoke("returnToPlayerTurn",0.2f);

		// spell cards!
		if(spellCardButton1.gameObject.activeInHierarchy) {
			spellCardButton1.transform.parent = spellCardPile;
			GlobalFuncs.setLocalZ(spellCardButton1.transform, 6f);
			iTween.Stop(spellCardButton1.gameObject);
			iTween.MoveTo(spellCardButton1.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		}
		if(spellCardButton2.gameObject.activeInHierarchy) {
			spellCardButton2.transform.parent = spellCardPile;
			GlobalFuncs.setLocalZ(spellCardButton2.transform, 5f);
			iTween.Stop(spellCardButton2.gameObject);
			iTween.MoveTo(spellCardButton2.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		}
		if(spellCardButton3.gameObject.activeInHierarchy) {
			spellCardButton3.transform.parent = spellCardPile;
			GlobalFuncs.setLocalZ(spellCardButton3.transform, 4f);
			iTween.Stop(spellCardButton3.gameObject);
			iTween.MoveTo(spellCardButton3.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		}

		playerRockObjs.transform.parent = idleSlot1;
		GlobalFuncs.setLocalZ(playerRockObjs.transform, 0f);
		iTween.Stop(playerRockObjs);
		iTween.MoveTo(playerRockObjs, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		
		playerPaperObjs.transform.parent = idleSlot2;
		GlobalFuncs.setLocalZ(playerPaperObjs.transform, 0f);
		iTween.Stop(playerPaperObjs);
		iTween.MoveTo(playerPaperObjs, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		
		playerScissorsObjs.transform.parent = idleSlot3;
		GlobalFuncs.setLocalZ(playerScissorsObjs.transform, 0f);
		iTween.Stop(playerScissorsObjs);
		iTween.MoveTo(playerScissorsObjs, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));

		modeSwitchText.text = "Spells";
		modeSwitchText.color = playerColor;
		modeSwitchSprite.sprite = spellModeSprite;
	}

	/// <summary>
	/// Called by name through Invoke after mode switches, and it sets PlayerTurn whatever the state
	/// is then.
	/// </summary>
	public void returnToPlayerTurn() {
		_currentState = GameState.PlayerTurn;
	}

	protected bool _infoWindowClosedBefore = false;
	/// <summary>
	/// The enemy's first-close hook runs only once per battle; the level events hear about every
	/// close.
	/// </summary>
	public void infoWindowClosed() {
		if(!_infoWindowClosedBefore) {
			_infoWindowClosedBefore = true;
			_currentEnemy.onInfoWindowClosedFirstTime();
		}

		foreach(LevelEvents levelEvent in DungeonManager.instance.currentLevelEvents) {
			levelEvent.onEnemyInfoWindowClosed();
		}
	}

	/// <summary>
	/// Copies the base powers over the current ones, undoing any changes made during one duel.
	/// </summary>
	public void resetPlayerStats() {
		_playerRockPower = _startPlayerRockPower;
		_playerPaperPower = _startPlayerPaperPower;
		_playerScissorsPower = _startPlayerScissorsPower;
	}

	public void setRewardText() {
		flavorText.setText("A Reward for your Performance!");
	}

	protected Transform _playerAttackIcon;
	protected Transform _playerAttackHomeObj;
	protected Vector2 _playerLocalPos;
	protected Vector2 _playerGlobalPos;

	#region Animation pseudo-functions
	/// <summary>
	/// Tweens the tile back to the world position saved in attackChosen without reparenting, so it
	/// stays in the duel slot for the next strike.
	/// </summary>
	public void playerAttackFakeRetreat() {
		iTween.MoveTo(playerTile.gameObject, iTween.Hash("x", _playerGlobalPos.x, "y", _playerGlobalPos.y, "time", 0.25f));
	}
	
	/// <summary>
	/// Does nothing unless the attack icon is still attached to the tile, so a second call in the
	/// same duel has no effect.
	/// </summary>
	public void playerAttackRetreat() {
		if(_playerAttackIcon == null || _playerAttackIcon.transform.parent != playerTile.transform) {
			return;
		}
		
		// return to proper pos
		_playerAttackIcon.transform.parent = _playerAttackHomeObj;
		iTween.MoveTo(_playerAttackIcon.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f));
		
		// player moves back to proper pos
		playerTile.transform.parent = playerObjs;
		iTween.MoveTo(playerTile.gameObject, iTween.Hash("islocal", true, "x", _playerLocalPos.x, "y", _playerLocalPos.y, "time", 0.25f));
	}
	#endregion Animation pseudo-functions

	/// <summary>
	/// Needs _playerAttackIcon and _playerAttackHomeObj set beforehand by the rock, paper or
	/// scissors handler. The tile positions are saved before the tile is reparented so the retreat
	/// methods can restore them.
	/// </summary>
	public void attackChosen() {	
		// In the final battle the tile's running tween is stopped and the game runs at double
		// speed.
		if( _isFinalBattle) {
			iTween.Stop(playerTile.gameObject);
			Time.timeScale = 2f;
		}
		_currentState = GameState.PerformingAttack;

		_playerLocalPos = playerTile.transform.localPosition;
		_playerGlobalPos = playerTile.transform.position;
		
		// raise attack icon above player
		_playerAttackIcon.transform.parent = playerTile.transform;
		iTween.MoveTo(_playerAttackIcon.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 2, "time", 0.25f));
		
		// Move player towards center, towards enemy icon
		playerTile.transform.parent = playerDuelSlot;
		iTween.MoveTo(playerTile.gameObject, iTween.Hash("islocal", true, "x", 0, "y", 0, "time", 0.25f, "delay", 0.1f, "easetype", iTween.EaseType.linear));
		
		// Set enemy to move after x seconds
		_currentEnemy.Invoke("chooseAttack",0.6f);

		// Play appropriate sound
		playAttackChosenSound();


		foreach(LevelEvents levelEvent in DungeonManager.instance.currentLevelEvents) {
			levelEvent.onAttackChosen();
		}
	}

	protected int _numRockUsed = 0;
	protected int _numPaperUsed = 0;
	protected int _numScissorsUsed = 0;

	protected int _cardsDrawn = 0;
	protected int _karma = 0;

	/// <summary>
	/// Accepted only on the player's turn. In escort battles the choice goes to the escort director
	/// and no duel starts here; the paper and scissors handlers follow the same pattern.
	/// </summary>
	public void rockAttackChosen() {
		if(!isPlayerTurn) {
			return;
		}

		if(_isEscortBattle) {
			EscortStageDirector.instance.rockAttackChosen();
			return;
		}
		_playerAttackChoice = AttackType.Rock;
		_numRockUsed ++;
		_playerAttackIcon = playerRockIcon.transform;
		_playerAttackHomeObj = playerRockIcon.transform.parent;
		attackChosen();
	}
	
	public void paperAttackChosen() {
		if(!isPlayerTurn) {
			return;
		}

		if(_isEscortBattle) {
			EscortStageDirector.instance.paperAttackChosen();
			return;
		}
		_playerAttackChoice = AttackType.Paper;
		_numPaperUsed ++;
		_playerAttackIcon = playerPaperIcon.transform;
		_playerAttackHomeObj = playerPaperIcon.transform.parent;
		attackChosen();
	}
	
	public void scissorsAttackChosen() {
		if(!isPlayerTurn) {
			return;
		}

		if(_isEscortBattle) {
			EscortStageDirector.instance.scissorsAttackChosen();
			return;
		}
		_playerAttackChoice = AttackType.Scissors;
		_numScissorsUsed ++;
		_playerAttackIcon = playerScissorsIcon.transform;
		_playerAttackHomeObj = playerScissorsIcon.transform.parent;
		attackChosen();
	}

	/// <summary>
	/// Ignored during Transition, so repeated clicks cannot start the scene change twice.
	/// </summary>
	public void doneButtonPressed() {
		if(_currentState == GameState.Transition) {
			return;
		}
		playNormalClickSound();
		if(!DungeonManager.instance.inEncounterRoom) {

			GlobalAudio.instance.fadeOutBattleAudio();

		}
		
		_currentState = GameState.Transition;
		TransitionEffect.instance.transitionIn(gameObject, "finishLeavingBattle", TransitionEffect.TransitionMode.Random);
	}

	/// <summary>
	/// Starts the same exit without the click, the audio fade or the Transition state.
	/// </summary>
	public void doneButtonPressedNoSound() {
		TransitionEffect.instance.transitionIn(gameObject, "finishLeavingBattle", TransitionEffect.TransitionMode.Random);
	}
	
	/// <summary>
	/// Tells DungeonManager the battle ended normally (false), then clears the instance and loads
	/// the dungeon scene.
	/// </summary>
	public void finishLeavingBattle() {
		DungeonManager.instance.returnFromBattle(false);
		_instance = null;
		Application.LoadLevel("DungeonScene");
		TransitionEffect.instance.transitionOut();
	}

	/// <summary>
	/// Confirmed from the tutorial Escape dialog; finishEndingGame runs after the transition.
	/// </summary>
	public void goToTitle() {
		_currentState = GameState.Transition;
		TransitionEffect.instance.transitionIn(gameObject, "finishEndingGame", TransitionEffect.TransitionMode.Random);
	}

	public void confirmNo() {
		_currentState = GameState.PlayerTurn;
	}

	/// <summary>
	/// The saved dungeon object is attached to this GameManager and its static reference dropped,
	/// so it goes away with this scene when the title loads.
	/// </summary>
	public void finishEndingGame() {
		DungeonLoader.existingDungeon.transform.parent = transform;
		DungeonLoader.existingDungeon = null;
		_instance = null;
		GlobalAudio.instance.stopDungeonMusic();
		GlobalAudio.instance.stopBattleMusic();
		Application.LoadLevel("TitleScene");
		TransitionEffect.instance.transitionOut();
	}
	
	/// <summary>
	/// Same teardown as finishEndingGame, but it also lets DungeonManager run its leave hook and
	/// then reloads the dungeon scene.
	/// </summary>
	public void reloadDungeonScene() {
		DungeonLoader.existingDungeon.transform.parent = transform;
		DungeonLoader.existingDungeon = null;
		_instance = null;
		GlobalAudio.instance.stopDungeonMusic();
		GlobalAudio.instance.stopBattleMusic();
		DungeonManager.instance.onLeaveDungeonScene();
		Application.LoadLevel("DungeonScene");
		TransitionEffect.instance.transitionOut();
	}
	
	/// <summary>
	/// No transition effect here; DungeonManager starts the next level right after the load is
	/// requested.
	/// </summary>
	public void nextLevelDungeonScene() {
		_instance = null;
		GlobalAudio.instance.stopDungeonMusic();
		GlobalAudio.instance.stopBattleMusic();
		Application.LoadLevel("DungeonScene");
		DungeonManager.instance.startSwitchToNextLevelNoTransition();
	}

	/// <summary>
	/// Leaves without calling DungeonManager.returnFromBattle.
	/// </summary>
	public void leaveBattleNoSideEffects() {
		TransitionEffect.instance.transitionIn(gameObject, "finishLeavingBattleNoSideEffects", TransitionEffect.TransitionMode.Random);
	}
	public void finishLeavingBattleNoSideEffects() {
		_instance = null;
		Application.LoadLevel("DungeonScene");
		TransitionEffect.instance.transitionOut();
	}

	/// <summary>
	/// Discards the slot and aux cards, writes the enemy's remaining HP back when that enemy keeps
	/// its HP, and fades the music. finishRetreating then reports the retreat with
	/// returnFromBattle(true).
	/// </summary>
	public void retreatFromBattle() {
		_currentState = GameState.Transition;
		for(int i = 0; i < cardSlots.Length; i ++) {
			if(cardSlots[i].hasCard) {
				discardPile.addCard(cardSlots[i].ourCard.GetComponent<Card>(), i * 0.1f);
			}
		}
		
		if(auxDeck.gameObject.activeInHierarchy) {
			auxDeck.sendAllToDiscard();
		}

		// if they are meant to overrideBattleEnemyHp
		if(DungeonManager.instance.enemyWereFighting != null && DungeonManager.instance.enemyWereFighting.overrideBattleEnemyHp) {
			DungeonManager.instance.enemyWereFighting.hp = _currentEnemy.hp;
		}

		if(GlobalAudio.instance.isBattleMusicPlaying()) {
			GlobalAudio.instance.fadeOutBattleAudio();
		}

		TransitionEffect.instance.transitionIn(gameObject, "finishRetreating", TransitionEffect.TransitionMode.Random);
	}
	
	public void finishRetreating() {
		DungeonManager.instance.returnFromBattle(true);
		_instance = null;
		Application.LoadLevel("DungeonScene");
		TransitionEffect.instance.transitionOut();
	}

	/// <summary>
	/// Closes the menu only when no deck display is open on top of it; otherwise it opens the menu
	/// when allowed.
	/// </summary>
	public void pauseMenuButtonPressed() {
		if(pauseMenu.isUp && !deckDisplayWindow.isUp) {
			playNormalClickSound();
			pauseMenu.closeWindow();
		} else if(menuCanOpen) {
			playNormalClickSound();
			activatePauseMenu();
		}
	}

	/// <summary>
	/// Opening sets Text, and pauseMenuClosed later returns to PlayerTurn.
	/// </summary>
	public void activatePauseMenu() {
		if(menuCanOpen) {
			_currentState = GameState.Text;
			pauseMenu.activateMenu(gameObject);
		}
	}

	public void pauseMenuClosed() {
		_currentState = GameState.PlayerTurn;
	}

	/// <summary>
	/// Only on the player's turn; the window opens with its second argument true, unlike the
	/// automatic one in Start.
	/// </summary>
	public void activateEnemyInfoWindow() {
		if(_currentState == GameState.PlayerTurn) {
			_currentState = GameState.Text;

			playNormalClickSound();
			enemyInfoWindow.activateWindow(_currentEnemy, true);
		}
	}

	/// <summary>
	/// Saved by activateChatWindow and restored a frame after a chat with no close callback.
	/// </summary>
	protected GameState _beforeChatState;

	public void activateChatWindow(string filename) {
		_beforeChatState = _currentState;
		_currentState = GameState.Text;
		chatWindow.activateTextFile(gameObject, filename);
	}

	/// <summary>
	/// When a close callback is set, it alone decides the next state, and _beforeChatState is not
	/// restored.
	/// </summary>
	public void chatWindowClosed() {

		// Is there an action to trigger after the chat window closes?
		if(_chatWindowCloseEvent != null) {
			_chatWindowCloseEvent();
			_chatWindowCloseEvent = null;
		} else {
			// Some chat windows close the game momentarily (i.e. DuelingCheatingEndText), so we must
			// wait till the end of the frame before resuming whatever state we were in
			StartCoroutine(startGameAgainNextFrame());
		}
	}
 
	protected IEnumerator startGameAgainNextFrame() {
		yield return new WaitForEndOfFrame();
		_currentState = _beforeChatState;
	}

	// FLY TEXT ///////////////////////////////////////////////
	public void spawnNeutralFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget) {
		spawnFlyText(neutralFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget);
	}

	public void spawnNeutralFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset) {
		spawnFlyText(neutralFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset);
	}

	public void spawnNeutralFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset, bool flyTextIsLocal) {
		spawnFlyText(neutralFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset, flyTextIsLocal);
	}

	public void spawnBlueFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget) {
		spawnFlyText(blueFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget);
	}

	public void spawnBlueFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset) {
		spawnFlyText(blueFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset);
	}
	
	public void spawnBlueFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset, bool flyTextIsLocal) {
		spawnFlyText(blueFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset, flyTextIsLocal);
	}

	public void spawnRedFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget) {
		spawnFlyText(redFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget);
	}
	
	public void spawnRedFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset) {
		spawnFlyText(redFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset);
	}
	
	public void spawnRedFlyText(Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset, bool flyTextIsLocal) {
		spawnFlyText(redFlyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset, flyTextIsLocal);
	}

	public void spawnFlyText(GameObject flyTextPrefab, Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget) {
		spawnFlyText(flyTextPrefab, flyTextPos, flyTextText, flyTextTarget, Vector2.zero, false);
	}

	public void spawnFlyText(GameObject flyTextPrefab, Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset) {
		spawnFlyText(flyTextPrefab, flyTextPos, flyTextText, flyTextTarget, flyTextOffset, false);
	}

	/// <summary>
	/// The spawn point takes x and y from the argument and keeps the prefab's own z, so layering
	/// stays as in the prefab.
	/// </summary>
	public void spawnFlyText(GameObject flyTextPrefab, Vector2 flyTextPos, string flyTextText, GameObject flyTextTarget, Vector2 flyTextOffset, bool flyTextIsLocal) {
		
		GameObject newFlyText = (GameObject)Instantiate(flyTextPrefab);
		newFlyText.transform.position = new Vector3(flyTextPos.x, flyTextPos.y, newFlyText.transform.position.z);
		
		FlyText myFlyText = newFlyText.GetComponent<FlyText>();
		myFlyText.setText( flyTextText );
		
		myFlyText.target = flyTextTarget;
		myFlyText.targetOffset = flyTextOffset;
		myFlyText.isLocal = flyTextIsLocal;
	}

	/////////////////////////////////
	/// Magic Effect Stuff //////////
	/////////////////////////////////
	public GameObject spawnPersistentMagicEffect(SpriteRenderer targetSprite, Color color, bool playSound = true) {
		GameObject newMagicEffect = (GameObject)Instantiate(magicEffectPrefab);
		MagicTrail myMagicTrail = newMagicEffect.GetComponent<MagicTrail>();
		
		myMagicTrail.target = targetSprite;
		myMagicTrail.colorOfTrail = color;
		myMagicTrail.destroyAfterDelay = false;
		myMagicTrail.playSound = playSound;
		
		return newMagicEffect;
	}

	public GameObject spawnPersistentMagicEffect(SpriteRenderer targetSprite) {
		return spawnPersistentMagicEffect(targetSprite, neutralColor);
	}
	
	/// <summary>
	/// The trail removes itself after the given delay; the shorter overloads default to 0.6 s and
	/// neutralColor.
	/// </summary>
	public void spawnMagicEffect(SpriteRenderer targetSprite, float delay, Color color, bool playSound = true) {
		GameObject newMagicEffect = (GameObject)Instantiate(magicEffectPrefab);
		MagicTrail myMagicTrail = newMagicEffect.GetComponent<MagicTrail>();
		
		myMagicTrail.target = targetSprite;
		myMagicTrail.colorOfTrail = color;
		myMagicTrail.destroyAfterDelay = true;
		myMagicTrail.destroyTime = delay;
		myMagicTrail.playSound = playSound;
	}
	
	public void spawnMagicEffect(SpriteRenderer targetSprite, float delay) {
		spawnMagicEffect(targetSprite, delay, neutralColor);
	}
	
	public void spawnMagicEffect(SpriteRenderer targetSprite) {
		spawnMagicEffect(targetSprite, 0.6f);
	}

	// Card Spawn Stuff
	public GameObject spawnCard(string cardID) {

		// Special cards load their own prefab from Resources at Cards/Prefabs/<PrefabName>; all
		// others share fortuneCardPrefab. Either way the new card gets its cardID.
		if(CardsDatabase.cardIsSpecial(cardID)) {
		
			// Spawn from Database
			string prefabPath = String.Format("Cards/Prefabs/{0}", CardsDatabase.getAttribute(cardID, "PrefabName"));

			GameObject prefabToUse = (GameObject)Resources.Load(prefabPath, typeof(GameObject));

			GameObject newCard = (GameObject)Instantiate(prefabToUse);
			Card myCard_nonfortune = newCard.GetComponent<Card>();

			myCard_nonfortune.cardID = cardID;

			return newCard;


		} else {

			GameObject newCard = (GameObject)Instantiate(fortuneCardPrefab);
			Card myCard = newCard.GetComponent<Card>();

			myCard.cardID = cardID;

			return newCard;
		}

	}
	/// <summary>
	/// Builds a normal card, then marks it as a token and swaps in the token animator.
	/// </summary>
	public GameObject spawnTokenCard(string cardID) {
		GameObject newCard = spawnCard(cardID);
		newCard.GetComponent<Card>().isToken = true;
		newCard.GetComponent<Animator>().runtimeAnimatorController = tokenCardAnimator;
		return newCard;
	}

	// Spawn new enemy
	public void startFightingNewEnemy(string enemyID) {
		// Move the children of the current Enemy so they don't get destroyed
		enemyHealthText.transform.parent = null;
		// Each shared enemy UI object is detached and put back at its Start position so it
		// survives the old enemy's Destroy, then attached to the new enemy.
		enemyHealthText.transform.position = enemyHealthTextStartPos;
		enemyRockObjs.transform.parent = null;
		enemyRockObjs.transform.position = enemyRockObjsStartPos;
		enemyPaperObjs.transform.parent = null;
		enemyPaperObjs.transform.position = enemyPaperObjsStartPos;
		enemyScissorsObjs.transform.parent = null;	
		enemyScissorsObjs.transform.position = enemyScissorsObjsStartPos;
		
		// destroy current enemy
		if(_currentEnemy != null) {
			Destroy(_currentEnemy.gameObject);
		}

		// spawn in new enemy
		GameObject newEnemy = spawnEnemy(enemyID);
		// The new enemy slides in from x = 23 to x = 12 after its UI objects are attached.
		newEnemy.transform.position = new Vector3(12f, 0, 0);

		_currentEnemy = newEnemy.GetComponent<Enemy>();
		_currentEnemy.healthText = enemyHealthText;

		// Prepare Stuff
		enemyHealthText.transform.parent = _currentEnemy.transform;
		enemyRockObjs.transform.parent = _currentEnemy.transform;
		enemyPaperObjs.transform.parent = _currentEnemy.transform;
		enemyScissorsObjs.transform.parent = _currentEnemy.transform;
		
		// Animate
		_currentEnemy.transform.position = new Vector3(23f, 0, 0);
		iTween.MoveTo(_currentEnemy.gameObject, iTween.Hash("x", 12, "time", 0.25f));

		flavorText.setText("Choose your action!");
	}

	public void spawnOneSpellInMiddleOfBattle(string spellID) {

		// Stores the spell in DungeonManager and switches to the single face-up layout for the
		// rest of the battle; the current action mode is left as it is.
		DungeonManager.instance.spellID1 = spellID;

		_usingOneSpell = true;
		spellCardPile.gameObject.SetActive(false);

		GameObject newCard = spawnCard(spellID);
		Card myCard = newCard.GetComponent<Card>();
		myCard.showFront();

		newCard.transform.parent = spellCardButton1.transform;
		newCard.transform.localPosition = Vector3.zero;
		spellCardButton1.targetObject = newCard;
		spellCardButton1.spriteRender = newCard.GetComponentInChildren<SpriteRenderer>();
		spellCardButton1.gameObject.SetActive(true);

		spawnMagicEffect(spellCardButton1.spriteRender, 0.6f, playerColor, false);
		
		// The card drops in from local y = 22 with a player-colored magic effect and no sound.
		spellCardButton1.transform.localPosition = new Vector3(0f, 22f, 0f);
		iTween.MoveTo(spellCardButton1.gameObject, iTween.Hash("islocal", true, "y", 0, "time", 0.25f));

	}

	public GameObject spawnEnemy(string enemyID) {
		
		// Special enemies load their own prefab from Resources at
		// BattleEnemies/Prefabs/<PrefabName>; all others use basicEnemyPrefab. Either way the new
		// enemy gets its enemyID.
		if(EnemiesDatabase.enemyIsSpecial(enemyID)) {

			// Spawn from Database
			string prefabPath = String.Format("BattleEnemies/Prefabs/{0}", EnemiesDatabase.getAttribute(enemyID, "PrefabName"));
			
			GameObject prefabToUse = (GameObject)Resources.Load(prefabPath, typeof(GameObject));
			
			GameObject newEnemy_primitive = (GameObject)Instantiate(prefabToUse);
			Enemy myEnemy_primitive = newEnemy_primitive.GetComponent<Enemy>();
			
			myEnemy_primitive.enemyID = enemyID;
			
			return newEnemy_primitive;

		} else {
		
			GameObject newEnemy_primitive = (GameObject)Instantiate(basicEnemyPrefab);
			Enemy myEnemy_primitive = newEnemy_primitive.GetComponent<Enemy>();
			
			myEnemy_primitive.enemyID = enemyID;
			
			return newEnemy_primitive;
		}
		
	}

	/// <summary>
	/// Returns the first empty slot in array order, or null when every slot holds a card.
	/// </summary>
	public CardSlot getNextCardSlot() {
		foreach(CardSlot c in cardSlots) {
			if(!c.hasCard) {
				return c;
			}
		}
		return null;
	}

	// Misc
	public void sleep(float time) {
		// Freezes the game for the given number of real seconds.
		StartCoroutine(doSleep(time));
	}
	
	/// <summary>
	/// Waits on real time because scaled time stops at timeScale 0, then sets timeScale to 1.
	/// </summary>
	protected IEnumerator doSleep(float time) {
		Time.timeScale = 0f;
		
		float startTime = Time.realtimeSinceStartup;
		
		while(Time.realtimeSinceStartup - startTime < time) {
			yield return 0;
		}
		
		Time.timeScale = 1f;
	}

	public GameObject flashQuad;

	/// <summary>
	/// Fades the full-screen quad in and out in the given color over the given real time.
	/// </summary>
	public void flash(float time, Color color) {
		StartCoroutine(doFlash(time, color));
	}
		
	/// <summary>
	/// Alpha rises from 0 to 1 over the first half and falls back to 0 over the second. With 0.2 s,
	/// t = 0.05 gives 0.5, t = 0.1 gives 1, t = 0.15 gives 0.5. It uses real time, so it still runs
	/// during sleep.
	/// </summary>
	protected IEnumerator doFlash(float totalFlashTime, Color colorToFlash) {
		
		float startTime = Time.realtimeSinceStartup;
		
		float t = Time.realtimeSinceStartup - startTime;
		
		Color startColor = new Color(colorToFlash.r, colorToFlash.g, colorToFlash.b, 0f);
		// Writing sharedMaterial changes the material asset itself, so every renderer using it
		// flashes too.
		flashQuad.GetComponent<Renderer>().sharedMaterial.color = startColor;
		
		while(t < totalFlashTime) {
			Color oldColor = flashQuad.GetComponent<Renderer>().sharedMaterial.color;
			float alpha;
			
			if(t <= totalFlashTime / 2) {
				alpha = (2f / totalFlashTime) * t;
			}
			else {
				alpha = 1f - ( 2f / totalFlashTime ) * (t - (totalFlashTime / 2) );
			}
			flashQuad.GetComponent<Renderer>().sharedMaterial.color = new Color(oldColor.r, oldColor.g, oldColor.b, alpha);
			yield return 0;
			t = Time.realtimeSinceStartup - startTime;
		}
		
		Color endColor = flashQuad.GetComponent<Renderer>().sharedMaterial.color;
		// Alpha is forced to 0 at the end, because the last frame's value may not have reached
		// zero.
		flashQuad.GetComponent<Renderer>().sharedMaterial.color = new Color(endColor.r, endColor.g, endColor.b, 0f);
	}

	// Other shtuf
	protected bool _burnCardsInsteadOfDiscard = false;
	protected bool _usingOneSpell = false;
	protected bool _finishBattleOnEnemyDie = true;

	public bool burnCardsInsteadOfDiscard {
		get { return _burnCardsInsteadOfDiscard; }
		set { _burnCardsInsteadOfDiscard = value; }
	}

	public bool finishBattleOnEnemyDie {
		get { return _finishBattleOnEnemyDie; }
		set { _finishBattleOnEnemyDie = value;}
	}
}

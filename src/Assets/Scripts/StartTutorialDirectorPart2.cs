/*
 * Runs the second tutorial stage as another XML event sequence. startEvent performs each named
 * event, currentEventDone reports when it has finished, and maybeUpdateEvent adds per-frame camera
 * work during a shake. Slow events, such as removing the title card, spawning enemies and counting
 * in the title text, run through a transition callback or a coroutine that clears a flag when it
 * ends. The scripted battle keeps a single battle going across three foes by leaving
 * finishBattleOnEnemyDie off until the last one. Meanwhile a boss sprite's TutorialHealer heals
 * the player at 5 hp or less and can apply a debuff.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Globalization;

public class StartTutorialDirectorPart2 : StageDirector {

	/// <summary>
	/// Clips started by the matching start*Music events through GlobalAudio.
	/// </summary>
	public AudioClip bossConversationMusic;
	public AudioClip monsterMusic;
	public AudioClip themeMusic;

	public GameObject titleCardPrefab;
	public GameObject secondTitleCardPrefab;
	public GameObject basicEnemyPrefab;
	public GameObject bossEnemyPrefab;
	public GameObject zapPrefab;

	/// <summary>
	/// True while the spawnEnemies coroutine runs. enemiesAppear completes once it is false.
	/// </summary>
	protected bool _spawningEnemies = false;

	/// <summary>
	/// Instantiated in setupBattle. It must have a TutorialHealer, because onEndOfAttack and
	/// removeAttackPower call it.
	/// </summary>
	public GameObject bossBattleSpritePrefab;

	protected GameObject _titleCardObj;
	/// <summary>
	/// Looked up in spawnSecondTitleCard and written by countInTitle, so changeTitleText must come
	/// after spawnSecondTitleCard.
	/// </summary>
	protected tk2dTextMesh _titleCardText;
	protected bool _removingTitleCard = false;

	protected bool _waitingForBattleToStart = false;
	protected GameObject _bossBattleObj;

	/// <summary>
	/// The camera position saved when a shake starts. Each jitter is measured from it, and the
	/// camera is restored to it at the end.
	/// </summary>
	protected Vector3 _shakeStartPos;
	protected float _shakeMagnitude = 0f;

	/// <summary>
	/// Set in setupBattle and cleared in deleteFirstThreeEnemies. Healing only happens while it is
	/// true.
	/// </summary>
	protected bool _inBattle;

	protected bool _waitingForEnemyToDie;

	protected bool _titleCountingIn = false;

	/// <summary>
	/// Ids passed to startFightingNewEnemy in setupSecondEnemy and setupThirdEnemy, and to the
	/// spell spawn in spawnAttackSpell.
	/// </summary>
	public string secondEnemyToSpawn = "basic_intro";
	public string thirdEnemyToSpawn = "tutorial_boss";
	public string spellToSpawn = "a_attack_1";

	public override void onBattleStart() {
		_waitingForBattleToStart = false;
	}

	/// <summary>
	/// Heals when the player is at 5 hp or less after an exchange, for example at 5 but not at 6.
	/// Outside the battle window _bossBattleObj may not exist, which is why _inBattle is checked
	/// first.
	/// </summary>
	public override void onEndOfAttack() {
		if (_inBattle && GameManager.instance.playerHp <= 5) {
			_bossBattleObj.GetComponent<TutorialHealer>().healingSequence();
		}
	}

	/// <summary>
	/// Lets waitForEnemyDefeated complete.
	/// </summary>
	public override void onEnemyFinishedDying() {
		_waitingForEnemyToDie = false;
	}

	/// <summary>
	/// Callback of the transition started by removeTitleCard. It destroys the card, fades back out,
	/// and releases the event.
	/// </summary>
	public void finishRemovingTitleCard() {
		Destroy(_titleCardObj);
		TransitionEffect.instance.transitionOut();
		_removingTitleCard = false;
	}

	/// <summary>
	/// Spawns four basic enemies 0.2 s apart, each with a zap sound and effect. It then places the
	/// boss at (7,6), between (7,5) and (7,7), and finally clears _spawningEnemies.
	/// </summary>
	protected IEnumerator spawnEnemies() {
		Vector2[] basicEnemySpawnPositions = new Vector2[] {
			new Vector2(6, 5),
			new Vector2(6, 7),
			new Vector2(7, 5),
			new Vector2(7, 7)
		};

		foreach (Vector2 gridPos in basicEnemySpawnPositions) {
			GameObject tileObj = (GameObject) Instantiate(basicEnemyPrefab);
			tileObj.transform.parent = DungeonManager.instance.transform;
			tileObj.transform.localScale = Vector3.one; // just in case
			
			DungeonTile tile = tileObj.GetComponent<DungeonTile>();
			tile.gridPos = gridPos;
			Vector2 actualPos = DungeonManager.instance.toActualCoord(tile.gridPos);
			tile.x = actualPos.x;
			tile.y = actualPos.y;
			tile.init();
			tile.addSelfToGrid();

			DungeonManager.instance.playZapSound();
			// The zap effect is offset 0.1 units along -z from the tile.
			Instantiate(zapPrefab, tile.transform.position - Vector3.forward*0.1f, Quaternion.identity);

			yield return new WaitForSeconds(0.2f);
		}

		DungeonManager.instance.playZapSound();

		GameObject bossTileObj = (GameObject) Instantiate(bossEnemyPrefab);
		bossTileObj.transform.parent = DungeonManager.instance.transform;
		bossTileObj.transform.localScale = Vector3.one; // just in case
		
		DungeonTile bossTile = bossTileObj.GetComponent<DungeonTile>();
		bossTile.gridPos = new Vector2(7, 6);
		Vector2 bossActualPos = DungeonManager.instance.toActualCoord(bossTile.gridPos);
		bossTile.x = bossActualPos.x;
		bossTile.y = bossActualPos.y;
		bossTile.init();
		bossTile.addSelfToGrid();
		
		Instantiate(zapPrefab, bossTile.transform.position - Vector3.forward*0.1f, Quaternion.identity);

		// Cleared only after the boss exists, so enemiesAppear cannot finish early.
		_spawningEnemies = false;
	}

	protected override void startEvent(XmlElement eventToStart) {
		if (eventToStart.Name == "startConversationMusic") {
			GlobalAudio.instance.stageStartDungeonMusic(bossConversationMusic);
			startNextEvent();
		}
		else if (eventToStart.Name == "stopConversationMusic") {
			GlobalAudio.instance.stageFadeOutDungeonAudio();
			startNextEvent();
		}
		else if (eventToStart.Name == "startMonsterMusic") {
			GlobalAudio.instance.stageStartDungeonMusic(monsterMusic);
			startNextEvent();
		}
		else if (eventToStart.Name == "stopMonsterMusic") {
			GlobalAudio.instance.stageFadeOutDungeonAudio();
			startNextEvent();
		}
		else if (eventToStart.Name == "startThemeMusic") {
			GlobalAudio.instance.stageStartDungeonMusic(themeMusic);
			startNextEvent();
		}
		else if (eventToStart.Name == "spawnTitleCard") {
			// Kept in _titleCardObj for finishRemovingTitleCard to destroy. spawnSecondTitleCard
			// later reuses the same field.
			_titleCardObj = (GameObject) Instantiate(titleCardPrefab);
			startNextEvent();
		}
		else if (eventToStart.Name == "removeTitleCard") {
			// Waits on _removingTitleCard, which only the transition callback clears.
			_removingTitleCard = true;
			TransitionEffect.instance.transitionIn(gameObject, "finishRemovingTitleCard", TransitionEffect.TransitionMode.Random);
		}
		else if (eventToStart.Name == "setupDeck") {
			// Moves the discard pile back into the deck and shuffles it. For example, a deck of 3
			// and a discard of 7 become a deck of 10 and an empty discard.
			DungeonManager.instance.spellID1 = string.Empty; // use no spells during tut

			foreach(string entry in DungeonManager.instance.currentDiscard) {
				DungeonManager.instance.currentDeck.Add(entry);
			}
			// Cleared after the loop, because changing currentDiscard while foreach enumerates it
			// would throw.
			DungeonManager.instance.currentDiscard.Clear();

			GlobalFuncs.shuffle<string>(DungeonManager.instance.currentDeck);
			DungeonManager.instance.deck.updateDeck();

			startNextEvent();
		}
		else if (eventToStart.Name == "shake") {
			DungeonManager.instance.playRumbleSound();
			
			_shakeStartPos = Camera.main.transform.position;

			// The shake ends once _delayCounter is 0 or below. maybeUpdateEvent only jitters the
			// camera while it is above 0.
			_delayCounter = float.Parse(eventToStart.GetAttribute("time"), CultureInfo.InvariantCulture); // use delay for "duration" here

			_shakeMagnitude = float.Parse(eventToStart.GetAttribute("amount"), CultureInfo.InvariantCulture);
		}
		else if (eventToStart.Name == "enemiesAppear") {
			_spawningEnemies = true;
			StartCoroutine(spawnEnemies());
		}
		else if (eventToStart.Name == "startBattle") {
			_waitingForBattleToStart = true;

			// (6,5) is the first basic enemy placed by spawnEnemies. The as-cast gives null if
			// anything else is there.
			DungeonEnemy dungeonEnemy = (DungeonManager.instance.creatureAtPoint(new Vector2(6, 5))) as DungeonEnemy;

			dungeonEnemy.overrideBattleEnemyHp = false; // KEEP!!
			DungeonManager.instance.killEnemyAfterBattle = false;

			DungeonManager.instance.noInfoWindow = true;
			DungeonManager.instance.enterBattle(dungeonEnemy); // start battle against one of the basic enemies
		}
		else if (eventToStart.Name == "setupBattle") {
			// The player moves right by 1, and the boss sprite is placed 1.5 left of that new
			// position, which is 0.5 left of where the player started.
			GameManager.instance.playerTile.transform.position += Vector3.right*1f;

			// spawn the THING
			_bossBattleObj = (GameObject) Instantiate(bossBattleSpritePrefab);
			_bossBattleObj.transform.position = GameManager.instance.playerTile.transform.position - Vector3.right*1.5f;
			_inBattle = true;

			GameManager.instance.discardPile.GetComponent<ButtonOnlyActiveOnPlayerTurn>().enabled = false;
			GameManager.instance.discardPile.GetComponent<SelranexButton>().enabled = false;

			GameManager.instance.finishBattleOnEnemyDie = false; // keep the battle going after a kill
			// The same fall speed is set again for the second enemy in setupSecondEnemy.
			GameManager.instance.currentEnemy.dieFallSpeed = 20f;

			startNextEvent();
		}
		else if (eventToStart.Name == "waitForEnemyDefeated") {
			// Completes when onEnemyFinishedDying clears the flag.
			_waitingForEnemyToDie = true;
			freeManagerState();
		}
		else if (eventToStart.Name == "setupSecondEnemy") {
			// Starts the next foe inside the same battle. This works because
			// finishBattleOnEnemyDie is still false at this point.
			GameManager.instance.startFightingNewEnemy(secondEnemyToSpawn);
			GameManager.instance.currentEnemy.dieFallSpeed = 20f;
			changeManagerState();
			startNextEvent();
		}
		else if (eventToStart.Name == "setupThirdEnemy") {
			GameManager.instance.finishBattleOnEnemyDie = true; // this is it, so we now WANT to leave the battle afterwards!
			GameManager.instance.startFightingNewEnemy(thirdEnemyToSpawn);
			changeManagerState();
			startNextEvent();
		}
		else if (eventToStart.Name == "removeAttackPower") {
			// Requires _bossBattleObj from setupBattle.
			_bossBattleObj.GetComponent<TutorialHealer>().debuffSequence();
			startNextEvent();
		}
		else if (eventToStart.Name == "spawnAttackSpell") {
			// Spawns the spell in the running battle and records it with GlobalManager as earned.
			GameManager.instance.spawnOneSpellInMiddleOfBattle(spellToSpawn);
			GlobalManager.instance.justEarnedSpell(spellToSpawn);

			startNextEvent();
		}
		else if (eventToStart.Name == "waitForEndOfBattle") {
			// Finishes once GameManager.instance is null, after the third enemy's death has ended
			// the battle.
			freeManagerState();
		}
		else if (eventToStart.Name == "deleteFirstThreeEnemies"){
			// Clearing _inBattle first stops onEndOfAttack from healing. These positions are the
			// two basic enemies at (6,5) and (7,5) and the boss at (7,6). dieOnPause is set before
			// each die call.
			_inBattle = false;

			Vector2[] deletePositions = new Vector2[]{			
				new Vector2(6, 5),
				new Vector2(7, 5),
				new Vector2(7, 6)
			};

			DungeonManager.instance.playRumbleSound();

			foreach(Vector2 deletePosition in deletePositions) {
				(DungeonManager.instance.creatureAtPoint(deletePosition) as DungeonEnemy).dieOnPause = true;
				(DungeonManager.instance.creatureAtPoint(deletePosition) as DungeonEnemy).die();
			}

			startNextEvent();
		}
		else if (eventToStart.Name == "deleteRemainingEnemies"){
			// Removes the last two basic enemies left by spawnEnemies.
			Vector2[] deletePositions = new Vector2[]{			
				new Vector2(6, 7),
				new Vector2(7, 7)
			};

			DungeonManager.instance.playRumbleSound();

			foreach(Vector2 deletePosition in deletePositions) {
				(DungeonManager.instance.creatureAtPoint(deletePosition) as DungeonEnemy).dieOnPause = true;
				(DungeonManager.instance.creatureAtPoint(deletePosition) as DungeonEnemy).die();
			}
			startNextEvent();
		}
		else if (eventToStart.Name == "spawnSecondTitleCard") {
			_titleCardObj = (GameObject) Instantiate(secondTitleCardPrefab);
			// Parented to this director, and its text mesh is cached for countInTitle.
			_titleCardObj.transform.parent = this.transform;
			_titleCardText = _titleCardObj.GetComponentInChildren<tk2dTextMesh>();
			startNextEvent();
		}
		else if (eventToStart.Name == "changeTitleText") {
			StartCoroutine(countInTitle());
		}
		else if (eventToStart.Name == "block"){
			changeManagerState();
		}
		else {
			base.startEvent(eventToStart);
		}
	}

	/// <summary>
	/// Counts the displayed number up by 4 per frame, shown with three digits through "D3" (for
	/// example 8 shows as 008). After 125 frames, showing 0 to 496, the text is set to 500, held
	/// for 0.5 s, and then set to 499.
	/// </summary>
	protected IEnumerator countInTitle() {
		_titleCountingIn = true;

		int fortuneNum = 0;
		while (fortuneNum < 500) {
			_titleCardText.text = string.Format("^CFFEAAAFFFortune-^CF0699CFF{0}", fortuneNum.ToString("D3"));
			fortuneNum += 4; // +1 for a slower countup
			// Yielding 0 waits a single frame.
			yield return 0;
		}

		_titleCardText.text = "^CFFEAAAFFFortune-^CF0699CFF500";

		yield return new WaitForSeconds(0.5f);

		_titleCardText.text = "^CFFEAAAFFFortune-^CF0699CFF499";

		// Clearing this flag lets changeTitleText complete.
		_titleCountingIn = false;
	}

	/// <summary>
	/// Returns false with no current event, and sends names not listed here to StageDirector.
	/// </summary>
	protected override bool currentEventDone() {
		if (_currentEvent == null) {
			return false;
		}
		else if (_currentEvent.Name == "removeTitleCard") {
			return !_removingTitleCard;
		}
		else if (_currentEvent.Name == "shake") {
			// Restores the saved camera position once the duration has run out.
			if (_delayCounter <= 0) { // wait for shake event to be over before we say we're done...
				Camera.main.transform.position = _shakeStartPos;
				return true;
			}
			return false;
		}
		else if (_currentEvent.Name == "enemiesAppear") {
			return !_spawningEnemies;
		}
		else if (_currentEvent.Name == "startBattle") {
			return !_waitingForBattleToStart;
		}
		else if (_currentEvent.Name == "waitForEnemyDefeated") {
			return !_waitingForEnemyToDie;
		}
		else if (_currentEvent.Name == "waitForEndOfBattle") {
			// Finishes once the battle's GameManager is gone.
			return (GameManager.instance == null);
		}
		else if (_currentEvent.Name == "changeTitleText") {
			return !_titleCountingIn;
		}
		else if (_currentEvent.Name == "block"){
			// Always false, which holds the director at this event.
			return false;
		}
		return base.currentEventDone();
	}

	/// <summary>
	/// Each call during an active shake sets the camera to the saved start position plus a random
	/// offset between -amount and +amount on x and y. Because the offset is taken from the saved
	/// position, it never accumulates. For example, an amount of 0.2 keeps each axis within 0.2
	/// units.
	/// </summary>
	protected override void maybeUpdateEvent() {
		if (_currentEvent == null) {
			return;
		}

		if (_currentEvent.Name == "shake" && _delayCounter > 0) {
            Camera.main.transform.position = _shakeStartPos
				+ Vector3.right * Random.Range(-_shakeMagnitude, _shakeMagnitude)
				+ Vector3.up    * Random.Range(-_shakeMagnitude, _shakeMagnitude);
        }
	}
}

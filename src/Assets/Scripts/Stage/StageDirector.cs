/*
 * Runs a level's scripted sequence: the element children of an XML file's root become events,
 * started one at a time in document order. beginEventSequence loads the file, saves the active
 * manager's state and starts the first event. startEvent either finishes an event at once by
 * chaining into startNextEvent, or leaves it pending with flags set. Each frame Update asks
 * currentEventDone whether the pending event has completed, using flags, queued triggers, the
 * delay counter or the dungeon's piecesMoving. Script objects are stored by their id attribute so
 * later events can move, animate or remove them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class StageDirector : LevelEvents {

	/// <summary>
	/// When false, onLevelFinishedLoad starts the sequence itself; when true, beginEventSequence
	/// must be called from elsewhere.
	/// </summary>
	public bool requiresManualTrigger;
	/// <summary>
	/// Resources path of the XML script; any "[lvl]" in it is replaced with the current level set
	/// name before loading.
	/// </summary>
	public string eventSequenceFile;

    /// <summary>
    /// Picked by the zero-based index attribute of playMusic and playOneShot events; an index past
    /// the end throws.
    /// </summary>
    public AudioClip[] audioClips;
    /// <summary>
    /// Spawned by zap events and by spawnTile when its zap attribute is "true".
    /// </summary>
    public GameObject zapPrefab;

	/// <summary>
	/// Element children of the script's root in document order, cleared and refilled by each
	/// beginEventSequence.
	/// </summary>
	protected List<XmlElement> _events;
	/// <summary>
	/// Index of the next event to start, not the current one: startNextEvent reads it and then
	/// increments it, so once the first event has started it holds 1.
	/// </summary>
	protected int _currentEventIndex;
	/// <summary>
	/// The event currentEventDone checks each frame; it stays null until a sequence begins, so
	/// Update does nothing before then.
	/// </summary>
	protected XmlElement _currentEvent;

	/// <summary>
	/// The director whose sequence is running; set in beginEventSequence and cleared to null when
	/// the event list runs out.
	/// </summary>
	public static StageDirector currentDirector {
		get {
			return _currentDirector;
		}
	}

	// event helper flags
	protected bool _doneWithSequence;
	/// <summary>
	/// Set by finishChatEvent when a chat window closes; read by both the chat and waitForChatEnd
	/// events.
	/// </summary>
	protected bool _chatDone;
	protected bool _moveDone;
	/// <summary>
	/// Raised by transitionIn and cleared by finishTransition, which the transition effect calls
	/// back by name.
	/// </summary>
	protected bool _waitingForTransition;
    /// <summary>
    /// Raised by forceAddCard and cleared by addCardWindowClosed.
    /// </summary>
    protected bool _waitingForAddCardWindowToClose;
	/// <summary>
	/// Name a waitForChatTrigger event needs to see at the front of _queuedTriggers.
	/// </summary>
	protected string _triggerWereWaitingFor;
	/// <summary>
	/// ignoreMoveInput value saved before a path event forces it on, and put back when that path
	/// finishes.
	/// </summary>
	protected bool _lastIgnoreMoveInput;

    /// <summary>
    /// Seconds left for a delay event; Update lowers it by frame time while it is above zero.
    /// </summary>
    protected float _delayCounter;

	/// <summary>
	/// Saved by changeManagerState for revertManagerState; only the field for the manager that
	/// exists is written.
	/// </summary>
	protected DungeonManager.GameState _lastDungeonState;
	protected GameManager.GameState _lastBattleState;
	/// <summary>
	/// Script ids mapped to scene objects, filled by addTileReference and spawnTile; an event
	/// naming an id that was never stored throws KeyNotFoundException.
	/// </summary>
	protected Dictionary<string,GameObject> _sceneObjects;
	/// <summary>
	/// Triggers in arrival order; beginEventSequence clears it, so triggers that arrive before the
	/// sequence starts are dropped.
	/// </summary>
	protected Queue<string> _queuedTriggers = new Queue<string>();

	protected static StageDirector _currentDirector = null;
	protected DungeonNPCEnemy _currentEnemy;

	public DungeonNPCEnemy currentEnemy {
		get {
			return _currentEnemy;
		}
		set {
			_currentEnemy = value;
		}
	}

	public override void onLevelFinishedLoad() {
		if(!requiresManualTrigger) {
			beginEventSequence();
		}
	}

	/// <summary>
	/// Only queued here; currentEventDone consumes them on a later Update.
	/// </summary>
	public override void onChatTrigger(string triggerName) {
		_queuedTriggers.Enqueue(triggerName);
	}

	/// <summary>
	/// TransitionEffect invokes this by name when a transitionIn finishes; the transitionIn event
	/// then ends on the next Update.
	/// </summary>
	public void finishTransition() {
		_waitingForTransition = false;
	}

	/// <summary>
	/// Resets the index, object dictionary and trigger queue, so calling it again replays the
	/// script from its first event with nothing stored.
	/// </summary>
	public virtual void beginEventSequence() {
		_currentEventIndex = 0;

		// save ref that we are the current stage director
		_currentDirector = this;

		// reset flag
		_doneWithSequence = false;

		// parse xml to read events
		if(_events != null) {
			_events.Clear();
		} else {
			_events = new List<XmlElement>();
		}

		// create events dictionary for storing references to objects
		if(_sceneObjects != null) {
			_sceneObjects.Clear();
		} else {
			_sceneObjects = new Dictionary<string, GameObject>();
		}

		// create queued triggers queue
		if(_queuedTriggers != null) {
			_queuedTriggers.Clear();
		} else {
			_queuedTriggers = new Queue<string>();
		}

		// Example: "Cutscenes/[lvl]/intro" with level set "cave" loads "Cutscenes/cave/intro".
		string replacedFilename = eventSequenceFile.Replace("[lvl]",DungeonManager.currentLevelSetName);
		TextAsset textAsset = Resources.Load<TextAsset>(replacedFilename);

		XmlDocument xDoc = new XmlDocument();
		xDoc.LoadXml(textAsset.text);

		// Only element nodes under the document's first node become events; comments and
		// whitespace between them are skipped.
		foreach(XmlNode eventNode in xDoc.FirstChild.ChildNodes) {
			if(eventNode.NodeType == XmlNodeType.Element) {
				XmlElement eventElement = eventNode as XmlElement;
				_events.Add(eventElement);
			}
		}

		// The manager state is saved before the first event runs, since that event may change the
		// state itself.
		changeManagerState();
		startNextEvent();
	}

	/// <summary>
	/// A present GameManager.instance selects the battle manager, otherwise the dungeon manager is
	/// used; its current state is saved before being switched to StageDirection.
	/// </summary>
	public virtual void changeManagerState() {
		if(GameManager.instance != null) {
			_lastBattleState = GameManager.instance.currentState;
			GameManager.instance.currentState = GameManager.GameState.StageDirection;
		} else {
			_lastDungeonState = DungeonManager.instance.currentState;
			DungeonManager.instance.currentState = DungeonManager.GameState.StageDirection;
		}
	}

	/// <summary>
	/// Puts back whatever the last changeManagerState saved.
	/// </summary>
	public virtual void revertManagerState() {
		if(GameManager.instance != null) {
			GameManager.instance.currentState = _lastBattleState;
		} else {
			DungeonManager.instance.currentState = _lastDungeonState;
		}
	}

	/// <summary>
	/// Ignores the saved state and sets the free-play state instead: PlayerTurn in battle, Running
	/// in the dungeon.
	/// </summary>
	public virtual void freeManagerState() {
		if(GameManager.instance != null) {
			GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
		} else {
			DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		}
	}

	public virtual void setManagerTextState() {
		if(GameManager.instance != null) {
			GameManager.instance.currentState = GameManager.GameState.Text;
		} else {
			DungeonManager.instance.currentState = DungeonManager.GameState.Text;
		}
	}

	/// <summary>
	/// Events that finish at once call back into this method from startEvent, so a run of them
	/// executes recursively within one call until an event that waits is reached or the list ends.
	/// </summary>
	protected virtual void startNextEvent() {
		if(_currentEventIndex < _events.Count) {
			_currentEvent = _events[_currentEventIndex++];
			startEvent(_currentEvent);
		} else {
			// End of script: Update stops checking, the static reference is dropped, and play,
			// music and movement go back to the player.
			_doneWithSequence = true;
			_currentDirector = null;
			freeManagerState();
			GlobalAudio.instance.stageDirectorControlsMusic = false;
            
            // if we left in the middle of a move, allow the player to move again
            DungeonManager.instance.ignoreMoveInput = false;
		}
	}

	/// <summary>
	/// Dispatches on the element name. Events that end at once chain into startNextEvent; the rest
	/// leave state for currentEventDone. currentEventDone returns true for any name it does not
	/// list, so events here that do not chain and are not listed there, such as destroyObject,
	/// removeTile and nextLevel, advance on the next Update, as does a name with no branch.
	/// </summary>
	protected virtual void startEvent(XmlElement eventToStart) {
		if(eventToStart.Name == "waitForChatTrigger") {
			// Whether the trigger has arrived is decided in currentEventDone by scanning the
			// trigger queue.
			_triggerWereWaitingFor = eventToStart.GetAttribute("trigger");
		} else if(eventToStart.Name == "sequenceTrigger") {
			string trigger = eventToStart.GetAttribute("trigger");
			GlobalManager.instance.justSawSequenceTrigger(trigger);
			startNextEvent();
		} else if(eventToStart.Name == "deactivatePauseMenu") {
			DungeonManager.instance.pauseMenuButton.SetActive(false);
			DungeonManager.instance.ignoreMenuOpen = true;
			startNextEvent();
		} else if(eventToStart.Name == "activatePauseMenu") {
			DungeonManager.instance.pauseMenuButton.SetActive(true);
			DungeonManager.instance.ignoreMenuOpen = false;
			startNextEvent();
		} else if(eventToStart.Name == "lockCamera") {
			// for a locked camera we just tell the CameraFollowPlayer to turn off
			// and manually set camera x,y from the xml event
			Camera.main.GetComponent<CameraFollowPlayer>().enabled = false;

			// InvariantCulture makes "2.5" parse the same under any system locale.
			float x = float.Parse(eventToStart.GetAttribute("x"), CultureInfo.InvariantCulture);
			float y = float.Parse(eventToStart.GetAttribute("y"), CultureInfo.InvariantCulture);

			Camera.main.transform.position = new Vector3(x,y,Camera.main.transform.position.z);

			startNextEvent();
		} else if(eventToStart.Name == "unlockCamera") {
			Camera.main.GetComponent<CameraFollowPlayer>().enabled = true;
			startNextEvent();
		} else if(eventToStart.Name == "waitForChatEnd") {
			// for releasing the chat end we need to set the manager back to
			// it's text state, allow the chat script to finish
			setManagerTextState();
		} else if(eventToStart.Name == "chat") {
			// Subscribes finishChatEvent to the close event of whichever manager is active; the
			// event ends when that callback sets _chatDone.
			_chatDone = false;
			string chatFilename = eventToStart.GetAttribute("filename");

			if(GameManager.instance != null) {
				GameManager.instance.chatWindowCloseEvent += finishChatEvent;
				GameManager.instance.activateChatWindow(chatFilename);
			} else {
				DungeonManager.instance.chatWindowCloseEvent += finishChatEvent;
				DungeonManager.instance.activateChatWindow(chatFilename);
			}
		} else if(eventToStart.Name == "chatWithoutBlocking") {
			_chatDone = false;
			string chatFilename = eventToStart.GetAttribute("filename");

			// Same setup as chat, but the script carries on at once and a later waitForChatEnd can
			// wait for the close.
			if(GameManager.instance != null) {
				GameManager.instance.chatWindowCloseEvent += finishChatEvent;
				GameManager.instance.activateChatWindow(chatFilename);
			} else {
				DungeonManager.instance.chatWindowCloseEvent += finishChatEvent;
				DungeonManager.instance.activateChatWindow(chatFilename);
			}

			// start next event right away so chat does not block
			startNextEvent();
		} else if(eventToStart.Name == "addTileReference") {
			// identify the tile by it's x,y or by it's internal pid
			// to use the internal pid we must first search the dungeon
			// for any tile with the pid
			DungeonTile foundTile = null;

			// Scans columns x then rows y, checking the creature grid before the floor grid at
			// each cell; the inner break ends the column and the outer loop condition stops once
			// found, so the first match in that order wins. Example: the same pid on a floor at
			// (0,3) and a creature at (1,0) yields the floor tile at (0,3).
			if(eventToStart.HasAttribute("pid")) {
				string foundPid = eventToStart.GetAttribute("pid");
				for(int x = 0; x < DungeonManager.instance.gridWidth && foundTile == null; x++) {
					for(int y = 0; y < DungeonManager.instance.gridHeight; y++) {
						// check both grids for any match
						DungeonTile creatureTile = DungeonManager.instance.creatureAtPoint(new Vector2(x,y));
						if(creatureTile != null && creatureTile.tileID == foundPid) {
							foundTile = creatureTile;
							break;
						} else {
							DungeonTile floorTile = DungeonManager.instance.floorAtPoint(new Vector2(x,y));
							if(floorTile != null && floorTile.tileID == foundPid) {
								foundTile = floorTile;
								break;
							}
						}
					}
				}
			} else {
				// Without a pid only the creature grid at (x,y) is consulted.
				int x = int.Parse(eventToStart.GetAttribute("x"));
				int y = int.Parse(eventToStart.GetAttribute("y"));

				foundTile = DungeonManager.instance.creatureAtPoint(new Vector2(x,y));
			}

			// store a reference to it in the dictionary
			string key = eventToStart.GetAttribute("id");
			// Replaces any object already stored under this id. If no tile was found, foundTile is
			// null and this line throws.
			_sceneObjects[key] = foundTile.gameObject;

			startNextEvent();

		} else if(eventToStart.Name == "destroyObject") {
			string key = eventToStart.GetAttribute("id");

			// The dictionary entry is kept and this event does not chain, so the next event starts
			// on the following Update.
			UnityEngine.Object.Destroy(_sceneObjects[key]);

		} else if(eventToStart.Name == "moveTile") {
			string key = eventToStart.GetAttribute("id");

			ActiveDungeonTile tile = _sceneObjects[key].GetComponent<ActiveDungeonTile>();

			int x = int.Parse(eventToStart.GetAttribute("x"));
			int y = int.Parse(eventToStart.GetAttribute("y"));

			Vector2 gridDest = new Vector2(x,y);
			Vector2 destCoord = DungeonManager.instance.toActualCoord(gridDest);

			// A speed attribute overrides the tile's default move speed.
			float moveSpeed = tile.defaultMoveSpeed;

			if(eventToStart.HasAttribute("speed")) {
				moveSpeed = float.Parse(eventToStart.GetAttribute("speed"), CultureInfo.InvariantCulture);
			}

			// Player tiles move through moveWithDir; every other tile uses moveToPoint.
			if(tile.hasType(DungeonTile.TileTypes.PLAYER)) {
				(tile as DungeonPlayer).moveWithDir(destCoord,moveSpeed);
			} else {
				tile.moveToPoint(destCoord,moveSpeed);
			}

			// The grid entry is moved from the tile's old gridPos before gridPos is overwritten;
			// swapping these two lines would move the entry from the destination to itself.
			DungeonManager.instance.moveCreaturePoint(tile.gridPos,gridDest);
			tile.gridPos = gridDest;
			// currentEventDone polls piecesMoving, so the event ends once the manager clears it.
			DungeonManager.instance.addMovingPiece(tile);
			DungeonManager.instance.piecesMoving = true;

			freeManagerState();

		} else if(eventToStart.Name == "followPath") {
			string key = eventToStart.GetAttribute("id");

			ActiveDungeonTile tile = _sceneObjects[key].GetComponent<ActiveDungeonTile>();

			// The first child's text is trimmed and split on newlines, one "x,y" pair per line.
			// Example: "0,1" and "2,1" on two lines give points (0,1) and (2,1); a line without a
			// comma throws at xyCoords[1].
			string pathInnerText = eventToStart.FirstChild.InnerText.Trim();

			string[] pathPoints = pathInnerText.Split(new char[] { '\n' });
			Vector2[] points = new Vector2[pathPoints.Length];

			for(int i = 0; i < points.Length; i++) {
				string[] xyCoords = pathPoints[i].Split(new char[] { ',' });
				float x = float.Parse(xyCoords[0], CultureInfo.InvariantCulture);
				float y = float.Parse(xyCoords[1], CultureInfo.InvariantCulture);

				points[i] = new Vector2(x,y);
			}

			float moveSpeed = tile.defaultMoveSpeed;

			if(eventToStart.HasAttribute("speed")) {
				moveSpeed = float.Parse(eventToStart.GetAttribute("speed"), CultureInfo.InvariantCulture);
			}

			// The third argument is false here and true in the relative variants; null passes no
			// follower.
			tile.followPath(points,moveSpeed,false,null);

			DungeonManager.instance.addMovingPiece(tile);
			DungeonManager.instance.piecesMoving = true;

			// Saved so currentEventDone can restore it once movement stops; input is blocked while
			// the path plays.
			_lastIgnoreMoveInput = DungeonManager.instance.ignoreMoveInput;
			DungeonManager.instance.ignoreMoveInput = true;

			freeManagerState();


		} else if(eventToStart.Name == "followRelativePath") {
			string key = eventToStart.GetAttribute("id");

			ActiveDungeonTile tile = _sceneObjects[key].GetComponent<ActiveDungeonTile>();

			string pathInnerText = eventToStart.FirstChild.InnerText.Trim();

			string[] pathPoints = pathInnerText.Split(new char[] { '\n' });
			Vector2[] points = new Vector2[pathPoints.Length];

			for(int i = 0; i < points.Length; i++) {
				string[] xyCoords = pathPoints[i].Split(new char[] { ',' });
				float x = float.Parse(xyCoords[0], CultureInfo.InvariantCulture);
				float y = float.Parse(xyCoords[1], CultureInfo.InvariantCulture);

				points[i] = new Vector2(x,y);
			}

			float moveSpeed = tile.defaultMoveSpeed;

			if(eventToStart.HasAttribute("speed")) {
				moveSpeed = float.Parse(eventToStart.GetAttribute("speed"), CultureInfo.InvariantCulture);
			}

			tile.followPath(points,moveSpeed,true,null);

			DungeonManager.instance.addMovingPiece(tile);
			DungeonManager.instance.piecesMoving = true;

			_lastIgnoreMoveInput = DungeonManager.instance.ignoreMoveInput;
			DungeonManager.instance.ignoreMoveInput = true;

			freeManagerState();

		} else if(eventToStart.Name == "pairFollowRelativePath") {
			// Both tiles get the same point list, each at its own default speed; no speed
			// attribute is read.
			string leaderkey = eventToStart.GetAttribute("id1");
			string followerkey = eventToStart.GetAttribute("id2");

			ActiveDungeonTile leaderTile = _sceneObjects[leaderkey].GetComponent<ActiveDungeonTile>();
			ActiveDungeonTile followerTile = _sceneObjects[followerkey].GetComponent<ActiveDungeonTile>();

			string pathInnerText = eventToStart.FirstChild.InnerText.Trim();

			string[] pathPoints = pathInnerText.Split(new char[] { '\n' });
			Vector2[] points = new Vector2[pathPoints.Length];

			for(int i = 0; i < points.Length; i++) {
				string[] xyCoords = pathPoints[i].Split(new char[] { ',' });
				float x = float.Parse(xyCoords[0], CultureInfo.InvariantCulture);
				float y = float.Parse(xyCoords[1], CultureInfo.InvariantCulture);

				points[i] = new Vector2(x,y);
			}

			leaderTile.followPath(points,leaderTile.defaultMoveSpeed,true,null);
			followerTile.followPath(points,followerTile.defaultMoveSpeed,true,null);

			DungeonManager.instance.addMovingPiece(leaderTile);
			DungeonManager.instance.addMovingPiece(followerTile);
			DungeonManager.instance.piecesMoving = true;

			_lastIgnoreMoveInput = DungeonManager.instance.ignoreMoveInput;
			DungeonManager.instance.ignoreMoveInput = true;

			freeManagerState();

		} else if(eventToStart.Name == "leaderFollowRelativePath") {
			string leaderkey = eventToStart.GetAttribute("leader");
			string followerkey = eventToStart.GetAttribute("follower");

			ActiveDungeonTile leaderTile = _sceneObjects[leaderkey].GetComponent<ActiveDungeonTile>();
			ActiveDungeonTile followerTile = _sceneObjects[followerkey].GetComponent<ActiveDungeonTile>();

			string pathInnerText = eventToStart.FirstChild.InnerText.Trim();

			string[] pathPoints = pathInnerText.Split(new char[] { '\n' });
			Vector2[] points = new Vector2[pathPoints.Length];

			for(int i = 0; i < points.Length; i++) {
				string[] xyCoords = pathPoints[i].Split(new char[] { ',' });
				float x = float.Parse(xyCoords[0], CultureInfo.InvariantCulture);
				float y = float.Parse(xyCoords[1], CultureInfo.InvariantCulture);

				points[i] = new Vector2(x,y);
			}

			// Only the leader is given the path and registered as moving; the follower tile is
			// passed as the last argument instead.
			leaderTile.followPath(points,leaderTile.defaultMoveSpeed,true,followerTile);

			DungeonManager.instance.addMovingPiece(leaderTile);
			DungeonManager.instance.piecesMoving = true;

			_lastIgnoreMoveInput = DungeonManager.instance.ignoreMoveInput;
			DungeonManager.instance.ignoreMoveInput = true;

			freeManagerState();

		} else if(eventToStart.Name == "faceUp") {
			string key = eventToStart.GetAttribute("id");
			ActiveDungeonTile tile = _sceneObjects[key].GetComponent<ActiveDungeonTile>();
			// Facing events change only the animation direction and chain straight on.
			tile.setAnimDirection(ActiveDungeonTile.Dir.Up);

			startNextEvent();

		} else if(eventToStart.Name == "faceRight") {
			string key = eventToStart.GetAttribute("id");
			ActiveDungeonTile tile = _sceneObjects[key].GetComponent<ActiveDungeonTile>();
			tile.setAnimDirection(ActiveDungeonTile.Dir.Right);

			startNextEvent();

		} else if(eventToStart.Name == "faceDown") {
			string key = eventToStart.GetAttribute("id");
			ActiveDungeonTile tile = _sceneObjects[key].GetComponent<ActiveDungeonTile>();
			tile.setAnimDirection(ActiveDungeonTile.Dir.Down);

			startNextEvent();

		} else if(eventToStart.Name == "faceLeft") {
			string key = eventToStart.GetAttribute("id");
			ActiveDungeonTile tile = _sceneObjects[key].GetComponent<ActiveDungeonTile>();
			tile.setAnimDirection(ActiveDungeonTile.Dir.Left);

			startNextEvent();

		} else if(eventToStart.Name == "setAnimInt") {
			string key = eventToStart.GetAttribute("id");
			Animator animator = _sceneObjects[key].GetComponentInChildren<Animator>();
			string animKey = eventToStart.GetAttribute("key");
			// Parsed with the current culture, unlike the float attributes.
			int animValue = int.Parse(eventToStart.GetAttribute("value"));
			animator.SetInteger(animKey,animValue);

			startNextEvent();

		} else if(eventToStart.Name == "setAnimBool") {
			string key = eventToStart.GetAttribute("id");
			Animator animator = _sceneObjects[key].GetComponentInChildren<Animator>();
			string animKey = eventToStart.GetAttribute("key");
			// Only the exact string "true" sets the bool; any other value, including "True", sets
			// false.
			bool animValue = (eventToStart.GetAttribute("value") == "true");
			animator.SetBool(animKey,animValue);

			startNextEvent();

		} else if(eventToStart.Name == "playAnim") {
			string key = eventToStart.GetAttribute("id");
			Animator animator = _sceneObjects[key].GetComponentInChildren<Animator>();
			string animKey = eventToStart.GetAttribute("key");
			animator.Play(animKey);

			startNextEvent();

		} else if(eventToStart.Name == "flipSpriteX") {
			string key = eventToStart.GetAttribute("id");
			SpriteRenderer sprite = _sceneObjects[key].GetComponentInChildren<SpriteRenderer>();
            // Here the flag is "yes"; any other value, including "true", unflips the sprite.
            sprite.flipX = (eventToStart.GetAttribute("flip") == "yes");

			startNextEvent();

		} else if(eventToStart.Name == "disableMoveInput") {
			DungeonManager.instance.ignoreMoveInput = true;
			startNextEvent();
        } else if(eventToStart.Name == "showWeaponStats") {
            DungeonManager.instance.showWeaponStats = true;
            startNextEvent();
        } else if(eventToStart.Name == "delay") {
            // Returns the manager to StageDirection for the wait. Example: time="1.5" at 60 frames
            // per second ends after about 90 frames.
            changeManagerState();
			float time = float.Parse(eventToStart.GetAttribute("time"), CultureInfo.InvariantCulture);
			_delayCounter = time;
		} else if(eventToStart.Name == "transitionIn") {
			_waitingForTransition = true;
			// TransitionEffect calls finishTransition on this object by name when the transition
			// finishes.
			TransitionEffect.instance.transitionIn(this.gameObject,"finishTransition",TransitionEffect.TransitionMode.Random);

		} else if(eventToStart.Name == "transitionOut") {
			TransitionEffect.instance.transitionOut();
			startNextEvent();

		} else if(eventToStart.Name == "changeWorld") {
			// The level set name is written before the transition so the reload uses it. In battle
			// GameManager's reloadDungeonScene is the callback; in the dungeon finishChangingWorld
			// is, and currentEventDone waits until the dungeon state leaves Transition.
			if(GameManager.instance != null) {
				GameManager.instance.currentState = GameManager.GameState.Transition;

				DungeonManager.currentLevelSetName = eventToStart.GetAttribute("name");
				TransitionEffect.instance.transitionIn(GameManager.instance.gameObject,"reloadDungeonScene",TransitionEffect.TransitionMode.Random);
			} else {
				DungeonManager.instance.currentState = DungeonManager.GameState.Transition;

				DungeonManager.currentLevelSetName = eventToStart.GetAttribute("name");
				TransitionEffect.instance.transitionIn(this.gameObject,"finishChangingWorld",TransitionEffect.TransitionMode.Random);
			}
		} else if(eventToStart.Name == "nextLevel") {
			if(GameManager.instance != null) {
				GameManager.instance.currentState = GameManager.GameState.Transition;

				TransitionEffect.instance.transitionIn(GameManager.instance.gameObject,"nextLevelDungeonScene",TransitionEffect.TransitionMode.Random);
			} else {
				DungeonManager.instance.startSwitchToNextLevel(TransitionEffect.TransitionMode.Random);
			}
		} else if(eventToStart.Name == "changeLevel") {
			// Stores one less than the level attribute, then starts the same switch nextLevel
			// uses; example: level="4" sets index 3.
			int levelIndex = int.Parse(eventToStart.GetAttribute("level"));
			DungeonManager.instance.currentLevelIndex = levelIndex - 1;

			if(GameManager.instance != null) {
				GameManager.instance.currentState = GameManager.GameState.Transition;

				TransitionEffect.instance.transitionIn(GameManager.instance.gameObject,"nextLevelDungeonScene",TransitionEffect.TransitionMode.Random);
			} else {
				DungeonManager.instance.startSwitchToNextLevel(TransitionEffect.TransitionMode.Random);
			}


		} else if(eventToStart.Name == "controlMusic") {
			GlobalAudio.instance.stageDirectorControlsMusic = true;

			startNextEvent();

		} else if(eventToStart.Name == "incrementDay") {
			GlobalManager.instance.goToNextDay();
			startNextEvent();

		} else if(eventToStart.Name == "forceAddCard") {
            // The event ends only after addCardWindowClosed clears this flag.
            _waitingForAddCardWindowToClose = true;
            string cardId = eventToStart.GetAttribute("card_id");

            // back_of_deck defaults to true when absent; when present only the exact string "true"
            // keeps it true.
            bool backOfDeck = true;
            if(eventToStart.HasAttribute("back_of_deck")) {
                backOfDeck = (eventToStart.GetAttribute("back_of_deck") == "true");
            }

            DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
            DungeonManager.instance.addCardWindow.activateForceCardWindow(this.gameObject,cardId,backOfDeck);

        } else if(eventToStart.Name == "spawnTile") {
			int x = int.Parse(eventToStart.GetAttribute("x"));
			int y = int.Parse(eventToStart.GetAttribute("y"));

            GameObject prefab = null;

            // we can load by pid (which will search all local prefabs in prefab generator)
            if(eventToStart.HasAttribute("pid")) {
                prefab = DungeonManager.instance.currentGenerator.tilePrefabFromID(eventToStart.GetAttribute("pid"));
			} else {
				// Without a pid, the zero-based index selects one of the generator's local
				// prefabs.
				int index = int.Parse(eventToStart.GetAttribute("index"));
                prefab = DungeonManager.instance.currentGenerator.getLocalPrefab(index);
			}

            // check to see if we should zap in the object
            bool zap = false;
            if(eventToStart.HasAttribute("zap")) {
                zap = (eventToStart.GetAttribute("zap") == "true");
            }

            // we instantiate this prefab at that location in the grid
            // and then add it to the dictionary
            GameObject sceneObject = MonoBehaviour.Instantiate(prefab) as GameObject;
            // The tile is parented under the dungeon manager at unit scale, and its grid position
            // is converted by toActualCoord into tile.x and tile.y before init and addSelfToGrid.
            sceneObject.transform.parent = DungeonManager.instance.transform;
			sceneObject.transform.localScale = Vector3.one;
            DungeonTile tile = sceneObject.GetComponent<DungeonTile>();
			tile.gridPos = new Vector2(x,y);
			Vector2 posToWorld = DungeonManager.instance.toActualCoord(tile.gridPos);
			tile.x = posToWorld.x;
			tile.y = posToWorld.y;
			tile.init();
			tile.addSelfToGrid();
            
			string key = eventToStart.GetAttribute("id");
			_sceneObjects[key] = tile.gameObject;

            // if we want the tile zapped in, instantiate a zap effect and
            // play one time zap sound
            if(zap) {
                // The effect sits at the tile's position with z lowered by 0.1.
                MonoBehaviour.Instantiate(zapPrefab,tile.transform.position - Vector3.forward*0.1f,Quaternion.identity);
                DungeonManager.instance.playZapSound();

            }

			startNextEvent();

		} else if(eventToStart.Name == "removeTile") {
			string key = eventToStart.GetAttribute("id");
			// The grid cell to clear is chosen by isFloorTile and taken from the tile's gridPos;
			// the id stays in the dictionary, and the event advances on the next Update.
			GameObject tileToRemove = _sceneObjects[key];

			DungeonTile tileToRemoveScrip = tileToRemove.GetComponent<DungeonTile>();
			if(DungeonManager.isFloorTile(tileToRemoveScrip)) {
				DungeonManager.instance.removeFloorTileFromGrid(tileToRemoveScrip.gridPos);
			} else {
				DungeonManager.instance.removeCreatureFromGrid(tileToRemoveScrip.gridPos);
			}

			MonoBehaviour.Destroy(tileToRemove);

		} else if(eventToStart.Name == "stopMusic") {
            GlobalAudio.instance.fadeOutDungeonAudio();
            GlobalAudio.instance.stopDungeonMusicAfterFade();
			startNextEvent();

		} else if(eventToStart.Name == "overrideDefaultMusic") {
			// Clearing the level's music means dungeonMusic no longer names a default track for
			// the level.
			DungeonManager.instance.currentLevelDescriptor.dungeonMusic = null;
			startNextEvent();

		} else if(eventToStart.Name == "playMusic") {
			int index = int.Parse(eventToStart.GetAttribute("index"));
			GlobalAudio.instance.startDungeonMusic(audioClips[index]);
			startNextEvent();

		} else if(eventToStart.Name == "playOneShot") {
			int index = int.Parse(eventToStart.GetAttribute("index"));
			GlobalAudio.instance.playOneShot(audioClips[index]);
			startNextEvent();
		} else if(eventToStart.Name == "waitForPiecesNotMoving") {
			// do nothing
		} else if(eventToStart.Name == "startEnemyTurn") {
            // piecesMoving is raised here so currentEventDone waits until the enemy turns finish
            // moving.
            DungeonManager.instance.performEnemyTurns();
            DungeonManager.instance.piecesMoving = true;
        } else if(eventToStart.Name == "battleCurrentEnemy") {

			// With no enemy set nothing happens and the event advances on the next Update; with
			// one, the sequence is marked done so Update stops checking.
			if(_currentEnemy != null) {
	            freeManagerState(); // since we enter battle, don't stay in text as we leave
	            _doneWithSequence = true;

	            _currentEnemy.activateTooltip();
	            _currentEnemy.startBattleConfirm();

				// need to reset our state so that the battle does not start "in_battle" state
				DungeonManager.instance.currentState = DungeonManager.GameState.Text;
			}

		} else if(eventToStart.Name == "grantMoney") {
			int money = int.Parse(eventToStart.GetAttribute("money"));
			string key = eventToStart.GetAttribute("id");

			// to make it easy to spawn text, use a game object to get the location
			GameObject gameObj = _sceneObjects[key];

			// actually add the money
			DungeonManager.instance.playerMoney += money;

			// use neutral spawn fly text that won't destroy itself
			DungeonManager.instance.spawnNeutralFlyText((Vector2)gameObj.transform.position,
				String.Format("+${0}",money),
				DungeonManager.instance.playerMoneyText.gameObject,
				new Vector2(2.0f,-0.4f));

			DungeonManager.instance.playCashSound();

			// no end of fly text callback, we can advance the script without actually waiting
			// for it to end
			startNextEvent();
		} else if(eventToStart.Name == "zap") {
			int x = int.Parse(eventToStart.GetAttribute("x"));
			int y = int.Parse(eventToStart.GetAttribute("y"));

			Vector2 newPos = DungeonManager.instance.toActualCoord(new Vector2(x,y));

			// Grid coordinates go through toActualCoord to the dungeon's local space, then
			// TransformPoint to world space; z is then set to -1.
			Vector3 pos = DungeonManager.instance.transform.TransformPoint((Vector3)newPos);
			MonoBehaviour.Instantiate(zapPrefab,new Vector3(pos.x,pos.y,-1),Quaternion.identity);
			DungeonManager.instance.playExplosionSound();

			// no end of effect callback, we can advance the script without actually waiting
			// for it to end
			startNextEvent();

		} else if(eventToStart.Name == "spawnMagicEffect") {
			string key = eventToStart.GetAttribute("id");

			// use a game object to get the location
			GameObject gameObj = _sceneObjects[key];
			SpriteRenderer sprite = gameObj.GetComponentInChildren<SpriteRenderer>();

			DungeonManager.instance.spawnMagicEffect(sprite);

			// no end of effect callback, we can advance the script without actually waiting
			// for it to end
			startNextEvent();
        } else if(eventToStart.Name == "block") {
            // The manager stays in StageDirection and currentEventDone always returns false for
            // block, so this class never advances past it.
            changeManagerState();
        }
    }

	/// <summary>
	/// Transition callback for changeWorld in the dungeon: reloads the scene through whichever
	/// manager exists, then starts the transition out.
	/// </summary>
	public void finishChangingWorld() {
		if(GameManager.instance != null) {
			GameManager.instance.reloadDungeonScene();
		} else {
			DungeonLoader.instance.reloadDungeonScene();
		}

		TransitionEffect.instance.transitionOut();
	}

	/// <summary>
	/// Also puts the manager back in StageDirection after the chat window closes.
	/// </summary>
	public void finishChatEvent() {
		_chatDone = true;
        changeManagerState();
	}

    /// <summary>
    /// Clears the flag forceAddCard waits on and puts the manager back in StageDirection.
    /// </summary>
    public virtual void addCardWindowClosed() {
        _waitingForAddCardWindowToClose = false;
        changeManagerState();
    }

	/// <summary>
	/// Hook run at the end of each Update; it returns at once here.
	/// </summary>
	protected virtual void maybeUpdateEvent() {
		if(_currentEvent == null) {
			return;
		}
	}

	/// <summary>
	/// False while no event has started; any name not listed below falls through to true.
	/// </summary>
	protected virtual bool currentEventDone() {
		if(_currentEvent == null) {
			return false;
		}
		if(_currentEvent.Name == "waitForChatTrigger") {
			// we should check queued triggers here
			while(_queuedTriggers.Count > 0 && _queuedTriggers.Peek() != _triggerWereWaitingFor) {
				_queuedTriggers.Dequeue();
			}
			if(_queuedTriggers.Count > 0 && _queuedTriggers.Peek() == _triggerWereWaitingFor) {
				_queuedTriggers.Dequeue();
				return true;
			}
			return false;
		}
		if(_currentEvent.Name == "waitForChatEnd") {
			return _chatDone;
		}
		if(_currentEvent.Name == "chat") {
			return _chatDone;
		}
		if(_currentEvent.Name == "delay") {
			return (_delayCounter <= 0);
		}
		if(_currentEvent.Name == "waitForChatEnd") {
			if(GameManager.instance == null && !DungeonManager.instance.chatWindow.isUp) {
				return true;
			}
			return _chatDone;
		}
		if(_currentEvent.Name == "moveTile") {
			return !DungeonManager.instance.piecesMoving;
		}
		if(_currentEvent.Name == "followPath" || _currentEvent.Name == "followRelativePath" || _currentEvent.Name == "pairFollowRelativePath" || _currentEvent.Name == "leaderFollowRelativePath") {
			// While a path plays in the dungeon, the manager is set back to free play whenever it
			// is found in StageDirection.
			if(GameManager.instance == null && DungeonManager.instance.currentState == DungeonManager.GameState.StageDirection) {
				freeManagerState();
			}

			// when done, reset to the way it was before we started the last path
			if(!DungeonManager.instance.piecesMoving) {
				DungeonManager.instance.ignoreMoveInput = _lastIgnoreMoveInput;
				return true;
			}
			return false;
		}
		if(_currentEvent.Name == "transitionIn") {
			return !_waitingForTransition;
		}
		if(_currentEvent.Name == "changeWorld") {
			// Polls the dungeon state even in battle, where changeWorld set GameManager's state
			// instead.
			return !(DungeonManager.instance.currentState == DungeonManager.GameState.Transition);
		}
        if(_currentEvent.Name == "forceAddCard") {
            return !_waitingForAddCardWindowToClose;
        }
        if(_currentEvent.Name == "waitForPiecesNotMoving" || _currentEvent.Name == "startEnemyTurn") {
            return !DungeonManager.instance.piecesMoving;
        }
        if(_currentEvent.Name == "block") {
            return false;
        }

		return true;
	}

	/// <summary>
	/// Completion is checked before the delay decrement, so a delay started during this frame is
	/// already lowered once before its first check.
	/// </summary>
	public virtual void Update() {
		if(_doneWithSequence) {
			return;
		}

		if(currentEventDone()) {
			startNextEvent();
		}

		if(_delayCounter > 0) {
			_delayCounter -= Time.deltaTime;
		}

		maybeUpdateEvent();
	}
}

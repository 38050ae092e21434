/*
 * Void tile on the floor layer that acts as a trap and, when triggered, sends the player into an
 * encounter room. init sets its tile flags and starting direction; while visible, Start and each
 * takeTurn reveal sweeper clues around it. activateTrap optionally shows an intro chat, then
 * startEnteringEncounter covers the screen and half a second later enterEncounter loads a random
 * room. takeTurn moves it by MoveType through tryToMoveToPointOnTurn, which shifts it in the floor
 * grid.
 */
using UnityEngine;

public class DungeonEncounterWarp : DungeonEnemy
{
	protected ActiveDungeonTile.Dir moveDir;
	public GameObject voidShroudObj;
	
	public enum MoveType {
		Horizontal, Vertical, Random, None
	}
	public MoveType moveType = MoveType.None;
	
	public string[] possibleEncounterRooms;
	
	public bool hidden;
	public string introChatFilename;


	public override void init()
    {
		base.init();
			
		// Horizontal starts moving right and Vertical up; the direction flips whenever a move is
		// blocked.
		type = DungeonTile.TileTypes.ENCOUNTER_WARP | DungeonTile.TileTypes.TRAP | DungeonTile.TileTypes.FLOOR;
		if (moveType == MoveType.Horizontal) {
			moveDir = ActiveDungeonTile.Dir.Right;
		} else if (moveType == MoveType.Vertical) {
			moveDir = ActiveDungeonTile.Dir.Up;
		}
		
		if (hidden) {
			_anim.Play("VoidHidden");
		}
	}
	
	void Start() {
		if (!hidden) {
			SweeperLevelGenerator generator = DungeonManager.instance.currentGenerator as SweeperLevelGenerator;
			if (generator != null) {
				// Reveals clues for the 3x3 block centred here, e.g. at (4,6) the cells x 3 to 5
				// and y 5 to 7; only SweeperLevelGenerator levels take part.
				for (int i = (int)_gridPos.x-1; i <= (int)_gridPos.x+1; i++) {
					for (int j = (int)_gridPos.y-1; j <= (int)_gridPos.y+1; j++) {
						generator.maybeRevealClue(new Vector2(i, j));
					}
				}
			}
		}
	}
	
    public override void activateTrap() {
		if (hidden) {
			_anim.Play("VoidAppearing");
		}
		// With an intro chat, entering waits until the chat window closes; otherwise it starts at
		// once.
		if (introChatFilename != null && introChatFilename != string.Empty) {
			DungeonManager.instance.chatWindowCloseEvent += startEnteringEncounter;
			DungeonManager.instance.activateChatWindow(introChatFilename);
		} else {
			startEnteringEncounter();
		}
    }
	
	public void startEnteringEncounter() {
		voidShroudObj.SetActive(true);
		
		DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
		// Invoke looks up enterEncounter by name, so overrides get the same half-second delay.
		Invoke("enterEncounter", .5f);
	}
    public virtual void enterEncounter() {
		string encounterRoomFilename = GlobalFuncs.getRandom(possibleEncounterRooms);
		// Example: with level set L1, "[lvl]/room1" loads Levels/L1/Rooms/room1, while "room1"
		// loads EncounterRooms/room1.
		if (encounterRoomFilename.StartsWith("[lvl]")) {
			encounterRoomFilename = encounterRoomFilename.Replace("[lvl]", string.Format("Levels/{0}/Rooms", DungeonManager.currentLevelSetName));
		} else {
			encounterRoomFilename = string.Format("EncounterRooms/{0}", encounterRoomFilename);
		}

		GameObject encounterRoomObject = (GameObject)Resources.Load(encounterRoomFilename, typeof(GameObject));

		DungeonManager.instance.startEnteringEncounterRoom(encounterRoomObject, this, null);
    }

	
	public override void takeTurn()
    {
        // The turn is marked finished first, so the early returns below still end it.
        _isOurTurn = false;
		
		if (!hidden) {
			SweeperLevelGenerator generator = DungeonManager.instance.currentGenerator as SweeperLevelGenerator;
			if (generator != null) {
				for (int i = (int)_gridPos.x-1; i <= (int)_gridPos.x+1; i++) {
					for (int j = (int)_gridPos.y-1; j <= (int)_gridPos.y+1; j++) {
						generator.maybeRevealClue(new Vector2(i, j));
					}
				}
			}
		}
		
if (moveType == MoveType.None) return;

		DungeonTile anyCreatureHere = DungeonManager.instance.creatureAtPoint(_gridPos);
		// A warp the player is standing on stays put.
		if (anyCreatureHere != null && anyCreatureHere.hasType(DungeonTile.TileTypes.PLAYER)) return;

		if (moveType == MoveType.Horizontal) {

			Vector2 tryingToMovePoint = _gridPos + Vector2.right;
			if (moveDir == ActiveDungeonTile.Dir.Left) {
				tryingToMovePoint = _gridPos - Vector2.right;
			}

			// Blocked in the current direction: reverse and try once more; if that also fails it
			// stays this turn.
			if (!tryToMoveToPointOnTurn(tryingToMovePoint)) {
				if (moveDir == ActiveDungeonTile.Dir.Left) {
					moveDir = ActiveDungeonTile.Dir.Right;
					tryingToMovePoint = _gridPos + Vector2.right;
				} else {
					moveDir = ActiveDungeonTile.Dir.Left;
					tryingToMovePoint = _gridPos - Vector2.right;
				}
				tryToMoveToPointOnTurn(tryingToMovePoint);
			}
		} else if (moveType == MoveType.Vertical) {
			Vector2 tryingToMovePoint = _gridPos + Vector2.up;
			if (moveDir == ActiveDungeonTile.Dir.Down) {
				tryingToMovePoint = _gridPos - Vector2.up;
			}
			
			if (!tryToMoveToPointOnTurn(tryingToMovePoint)) {
				if (moveDir == ActiveDungeonTile.Dir.Down) {
					moveDir = ActiveDungeonTile.Dir.Up;
					tryingToMovePoint = _gridPos + Vector2.up;
				} else {
					moveDir = ActiveDungeonTile.Dir.Down;
					tryingToMovePoint = _gridPos - Vector2.up;
				}
				tryToMoveToPointOnTurn(tryingToMovePoint);
			}
		} else if (moveType == MoveType.Random) {
			Vector2[] deltas = new Vector2[4];
			deltas[0] = _gridPos + Vector2.up;
			deltas[1] = _gridPos + Vector2.right;
			deltas[2] = _gridPos - Vector2.up;
			deltas[3] = _gridPos - Vector2.right;
			// Neighbours are tried in shuffled order and the first successful move ends the turn.
			GlobalFuncs.shuffle(deltas);
			
			foreach (Vector2 tryingToMovePoint in deltas) {
				if (tryToMoveToPointOnTurn(tryingToMovePoint)) {
					break;
				}
			}
		}
    }
	
	override protected bool tryToMoveToPointOnTurn(Vector2 tryingToMovePoint) {
        //make sure the point is in the grid
        if (!DungeonManager.instance.inGrid(tryingToMovePoint))
            return false;
		
        //want to move to floor
        DungeonTile floorTileAtPoint = DungeonManager.instance.floorAtPoint(tryingToMovePoint);
        // Only points without a floor tile can be entered, since the warp itself occupies the
        // floor layer.
        if (floorTileAtPoint != null)
            return false;
		
		
		//see if there's a creature there
        DungeonTile creatureTile = DungeonManager.instance.creatureAtPoint(tryingToMovePoint);
		
		//if we move forward and hit the player, just do a normal turn
		if (creatureTile != null && creatureTile.hasType(DungeonTile.TileTypes.PLAYER)) {
			// Bumping the player counts as a move without moving when either flag is set;
			// otherwise the code below moves onto the player's point.
			if (DungeonManager.instance.enemyWillAttackPlayerOnQuiet || DungeonManager.instance.inBattle) {
				return true;
			}
		}
		
		if (creatureTile != null && !creatureTile.hasType(DungeonTile.TileTypes.PLAYER)) {
			return false;
		}
        moveToPoint(DungeonManager.instance.toActualCoord(tryingToMovePoint), defaultMoveSpeed);
        // The floor grid is updated before _gridPos, because moveFloorPoint needs the old
        // position.
        DungeonManager.instance.moveFloorPoint(_gridPos, tryingToMovePoint);
        _gridPos = tryingToMovePoint;
		
		return true;
    }
	
	public override void die() {
		DungeonManager.instance.removeEnemy(this);
		
		//remove this from our grid
		DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
		
		Destroy(gameObject);
	}


}

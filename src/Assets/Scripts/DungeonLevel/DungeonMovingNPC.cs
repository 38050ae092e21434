/*
 * A wandering NPC enemy that can be talked to. init picks a random sprite and hands out the shared
 * bar_monster chat files in order, one per instance, through the static nextChatIndex; that index
 * resets when any instance is destroyed. takeTurn moves by MoveType: Horizontal and Vertical
 * patrols reverse when blocked, and Random tries the four neighbours in shuffled order. While play
 * is idle and the player is adjacent, Update checks whether the player is boxed in on all four
 * sides. If so, a chat plays and, when it closes, the player is moved to startPos behind a
 * transition.
 */
using System;
using UnityEngine;

public class DungeonMovingNPC : DungeonEnemy
{
	/// <summary>
	/// Fifteen entries. From the sixteenth NPC initialised onward, the NPC keeps whatever
	/// chatFilename it already had.
	/// </summary>
	protected static string[] sharedChatFiles = new string[] {
		"Levels/[lvl]/Chat/bar_monster_0",
		"Levels/[lvl]/Chat/bar_monster_1",
		"Levels/[lvl]/Chat/bar_monster_2",
		"Levels/[lvl]/Chat/bar_monster_3",
		"Levels/[lvl]/Chat/bar_monster_4",
		"Levels/[lvl]/Chat/bar_monster_5",
		"Levels/[lvl]/Chat/bar_monster_6",
		"Levels/[lvl]/Chat/bar_monster_7",
		"Levels/[lvl]/Chat/bar_monster_8",
		"Levels/[lvl]/Chat/bar_monster_9",
		"Levels/[lvl]/Chat/bar_monster_10",
		"Levels/[lvl]/Chat/bar_monster_11",
		"Levels/[lvl]/Chat/bar_monster_12",
		"Levels/[lvl]/Chat/bar_monster_13",
		"Levels/[lvl]/Chat/bar_monster_14",
	};

	static public int nextChatIndex = 0;
	/// <summary>
	/// Grid cell the player is sent to when trapped.
	/// </summary>
	protected static Vector2 startPos = new Vector2(19, 9);

	public Sprite[] maybeSprites;
	
	// ---------------------------------
	// Settings
	
	public enum MoveType
	{
		Horizontal,
		Vertical,
		Random,
		None,
	}
	public MoveType moveType = MoveType.None;
	
	// ---------------------------------
	
	protected Dir moveDir;
	public SpriteRenderer chatKeyPrompt;
	public string chatFilename;
	
	// ------------------------------------------------------------------------------------
	// Unity Interface
	
	void OnDestroy()
	{
		nextChatIndex = 0;
	}
	
	override public void init()
	{
		// Reads the current sprite first so it is kept when maybeSprites is empty; the sprite is
		// written back at the end of init.
		Sprite theSprite = this.GetComponentInChildren<SpriteRenderer>().sprite;
		if(maybeSprites != null && maybeSprites.Length > 0)
		{
			theSprite = GlobalFuncs.getRandom(maybeSprites);
		}
		if(nextChatIndex  < sharedChatFiles.Length)
		{
			chatFilename = sharedChatFiles[nextChatIndex];
			nextChatIndex++;
		}

		base.init();
        type = DungeonTile.TileTypes.MOVING_NPC | DungeonTile.TileTypes.NPC;
        
		// Random and None leave moveDir at its default.
		if(moveType == MoveType.Horizontal)
		{
			moveDir = Dir.Right;
		}
		else if(moveType == MoveType.Vertical)
		{
			moveDir = Dir.Up;
		}


		this.GetComponentInChildren<SpriteRenderer>().sprite = theSprite;
	}
	
	override public void takeTurn()
	{
		// Cleared first, so the turn ends even when the NPC does not move.
		_isOurTurn = false;
		if(moveType == MoveType.None)
		{
			return;
		}
		else if(moveType == MoveType.Horizontal)
		{
			Vector2 tryingToMovePoint = _gridPos + Vector2.right;
			if(moveDir == Dir.Left)
			{
				tryingToMovePoint = _gridPos - Vector2.right;
			}

			// Trace: at (5,3) heading Right with (6,3) blocked, moveDir flips to Left and (4,3) is
			// tried. If that cell is also blocked, the NPC stays put but heads Left next turn.
			if(tryToMoveToPointOnTurn(tryingToMovePoint) == false)
			{
				if(moveDir == Dir.Left)
				{
					moveDir = Dir.Right;
					tryingToMovePoint = _gridPos + Vector2.right;
				}
				else
				{
					moveDir = Dir.Left;
					tryingToMovePoint = _gridPos - Vector2.right;
				}
				tryToMoveToPointOnTurn(tryingToMovePoint);
			}
		}
		else if(moveType == MoveType.Vertical)
		{
			Vector2 tryingToMovePoint = _gridPos + Vector2.up;
			if(moveDir == Dir.Down)
			{
				tryingToMovePoint = _gridPos - Vector2.up;
			}

			if(tryToMoveToPointOnTurn(tryingToMovePoint) == false)
			{
				if(moveDir == Dir.Down)
				{
					moveDir = Dir.Up;
					tryingToMovePoint = _gridPos + Vector2.up;
				}
				else
				{
					moveDir = Dir.Down;
					tryingToMovePoint = _gridPos - Vector2.up;
				}
				tryToMoveToPointOnTurn(tryingToMovePoint);
			}
		}
		else if(moveType == MoveType.Random)
		{
			// Candidates are up, right, down and left, shuffled. The first free cell wins; if all
			// four are blocked, the NPC does not move.
			Vector2[] checkDirs = new Vector2[4];
			checkDirs[0] = _gridPos + Vector2.up;
			checkDirs[1] = _gridPos + Vector2.right;
			checkDirs[2] = _gridPos - Vector2.up;
			checkDirs[3] = _gridPos - Vector2.right;

			GlobalFuncs.shuffle(checkDirs);

			foreach(Vector2 tryingToMovePoint in checkDirs)
			{
				if(tryToMoveToPointOnTurn(tryingToMovePoint) == true)
				{
					break;
				}
			}
		}
	}

	override public void Update()
	{
		base.Update();
		
		bool facingPlayer = false;
		// The prompt is only managed when this NPC has a chat file.
		if(chatKeyPrompt != null && chatFilename != string.Empty && chatFilename != null)
		{
			if(DungeonManager.instance.playerCanMove)
			{
				bool playerFacingUs = false;

				foreach(DungeonManager.Dir dir in DungeonManager.cardinalDirs)
				{
					Vector2 point = DungeonManager.pointFromDir(_gridPos, dir);
					if(DungeonManager.instance.inGrid(point))
					{
						DungeonTile tile = DungeonManager.instance.creatureAtPoint(point);
						if(tile != null && tile.hasType(DungeonTile.TileTypes.PLAYER))
						{
							DungeonPlayer player = tile as DungeonPlayer;
							// facingPlayer only means the player is adjacent and drives the
							// surround check; playerFacingUs drives the prompt.
							facingPlayer = true;

							if(dir == DungeonManager.Dir.Up)
							{
								playerFacingUs = player.lastMoveDir == Dir.Down;
							}
							else if(dir == DungeonManager.Dir.Right)
							{
								playerFacingUs = player.lastMoveDir == Dir.Left;
							}
							else if(dir == DungeonManager.Dir.Down)
							{
								playerFacingUs = player.lastMoveDir == Dir.Up;
							}
							else if(dir == DungeonManager.Dir.Left)
							{
								playerFacingUs = player.lastMoveDir == Dir.Right;
							}

							break;
						}
					}
				}
				
				chatKeyPrompt.gameObject.SetActive(playerFacingUs);
			}
			else
			{
				chatKeyPrompt.gameObject.SetActive(false);
			}
		}
		
		// The surround check runs only when no pieces are moving, the state is Running and the
		// player is next to this NPC.
		if(DungeonManager.instance.piecesMoving == false && DungeonManager.instance.currentState == DungeonManager.GameState.Running && facingPlayer == true)
		{
			checkIfPlayerSurrounded();
		}
	}
	
	
	// ------------------------------------------------------------------------------------
	// Moving
	
	override protected bool tryToMoveToPointOnTurn(Vector2 tryingToMovePoint)
	{
		// A move is rejected when the cell is off the grid or holds any creature.
		if(DungeonManager.instance.inGrid(tryingToMovePoint) == false)
		{
			return false;
		}

		DungeonTile otherTile = DungeonManager.instance.creatureAtPoint(tryingToMovePoint);
		if(otherTile != null)
		{
			return false;
		}
		
		// The grid occupancy is moved from the old _gridPos before that field is overwritten, so
		// the order of these two lines matters.
		moveToPoint(DungeonManager.instance.toActualCoord(tryingToMovePoint), defaultMoveSpeed);
		DungeonManager.instance.moveCreaturePoint(_gridPos, tryingToMovePoint);
		_gridPos = tryingToMovePoint;

		return true;
	}
	
	// ------------------------------------------------------------------------------------
	// Chatting

	override public void onChat()
	{
		// Without a chat file, talking to this NPC does nothing.
		if(chatFilename != string.Empty && chatFilename != null)
		{
			DungeonManager.instance.activateChatWindow(chatFilename);
		}
	}

	// ------------------------------------------------------------------------------------
	// Player Blocking Check

	protected void checkIfPlayerSurrounded()
	{
		DungeonPlayer player = DungeonManager.instance.player;
		bool upIsEnemy = false;
		bool rightIsEnemy = false;
		bool downIsEnemy = false;
		bool leftIsEnemy = false;

		Vector2 tPoint = player.gridPos + Vector2.up;
		DungeonTile tile = DungeonManager.instance.creatureAtPoint(tPoint);
        // A side counts as blocked when the tile there passes hasType with the MOVING_NPC | WALL
        // mask; an empty cell leaves that side open.
        if(tile != null && tile.hasType(DungeonTile.TileTypes.MOVING_NPC | DungeonTile.TileTypes.WALL))
		{
			upIsEnemy = true;
		}

		tPoint = player.gridPos + Vector2.right;
		tile = DungeonManager.instance.creatureAtPoint(tPoint);
        if(tile != null && tile.hasType(DungeonTile.TileTypes.MOVING_NPC | DungeonTile.TileTypes.WALL))
		{
			rightIsEnemy = true;
		}

		tPoint = player.gridPos - Vector2.up;
		tile = DungeonManager.instance.creatureAtPoint(tPoint);
        if(tile != null && tile.hasType(DungeonTile.TileTypes.MOVING_NPC | DungeonTile.TileTypes.WALL))
		{
			downIsEnemy = true;
		}

		tPoint = player.gridPos - Vector2.right;
		tile = DungeonManager.instance.creatureAtPoint(tPoint);
        if(tile != null && tile.hasType(DungeonTile.TileTypes.MOVING_NPC | DungeonTile.TileTypes.WALL))
		{
			leftIsEnemy = true;
		}

		// Only when all four sides are blocked does the chat play; its close event starts the
		// teleport.
		if(upIsEnemy && rightIsEnemy && downIsEnemy && leftIsEnemy)
		{
			DungeonManager.instance.chatWindowCloseEvent += startPlayerTeleport;
			DungeonManager.instance.activateChatWindow("Levels/[lvl]/Chat/networking_trapped");
		}
	}

	public void startPlayerTeleport()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
		
		// The string names the method that transitionIn calls on this object.
		TransitionEffect.instance.transitionIn(gameObject, "finishPlayerTeleport", TransitionEffect.TransitionMode.Random);
	}
	
	public void finishPlayerTeleport()
	{
		TransitionEffect.instance.transitionOut();
		
		DungeonPlayer player = DungeonManager.instance.player;

		// Occupancy is moved using the player's old gridPos, before gridPos is reassigned.
		DungeonManager.instance.moveCreaturePoint(player.gridPos, startPos);
		player.gridPos = startPos;

		Vector2 actualPos = DungeonManager.instance.toActualCoord(startPos);
		// Snaps the player to the start cell and issues a move to the same point, then flags
		// pieces as moving before play resumes.
		player.x = actualPos.x;
		player.y = actualPos.y;
		player.moveToPoint(actualPos, player.defaultMoveSpeed);
		DungeonManager.instance.piecesMoving = true;
		
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
}

/*
 * An enemy that talks before a battle and optionally after it. onChat shows the tooltip and plays
 * the intro, or the repeat text on later chats, then asks for confirmation when that chat closes.
 * startBattle enters the battle, and dontStartBattle hides the tooltip and resumes play. die plays
 * outroTextFile first when one is set and defers the real death to actuallyDie, which runs when
 * the chat window closes.
 */
using UnityEngine;

public class DungeonNPCEnemy : DungeonEnemy
{
	// ----------------------------------------
	
	protected string _introTextFile;
	protected string _outroTextFile;

	// ---------------------------------

	public string introTextFile;
	public string outroTextFile;
	public string repeatTextFile;

	public SpriteRenderer chatKeyPrompt;

	protected bool _haveSeenIntro = false;

	// ----------------------------------------
	// Loss/Win Conditions

	public void actuallyDie()
	{
		// Restores the Running state left by the outro chat before the base death runs.
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		base.die ();
	}

	override public void die()
	{
		// A null or empty outro file means the enemy dies immediately.
		if(outroTextFile != null && outroTextFile != string.Empty)
		{
			DungeonManager.instance.chatWindowCloseEvent += actuallyDie;
			DungeonManager.instance.activateChatWindow(outroTextFile);
		}
		else
		{
			base.die();
		}
	}
	
	// ------------------------------------------------------------------------------------
	// Unity Interface

    public override void init()
    {
        base.init();
        type = DungeonTile.TileTypes.NPC;
    }
	

	override public void Update()
	{
		base.Update();
		
		// No prompt is shown once the enemy is dying.
		if(_dying == false && chatKeyPrompt != null)
		{
			if(DungeonManager.instance.playerCanMove)
			{
				bool facingPlayer = false;

				foreach(DungeonManager.Dir dir in DungeonManager.cardinalDirs)
				{
					Vector2 point = DungeonManager.pointFromDir(_gridPos, dir);
					if(DungeonManager.instance.inGrid(point))
					{
						DungeonTile tile = DungeonManager.instance.creatureAtPoint(point);
						if(tile != null && tile.hasType(DungeonTile.TileTypes.PLAYER))
						{
							DungeonPlayer player = tile as DungeonPlayer;

							if(dir == DungeonManager.Dir.Up)
							{
								facingPlayer = player.lastMoveDir == Dir.Down;
							}
							else if(dir == DungeonManager.Dir.Right)
							{
								facingPlayer = player.lastMoveDir == Dir.Left;
							}
							else if(dir == DungeonManager.Dir.Down)
							{
								facingPlayer = player.lastMoveDir == Dir.Up;
							}
							else if(dir == DungeonManager.Dir.Left)
							{
								facingPlayer = player.lastMoveDir == Dir.Right;
							}
							break;
						}
					}
				}

				chatKeyPrompt.gameObject.SetActive(facingPlayer);
			}
			else
			{
				chatKeyPrompt.gameObject.SetActive(false);
			}
		}
	}

	override public void onChat()
	{
		// Chat is ignored while dying, so no battle can be offered.
		if(_dying)
		{
			return;
		}

		activateTooltip();
		// Hooked before the chat opens, so closing the chat brings up the battle confirmation;
		// this happens on every chat.
		DungeonManager.instance.chatWindowCloseEvent += startBattleConfirm;

		// Start Battle Prompt
		if(_haveSeenIntro && repeatTextFile != string.Empty && repeatTextFile != null)
		{
			// Overwrites introTextFile itself, so once a repeat file is used the original intro is
			// lost for this enemy.
			introTextFile = repeatTextFile;
		}
		_haveSeenIntro = true;
		
		DungeonManager.instance.activateChatWindow(introTextFile);
	}
	
	virtual public void startBattleConfirm()
	{
		// The two strings name the handlers called on this object for yes and no.
		DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, "Battle this enemy?", "startBattle", "dontStartBattle");
	}
	
	virtual public void startBattle()
	{
		DungeonManager.instance.deactivateEnemyTooltip();
		DungeonManager.instance.enterBattle(this);
		// Flags pieces as moving after entering the battle.
		DungeonManager.instance.piecesMoving = true;
	}

	public void dontStartBattle()
	{
		DungeonManager.instance.deactivateEnemyTooltip();
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
}

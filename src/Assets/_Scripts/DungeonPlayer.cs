/*
 * Drives the player piece on the dungeon grid each frame. Update clears per-frame flags, eases the
 * child sprite, advances point movement, then reads input, finishes movement and runs its own
 * per-axis motion, in that order. updatePlayerInputs fires exit and trap floor tiles on arrival,
 * opens the pause menu, talks to an NPC ahead on confirm release, and tries directions in the
 * order up, right, down, left. Stepping into an empty cell updates the manager's creature grid and
 * runs enemy turns. Walking into an enemy opens a confirm window that calls enterBattleConfirmYes
 * or enterBattleConfirmNo on this GameObject by name. _lastMoveDir holds facing, while
 * _lastFullMoveDir holds the axis of travel that updateMotion reads.
 */
using UnityEngine;


public class DungeonPlayer : ActiveDungeonTile
{
	/// <summary>
	/// Lets steppedOnExit fire only on the update the player arrives on an exit, not on every frame
	/// spent standing there.
	/// </summary>
	protected bool _onExitLastTurn;
	/// <summary>
	/// With _trapWereOn, makes a trap fire once on arrival, and again only when the player steps
	/// straight from one trap tile onto a different one.
	/// </summary>
	protected bool _onTrapLastTurn;
	protected DungeonTile _trapWereOn;
	/// <summary>
	/// Set when the player walks into an enemy, and read later by enterBattleConfirmYes once the
	/// confirm window is answered.
	/// </summary>
	protected DungeonEnemy _enemyToMaybeFight;
	/// <summary>
	/// Cleared at the start of each Update, and set when a step starts or when finishMovementUpdate
	/// runs, so the base finishMovementUpdate runs at most once per frame and is skipped on a frame
	/// that starts a step.
	/// </summary>
	protected bool _finishedMoveThisUpdate;
	/// <summary>
	/// Cleared on each input update where the player can move; while true, LateUpdate keeps the
	/// walking animation off.
	/// </summary>
	protected bool _beingPushed;

	/// <summary>
	/// Axis of actual travel, kept apart from _lastMoveDir (facing). updateMotion moves along this
	/// axis by velocity and eases the other coordinate onto the target.
	/// </summary>
	protected ActiveDungeonTile.Dir _lastFullMoveDir = ActiveDungeonTile.Dir.Down;

	public bool beingPushed
	{
		get{return _beingPushed;}
		set{_beingPushed = value;}
	}

	/// <summary>
	/// Records a travel direction only when the target's grid cell lies straight along one axis;
	/// diagonal or same-cell targets leave _lastFullMoveDir as it was. Example: at grid (3,4), a
	/// target in cell (3,6) gives Up. _gridPos is not changed here.
	/// </summary>
	public void moveWithDir(Vector2 point, float speed)
	{
		Vector2 targetGrid = DungeonManager.instance.toGridCoord(point.x, point.y);
		if (targetGrid.x == _gridPos.x && targetGrid.y > _gridPos.y)
		{
			_lastFullMoveDir = Dir.Up;
		}
		else if (targetGrid.y == _gridPos.y && targetGrid.x > _gridPos.x)
		{
			_lastFullMoveDir = Dir.Right;
		}
		else if (targetGrid.x == _gridPos.x && targetGrid.y < _gridPos.y)
		{
			_lastFullMoveDir = Dir.Down;
		}
		else if (targetGrid.y == _gridPos.y && targetGrid.x < _gridPos.x)
		{
			_lastFullMoveDir = Dir.Left;
		}

		moveToPoint(point, speed);
	}

	/// <summary>
	/// Animator "Direction" is 0 for up, 1 for sideways and 2 for down; left reuses the sideways
	/// clip with flipX set. Setting _lastMoveDir makes the confirm-button look-ahead use this
	/// facing.
	/// </summary>
	public void faceDirection(ActiveDungeonTile.Dir dir)
	{
		if (dir == Dir.Up)
		{
			_anim.SetInteger("Direction", 0);
		}
		else if (dir == Dir.Right)
		{
			_spriteRender.flipX = false;
			_anim.SetInteger("Direction", 1);
		}
		else if (dir == Dir.Down)
		{
			_anim.SetInteger("Direction", 2);
		}
		else if (dir == Dir.Left)
		{
			_spriteRender.flipX = true;
			_anim.SetInteger("Direction", 1);
		}

		_lastMoveDir = dir;
	}

	public override void init()
	{
		base.init();
		type = DungeonTile.TileTypes.PLAYER;
		// Assigns itself as the manager's player, so the most recently initialised player is the
		// one the manager holds.
		DungeonManager.instance.player = this;
	}
	
	public void playerIsDefeated()
	{
		_anim.SetBool("Defeated", true);
		// A zero target makes Update ease the child sprite back onto the player's own position.
		_spriteTarget = Vector2.zero;
	}
	
	public virtual void updatePlayerInputs()
	{
		// The flag is cleared in Update just before updatePointMovement, so it reflects only this
		// frame; the check runs before the playerCanMove test so the manager hears of the stop
		// even while input is locked.
		if (_stoppedMovingThisFrame)
		{
			DungeonManager.instance.updatePiecesMoving();
		}
		
		if (!DungeonManager.instance.playerCanMove)
			return;
		
		_beingPushed = false;
		
		// Are we on exit?
		DungeonTile tile = DungeonManager.instance.floorAtPoint(_gridPos);
		// With no floor tile under the player, both the exit and the trap checks read false.
		bool newOnExit = tile != null && tile.hasType(DungeonManager.TYPE_EXIT);
		if (newOnExit && !_onExitLastTurn)
		{
			((tile as DungeonExit)).steppedOnExit();
		}
		_onExitLastTurn = newOnExit;
		
		// Are we on trap?
		bool newOnTrap = tile != null && tile.hasType(DungeonManager.TYPE_TRAP);

		// Example: walking from trap A onto trap B fires B, because the tile differs from
		// _trapWereOn; standing still on A does not fire it again.
		if ((newOnTrap && !_onTrapLastTurn) ||
			(newOnTrap && _onTrapLastTurn && tile != _trapWereOn))
		{
			tile.activateTrap();
		}
		if (newOnTrap)
		{
			_trapWereOn = tile;
		}
		_onTrapLastTurn = newOnTrap;

		// Checked again because the exit or trap handler just called can change game state;
		// DungeonRewardTrap, for instance, switches to GameState.Trap.
		if (!DungeonManager.instance.playerCanMove)
			return;
		
		// Maybe pause game instead?
		if (InputMan.GetMenuButtonDown())
		{
			// The pause menu wins when allowed; otherwise, in tutorial mode, a confirm window
			// calls goToTitle or confirmNo on the manager's GameObject. If neither applies, the
			// frame goes on to movement.
			if (DungeonManager.instance.menuCanOpen)
			{
				DungeonManager.instance.activatePauseMenu();
				return;
			}
			else if (DungeonManager.instance.tutorialMode)
			{
				DungeonManager.instance.currentState = DungeonManager.GameState.Text;
				DungeonManager.instance.chatWindow.activateConfirmWindow(DungeonManager.instance.gameObject, "Exit to title screen?", "goToTitle", "confirmNo");
				return;
			}
		}
		
		bool upTouch = false;
		bool rightTouch = false;
		bool downTouch = false;
		bool leftTouch = false;
		
		if (InputMan.GetUpButton())
		{
			upTouch = true;
		}
		
		if (InputMan.GetRightButton())
		{
			rightTouch = true;
		}
		
		if (InputMan.GetDownButton())
		{
			downTouch = true;
		}
		
		if (InputMan.GetLeftButton())
		{
			leftTouch = true;
		}
		
		// Several directions can be held at once; the tries below settle which one is used.
		bool inputUsed = upTouch || rightTouch || downTouch || leftTouch;
		
		// Chat fires on release of confirm and looks one cell ahead in the current facing; only
		// NPC-type creatures answer. With none there, the frame goes on to movement.
		if (InputMan.GetConfirmButtonUp())
		{
			DungeonTile enemyAhead = null;
			Vector2 pointAhead = _gridPos;
			if (_lastMoveDir == Dir.Up)
			{
				pointAhead = new Vector2(_gridPos.x, _gridPos.y + 1);
			}
			else if (_lastMoveDir == Dir.Right)
			{
				pointAhead = new Vector2(_gridPos.x + 1, _gridPos.y);
			}
			else if (_lastMoveDir == Dir.Down)
			{
				pointAhead = new Vector2(_gridPos.x, _gridPos.y - 1);
			}
			else if (_lastMoveDir == Dir.Left)
			{
				pointAhead = new Vector2(_gridPos.x - 1, _gridPos.y);
			}
			
			// Is there any valid chat on the tile ahead of us?
			DungeonTile chatTile = DungeonManager.instance.creatureAtPoint(pointAhead);
			if (chatTile != null && chatTile.hasType(DungeonManager.TYPE_NPC))
				enemyAhead = chatTile;

			if (enemyAhead != null)
			{
				enemyAhead.onChat();
				return;
			}
		}
		
		if (inputUsed)
		{
			Vector2 newPoint = gridPos;
			bool moveSuccess = false;
			
			// Directions are tried in the order up, right, down, left, and the first passable one
			// wins. Example: holding up and right with a blocker above gives right. If every held
			// direction is blocked, newPoint and newDir keep the last one tried.
			Dir newDir = _lastMoveDir;
			
			// Check if we can move up.
			if (upTouch)
			{
				newPoint = new Vector2(gridPos.x, gridPos.y + 1);
				newDir = Dir.Up;
				if(canMoveOnPoint(newPoint))
				{
					moveSuccess = true;
				}
			}
			
			// Maybe move right instead.
			if (!moveSuccess && rightTouch)
			{
				newPoint = new Vector2(gridPos.x + 1, gridPos.y);
				newDir = Dir.Right;
				if(canMoveOnPoint(newPoint))
				{
					moveSuccess = true;
				}
			}
			
			// Maybe move down instead.
			if (!moveSuccess && downTouch)
			{
				newPoint = new Vector2(gridPos.x, gridPos.y - 1);
				newDir = Dir.Down;
				if(canMoveOnPoint(newPoint))
				{
					moveSuccess = true;
				}
			}
			
			// Maybe move left instead.
			if (!moveSuccess && leftTouch)
			{
				newPoint = new Vector2(gridPos.x - 1, gridPos.y);
				newDir = Dir.Left;
				if(canMoveOnPoint(newPoint))
				{
					moveSuccess = true;
				}
			}
			
			// Show the correct animation
			if (newDir == Dir.Left)
			{
				_spriteRender.flipX = true;
				_anim.SetInteger("Direction", 1);
			}
			else if (newDir == Dir.Right)
			{
				_spriteRender.flipX = false;
				_anim.SetInteger("Direction", 1);
			}
			else if (newDir == Dir.Up)
			{
				_anim.SetInteger("Direction", 0);
			}
			else if (newDir == Dir.Down)
			{
				_anim.SetInteger("Direction", 2);
			}
			
			// The occupant of the chosen cell decides the outcome: an empty cell gives a step, an
			// enemy gives a battle prompt, and any other creature, including an NPC, changes only
			// the facing.
			DungeonTile creature = DungeonManager.instance.creatureAtPoint(newPoint);
			
			// If no creatures here, go ahead for a move.
			if (creature == null)
			{
				// Only a full reversal on the same axis snaps; a 90-degree turn leaves the
				// coordinates alone. Example: moving right toward x = 5, at x = 4.6, then pressing
				// left sets x to 5 before the new target is set.
				if (newDir != _lastFullMoveDir)
				{
					// Supremely hacky stuff here, but we want to make sure that the player's position in the direction they're not moving doesn't stray from their actual grid position. This is our last resort attempt at snapping the player into position.
					if ((newDir == Dir.Left && _lastFullMoveDir == Dir.Right) ||
					    (newDir == Dir.Right && _lastFullMoveDir == Dir.Left))
					{
						x = _currentMovementTarget.x;
					}

					if ((newDir == Dir.Up && _lastFullMoveDir == Dir.Down) ||
					    (newDir == Dir.Down && _lastFullMoveDir == Dir.Up))
					{
						y = _currentMovementTarget.y;
					}
				}
				_lastFullMoveDir = newDir;

				// Per-direction step totals are kept on the manager.
				if (newDir == Dir.Up)
				{
					DungeonManager.instance.totalStepsUp += 1;
				}
				else if (newDir == Dir.Right)
				{
					DungeonManager.instance.totalStepsRight += 1;
				}
				else if (newDir == Dir.Down)
				{
					DungeonManager.instance.totalStepsDown += 1;
				}
				else if (newDir == Dir.Left)
				{
					DungeonManager.instance.totalStepsLeft += 1;
				}

				// Marking this here makes the finishMovementUpdate call in Update skip the base
				// version on the frame a new step starts.
				_finishedMoveThisUpdate = true;
				moveToPoint(DungeonManager.instance.toActualCoord(newPoint), defaultMoveSpeed);
				
				// The manager's grid is moved while _gridPos still holds the old cell, since
				// moveCreaturePoint needs both the old and the new cell.
				DungeonManager.instance.moveCreaturePoint(_gridPos, newPoint);
				
				_gridPos = newPoint;
				
				// Enemy turns run right after the player's step, with piecesMoving set first.
				DungeonManager.instance.piecesMoving = true;
				DungeonManager.instance.performEnemyTurns();
			}
			else if (creature.hasType(DungeonManager.TYPE_ENEMY))
			{
				_enemyToMaybeFight = creature as DungeonEnemy;
				
				// The Text state holds input while the confirm window is open.
				DungeonManager.instance.currentState = DungeonManager.GameState.Text;
				_enemyToMaybeFight.activateTooltip();
				DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject,"Battle this enemy?","enterBattleConfirmYes","enterBattleConfirmNo");
			}
			
			// Facing updates even when the step was blocked, so a later confirm-button look-ahead
			// checks the direction just tried.
			_lastMoveDir = newDir;
		}
	}

	/// <summary>
	/// Clamps deltaTime to 0.02 s, picks the axis with the larger remaining offset to the target,
	/// advances that coordinate by _velocity and eases the other toward the target at _moveSpeed /
	/// 10 per second. Example: an offset of (0.1, 2) gives Up, so y moves by velocity and x slides
	/// to the target's x.
	/// </summary>
	protected override void updateMotion()
	{
		// Example: a 0.1 s frame hitch advances only as far as a 0.02 s frame would.
		float deltaTime = Mathf.Min(0.02f, Time.deltaTime);
		
		float newY = _currentMovementTarget.y - y;
		float newX = _currentMovementTarget.x - x;
		
		float newYneg = -newY;
		float newXneg = -newX;
		
		// All these ifs are insanity, and I'm not sure they're really net beneficial.
		if (newY > 0 && newY > newX && newY > newXneg)
		{
			_lastFullMoveDir = Dir.Up;
		}
		else if (newYneg > 0 && newYneg > newX && newYneg > newXneg)
		{
			_lastFullMoveDir = Dir.Down;
		}
		else if (newX > 0 && newX > newY && newX > newYneg)
		{
			_lastFullMoveDir = Dir.Right;
		}
		else if (newXneg > 0 && newXneg > newY && newXneg > newYneg)
		{
			_lastFullMoveDir = Dir.Left;
		}
		
		// Logging only; it has no effect on the motion below.
		if ((_lastFullMoveDir == Dir.Up && Mathf.Abs(_currentMovementTarget.x - x) > Mathf.Abs(_currentMovementTarget.y - y)) ||
		    (_lastFullMoveDir == Dir.Down && Mathf.Abs(_currentMovementTarget.x - x) > Mathf.Abs(_currentMovementTarget.y - y)) ||
		    (_lastFullMoveDir == Dir.Right && Mathf.Abs(_currentMovementTarget.x - x) < Mathf.Abs(_currentMovementTarget.y - y)) ||
		    (_lastFullMoveDir == Dir.Left && Mathf.Abs(_currentMovementTarget.x - x) < Mathf.Abs(_currentMovementTarget.y - y)))
		{
			Debug.Log("Problem HERE!");
		}
		
		float offsetMove = _velocity.x * deltaTime;
		if (_lastFullMoveDir == Dir.Up || _lastFullMoveDir == Dir.Down)
		{
			offsetMove = (_moveSpeed / 10) * deltaTime;
			Vector2 newPos = Vector2.MoveTowards(transform.localPosition, new Vector2(_currentMovementTarget.x, transform.localPosition.y), offsetMove);
			// Logs when the cross-axis correction in a single frame exceeds 0.025 units.
			if (Mathf.Abs(x - newPos.x) > 0.025f)
			{
				Debug.Log(string.Format("X Pos big pixel difference of {0} with delta time {1}", Mathf.Abs(x - newPos.x), Time.deltaTime));
			}
			x = newPos.x;
		}
		else
		{
			x += offsetMove;
		}
		
		offsetMove = _velocity.y * deltaTime;
		if (_lastFullMoveDir == Dir.Right || _lastFullMoveDir == Dir.Left)
		{
			offsetMove = (_moveSpeed / 10) * deltaTime;
			Vector2 newPos = Vector2.MoveTowards(transform.localPosition, new Vector2(transform.localPosition.x, _currentMovementTarget.y), offsetMove);
			if (Mathf.Abs(y - newPos.y) > 0.025f)
			{
				Debug.Log(string.Format("Y Pos big pixel difference of {0} with delta time {1}", Mathf.Abs(y - newPos.y), Time.deltaTime));
			}
			y = newPos.y;
		}
		else
		{
			y += offsetMove;
		}
	}
	
	/// <summary>
	/// Sorting order is set to minus the grid row, so a piece on row 3 (order -3) draws behind one
	/// on row 1 (order -1). Input runs after updatePointMovement so _stoppedMovingThisFrame is
	/// current, and finishMovementUpdate runs after input so a step started this frame skips it.
	/// </summary>
	public override void Update()
	{
		_finishedMoveThisUpdate = false;
		// Hacky, but let's make sure that the sprite is sorted correctly.
		_spriteRender.sortingOrder = -((int)_gridPos.y);
		
		// For battle. We don't want to move the player sprite backwards when the scene is going back to running mode.
		if (!DungeonManager.instance.spriteCanMove)
		{
			_spriteTarget = Vector2.zero;
		}

		if (_spriteIsChild && _spriteRender != null)
		{
			// The child sprite's local offset moves toward _spriteTarget at defaultMoveSpeed units
			// per second.
			_spriteRender.transform.localPosition = Vector2.MoveTowards(_spriteRender.transform.localPosition, _spriteTarget, Time.deltaTime * defaultMoveSpeed);
		}
		
		_stoppedMovingThisFrame = false;
		updatePointMovement();
		updatePlayerInputs();

		finishMovementUpdate();
		updateMotion();
	}

	protected override void finishMovementUpdate()
	{
		if (_finishedMoveThisUpdate)
			return;

		_finishedMoveThisUpdate = true;

		base.finishMovementUpdate();
	}
	
	public virtual void LateUpdate()
	{
		// Walking plays whenever _moveSpeed is nonzero, unless the player is being pushed.
		_anim.SetBool("Walking", _moveSpeed != 0 &&
		          !_beingPushed);
	}

	/// <summary>
	/// Enemy turns still run after the choice. _spriteTarget becomes the enemy's offset from the
	/// player, so the child sprite slides toward the enemy; Update zeroes it again whenever
	/// spriteCanMove is false.
	/// </summary>
	public void enterBattleConfirmYes()
	{
		DungeonManager.instance.deactivateEnemyTooltip();
		DungeonManager.instance.enterBattle(_enemyToMaybeFight);
		DungeonManager.instance.piecesMoving = true;
		DungeonManager.instance.performEnemyTurns();

		// We need the player sprite to move towards the enemy's position when they start to exit the dungeonPlayer to battle state.
		_spriteTarget = new Vector2(_enemyToMaybeFight.x - x, _enemyToMaybeFight.y - y);
	}
	
	public void enterBattleConfirmNo()
	{
		DungeonManager.instance.deactivateEnemyTooltip();
		// The player stays in place; facing was already turned toward the enemy.
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
	
	/// <summary>
	/// Looks only at the creature layer. It returns true for empty cells and for cells holding an
	/// enemy or NPC, so the direction search stops there and the caller handles the fight prompt or
	/// the non-move.
	/// </summary>
	protected bool canMoveOnPoint(Vector2 point)
	{
		DungeonTile creature = DungeonManager.instance.creatureAtPoint(point);
		
		if (creature == null || creature.hasType(DungeonManager.TYPE_ENEMY) || creature.hasType(DungeonManager.TYPE_NPC))
			return true;
		
		return false;
	}
}

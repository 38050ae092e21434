/*
 * Moves a dungeon grid piece smoothly in world space, either toward one point via moveToPoint or
 * along a series of grid cells via followPath, and keeps its entry in DungeonManager's floor or
 * creature layer in step with each cell it enters. When canMove is set, each Update runs
 * updateFullMovement. That refreshes animator and sorting state, eases a child sprite toward
 * spriteTarget, and sets velocity or advances the path in updatePointMovement. It then snaps to
 * the target once stopped and applies velocity in updateMotion. An optional follower tile trails
 * one cell behind, taking the leader's previous position and cell at every step. init must run
 * first so the sprite, animator and starting target exist.
 */
using UnityEngine;

public class ActiveDungeonTile : DungeonTile
{
	public enum Dir
	{
		Up,
		Right,
		Down,
		Left
	}
	
	/// <summary>
	/// Set on the frame a point move or path ends, and cleared at the start of each
	/// updateFullMovement, so it reads true only for the rest of that frame.
	/// </summary>
	protected bool _stoppedMovingThisFrame;
	
	protected Dir _lastMoveDir = Dir.Down;
	public Dir lastMoveDir
	{
		get { return _lastMoveDir; }
		set { _lastMoveDir = value; }
	}
	
	public bool canMove;
	public float defaultMoveSpeed = 10;
	public bool lockPositionEverySync = true;
	
	protected SpriteRenderer _spriteRender;
	public SpriteRenderer spriteRender { get { return _spriteRender; } }
	protected bool _spriteIsChild;
	protected Animator _anim;
	protected Vector2 _velocity;
	protected Vector2 _spriteTarget = Vector2.zero;
	public Vector2 spriteTarget
	{
		get { return _spriteTarget; }
		set { _spriteTarget = value; }
	}
	
	protected Vector2 _currentMovementTarget;
	public Vector2 currentMovementTarget { get { return _currentMovementTarget; } }
	
	protected float _moveSpeed;
	
	/// <summary>
	/// Waypoints in grid coordinates, either absolute or, when _pathIsRelative, offsets added to
	/// the current _gridPos at each step.
	/// </summary>
	protected Vector2[] _currentPath;
	protected int _currentPathIndex;
	protected bool _followingPath;
	public bool setAnimationVarsAutomatically;
	
	protected bool _pathIsRelative;
	
	/// <summary>
	/// Tile dragged one cell behind this one while a path is followed; cleared when the path ends.
	/// </summary>
	protected ActiveDungeonTile _follower;

	/// <summary>
	/// True while a point move is running (nonzero speed) or a path still has steps left.
	/// </summary>
	public virtual bool pieceIsMoving 
	{ 
		get 
		{
			return _moveSpeed != 0 || _followingPath;
		}
	}
	
	/// <summary>
	/// Makes the current position the target and stops, so the next update neither moves nor snaps
	/// the tile elsewhere.
	/// </summary>
	public void warpMovementTarget()
	{
		_currentMovementTarget = new Vector2(x,y);
		_moveSpeed = 0;
	}
	
	public virtual void Update()
	{
		if(canMove)
			updateFullMovement();
	}
	
	public override void init()
	{
		base.init();

		_spriteRender = GetComponent<SpriteRenderer>();

		if(_spriteRender == null)
		{
			_spriteRender = GetComponentInChildren<SpriteRenderer>();
			if(_spriteRender != null)
			{
				_spriteIsChild = true;
			}
		}
		
		if(_spriteRender != null)
		{
			_anim = _spriteRender.GetComponent<Animator>();
		}

		_currentMovementTarget = new Vector2(x, y);		
	}
	
	public virtual void die()
	{
		DungeonManager.instance.removeCreatureFromGrid(_gridPos);
	}
	
	/// <summary>
	/// Writes this tile into the target cell of its layer. It then clears the old cell only if that
	/// cell still holds this tile and differs from the target, so a cell a follower has already
	/// taken over is left alone. Must run before _gridPos is reassigned.
	/// </summary>
	public virtual void movePosInGrid(Vector2 nextPathPos)
	{
		if(DungeonManager.isFloorTile(this))
		{
			DungeonManager.instance.floorLayer[(int)nextPathPos.x, (int)nextPathPos.y] = this;
			if(DungeonManager.instance.floorLayer[(int)_gridPos.x, (int)_gridPos.y] == this && nextPathPos != _gridPos)
				DungeonManager.instance.floorLayer[(int)_gridPos.x, (int)_gridPos.y] = null;
		}
		else
		{
			DungeonManager.instance.creatureLayer[(int)nextPathPos.x, (int)nextPathPos.y] = this;
			if(DungeonManager.instance.creatureLayer[(int)_gridPos.x, (int)_gridPos.y] == this && nextPathPos != _gridPos)
				DungeonManager.instance.creatureLayer[(int)_gridPos.x, (int)_gridPos.y] = null;
		}		
	}
	
	/// <summary>
	/// Starts the first step at once; updatePointMovement chains the later steps. With relative
	/// paths the offsets accumulate: from (2,3) the path [(1,0),(1,0)] visits (3,3) then (4,3). The
	/// follower is sent to this tile's old world position and old cell, which is why _gridPos
	/// changes only at the end.
	/// </summary>
	public void followPath(Vector2[] path, float speed, bool relative = false, ActiveDungeonTile follower = null)
	{
		_currentPath = path;
		_currentPathIndex = 0;
		
		_pathIsRelative = relative;
		
		Vector2 nextPathPos = _currentPath[_currentPathIndex];
		if(_pathIsRelative)
			nextPathPos = _gridPos + _currentPath[_currentPathIndex];
		
		Vector2 next = DungeonManager.instance.toActualCoord(nextPathPos);	
		
		moveToPoint(next, speed);
		
		movePosInGrid(nextPathPos);
		
		_followingPath = true;
		_follower = follower;
		
		if(_follower != null)
		{
			Vector2 followerNext = new Vector2(x,y);			
			_follower.moveToPoint(followerNext, speed);
			
			_follower.movePosInGrid(_gridPos);		
			
			_follower.gridPos = _gridPos;
		}
				
		_gridPos = nextPathPos;
	}
	
	public void overrideAnimDirection()
	{
		_anim.SetInteger("Direction", -1);
	}
	
	/// <summary>
	/// Direction values are 0 up, 1 side and 2 down; left and right share 1 and differ only by
	/// flipX.
	/// </summary>
	public void setAnimDirection(Dir dir)
	{
		if(_anim == null || _spriteRender == null)
			return;
		
		if(dir == Dir.Up)
		{
			_anim.SetInteger("Direction", 0);                                
		}
		else if(dir == Dir.Right)
		{
			_anim.SetInteger("Direction", 1);
			_spriteRender.flipX = false;	
		}
		else if(dir == Dir.Down)
		{
			_anim.SetInteger("Direction", 2);
		}
		else if(dir == Dir.Left)
		{
			_anim.SetInteger("Direction", 1);
			_spriteRender.flipX = true;		
		}		
	}
	
	public void moveToPoint(Vector2 point, float speed)
	{
		if(_anim != null && setAnimationVarsAutomatically)
		{	
			// Horizontal wins only when the x distance is strictly larger, so a pure diagonal such
			// as (0,0) to (1,1) counts as vertical.
			if(Mathf.Abs(point.x - x) > Mathf.Abs(point.y - y))
			{
				_anim.SetInteger("Direction", 1);

				if(point.x > x)
				{
					_spriteRender.flipX = false;
				}
				else
				{
					_spriteRender.flipX = true;
				}
			}
			else
			{
				if(point.y > y)
				{
					_anim.SetInteger("Direction", 0);
				}
				else
				{
					_anim.SetInteger("Direction", 2);
				}
			}
		}
		
		_currentMovementTarget = point;
		_moveSpeed = speed;		
	}
	
	protected virtual void updateFullMovement()
	{
		if(_anim != null && setAnimationVarsAutomatically)
		{
		   _anim.SetBool("Walking", _moveSpeed != 0);
		}
		
		// Sorting follows grid row: y 5 gives order -5, so rows with higher y draw behind lower
		// ones.
		if(_spriteRender != null)
			_spriteRender.sortingOrder = -(int)(_gridPos).y;
		
		// Outside free movement or during text, a zero target pulls a child sprite back to its
		// parent's origin.
		if(!DungeonManager.instance.spriteCanMove || DungeonManager.instance.currentState == DungeonManager.GameState.Text)
			_spriteTarget = Vector2.zero;
		
		if(canMove && _spriteIsChild && _spriteRender != null)
			_spriteRender.transform.localPosition = 
				Vector2.MoveTowards(_spriteRender.transform.localPosition, _spriteTarget, Time.deltaTime * defaultMoveSpeed);
		
		_stoppedMovingThisFrame = false;
		
		updatePointMovement();
	
		// Once stopped, snaps exactly onto the target so per-frame overshoot never accumulates.
		if(_moveSpeed == 0 && lockPositionEverySync)
			finishMovementUpdate();
		
		updateMotion();		
	}
	
	protected virtual void finishMovementUpdate()
	{
		if(_moveSpeed == 0)
		{
			x = _currentMovementTarget.x;
			y = _currentMovementTarget.y;
			
			_velocity = Vector2.zero;
		}		
	}
	
	protected virtual void updateMotion()
	{
		float deltaX = _velocity.x * Time.deltaTime;
		x += deltaX;
		
		float deltaY = _velocity.y * Time.deltaTime;
		y += deltaY;
	}
	
	protected void updatePointMovement()
	{
		if (_moveSpeed == 0) 
		{
			return;
		}
		
		float posX = x;
		float posY = y;
		float dx = _currentMovementTarget.x - posX;
		float dy = _currentMovementTarget.y - posY;


		// Arrival happens when the remaining straight-line distance is under one frame's travel;
		// speed 10 at 0.02 s gives a 0.2 threshold.
		if ( Mathf.Sqrt(dx * dx + dy * dy) < _moveSpeed * Time.deltaTime) 
		{

			if(_followingPath)
			{
				_currentPathIndex++;

				if(_currentPathIndex >= _currentPath.Length)
				{
					_stoppedMovingThisFrame = true;
					_moveSpeed = 0;
					_velocity = Vector2.zero;
					_followingPath = false;
					_follower = null;
				}
				else
				{
					// finishMovementUpdate snaps only at zero speed. So the speed is zeroed, the
					// tile is snapped onto the reached waypoint, and the saved speed drives the
					// next leg.
					float curSpeed = _moveSpeed;
					
					_moveSpeed = 0;
					
					finishMovementUpdate();
					
					Vector2 nextPathPos = _currentPath[_currentPathIndex];
					if(_pathIsRelative)
						nextPathPos = _gridPos + _currentPath[_currentPathIndex];

					Vector2 next = DungeonManager.instance.toActualCoord(nextPathPos);	
				
					moveToPoint(next, curSpeed);
					
					movePosInGrid(nextPathPos);
					
					if(_follower != null)
					{
						Vector2 followerNext = new Vector2(x,y);
						_follower.moveToPoint(followerNext, curSpeed);
						
						_follower.movePosInGrid(_gridPos);
						
						_follower.gridPos = _gridPos;
					}
					
					_gridPos = nextPathPos;
				}
				
			}
			else
			{
				_stoppedMovingThisFrame=true;
				_moveSpeed = 0;
				_velocity = Vector2.zero;
			}

			return;
		}
		else 
		{
			if (_moveSpeed != 0) 
			{
				float velocityX; 
				
				// Each axis moves at full speed on its own rather than normalised: from (0,0)
				// toward (3,1) at speed 10 the velocity is (10,10). An axis level with the target
				// gets 0, and one that passes it reverses sign next frame.
				if(posX == _currentMovementTarget.x)
					velocityX = 0;
				else
					velocityX = posX < _currentMovementTarget.x ? _moveSpeed : -_moveSpeed;
				
				float velocityY;
				
				if(posY == _currentMovementTarget.y)
					velocityY = 0;
				else
					velocityY = posY < _currentMovementTarget.y ? _moveSpeed : -_moveSpeed;
				
				_velocity = new Vector2(velocityX, velocityY);
			}

			return;
		}
		
	}
	
	
	
	
	
}

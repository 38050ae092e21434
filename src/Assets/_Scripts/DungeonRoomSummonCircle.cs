using UnityEngine;

public class DungeonRoomSummonCircle : DungeonEnemy 
{
	public EncounterRoomDefeatAll roomParent;

	protected bool _checkRespawn;

	public override void init()
	{
		type = 0;
	}

	public override void Update()
	{
	}

	/// <summary>
	/// Only flags a respawn check and ends the turn immediately.
	/// </summary>
	public override void takeTurn()
	{
		if (!DungeonManager.instance.enemyWillAttackPlayerOnQuiet &&
			!DungeonManager.instance.inBattle)
		{
			if (roomParent != null)
			{
				_checkRespawn = true;
			}
		}

		_isOurTurn = false;
	}

	private void LateUpdate()
	{
		// Check to respawn enemies here. We don't want to do it immediately, because it disrupts enemy turn execution.
		if (_checkRespawn)
		{
			_checkRespawn = false;
			// Rechecked because a battle or state change may have begun since the turn.
			if (!DungeonManager.instance.enemyWillAttackPlayerOnQuiet &&
			    !DungeonManager.instance.inBattle &&
			    DungeonManager.instance.currentState == DungeonManager.GameState.Running)
			{
				if (roomParent != null)
				{
					roomParent.checkEnemiesToRespawn();
				}
			}
		}
	}
}

/*
 * A spell tile that, for mpCost MP, pushes every enemy one grid cell in knockDir. onChat counts
 * the enemies that can be pushed and picks a chat file for no enemies, too little MP, or an intro
 * that leads to a choice. activateYes charges the MP and starts knockAllEnemies, which pushes the
 * enemies one at a time with a delay between them. A push first moves, recursively, any enemy
 * standing in the way, and _enemiesKnocked stops an enemy from being moved twice in one cast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DungeonKnockBackTile : DungeonEncounterSpellTile {
	// Knock all enemies in this direction!
	public ActiveDungeonTile.Dir knockDir;
	
	/// <summary>
	/// Cleared at the start of each cast.
	/// </summary>
	protected List<DungeonTile> _enemiesKnocked = new List<DungeonTile>();
	
	protected string knockDirString {
		get {
			if (knockDir == ActiveDungeonTile.Dir.Up) {
				return "UP";
			} else if (knockDir == ActiveDungeonTile.Dir.Right) {
				return "RIGHT";
			} else if (knockDir == ActiveDungeonTile.Dir.Down) {
				return "DOWN";
			} else if (knockDir == ActiveDungeonTile.Dir.Left) {
				return "LEFT";
			} else {
				return string.Empty;
			}
		}
	}
	override protected string choiceString {
		get {
			return string.Format("Push all enemies {0} for {1} MP?", knockDirString, mpCost);
		}
	}
	
	// check to see if we could actually knock enemies 
	// just one would do.
	override public void onChat() {
		int numEnemies = 0;
        foreach (DungeonEnemy enemy in DungeonManager.instance.enemies) {
            if (!enemy.hasType(DungeonTile.ENEMY)) {
                continue;
            }
			if (canKnockEnemy(enemy)) {
				numEnemies++;
			}
		}

        ChatWindow.val0 = mpCost.ToString();
        ChatWindow.val1 = knockDirString;
        // The cases are checked in order: having no enemy to push wins over low MP, and both send
        // the window close to activateNo instead of the choice.
        if (numEnemies <= 0) {
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(activateNo);
            chatFilename = noEnemiesFilename;
        } else if (DungeonManager.instance.playerMp < mpCost) {
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(activateNo);
            chatFilename = notEnoughMpFilename;
        } else {
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(activateChoice);
            chatFilename = introFilename;
        }
		
		DungeonManager.instance.activateChatWindow(chatFilename);
	}
	
	/// <summary>
	/// Returns the cell one step in knockDir, or the enemy's own cell for any other direction. For
	/// example, knockDir Left at (3,5) gives (2,5).
	/// </summary>
	protected Vector2 enemyKnockPoint(DungeonEnemy enemy) {
		Vector2 newKnockPoint = enemy.gridPos;
		if (knockDir == ActiveDungeonTile.Dir.Up) {
			newKnockPoint = new Vector2(enemy.gridPos.x, enemy.gridPos.y + 1);
		} else if (knockDir == ActiveDungeonTile.Dir.Right) {
			newKnockPoint = new Vector2(enemy.gridPos.x + 1, enemy.gridPos.y);
		} else if (knockDir == ActiveDungeonTile.Dir.Down) {
			newKnockPoint = new Vector2(enemy.gridPos.x, enemy.gridPos.y - 1);
		} else if (knockDir == ActiveDungeonTile.Dir.Left) {
			newKnockPoint = new Vector2(enemy.gridPos.x - 1, enemy.gridPos.y);
		}
		return newKnockPoint;
	}
	
	protected bool canKnockEnemy(DungeonEnemy enemy) {
		Vector2 newKnockPoint = enemyKnockPoint(enemy);
		if (!DungeonManager.instance.inGrid(newKnockPoint)) {
			return false;
		}
		DungeonTile newPointCreature = DungeonManager.instance.creatureAtPoint(newKnockPoint);
		// A push succeeds if the target cell is empty or holds an enemy that can itself be pushed.
		// For example, knocking right with enemies at (2,1) and (3,1) and a wall at (5,1): (4,1)
		// is empty, so (3,1) can move and so can (2,1). The grid edge or any non-enemy occupant
		// blocks the whole chain.
		if ((newPointCreature == null) || ((newPointCreature.hasType(DungeonTile.ENEMY)) && canKnockEnemy(newPointCreature as DungeonEnemy))) {
			return true;
		}
		return false;
	}
	
	// our enemy knock is a bit complicated. we need to knock the enemy that is at this point first, before we can knock the enemy itself.
	// recursion is our friend.
	protected void knockEnemy(DungeonEnemy enemy) {
		if (_enemiesKnocked.Contains(enemy)) {
			return;
		}
		
		CameraFollowPlayer cam = Camera.main.GetComponent<CameraFollowPlayer>();
		cam.updatePlayerTarget(enemy.transform);
		
		Vector2 newKnockPoint = enemyKnockPoint(enemy);
		DungeonTile newPointCreature = DungeonManager.instance.creatureAtPoint(newKnockPoint);
		// The occupant moves first so that its cell is free when this enemy moves into it, and the
		// chain ends at the empty cell that canKnockEnemy found.
		if ((newPointCreature != null) && (newPointCreature.hasType(DungeonTile.ENEMY))) {
			// knock out the occupant first.
			knockEnemy(newPointCreature as DungeonEnemy);
		} 
		
		Vector2 enemyKnockPointActual = DungeonManager.instance.toActualCoord(newKnockPoint);
		enemy.moveToPoint(enemyKnockPointActual, enemy.defaultMoveSpeed);
		enemy.movePosInGrid(newKnockPoint);
		enemy.gridPos = newKnockPoint;
		
		Instantiate(zapPrefab, enemy.transform.position - (0.1f * Vector3.forward), Quaternion.identity);
		DungeonManager.instance.playExplosionSoundDouble();
		_enemiesKnocked.Add(enemy);
	}
	
	override public void activateYes() {
		DungeonManager.instance.playerMp -= mpCost;
		DungeonManager.instance.spawnBlueFlyText(transform.position, string.Format("-{0}MP", mpCost), DungeonManager.instance.playerMpText.gameObject, new Vector2(2f, -0.4f));
		StartCoroutine(knockAllEnemies());
	}
	
	
	protected IEnumerator knockAllEnemies() {
		_enemiesKnocked.Clear();
		yield return new WaitForSeconds(timeBetweenZaps*2);
		CameraFollowPlayer cam = Camera.main.GetComponent<CameraFollowPlayer>();
		float oldCameraFollowSpeed = cam.followSpeed;
		// The follow speed is divided by 160, so 8 becomes 0.05 and the camera pans slowly between
		// pushes. The old value is restored at the end.
		cam.followSpeed = oldCameraFollowSpeed/160f;
		
		foreach (DungeonEnemy enemy in DungeonManager.instance.enemies) {
            if (!enemy.hasType(DungeonTile.ENEMY)) {
				continue;
        	}
			if (!canKnockEnemy(enemy)) {
				continue;
			}
			knockEnemy(enemy);
			DungeonManager.instance.piecesMoving = true;
			yield return new WaitForSeconds(timeBetweenZaps*2);
		}
		
		// The state is set to Running at the end whatever it was before the cast.
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		cam.updatePlayerTarget(DungeonManager.instance.player.transform);
		cam.followSpeed = oldCameraFollowSpeed;
	}
}

/*
 * Makes an encounter room that is cleared by defeating every enemy, with dead enemies coming back
 * while any remain. After base generation, each placed enemy or summon circle is recorded in an
 * EnemySpawnDescriptor with its cell and prefab, and circles are paired with the enemy standing on
 * them. A DungeonRoomSummonCircle object added to DungeonManager's enemy list points back at this
 * room. Update runs updateMarks every frame, and checkEnemiesToRespawn starts respawnSequence to
 * re-create emptied spots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EncounterRoomDefeatAll : EncounterRoom {

	public GameObject zapPrefab;
	public GameObject respawnMarkPrefab;

	protected DungeonRoomSummonCircle _ourUpdaterObj;
	/// <summary>
	/// Set once the last enemy is gone; after that, updateMarks returns at once.
	/// </summary>
	protected bool _finishedYet;

	public class EnemySpawnDescriptor {
		public GameObject enemyPrefab;
		public Vector2 spawnPos;
		/// <summary>
		/// Compared against null to tell whether this spot's enemy has been destroyed; replaced
		/// when the spot respawns.
		/// </summary>
		public GameObject existingEnemyObj;
		public bool isCircle;
		/// <summary>
		/// Such entries get no respawn mark and are never queued for respawn themselves.
		/// </summary>
		public bool isChildOfCircle;
		public EnemySpawnDescriptor parentDesc;
		public EnemySpawnDescriptor childDesc;
		public GameObject respawnMark;
	}

	protected List<EnemySpawnDescriptor> _enemySpawns = new List<EnemySpawnDescriptor>();
	protected List<EnemySpawnDescriptor> _enemiesToRespawn = new List<EnemySpawnDescriptor>();




	public override void generateLevel() {
		
		base.generateLevel();

		// Look through the enemies and save them off:
		_enemySpawns.Clear();
		foreach( DungeonEnemy enemy in DungeonManager.instance.enemies ) {
			// Create:
			EnemySpawnDescriptor enemyDesc = new EnemySpawnDescriptor();
			enemyDesc.spawnPos = enemy.gridPos;
			enemyDesc.existingEnemyObj = enemy.gameObject;
			bool isCircle = enemy.hasType( DungeonTile.TileTypes.SUMMON_CIRCLE );
			DungeonTile tileAtPoint = DungeonManager.instance.floorAtPoint( enemy.gridPos );
			bool isChildOfCircle = ( tileAtPoint != null ) && tileAtPoint.hasType( DungeonTile.TileTypes.SUMMON_CIRCLE );
			enemyDesc.isCircle = isCircle;
			// A circle is never its own child, even when it stands on circle floor.
			enemyDesc.isChildOfCircle = !isCircle && isChildOfCircle;
			// Anything in the enemies list that is neither a circle nor an ENEMY is dropped
			// without being saved.
			if( !isCircle && !enemy.hasType( DungeonTile.TileTypes.ENEMY ) ) {
				continue;
			}

			// Marks start inactive at the enemy's position; updateMarks shows them while the spot
			// is empty.
			if( !enemyDesc.isChildOfCircle ) {
				GameObject respawnMarkObj = Instantiate( respawnMarkPrefab );
				respawnMarkObj.transform.parent = transform;
				respawnMarkObj.transform.position = new Vector3( enemy.transform.position.x, enemy.transform.position.y, 0 );
				respawnMarkObj.SetActive( false );
				enemyDesc.respawnMark = respawnMarkObj;
			}

			// Determine enemy source:
			enemyDesc.enemyPrefab = null;
			foreach( GameObject localPrefab in localPrefabs ) {
				if( localPrefab.GetComponent<DungeonTile>().tileID == enemy.tileID ) {
					enemyDesc.enemyPrefab = localPrefab;
					break;
				}
			}
			if( enemyDesc.enemyPrefab == null ) {
				foreach( GameObject prefab in mustSpawnEnemies ) {
					if( prefab.GetComponent<DungeonTile>().tileID == enemy.tileID ) {
						enemyDesc.enemyPrefab = prefab;
						break;
					}
				}
			}
			if( enemyDesc.enemyPrefab == null ) {
				foreach( GameObject prefab in maybeSpawnEnemies ) {
					if( prefab.GetComponent<DungeonTile>().tileID == enemy.tileID ) {
						enemyDesc.enemyPrefab = prefab;
						break;
					}
				}
			}
			// Save:
			_enemySpawns.Add( enemyDesc );
		}

		// Correlate circles and their children:
		foreach( EnemySpawnDescriptor enemyDesc in _enemySpawns ) {
			// Each circle is linked both ways with the first child descriptor on the same cell.
			if( enemyDesc.isCircle ) {
				foreach( EnemySpawnDescriptor enemyDesc2 in _enemySpawns ) {
					if( enemyDesc2.isChildOfCircle && ( enemyDesc2.spawnPos == enemyDesc.spawnPos ) ) {
						enemyDesc.childDesc = enemyDesc2;
						enemyDesc2.parentDesc = enemyDesc;
						break;
					}
				}
			}
		}

		// Create and register our updater object:
		GameObject updaterObj = new GameObject( "RoomPuzzleUpdater" );
		updaterObj.transform.parent = transform;
		_ourUpdaterObj = updaterObj.AddComponent<DungeonRoomSummonCircle>();
		_ourUpdaterObj.roomParent = this;
		DungeonManager.instance.enemies.Add( _ourUpdaterObj );
	}


	/// <summary>
	/// A child whose object is gone while its circle lives is repointed to the circle's ourEnemyObj
	/// first. A spot is queued only if its object is gone, it is not a circle child and no creature
	/// holds its cell. Respawning starts only while some enemy survives, so killing the last one
	/// ends the room instead.
	/// </summary>
	public void checkEnemiesToRespawn() {
		bool enemyStillExists = false;
		_enemiesToRespawn.Clear();
		foreach( EnemySpawnDescriptor enemyDesc in _enemySpawns ) {
			if( enemyDesc.isChildOfCircle && ( enemyDesc.existingEnemyObj == null ) && ( enemyDesc.parentDesc.existingEnemyObj != null ) ) {
				// Point at parent's actual enemy:
				DungeonSummonCircle circleEnemy = enemyDesc.parentDesc.existingEnemyObj.GetComponent<DungeonSummonCircle>();
				enemyDesc.existingEnemyObj = circleEnemy.ourEnemyObj;
			}
			bool isThereSomethingElse = ( DungeonManager.instance.creatureAtPoint( enemyDesc.spawnPos ) != null );
			if( ( enemyDesc.existingEnemyObj == null ) && !enemyDesc.isChildOfCircle && !isThereSomethingElse ) {
				_enemiesToRespawn.Add( enemyDesc );
			}
			if( enemyDesc.existingEnemyObj != null ) {
				enemyStillExists = true;
			}
		}
		// If there's any room for respawning enemies, then spawn them at the appropriate time:
		if( enemyStillExists && ( _enemiesToRespawn.Count > 0 ) ) {
			// Respawn them!
			StartCoroutine( respawnSequence() );
		}
	}

	public void updateMarks() {
		if( _finishedYet ) {
			return;
		}
		bool enemyStillExists = false;
		foreach( EnemySpawnDescriptor enemyDesc in _enemySpawns ) {
			// See if our enemy exists
			if( enemyDesc.existingEnemyObj != null ) {
				enemyStillExists = true;
			}
			// Show or hide our marker:
			if( enemyDesc.isChildOfCircle ) {
				// Handled by the parent
				continue;
			}
			// Children were skipped above because they have no mark.
			enemyDesc.respawnMark.SetActive( enemyDesc.existingEnemyObj == null );
		}
		if( !enemyStillExists ) {
			DungeonManager.instance.removeEnemy( _ourUpdaterObj );
			foreach( EnemySpawnDescriptor enemyDesc in _enemySpawns ) {
				if( enemyDesc.respawnMark != null ) {
					enemyDesc.respawnMark.SetActive( false );
				}
			}
			// Inactive the edges:
			GameObject[] edgeObjs = GameObject.FindGameObjectsWithTag( "EncounterEdge" );
			foreach( GameObject edgeObj in edgeObjs ) {
				edgeObj.SetActive( false );
			}
			_finishedYet = true;
		}
	}


	/// <summary>
	/// Holds DungeonManager in Transition for the whole sequence. The edges alternate colours four
	/// times at 1/12 s per step, so spawning begins after 9/12 = 0.75 s, and each respawn then
	/// waits 0.2 s.
	/// </summary>
	protected IEnumerator respawnSequence() {

		DungeonManager.instance.currentState = DungeonManager.GameState.Transition;

		// Get the edges and strobe them:
		GameObject[] edgeObjs = GameObject.FindGameObjectsWithTag( "EncounterEdge" );
		int numFlashes = 4;
		float timeBetweenFlash = 1f / 12f;
		yield return new WaitForSeconds( timeBetweenFlash );
		for( int i = 0; i < numFlashes; i++ ) {
			foreach( GameObject edgeObj in edgeObjs ) {
				edgeObj.GetComponentInChildren<SpriteRenderer>().color = DungeonManager.instance.playerColor;
			}
			yield return new WaitForSeconds( timeBetweenFlash );
			foreach( GameObject edgeObj in edgeObjs ) {
				edgeObj.GetComponentInChildren<SpriteRenderer>().color = DungeonManager.instance.enemyColor;
			}
			yield return new WaitForSeconds( timeBetweenFlash );
		}

		// Respawn enemies that can be respawned:
		foreach( EnemySpawnDescriptor enemySpawn in _enemiesToRespawn ) {
			// Spawn tile:
			GameObject newEnemyObj = Instantiate( enemySpawn.enemyPrefab );
			newEnemyObj.transform.parent = DungeonManager.instance.transform;
			newEnemyObj.transform.localScale = Vector3.one;
			DungeonTile newEnemyTile = newEnemyObj.GetComponent<DungeonTile>();
			newEnemyTile.gridPos = enemySpawn.spawnPos;
			Vector2 actualPos = DungeonManager.instance.toActualCoord( enemySpawn.spawnPos );
			newEnemyTile.x = actualPos.x;
			newEnemyTile.y = actualPos.y;
			// We may need to override the object pointer if we have a summon circle:
			if( enemySpawn.isCircle ) {
				GameObject childEnemyObj = null;
				foreach( EnemySpawnDescriptor enemySpawn2 in _enemySpawns ) {
					// See if we are the circle & this is its child enemy
					if( enemySpawn2.isChildOfCircle && ( enemySpawn2.spawnPos == enemySpawn.spawnPos ) && ( enemySpawn2.existingEnemyObj != null ) ) {
						childEnemyObj = enemySpawn2.existingEnemyObj;
					}
				}
				// Override:
				if( childEnemyObj != null ) {
					(newEnemyTile as DungeonSummonCircle).ourEnemyObj = childEnemyObj;
				}
			}
			// Finish spawning:
			newEnemyTile.init();
			newEnemyTile.addSelfToGrid();
			// Recording the new object makes later checks treat this spot as filled again.
			enemySpawn.existingEnemyObj = newEnemyObj;

			// Spawn animation!
			Instantiate( zapPrefab, newEnemyTile.transform.position - Vector3.forward, Quaternion.identity );
			// Play sound
			DungeonManager.instance.playZapSound();

			yield return new WaitForSeconds( 0.2f );
		}


		// Resume gameplay:
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
		// Listeners are told only after the state is back to Running.
		foreach( LevelEvents levelEvents in DungeonManager.instance.currentLevelEvents ) {
			levelEvents.onEnemiesRespawnedByRoom();
		}
	}

	/// <summary>
	/// Runs every frame, so marks and the end-of-room check follow enemy deaths right away.
	/// </summary>
	public virtual void Update() {
		updateMarks();
	}


}

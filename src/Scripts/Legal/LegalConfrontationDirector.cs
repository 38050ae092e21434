/*
 * Adds confrontation events to the scripted stage director: a timed camera shake, spawning and
 * removing a set of enemies with zap effects, swapping a scene object's sprite, and starting or
 * stopping a persistent magic effect on it. startEvent handles these names and passes the rest to
 * the base class. maybeUpdateEvent jitters the camera while the shake timer is positive.
 * currentEventDone ends a shake once _delayCounter reaches zero, restoring the camera, and ends a
 * spawn or removal once its coroutine clears _spawningEnemies.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Xml;
using System.Globalization;

public class LegalConfrontationDirector : StageDirector
{
	public GameObject zapPrefab;
	
	protected Vector3 _shakeStartPos;
	protected float _shakeMagnitude;

	/// <summary>
	/// Set true when either coroutine starts and false at its end, so it gates both the
	/// spawnEnemies and removeEnemies events.
	/// </summary>
	protected bool _spawningEnemies;
	
	public Sprite davidDownSprite;
	public Sprite davidUpSprite;
	
	protected GameObject _davidMagicObj;
	
	protected IEnumerator spawnEnemies()
	{
		// The two basic enemies appear 0.2 seconds apart. The boss actor then appears between them
		// at x 4, with no wait after it.
		GameObject basicEnemyPrefab = DungeonManager.instance.currentGenerator.tilePrefabFromID("lvl_1");
		Vector2[] basicEnemyPos = new Vector2[]
		{
			new Vector2(3f, 8f),
			new Vector2(5f, 8f)
		};
		
		foreach (Vector2 gridPos in basicEnemyPos)
		{
			DungeonTile newEnemy = DungeonTile.spawnTile(basicEnemyPrefab, gridPos, DungeonManager.instance.transform);
			// The zap is offset 0.1 units toward negative z from the enemy.
			GameObject.Instantiate(zapPrefab, newEnemy.transform.position - 0.1f*Vector3.forward, Quaternion.identity); 
			DungeonManager.instance.playZapSound();
			yield return new WaitForSeconds(.2f);
		}
		
		GameObject grinnerPrefab = DungeonManager.instance.currentGenerator.tilePrefabFromID("monster_boss_actor");
		Vector2 grinnerPos = new Vector2(4f, 8f);
		DungeonTile grinnerEnemy = DungeonTile.spawnTile(grinnerPrefab, grinnerPos, DungeonManager.instance.transform);
		GameObject.Instantiate(zapPrefab, grinnerEnemy.transform.position - 0.1f*Vector3.forward, Quaternion.identity); 
		DungeonManager.instance.playZapSound();
		
		_spawningEnemies = false;
	}
	
	protected IEnumerator removeEnemies()
	{
		// Uses the same positions as spawnEnemies. A creature must stand at each one, because the
		// tile found there is removed and destroyed.
		Vector2[] basicEnemyPos = new Vector2[]
		{
			new Vector2(3f, 8f),
			new Vector2(5f, 8f)
		};
		
		foreach (Vector2 gridPos in basicEnemyPos)
		{
			DungeonTile enemyTile = DungeonManager.instance.creatureAtPoint(gridPos);
			// The enemy is removed from the enemy list and from the creature grid before its
			// object is destroyed.
			DungeonManager.instance.removeEnemy(enemyTile as DungeonEnemy);
			GameObject.Instantiate(zapPrefab, enemyTile.transform.position - 0.1f*Vector3.forward, Quaternion.identity); 
			DungeonManager.instance.playZapSound();
			DungeonManager.instance.removeCreatureFromGrid(enemyTile.gridPos);
			GameObject.Destroy(enemyTile.gameObject);
			yield return new WaitForSeconds(.2f);
		}
		
		// The boss actor is found by its tile ID and is only cleared from the grid, not passed to
		// removeEnemy.
		DungeonTile grinnerTile = DungeonManager.instance.findTileWithID("monster_boss_actor");
		GameObject.Instantiate(zapPrefab, grinnerTile.transform.position - 0.1f*Vector3.forward, Quaternion.identity); 
		DungeonManager.instance.playZapSound();
		DungeonManager.instance.removeCreatureFromGrid(grinnerTile.gridPos);
		GameObject.Destroy(grinnerTile.gameObject);
		
		_spawningEnemies = false;
	}
	
	protected override void startEvent(XmlElement eventToStart)
	{
		if (eventToStart.Name == "shake")
		{
			DungeonManager.instance.playRumbleSound();
			_shakeStartPos = Camera.main.transform.position;
			// Parsed with the invariant culture, so "0.5" reads the same in every locale.
			// _delayCounter holds the shake duration, and the shake ends once it is zero or below.
			_delayCounter = float.Parse(eventToStart.GetAttribute("time"), CultureInfo.InvariantCulture);
			_shakeMagnitude = float.Parse(eventToStart.GetAttribute("amount"), CultureInfo.InvariantCulture);
		}
		else if (eventToStart.Name == "spawnEnemies")
		{
			_spawningEnemies = true;
			StartCoroutine(spawnEnemies());
		}
		else if (eventToStart.Name == "removeEnemies")
		{
			_spawningEnemies = true;
			StartCoroutine(removeEnemies());
		}
		else if (eventToStart.Name == "davidDown")
		{
			SpriteRenderer david = _sceneObjects["david"].GetComponentInChildren<SpriteRenderer>() as SpriteRenderer;

			david.sprite = davidDownSprite;
			startNextEvent();
		}
		else if (eventToStart.Name == "davidUp")
		{
			SpriteRenderer david = _sceneObjects["david"].GetComponentInChildren<SpriteRenderer>() as SpriteRenderer;
			
			david.sprite = davidUpSprite;
			startNextEvent();
		}
		else if (eventToStart.Name == "davidStartMagic")
		{
			SpriteRenderer david = _sceneObjects["david"].GetComponentInChildren<SpriteRenderer>() as SpriteRenderer;
			_davidMagicObj = DungeonManager.instance.spawnPersistentMagicEffect(david, DungeonManager.instance.enemyColor);
			startNextEvent();
		}
		else if (eventToStart.Name == "davidStopMagic")
		{	
			// Advances only when davidStartMagic has left an effect to destroy.
			if (_davidMagicObj != null)
			{
				GameObject.Destroy(_davidMagicObj);
				startNextEvent();
			}
		}
		else
		{
			base.startEvent(eventToStart);
		}
	}
	
	protected override bool currentEventDone()
	{
		if (_currentEvent == null)
		{
			return false;
		}
		
		if (_currentEvent.Name == "shake")
		{
			if (_delayCounter <= 0f)
			{
				// Returns the camera to its pre-shake position, so the jitter leaves no offset.
				Camera.main.transform.position = _shakeStartPos;
				return true;
			}
			return false;
		}
		else if ((_currentEvent.Name == "spawnEnemies") ||
				 (_currentEvent.Name == "removeEnemies"))
		{
			return !_spawningEnemies;
		}
		
		return base.currentEventDone();
	}
	
	protected override void maybeUpdateEvent()
	{
		if (_currentEvent == null)
		{
			return;
		}
		
		if (_currentEvent.Name == "shake")
		{
			if (_delayCounter > 0f)
			{
				// Each call picks a new offset of up to _shakeMagnitude on x and y independently.
				// For example, a magnitude of 0.2 places the camera anywhere in a 0.4-wide square
				// around the start.
				Camera.main.transform.position = _shakeStartPos + Vector3.right * UnityEngine.Random.Range(-_shakeMagnitude, _shakeMagnitude)
																+ Vector3.up * UnityEngine.Random.Range(-_shakeMagnitude, _shakeMagnitude);
			}
		}
	}
}

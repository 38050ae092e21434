/*
 * Adds one scripted event, spawnOracleAndFadeIn, which places an oracle tile at the event's x and
 * y grid cell and plays its fade-in animation; every other event falls through to the base
 * director.
 */
using UnityEngine;
using System.Xml;

/// <summary>
/// The stage director for escortBoss stage! 
/// </summary>
public class EscortBossStageDirector : StageDirector {
	public GameObject oraclePrefab;

	/// <summary>
	/// Start the given eventToStart.
	/// </summary>
	/// <param name="eventToStart">Event to start.</param>
	protected override void startEvent(XmlElement eventToStart) {
		if (eventToStart.Name == "spawnOracleAndFadeIn") {
			int xx = int.Parse (eventToStart.GetAttribute ("x"));
			int yy = int.Parse (eventToStart.GetAttribute ("y"));
			
			GameObject obj = (GameObject)GameObject.Instantiate(oraclePrefab);
			obj.transform.parent = DungeonManager.instance.transform;
			obj.transform.localScale = Vector3.one;

			DungeonTile tile = obj.GetComponent<DungeonTile>();
			// The grid cell is set first because toActualCoord derives the tile's world position
			// from it.
			tile.gridPos = new Vector2(xx, yy);
			Vector2 actualPos = DungeonManager.instance.toActualCoord(tile.gridPos);
			tile.x = actualPos.x;
			tile.y = actualPos.y;
			tile.init ();
			
			tile.addSelfToGrid();
			(tile as ActiveDungeonTile).overrideAnimDirection();
			tile.GetComponentInChildren<Animator>().Play("FadeIn");
			
			// Advances at once, without waiting for the fade-in to finish.
			startNextEvent();
		} else {
			base.startEvent (eventToStart);
		}
	}
}

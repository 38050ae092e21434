using UnityEngine;

public class DungeonLocalBombEnemy : DungeonEnemy {
	public GameObject flipTextPrefab;
	/// <summary>
	/// Offsets from this enemy's grid cell. Each one is a target of the death blast.
	/// </summary>
	public Vector2[] extraBombPoints;
	
	// see if the explosion between the bomb point and the target point can actually affect the target point
	// if we have to go through a wall, there's no way we affect that point.
	protected bool explosionGoesThrough(Vector2 point) {
		if (!DungeonManager.instance.inGrid(point)) {
			return false;
		}
		// see if there's a wall at this point
		DungeonTile pointCreature = DungeonManager.instance.creatureAtPoint(point);
		if ((pointCreature != null) && (pointCreature.hasType(DungeonTile.WALL))) {
			return false;
		}
		return true;
	}
	
	override public void finishDie() {
		foreach (Vector2 extraBomb in extraBombPoints) {
			Vector2 targetPoint = _gridPos + extraBomb;
			
			if (!explosionGoesThrough(targetPoint)) {
				continue;
			}
			
			// see if all the points along the way are free
			// do this through "teleporation" - not true lines.
			bool blocked = false;
			
			// Walks from this cell toward the target, stepping on both axes while both differ. For
			// offset (2,1) from (0,0) it checks (0,0), then (1,1), and stops on reaching (2,1).
			// The target itself was checked above.
			int xx = (int)gridPos.x;
			int yy = (int)gridPos.y;
			
			while (xx != targetPoint.x || yy != targetPoint.y) {
				if (!explosionGoesThrough(new Vector2(xx, yy))) {
					blocked = true;
					break;
				}
				
				// wee - we're teleporting in a line along the way - the fastest way to get where wee need to go.
				if (xx < targetPoint.x) {
					xx++;
				} else if (xx > targetPoint.x) {
					xx--;
				}
				
				if (yy < targetPoint.y) {
					yy++;
				} else if (yy > targetPoint.y) {
					yy--;
				}
			}
			
			if (blocked) {
				continue;
			}
			
	        DungeonTile creature = DungeonManager.instance.creatureAtPoint(targetPoint);
	        if (creature != null && creature.hasType(DungeonTile.WALL)) {
	            continue;
	        }
			
			Vector3 zapPos = DungeonManager.instance.transform.position + (Vector3)DungeonManager.instance.toActualCoord(targetPoint);
			Instantiate(zapPrefab, new Vector3(zapPos.x, zapPos.y, transform.position.z - 1f), Quaternion.identity);
			
			// if there's an enemy at that point, kill it instantly.
	        if (creature != null && creature.hasType(DungeonTile.ENEMY)) {
				// The number shown is the enemy's remaining hp, which is then set to 0. Occupants
				// that aren't enemies get the zap effect only.
				int damage =(creature as DungeonEnemy).hp;
	            (creature as DungeonEnemy).hp = 0;
				
				
				GameObject flipTextObj = Instantiate(flipTextPrefab, creature.transform.position + (Vector3.up * 2f), Quaternion.identity) as GameObject;
	            FlipText flipText = flipTextObj.GetComponent<FlipText>();
	            flipText.setText(string.Format("-{0}", damage));
	            flipText.doFlipInAndOut();
			}
		}
		
		// The base death handling runs after all the blasts.
		base.finishDie();
	}
	
	override protected void deathSound() {
        DungeonManager.instance.playExplosionSoundDouble();
	}
}

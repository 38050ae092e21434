/*
 * Makes a floor tile whose first activateTrap call starts the event sequence of its StageDirector;
 * any later activation removes and destroys the tile.
 */
using UnityEngine;

public class DungeonEventTrigger : DungeonTile {
	
	protected bool _hasActivated = false;
    public bool activateOtherInstances = true;

    public bool hasActivated {
        get { return _hasActivated; }
        set { _hasActivated = value; }
    }

	public override void init () {
		base.init ();

		type = TileTypes.EVENT_TRIGGER;
	}

    public override void activateTrap() {
        if (!_hasActivated) {
            _hasActivated = true;
            // Each trigger needs a StageDirector on its own object, including the other triggers
            // checked below.
            StageDirector stageDirector = GetComponent<StageDirector>();
            stageDirector.beginEventSequence();

            // Scans every floor cell and destroys the other triggers with the same
            // eventSequenceFile, so a sequence laid over several cells starts only once.
            if (activateOtherInstances) {
                for (int i = 0; i < DungeonManager.instance.gridWidth; ++i) {
                    for (int j = 0; j < DungeonManager.instance.gridHeight; ++j) {
                        DungeonTile floor = DungeonManager.instance.floorAtPoint(new Vector2(i, j));
                        if (floor != null && floor != this) {
                            DungeonEventTrigger floorAsEventTrigger = floor as DungeonEventTrigger;
                            if (floorAsEventTrigger != null) {
                                StageDirector floorStageDirector = floor.GetComponent<StageDirector>();
                                if (floorStageDirector.eventSequenceFile == stageDirector.eventSequenceFile) {
                                    DungeonManager.instance.removeFloorTileFromGrid(new Vector2(i, j));
                                    Destroy(floor.gameObject);
                                }
                            }
                        }
                    }
                }
            }
        }
        else {
            // An already fired trigger removes itself from the floor layer the next time it is
            // activated.
            DungeonManager.instance.removeFloorTileFromGrid(_gridPos);
            Destroy(gameObject);
        }
    }
}

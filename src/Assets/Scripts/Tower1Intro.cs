/*
 * Level events for this level with an empty load-finished handler.
 */
using UnityEngine;

public class Tower1Intro : LevelEvents {
    
    public override void onLevelFinishedLoad() {
        
    }
    
}

/*
 * Adds tower-specific scripted events, read from XML elements, to the stage director. They open a
 * forced card window for the_tower, spawn and fade in an oracle at the cell given by the x and y
 * attributes, open a battle prompt with the creature at a cell, and kill a boss at a cell.
 * addTowerCard holds the sequence until addCardWindowClosed clears its flag. The other handled
 * events either continue at once or end the sequence, and unhandled names go to the base director.
 */
using UnityEngine;
using System.Xml;

public class TowerStageDirector : StageDirector {

    public GameObject oraclePrefab;
    protected bool _waitingForCardWindowToClose;

    protected override void startEvent (XmlElement eventToStart)
    {
        if(eventToStart.Name == "addTowerCard") {
            _waitingForCardWindowToClose = true;
            // The state is switched to Trap while the forced card window is open;
            // addCardWindowClosed later calls changeManagerState.
            DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
            DungeonManager.instance.addCardWindow.activateForceCardWindow(gameObject, "the_tower", true);
        } else if(eventToStart.Name == "spawnOracleAndFadeIn") {
            // int.Parse throws if the attribute is missing (GetAttribute returns an empty string)
            // or is not an integer.
            int gridX = int.Parse(eventToStart.GetAttribute("x"));
            int gridY = int.Parse(eventToStart.GetAttribute("y"));

            GameObject oracle = GameObject.Instantiate(oraclePrefab) as GameObject;
            oracle.transform.parent = DungeonManager.instance.transform;
            oracle.transform.localScale = Vector3.one;
            DungeonTile dt = oracle.GetComponent<DungeonTile>();
            dt.gridPos = new Vector2(gridX, gridY);
            // The grid cell is converted to world coordinates before init and addSelfToGrid, so
            // the tile is drawn and registered at the same cell.
            Vector2 actualCoords = DungeonManager.instance.toActualCoord(dt.gridPos);
            dt.x = actualCoords.x;
            dt.y = actualCoords.y;
            dt.init();
            dt.addSelfToGrid();

            (dt as ActiveDungeonTile).overrideAnimDirection();

            dt.GetComponentInChildren<Animator>().Play("FadeIn");

            startNextEvent();
        } else if(eventToStart.Name == "openBattlePrompt") {
            DungeonManager.instance.currentState = DungeonManager.GameState.Text;

            int gridX = int.Parse(eventToStart.GetAttribute("x"));
            int gridY = int.Parse(eventToStart.GetAttribute("y"));
            DungeonNPCEnemy oracle = DungeonManager.instance.creatureAtPoint(new Vector2(gridX, gridY)) as DungeonNPCEnemy;
            oracle.activateTooltip();
            oracle.startBattleConfirm();

            // Setting _doneWithSequence ends the scripted sequence here and leaves control with
            // the battle confirm.
            _doneWithSequence = true;
        } else if(eventToStart.Name == "bossDies") {
            int gridX = int.Parse(eventToStart.GetAttribute("x"));
            int gridY = int.Parse(eventToStart.GetAttribute("y"));
            DungeonNPCEnemy target = DungeonManager.instance.creatureAtPoint(new Vector2(gridX, gridY)) as DungeonNPCEnemy;

            // dieOnPause is set before actuallyDie; this branch neither calls startNextEvent nor
            // ends the sequence.
            target.dieOnPause = true;
            target.actuallyDie();
        } else {
            base.startEvent (eventToStart);
        }
    }

    protected override bool currentEventDone ()
    {
        if(_currentEvent == null)
            return false;

        if(_currentEvent.Name == "addTowerCard") {
            return !_waitingForCardWindowToClose;
        } else {
            return base.currentEventDone ();
        }
    }

    public override void addCardWindowClosed ()
    {
        _waitingForCardWindowToClose = false;
        changeManagerState ();
    }

}

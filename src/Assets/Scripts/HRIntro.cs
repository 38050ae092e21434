/*
 * Adds two scripted events to the stage director. spawnTitleCard instantiates the title card
 * prefab and moves straight on to the next event. removeTitleCard runs a transition that calls
 * finishRemovingTitleCard by name, and the event stays unfinished until that callback clears
 * _removingTitleCard. All other events go to the base director.
 */
using UnityEngine;
using System.Xml;

public class HRIntro : StageDirector {

    public GameObject titleCardPrefab;
    protected GameObject _titleCardObj;
    protected bool _removingTitleCard = false;

    protected override void startEvent (XmlElement eventToStart)
    {
        if(eventToStart.Name == "spawnTitleCard") {
            _titleCardObj = GameObject.Instantiate(titleCardPrefab) as GameObject;
            startNextEvent();
        } else if(eventToStart.Name == "removeTitleCard") {
            _removingTitleCard = true;
            TransitionEffect.instance.transitionIn(gameObject, "finishRemovingTitleCard", TransitionEffect.TransitionMode.Random);
        } else {
            base.startEvent (eventToStart);
        }
    }

    public void finishRemovingTitleCard() {
        Destroy(_titleCardObj);
        TransitionEffect.instance.transitionOut();
        // Clearing the flag lets currentEventDone report removeTitleCard as finished.
        _removingTitleCard = false;
    }

    protected override bool currentEventDone ()
    {
        if(_currentEvent == null)
            return false;

        if(_currentEvent.Name == "removeTitleCard") {
            return !_removingTitleCard;
        } else {
            return base.currentEventDone ();
        }
    }
}

/*
 * Runs the finale cutscene on top of StageDirector. It drops cards and credits in with iTween,
 * pans the camera, turns the city lights out and plays an animated performance review. Most events
 * start their motion and advance at once. panCamera waits for the iTween completion callback
 * finishTween, and performanceReview waits for its coroutine; currentEventDone checks the matching
 * flag for each. The review ends by showing doneButton, whose handler returns to the title screen.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Globalization;

public class FinaleStageDirector : StageDirector {
    public StyledText creditsText;
    public StyledText reviewText;
    public GameObject doneButton;
    /// <summary>
    /// Set by panCamera and cleared by finishTween when the camera tween completes.
    /// </summary>
    protected bool _waitingForTween = false;
    /// <summary>
    /// True while doPerformanceReview is running.
    /// </summary>
    protected bool _doingReview = false;

    protected override void startEvent(XmlElement eventToStart)
    {
        if (eventToStart.Name == "dropCard")
        {
            // Both x and z are required; GetAttribute returns an empty string for a missing
            // attribute, which float.Parse rejects. The invariant culture means "1.5" parses the
            // same way in every locale.
            float newX = float.Parse(eventToStart.GetAttribute("x"), CultureInfo.InvariantCulture);
            float newZ = float.Parse(eventToStart.GetAttribute("z"), CultureInfo.InvariantCulture);
            string cardID = eventToStart.GetAttribute("id");
            GameObject tempCard = DungeonManager.instance.deck.spawnCard(cardID);
            tempCard.transform.parent = this.transform;
            // The card starts 15 local units up and falls to y 0 over 0.5 s; the next event starts
            // without waiting for it.
            tempCard.transform.localPosition = new Vector3(newX, 15, newZ);
            tempCard.GetComponent<Card>().showFront();
            iTween.MoveTo(tempCard, iTween.Hash("islocal", true, "y", 0f, "time", 0.5f));
            startNextEvent();
        }
        else if (eventToStart.Name == "creditsDropIn")
        {
            creditsText.transform.localPosition = new Vector3(creditsText.transform.localPosition.x, 15, creditsText.transform.localPosition.z);
            iTween.MoveTo(creditsText.gameObject, iTween.Hash("islocal", true, "y", 0f, "time", 0.5f));
            startNextEvent();
        }
        else if (eventToStart.Name == "creditsDropOut")
        {
            iTween.MoveTo(creditsText.gameObject, iTween.Hash("islocal", true, "y", -15f, "time", 0.5f));
            startNextEvent();
        }
        else if (eventToStart.Name == "setCreditsText")
        {
            // The text comes from the element's first child node, so the element must have one.
            string newText = eventToStart.FirstChild.InnerText.Trim();
            creditsText.setText(newText);
            startNextEvent();
        }
        else if (eventToStart.Name == "goToTitle")
        {
            DungeonManager.instance.goToTitle();
            startNextEvent();
        }
        else if (eventToStart.Name == "panCamera")
        {
            // Camera follow is turned off so it cannot fight the tween; UnlockUIEvents turns it
            // back on.
            Camera.main.GetComponent<CameraFollowPlayer>().enabled = false;
            GameObject cameraObject = Camera.main.gameObject;
            float newX = cameraObject.transform.position.x;
            float newY = cameraObject.transform.position.y;
            if (eventToStart.HasAttribute("x"))
            {
                // x and y are optional offsets from the current position; for example, a camera at
                // (4, 2) with x="10" moves to (14, 2).
                newX += float.Parse(eventToStart.GetAttribute("x"), CultureInfo.InvariantCulture);
            }
            if (eventToStart.HasAttribute("y"))
            {
                newY += float.Parse(eventToStart.GetAttribute("y"), CultureInfo.InvariantCulture);
            }
            _waitingForTween = true;
            // The time attribute is required.
            float moveTime = float.Parse(eventToStart.GetAttribute("time"), CultureInfo.InvariantCulture);
            iTween.MoveTo(cameraObject, iTween.Hash("x", newX, "y", newY, "time", moveTime, "easetype", iTween.EaseType.easeInOutQuad, "oncompletetarget", this.gameObject, "oncomplete", "finishTween"));
        }
        else if (eventToStart.Name == "lightsOut")
        {
            // Requires a RoofScenery component on the current generator.
            DungeonManager.instance.currentGenerator.GetComponent<RoofScenery>().startLightsOut();
            startNextEvent();
        }
        else if (eventToStart.Name == "performanceReview")
        {
            StartCoroutine(doPerformanceReview());
        }
        else
        {
            base.startEvent(eventToStart);
        }
    }

    protected IEnumerator doPerformanceReview()
    {
        _doingReview = true;
        string reviewString = "[h]FINAL PERFORMANCE REVIEW:[/h]\n\n";
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(1f);
        reviewString += "Employee: MR#2222 (Cassandra M.)\n";
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(0.5f);
        reviewString += "Supervisor: Derek D.\n\n";
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(0.5f);
        float totalTime = GlobalManager.instance.totalPlayTime;
        // For example, 3725 s gives 1 hour, 62 % 60 = 2 minutes and 3725 % 60 = 5 seconds, shown
        // as "1:02:05".
        int numHours = (int)(totalTime / 3600f);
        int numMinutes = ((int)(totalTime / 60f)) % 60;
        int numSeconds = ((int)(totalTime)) % 60;
        reviewString += string.Format("Total Time Logged: [h]{0}:{1:00}:{2:00}[/h]\n", numHours, numMinutes, numSeconds);
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(1f);
        int duelsWonCurrent = 0;
        string duelsWonString;
        // The counter shows 0 through n-1. The first ten steps wait 0.05 s each, and later steps
        // wait one frame. The line after the loop then shows the final value; a count of zero
        // skips straight to it.
        while (duelsWonCurrent < GlobalManager.instance.numDuelsWon)
        {
            duelsWonString = string.Format("Duels Won: {0}\n", duelsWonCurrent);
            reviewText.setText(reviewString + duelsWonString);
            duelsWonCurrent++;
            if (duelsWonCurrent <= 10)
            {
                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                yield return 0;
            }
        }
        duelsWonString = string.Format("Duels Won: {0}\n", GlobalManager.instance.numDuelsWon);
        reviewString += duelsWonString;
        reviewText.setText(reviewString);
        int duelsLostCurrent = 0;
        string duelsLostString;
        // Same count-up pattern as the duels-won loop.
        while (duelsLostCurrent < GlobalManager.instance.numDuelsLost)
        {
            duelsLostString = string.Format("Duels Lost: {0}\n", duelsLostCurrent);
            reviewText.setText(reviewString + duelsLostString);
            duelsLostCurrent++;
            if (duelsLostCurrent <= 10)
            {
                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                yield return 0;
            }
        }
        duelsLostString = string.Format("Duels Lost: {0}\n\n", GlobalManager.instance.numDuelsLost);
        reviewString += duelsLostString;
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(0.5f);
        int karmaCurrent = 0;
        string karmaString;
        // Same count-up pattern again.
        while (karmaCurrent < GlobalManager.instance.karmaGained)
        {
            karmaString = string.Format("Karma Gained: {0}\n", karmaCurrent);
            reviewText.setText(reviewString + karmaString);
            karmaCurrent++;
            if (karmaCurrent <= 10)
            {
                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                yield return 0;
            }
        }
        karmaString = string.Format("Karma Gained: {0}\n", GlobalManager.instance.karmaGained);
        reviewString += karmaString;
        reviewText.setText(reviewString);
        int liesCurrent = 0;
        string liesString;
        // Unlike the other counters, this one uses <= so it shows 0 through liesTold inclusive,
        // every step waiting 0.1 s.
        while (liesCurrent <= GlobalManager.instance.liesTold)
        {
            liesString = string.Format("Lies Told: {0}", liesCurrent);
            reviewText.setText(reviewString + liesString);
            liesCurrent++;
            yield return new WaitForSeconds(0.1f);
        }
        // Adds the two newlines that the counting lines leave out.
        liesString = string.Format("Lies Told: {0}\n\n", GlobalManager.instance.liesTold);
        reviewString += liesString;
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(0.5f);
        reviewString += "Profit: ";
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(1f);
        reviewString += string.Format("[h]${0}[/h]\n\n", GlobalManager.instance.totalProfit);
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(1f);
        reviewString += "Recommendation: ";
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(1f);
        reviewString += "[h]Get some rest![/h]";
        reviewText.setText(reviewString);
        yield return new WaitForSeconds(0.5f);
        doneButton.SetActive(true);
        _doingReview = false;
    }

    public void doneButtonPressed()
    {
        // Presses during a Transition state are ignored.
        if (DungeonManager.instance.currentState == DungeonManager.GameState.Transition)
        {
            return;
        }
        DungeonManager.instance.playNormalClickSound();
        DungeonManager.instance.goToTitle();
    }

    public void finishTween()
    {
        _waitingForTween = false;
    }

    /// <summary>
    /// An event reports done only after its wait flag clears; any other name is left to the base
    /// class.
    /// </summary>
    protected override bool currentEventDone()
    {
        if (_currentEvent == null)
        {
            return false;
        }
        else if (_currentEvent.Name == "panCamera")
        {
            return _waitingForTween == false;
        }
        else if (_currentEvent.Name == "performanceReview")
        {
            return !_doingReview;
        }
        else
        {
            return base.currentEventDone();
        }
    }
}

/*
 * Adds a timed camera shake and toggling of a scene object's PulseShake component to the scripted
 * stage director. startEvent reads the shake's time and amount with the invariant culture, or
 * enables or disables the PulseShake on the object named by the id attribute and moves straight
 * on. Other names go to the base class. While the shake timer is positive, maybeUpdateEvent
 * jitters the camera around its start position. Once the timer reaches zero, currentEventDone puts
 * the camera back and reports the shake done.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Globalization;

public class LegalStageDirector : StageDirector
{
	protected Vector3 _shakeStartPos;
	protected float _shakeMagnitude;
	
	protected override void startEvent(XmlElement eventToStart)
	{
		if (eventToStart.Name == "shake")
		{
			DungeonManager.instance.playRumbleSound();
			_shakeStartPos = Camera.main.transform.position;
			_delayCounter = float.Parse(eventToStart.GetAttribute("time"), CultureInfo.InvariantCulture);
			_shakeMagnitude = float.Parse(eventToStart.GetAttribute("amount"), CultureInfo.InvariantCulture);
		}
		else if (eventToStart.Name == "startPulse")
		{
			string id = eventToStart.GetAttribute("id");
			// The id must be a key of _sceneObjects whose object carries a PulseShake.
			PulseShake ps = _sceneObjects[id].GetComponent<PulseShake>() as PulseShake;
			ps.enabled = true;
			
			startNextEvent();
		}
		else if (eventToStart.Name == "stopPulse")
		{
			string id = eventToStart.GetAttribute("id");
			PulseShake ps = _sceneObjects[id].GetComponent<PulseShake>() as PulseShake;
			ps.enabled = false;
			
			startNextEvent();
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
				Camera.main.transform.position = _shakeStartPos;
				return true;
			}
			return false;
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
				Camera.main.transform.position = _shakeStartPos + Vector3.right * UnityEngine.Random.Range(-_shakeMagnitude, _shakeMagnitude)
																+ Vector3.up * UnityEngine.Random.Range(-_shakeMagnitude, _shakeMagnitude);
			}
		}
	}
}

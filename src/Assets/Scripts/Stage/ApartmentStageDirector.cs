/*
 * Adds two apartment events to the XML-driven stage director. "phoneRing" shakes the named object
 * for the given time. "pickupPhone" swaps the "phone" object's sprite to the off-hook one. Both
 * advance at once, and other events go to the base.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class ApartmentStageDirector : StageDirector {
	public Sprite offHookPhoneSprite;
	public Sprite onHookPhoneSprite;

	protected override void startEvent(XmlElement eventToStart) {
		if (eventToStart.Name == "phoneRing") {
			string id = eventToStart.GetAttribute("id");
			GameObject obj = _sceneObjects[id];
			
			ObjShake shake = obj.GetComponent<ObjShake>();
			// An existing ObjShake is reused, so ringing again does not add more components.
			if (shake == null) {
				shake = obj.AddComponent<ObjShake>();
			}
			
			shake.shakeTime = float.Parse(eventToStart.GetAttribute("time"), CultureInfo.InvariantCulture);
			shake.shakeMagnitude = 0.1f;
			shake.shake();
			
			startNextEvent();
		} else if (eventToStart.Name == "pickupPhone") {
			GameObject phoneObj = _sceneObjects["phone"];
			phoneObj.GetComponentInChildren<SpriteRenderer>().sprite = offHookPhoneSprite;
			startNextEvent();
		} else {
			base.startEvent(eventToStart);
		}
	}
	
	protected override bool currentEventDone() {
		// With no current event this reports not done, instead of asking the base class.
		if (_currentEvent == null) { return false; }
		return base.currentEventDone();
	}
}

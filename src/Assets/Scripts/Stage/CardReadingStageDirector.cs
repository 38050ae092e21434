/*
 * Adds card-reading events to the XML-driven stage director. It spawns cards from the dungeon
 * deck, flips, burns, moves, rotates and destroys them by id, and sets or scrolls the next-day
 * text. Every handled event calls startNextEvent right away, so tweens and flips play while later
 * events start. Names it does not handle go to the base class.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class CardReadingStageDirector : StageDirector {
	public ScrollText nextDayText;

	protected override void startEvent(XmlElement eventToStart) {
		if (eventToStart.Name == "spawnCard") {
			string id = eventToStart.GetAttribute("id");
			float x = float.Parse(eventToStart.GetAttribute("x"), CultureInfo.InvariantCulture);
			float y = float.Parse(eventToStart.GetAttribute("y"), CultureInfo.InvariantCulture);
			// z is optional and stays 0 when the attribute is absent.
			float z = 0;
			
			if (eventToStart.HasAttribute("z")) {
				z = float.Parse(eventToStart.GetAttribute("z"), CultureInfo.InvariantCulture);
			}
			
			string cardID = eventToStart.GetAttribute("cardID");
			
			GameObject card = DungeonManager.instance.deck.spawnCard(cardID);
			// The card is parented to the director and placed at world coordinates. All its
			// renderers, inactive ones included, go to the UI sorting layer.
			card.transform.parent = transform;
			card.transform.position = new Vector3(x, y, z);
			foreach (Renderer renderer in card.GetComponentsInChildren<Renderer>(true)) {
				renderer.sortingLayerName = "UI";
			}
			
			// Registered under the event's id so later flip, move and destroy events can find this
			// card.
			_sceneObjects[id] = card;
			startNextEvent();
		} else if (eventToStart.Name == "destroyCard") {
			string id = eventToStart.GetAttribute("id");
			Destroy(_sceneObjects[id]);
			startNextEvent();
		} else if (eventToStart.Name == "showFront") {
			string id = eventToStart.GetAttribute("id");
			_sceneObjects[id].GetComponent<Card>().showFront();
			startNextEvent();
		} else if (eventToStart.Name == "showBack") {
			string id = eventToStart.GetAttribute("id");
			_sceneObjects[id].GetComponent<Card>().showBack();
			startNextEvent();
		} else if (eventToStart.Name == "flipToBack") {
			string id = eventToStart.GetAttribute("id");
			_sceneObjects[id].GetComponent<Card>().flipToBack();
			startNextEvent();
		} else if (eventToStart.Name == "flipToBackAndBurn") {
			string id = eventToStart.GetAttribute("id");
			_sceneObjects[id].GetComponent<Card>().flipToBackAndBurn();
			DungeonManager.instance.playBurnSound();
			startNextEvent();
		} else if (eventToStart.Name == "flipToFront") {
			string id = eventToStart.GetAttribute("id");
			_sceneObjects[id].GetComponent<Card>().flipToFront();
			startNextEvent();
		} else if (eventToStart.Name == "moveCard") {
			string id = eventToStart.GetAttribute("id");
			float x = float.Parse(eventToStart.GetAttribute("x"), CultureInfo.InvariantCulture);
			float y = float.Parse(eventToStart.GetAttribute("y"), CultureInfo.InvariantCulture);
			float time = float.Parse(eventToStart.GetAttribute("time"), CultureInfo.InvariantCulture);
			
			// The tween runs on its own; the next event starts at once, not after time seconds.
			iTween.MoveTo(_sceneObjects[id], iTween.Hash("x", x, "y", y, "time", time));
			startNextEvent();
		} else if (eventToStart.Name == "rotateCard") {
			string id = eventToStart.GetAttribute("id");
			float angle = float.Parse(eventToStart.GetAttribute("angle"), CultureInfo.InvariantCulture);
			float time = float.Parse(eventToStart.GetAttribute("time"), CultureInfo.InvariantCulture);
			
			iTween.RotateTo(_sceneObjects[id], iTween.Hash("z", angle, "time", time));
			startNextEvent();
		} else if (eventToStart.Name == "setText") {
			string text = eventToStart.GetAttribute("text");
			// setText replaces the text instantly and adds the neutral-colour prefix from
			// ColorToStr. scrollText passes plain text to ScrollText.setText.
			nextDayText.textMesh.text= GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor) + text;
			startNextEvent();
		} else if (eventToStart.Name == "scrollText") {
			string text = eventToStart.GetAttribute("text");
			nextDayText.setText(text);
			startNextEvent();
		} else {
			base.startEvent(eventToStart);
		}
	}
}

// Plays the game as the Unity player would: loads the title scene, runs frames and turns commands into input.
using System;
using System.Text;
using UnityEngine;

public static class Player
{
	public static void start()
	{
		Engine.loadScene("TitleScene");
		frames(1);
	}

	public static void frames(int count)
	{
		for (int i = 0; i < count && !Engine.quitRequested; i++) Engine.frame();
	}

	public static void wait(float seconds) { frames((int)Math.Ceiling(seconds / Time.frameTime)); }

	public static void key(KeyCode key)
	{
		Input.setKey(key, true);
		frames(1);
		Input.setKey(key, false);
		frames(1);
	}

	public static GameObject find(string name)
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) if (t.name == name) return t.gameObject;
		return null;
	}

	// Presses and releases the mouse over the object, through the camera, as a player's click.
	public static bool click(string name)
	{
		GameObject target = find(name);
		if (target == null || Camera.main == null) return false;
		Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
		Input.setMouseButton(0, true);
		frames(1);
		Input.setMouseButton(0, false);
		frames(1);
		return true;
	}

	public static string look()
	{
		StringBuilder screen = new StringBuilder("[" + Engine.sceneName + "]");
		foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
		{
			if (text.enabled && text.text.Trim() != "") screen.Append("\n" + tk2dTextMesh.visibleText(text.text));
		}
		return screen.ToString();
	}

	// Carries out one command line; returns what it prints, if anything.
	public static string command(string line)
	{
		string[] words = line.Split(new char[] { ' ' }, 2);
		string argument = words.Length > 1 ? words[1].Trim() : "";
		KeyCode code;
		float seconds;
		switch (words[0])
		{
			case "":
				return null;
			case "key":
				if (!Enum.TryParse(argument, out code)) return "no key " + argument;
				key(code);
				return null;
			case "click":
				return click(argument) ? null : "nothing to click named " + argument;
			case "wait":
				if (!float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) return "wait takes seconds";
				wait(seconds);
				return null;
			case "look":
				return look();
			case "quit":
				Engine.quitRequested = true;
				return null;
			default:
				return "commands: key <KeyCode>, click <object name>, wait <seconds>, look, quit";
		}
	}
}

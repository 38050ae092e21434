// Plays the game as the Unity player would: loads the title scene, runs frames and turns commands into input.
using System;
using System.Text;
using UnityEngine;

public static class Player
{
	public static void start()
	{
		Scenes.register();
		Engine.loadScene("TitleScene");
		frames(1);
	}

	public static void frames(int count)
	{
		// Stops early once quit is requested, so later waits and clicks run no frames.
		for (int i = 0; i < count && !Engine.quitRequested; i++) Engine.frame();
	}

	/// <summary>
	/// Rounds up to whole frames: with a frameTime of 0.02, 0.05 seconds runs 3 frames. Zero or
	/// negative seconds runs none.
	/// </summary>
	public static void wait(float seconds) { frames((int)Math.Ceiling(seconds / Time.frameTime)); }

	public static void key(KeyCode key)
	{
		// The key is held for exactly one frame. The two frames after the release run before the
		// next command.
		Input.setKey(key, true);
		frames(1);
		Input.setKey(key, false);
		frames(2);
	}

	// The active object in view of that name, or else a card in view showing its face with that card ID, or else the
	// button whose label in view reads so
	public static GameObject find(string name)
	{
		// Only active objects are found. A name match wins over a card ID, which wins over a
		// label.
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>()) if (t.name == name && inView(t.position)) return t.gameObject;
		foreach (Card card in UnityEngine.Object.FindObjectsOfType<Card>()) if (card.cardID == name && faceShown(card)) return card.gameObject;
		foreach (tk2dTextMesh label in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
		{
			if (tk2dTextMesh.visibleText(label.text).Trim() != name || !inView(label.transform.position)) continue;
			SelranexButton button = label.GetComponentInParent<SelranexButton>();
			// A label inside a button resolves to the button.
			return button != null ? button.gameObject : label.gameObject;
		}
		return null;
	}

	// A card fanned out in a deck window shows only a strip at its left, the rest lying under the next card; it is
	// clicked on its holder, where it lies when the mouse does not raise it
	static Vector3 visibleStrip(GameObject target)
	{
		Transform holder = target.transform.parent;
		DeckDisplayWindow window = holder == null || holder.parent == null ? null : holder.parent.GetComponent<DeckDisplayWindow>();
		if (target.GetComponent<Card>() == null || window == null || holder.GetComponent<Collider2D>() == null) return Vector3.zero;
		// This is the holder's position moved to the middle of the visible strip. With cardWidth
		// 40 and distanceBetweenCards 12, that is 14 left of the holder's centre. Anything else
		// gets zero and is clicked at its own position.
		return holder.position - target.transform.position + new Vector3((window.distanceBetweenCards - window.cardWidth) / 2f, 0f, 0f);
	}

	static bool faceShown(Card card)
	{
		return card.cardFrontSprite != null && card.cardFrontSprite.gameObject.activeInHierarchy && inView(card.transform.position);
	}

	// The scene's name, the texts and the face-up cards in view of a camera, and in the dungeon its grid
	public static string look()
	{
		StringBuilder screen = new StringBuilder("[" + Engine.sceneName + "]");
		foreach (tk2dTextMesh text in UnityEngine.Object.FindObjectsOfType<tk2dTextMesh>())
		{
			Renderer renderer = text.GetComponent<Renderer>();
			string visible = tk2dTextMesh.visibleText(text.text).Trim();
			if (visible != "" && (renderer == null || renderer.enabled) && inView(text.transform.position)) screen.Append("\n" + visible);
		}
		foreach (Card card in UnityEngine.Object.FindObjectsOfType<Card>()) if (faceShown(card)) screen.Append("\n[card " + card.cardID + "]");
		if (DungeonManager.instance != null && DungeonManager.instance.gameObject.activeInHierarchy && DungeonManager.instance.creatureLayer != null)
		{
			screen.Append("\n" + grid(DungeonManager.instance));
		}
		return screen.ToString();
	}

	static bool inView(Vector3 position)
	{
		foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
		{
			Vector3 screen = cam.WorldToScreenPoint(position);
			// Disabled cameras are ignored. The screen edges count as inside.
			if (cam.enabled && screen.x >= 0 && screen.y >= 0 && screen.x <= Screen.width && screen.y <= Screen.height) return true;
		}
		return false;
	}

	public const string legend = "@ you, # wall, E enemy, N someone or something to talk to, > exit, ^ floor that acts, . floor, 1-8 mines around";

	// One character a cell, the top row first; a revealed minesweeper clue shows its number
	public static string grid(DungeonManager dungeon)
	{
		char[,] clues = new char[dungeon.gridWidth, dungeon.gridHeight];
		foreach (MineClue clue in UnityEngine.Object.FindObjectsOfType<MineClue>())
		{
			// Hidden and zero clues are left out. Cells outside the grid are skipped because the
			// array only spans it. A zero char means no clue.
			if (!clue.hidden && clue.clueNumber > 0 && dungeon.inGrid(new Vector2(clue.gridX, clue.gridY))) clues[clue.gridX, clue.gridY] = (char)('0' + clue.clueNumber);
		}
		StringBuilder rows = new StringBuilder();
		for (int y = dungeon.gridHeight - 1; y >= 0; y--)
		{
			for (int x = 0; x < dungeon.gridWidth; x++)
			{
				char c = cell(dungeon.creatureAtPoint(new Vector2(x, y)) ?? dungeon.floorAtPoint(new Vector2(x, y)));
				// A clue shows only where the cell would otherwise read as floor.
				rows.Append(c == '.' && clues[x, y] != 0 ? clues[x, y] : c);
			}
			rows.Append('\n');
		}
		return rows.Append(legend).ToString();
	}

	static char cell(DungeonTile tile)
	{
		if (tile == null || (tile is DungeonEncounterWarp && ((DungeonEncounterWarp)tile).hidden)) return '.';
		if (tile.hasType(DungeonTile.TileTypes.PLAYER)) return '@';
		if (tile.hasType(DungeonTile.TileTypes.WALL)) return '#';
		if (tile.hasType(DungeonTile.TileTypes.ENEMY)) return 'E';
		if (tile.hasType(DungeonTile.TileTypes.NPC)) return 'N';
		if (tile.hasType(DungeonTile.TileTypes.EXIT_TILE)) return '>';
		if (tile.hasType(DungeonTile.TileTypes.TRAP)) return '^';
		return '.';
	}

	// Moves the mouse over the object, through the camera the buttons are seen by, then presses and releases it, as a
	// player's click.
	public static bool click(string name)
	{
		GameObject target = find(name);
		Camera cam = InputCamera.main != null ? InputCamera.main.GetComponent<Camera>() : Camera.main;
		if (target == null || cam == null) return false;
		Input.mousePosition = cam.WorldToScreenPoint(target.transform.position + visibleStrip(target));
		frames(1);
		Input.setMouseButton(0, true);
		frames(1);
		Input.setMouseButton(0, false);
		frames(2);
		return true;
	}

	// Carries out one command line; returns what it prints, if anything.
	public static string command(string line)
	{
		// Splits at the first space only, so an object name may contain spaces.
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
				// Invariant culture, so 0.5 parses the same under any locale.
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

// The editor-made scenes, built in code with only what the scripts read. The UI lives in the view of the camera
// with InputCamera (x from -16 to 16, y from -9 to 9); windows wait below it until they move up.
using UnityEngine;

/// <summary>
/// Registers the title, dungeon and battle scenes with Engine and builds the first two in code.
/// Each builder makes cameras, a TransitionSpawner and the menu objects, then wires the scripts'
/// public fields to the children it creates. Buttons come from Builder.button, which names a
/// message and the object that receives it, so these strings must match the receiving scripts'
/// method names. The options and chat window builders are shared: the title calls them here, and
/// the dungeon prefab's pause menu and manager use them from Prefabs.
/// </summary>
public static class Scenes
{
	public static void register()
	{
		// Prefabs comes first because the title and dungeon builders read Prefabs.transition and
		// Prefabs.dungeon; each scene name is then tied to the method that builds it,
		// BattleScene's coming from Battle.
		Prefabs.register();
		Engine.registerScene("TitleScene", title);
		Engine.registerScene("DungeonScene", dungeon);
		Engine.registerScene("BattleScene", Battle.scene);
	}

	static void transitionSpawner()
	{
		// Every scene built here gets one TransitionSpawner holding the transition prefab.
		Builder.add<TransitionSpawner>(Builder.obj("TransitionSpawner")).transitionObjPrefab = Prefabs.transition;
	}

	public static void title()
	{
		// The title's only camera also carries InputCamera.
		Camera cam = Builder.camera("Camera", true);
		cam.gameObject.AddComponent<InputCamera>();
		transitionSpawner();

		GameObject menuObj = Builder.obj("MainMenu");
		MainMenu menu = Builder.add<MainMenu>(menuObj);
		// A null parent leaves the chat window at the scene root, which is why it is finished on
		// its own below.
		menu.chatWindow = chatWindow(null);

		// Three groups: slot and delete buttons in normal, the developer's starts in dev, and
		// demo, which gets no buttons here; Options and Quit hang from the menu object itself,
		// outside all three.
		menu.normalMenuButtons = Builder.obj("normalMenuButtons", menuObj);
		menu.devMenuButtons = Builder.obj("devMenuButtons", menuObj);
		menu.demoMenuButtons = Builder.obj("demoMenuButtons", menuObj);
		Transform normal = menu.normalMenuButtons.transform;
		// Each slot button's caption mesh goes to the matching slot text field; its delete button
		// shares its row at x 6.
		menu.slot1Text = label(Builder.button("slot1ButtonPressed", menuObj, normal, -12f, 5f, "1."));
		menu.slot2Text = label(Builder.button("slot2ButtonPressed", menuObj, normal, -12f, 3f, "2."));
		menu.slot3Text = label(Builder.button("slot3ButtonPressed", menuObj, normal, -12f, 1f, "3."));
		menu.deleteSlot1Button = Builder.button("deleteSlot1Pressed", menuObj, normal, 6f, 5f, "Delete").gameObject;
		menu.deleteSlot2Button = Builder.button("deleteSlot2Pressed", menuObj, normal, 6f, 3f, "Delete").gameObject;
		menu.deleteSlot3Button = Builder.button("deleteSlot3Pressed", menuObj, normal, 6f, 1f, "Delete").gameObject;
		Transform dev = menu.devMenuButtons.transform;
		Builder.button("newGameButtonPressed", menuObj, dev, -12f, 5f, "New Game");
		Builder.button("part2ButtonPressed", menuObj, dev, -12f, 3f, "Part 2");
		Builder.button("part3ButtonPressed", menuObj, dev, -12f, 1f, "Part 3");
		Builder.button("loadTestDataButtonPressed", menuObj, dev, -12f, -1f, "Load Test Saves");
		menu.optionsButton = Builder.button("optionsButtonPressed", menuObj, menuObj.transform, -12f, -4f, "Options").gameObject;
		menu.quitButton = Builder.button("quitButtonPressed", menuObj, menuObj.transform, -12f, -6f, "Quit").gameObject;

		// Options start hidden, with a Back button at (-12, -6), the same spot as Quit, which
		// stays outside the group.
		menu.optionsObjs = Builder.obj("optionsObjs", menuObj);
		options(menu.optionsObjs.transform);
		Builder.button("optionsBackPressed", menuObj, menu.optionsObjs.transform, -12f, -6f, "Back");
		menu.optionsObjs.SetActive(false);

		// Only the camera, the chat window and the menu are finished; the menu's groups are among
		// its children.
		Builder.finish(cam.gameObject);
		Builder.finish(menu.chatWindow.gameObject);
		Builder.finish(menuObj);
	}

	static tk2dTextMesh label(SelranexButton button)
	{
		// The first tk2dTextMesh on the button or its children, or null if there is none.
		return button.GetComponentInChildren<tk2dTextMesh>();
	}

	// Fullscreen, window zoom and the two volume sliders, as the title and the pause menu show them
	public static void options(Transform parent)
	{
		// Every resolution button sends its message to resolutionObj, where the
		// ResolutionController lives; the two fullscreen buttons share the spot (-12, 5).
		GameObject resolutionObj = Builder.obj("resolution", parent);
		ResolutionController resolution = Builder.add<ResolutionController>(resolutionObj);
		resolution.windowToggleButton = Builder.button("windowToggleButtonPressed", resolutionObj, parent, -12f, 5f, "Fullscreen: on").gameObject;
		resolution.windowDeToggleButton = Builder.button("windowDeToggleButtonPressed", resolutionObj, parent, -12f, 5f, "Fullscreen: off").gameObject;
		// The three zoom buttons sit in their own group, at x -12, -6 and 0 on row 3.
		resolution.windowZoomObjs = Builder.obj("windowZoomObjs", parent);
		Transform zoom = resolution.windowZoomObjs.transform;
		resolution.zoomLevel3Button = Builder.button("zoomLevel3Pressed", resolutionObj, zoom, -12f, 3f, "Zoom 3").gameObject;
		resolution.zoomLevel4Button = Builder.button("zoomLevel4Pressed", resolutionObj, zoom, -6f, 3f, "Zoom 4").gameObject;
		resolution.zoomLevel5Button = Builder.button("zoomLevel5Pressed", resolutionObj, zoom, 0f, 3f, "Zoom 5").gameObject;
		// Music and sound sliders sit on rows 0 and -2, each with its volume component on the
		// slider object.
		slider<MusicVolumeSlider>("musicVolume", parent, 0f, "Music");
		slider<SFXVolumeSlider>("sfxVolume", parent, -2f, "Sound");
	}

	// A slider with ticks named name0, name25 ... name100 along it, for the player's clicks
	static void slider<T>(string name, Transform parent, float y, string caption) where T : Component
	{
		GameObject sliderObj = Builder.obj(name + "Slider", parent, -4f, y);
		APSlider slider = Builder.add<APSlider>(sliderObj);
		// The slider is centred at x -4 in its parent; its collider is as wide as the sliderWidth
		// of the freshly added APSlider and one unit high.
		Builder.add<BoxCollider2D>(sliderObj).size = new Vector2(slider.sliderWidth, 1f);
		Builder.add<T>(sliderObj);
		// The caption is placed four units left of the slider's left end, at x = -sliderWidth / 2
		// - 4.
		Builder.text("caption", sliderObj.transform, -slider.sliderWidth / 2f - 4f, 0f, caption);
		for (int percent = 0; percent <= 100; percent += 25)
		{
			// A tick's x is (percent / 100 - 0.5) * sliderWidth, so with a width of 8 the ticks 0,
			// 25, 50, 75 and 100 fall at -4, -2, 0, 2 and 4, one end to the other; names such as
			// musicVolume50 are what a click command aims at.
			Builder.obj(name + percent, sliderObj.transform, (percent / 100f - 0.5f) * slider.sliderWidth, 0f);
		}
	}

	public static ChatWindow chatWindow(Transform parent)
	{
		// Waits at y -20 below the view; its Yes and No buttons send their messages to this
		// object, the ChatWindow.
		GameObject go = Builder.obj("ChatWindow", parent, 0f, -20f);
		ChatWindow chat = Builder.add<ChatWindow>(go);
		chat.chatObjs = Builder.obj("chatObjs", go);
		chat.confirmObjs = Builder.obj("confirmObjs", go);
		// Name and body are ScrollTexts. The placeholder, the advance marker and the portrait at
		// (-13, 1.5) share chatObjs, while the prompt and the two answers form confirmObjs.
		chat.nameText = Builder.add<ScrollText>(Builder.obj("nameText", chat.chatObjs));
		chat.bodyText = Builder.add<ScrollText>(Builder.obj("bodyText", chat.chatObjs));
		chat.placeholderText = Builder.text("placeholderText", chat.chatObjs.transform, 0f, 0f, "(placeholder text)");
		chat.chatAdvanceObj = Builder.obj("chatAdvanceObj", chat.chatObjs);
		chat.portraitSpriteRenderer = Builder.add<SpriteRenderer>(Builder.obj("portrait", chat.chatObjs, -13f, 1.5f));
		chat.confirmPromptText = Builder.text("confirmPromptText", chat.confirmObjs.transform, -10f, 1.5f);
		Builder.button("confirmYesPressed", go, chat.confirmObjs.transform, -6f, -1f, "Yes");
		Builder.button("confirmNoPressed", go, chat.confirmObjs.transform, 2f, -1f, "No");
		return chat;
	}

	public static void dungeon()
	{
		// MainCamera gets CameraFollowPlayer; UICamera alone carries InputCamera.
		Camera world = Builder.camera("MainCamera", true);
		world.gameObject.AddComponent<CameraFollowPlayer>();
		Camera ui = Builder.camera("UICamera", false);
		ui.gameObject.AddComponent<InputCamera>();
		transitionSpawner();
		// The dungeon is not built into the scene: DungeonLoader only holds the prefab from
		// Prefabs.dungeon.
		Builder.add<DungeonLoader>(Builder.obj("DungeonLoader")).dungeonPrefab = Prefabs.dungeon;
		timerResetWindow();
		Builder.finish(world.gameObject);
		Builder.finish(ui.gameObject);
	}

	// Asks, after a while without input, whether to go back to the title; it and the input camera move away from the game
	public static void timerResetWindow()
	{
		GameObject go = Builder.obj("TimerResetWindow");
		TimerResetWindow window = Builder.add<TimerResetWindow>(go);
		// The question and answers form resetObjs, hidden until needed; both answers message the
		// window object.
		window.resetObjs = Builder.obj("resetObjs", go);
		Builder.text("question", window.resetObjs.transform, -6f, 2f, "Still there? Go back to the title?");
		Builder.button("resetYesPressed", go, window.resetObjs.transform, -6f, -1f, "Yes");
		Builder.button("resetNoPressed", go, window.resetObjs.transform, 2f, -1f, "No");
		window.resetObjs.SetActive(false);
	}
}

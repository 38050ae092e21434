// The hub's pieces: the office with its desk and computer, the elevator, and the gym.
using UnityEngine;

/// <summary>
/// Set-up callbacks that Levels.levelSets passes to Levels.level. Each one receives the level's
/// object, which already carries its LevelGenerator (or a subclass) and a LevelDescriptor, so
/// GetComponent&lt;LevelGenerator&gt;() always finds one.
/// </summary>
public static class Hub
{
	// The office: the day's intro ends at the computer, which the desk opens again
	public static void office(GameObject go)
	{
		HubIntro intro = Builder.add<HubIntro>(go);
		intro.id = "hub_intro";
		// The sequence path uses the same "Levels/[lvl]/" prefix as every other level file in
		// these methods.
		intro.eventSequenceFile = "Levels/[lvl]/hub_intro";
		// The computer window is built under the level's own transform. Levels.levelSets builds a
		// second one the same way for the last dream level.
		intro.computerWindow = computerWindow(go.transform);
		intro.titleCardPrefab = titleCard("Another day at the office");
		go.GetComponent<LevelGenerator>().localPrefabs = new[]
		{
			Levels.tile<ComputerDesk>("desk", t => t.additionalGridPos = new Vector2[0]),
			Levels.tile<EndDemoBed>("bed", t =>
			{
				t.additionalGridPos = new Vector2[0];
				t.chatFilename = "Levels/[lvl]/Chat/bed";
			}),
		};
	}

	// The roof: the final battle, then, won, the credits fall, or, lost, a last word; the performance review and its
	// button to the title
	public static void roof(GameObject go)
	{
		// The roof has two FinaleStageDirector components, one for a win and one for a loss. Both
		// wait for a manual trigger and share the credits text, review text and done button.
		RoofScenery scenery = Builder.add<RoofScenery>(go);
		scenery.buildingExteriorPrefab = Prefabs.sprite("BuildingExterior");
		scenery.cityLightsPrefab = Prefabs.sprite("CityLight");
		scenery.numCityLights = 20;
		FinaleStageDirector director = Builder.add<FinaleStageDirector>(go);
		director.eventSequenceFile = "Levels/[lvl]/finale";
		// The credits text starts low, at y = -15, and the review text at y = 5.
		director.creditsText = Builder.add<StyledText>(Builder.obj("creditsText", go, 4f, -15f));
		director.reviewText = Builder.add<StyledText>(Builder.obj("reviewText", go, 4f, 5f));
		director.doneButton = Builder.button("doneButtonPressed", go, go.transform, 4f, -2f, "Done").gameObject;
		director.doneButton.SetActive(false);
		director.requiresManualTrigger = true;
		director.id = "final_boss_won";
		// AddComponent is called directly here: Builder.add would return the director already on
		// the object instead of adding a second one.
		FinaleStageDirector lost = go.AddComponent<FinaleStageDirector>();
		lost.eventSequenceFile = "Levels/[lvl]/final_boss_lost";
		lost.creditsText = director.creditsText;
		lost.reviewText = director.reviewText;
		lost.doneButton = director.doneButton;
		lost.requiresManualTrigger = true;
		lost.id = "final_boss_lost";
		go.GetComponent<LevelGenerator>().localPrefabs = new[]
		{
			Levels.tile<DungeonFinalBossEnemy>("finalBoss", t =>
			{
				// The win and loss IDs match the two directors' ids above.
				t.battleEnemyID = "final_boss";
				t.introTextFile = "Levels/[lvl]/Chat/final_boss";
				t.winLevelEventsID = "final_boss_won";
				t.loseLevelEventsID = "final_boss_lost";
			}),
		};
	}

	// A title over the screen while a level's intro runs
	public static GameObject titleCard(string title)
	{
		// Each call builds a separate prefab with a text child at its origin. Levels.levelSets
		// also uses it for its title cards.
		GameObject card = Builder.obj("TitleCard");
		Builder.text("text", card.transform, 0f, 0f, title);
		return Prefabs.prefab(card);
	}

	// The desktop's icons, the inbox's e-mails, one e-mail read, the spells to equip and the stats
	public static ComputerWindow computerWindow(Transform level)
	{
		// The window starts at y = -20, below the screen.
		GameObject go = Builder.obj("ComputerWindow", level, 4f, -20f);
		ComputerWindow window = Builder.add<ComputerWindow>(go);
		window.topMenuText = Builder.text("topMenuText", go.transform, -6f, 7f);
		window.bigCloseButton = Builder.button("closeButtonPressed", go, go.transform, 10f, 7f, "Close");
		window.inboxCloseButton = Builder.button("backButtonPressed", go, go.transform, 10f, 5f, "Back");

		window.desktopObjs = Builder.obj("desktopObjs", go);
		Transform desktop = window.desktopObjs.transform;
		// The four desktop buttons, 2 units apart, all send their messages to the window object.
		Builder.button("emailButtonPressed", go, desktop, -8f, 4f, "E-mail");
		Builder.button("spellsButtonPressed", go, desktop, -8f, 2f, "Spells");
		Builder.button("statsButtonPressed", go, desktop, -8f, 0f, "Stats");
		Builder.button("beglitchedButtonPressed", go, desktop, -8f, -2f, "Beglitched");

		window.inboxObj = Builder.obj("inboxObj", go);
		// Eleven buttons, 1.2 apart from y = 4, so the last one sits at 4 - 1.2·10 = -8. Each
		// starts with a null target, then is pointed at itself and sends emailButtonPressed; its
		// object keeps the name "emailN".
		window.emailButtons = new EmailButton[11];
		for (int i = 0; i < window.emailButtons.Length; i++)
		{
			SelranexButton button = Builder.button("email" + (i + 1), null, window.inboxObj.transform, -8f, 4f - 1.2f * i, "");
			button.targetObject = button.gameObject;
			button.messageName = "emailButtonPressed";
			window.emailButtons[i] = Builder.add<EmailButton>(button.gameObject);
			// The email text is the button's own "label" child.
			window.emailButtons[i].emailText = button.GetComponentInChildren<tk2dTextMesh>();
		}

		window.singleEmailObjs = Builder.obj("singleEmailObjs", go);
		window.singleEmailSubject = Builder.text("singleEmailSubject", window.singleEmailObjs.transform, -8f, 4f);
		window.singleEmailBody = Builder.text("singleEmailBody", window.singleEmailObjs.transform, -8f, 2f);
		window.statsObjs = Builder.obj("statsObjs", go);
		window.statsText = Builder.text("statsText", window.statsObjs.transform, -8f, 4f);
		window.spellObjs = spellSwitcher(go);
		return window;
	}

	// The three carried spells, each a button that puts it back, and the earned ones that can take a free place
	static GameObject spellSwitcher(GameObject window)
	{
		// Carried spells sit at x = -8, -2 and 4 on y = 2. Six earned-spell slots follow, 3 apart
		// from x = -8 to 7, on y = -3. Each slot is its own button target and sends buttonPressed
		// to itself.
		GameObject go = Builder.obj("spellObjs", window);
		SpellSwitcher switcher = Builder.add<SpellSwitcher>(go);
		switcher.spell1Obj = carriedSpell(1, go, out switcher.spell1Sprite);
		switcher.spell2Obj = carriedSpell(2, go, out switcher.spell2Sprite);
		switcher.spell3Obj = carriedSpell(3, go, out switcher.spell3Sprite);
		switcher.inventorySlots = new SpellSwitcherSlot[6];
		for (int i = 0; i < switcher.inventorySlots.Length; i++)
		{
			GameObject slot = Builder.obj("earnedSpell" + (i + 1), go, -8f + 3f * i, -3f);
			Builder.add<SpriteRenderer>(Builder.obj("icon", slot));
			switcher.inventorySlots[i] = Builder.add<SpellSwitcherSlot>(slot);
			Builder.add<BoxCollider2D>(slot);
			SelranexButton button = Builder.add<SelranexButton>(slot);
			button.targetObject = slot;
			button.messageName = "buttonPressed";
		}
		return go;
	}

	/// <summary>
	/// The button, named "spellNButtonPressed", sends its message to the switcher object. The out
	/// sprite is an icon on the spell's object, not on the button.
	/// </summary>
	static GameObject carriedSpell(int index, GameObject switcher, out SpriteRenderer sprite)
	{
		GameObject go = Builder.obj("spell" + index, switcher, -8f + 6f * (index - 1), 2f);
		SelranexButton button = Builder.button("spell" + index + "ButtonPressed", switcher, go.transform, 0f, 0f, "");
		Builder.add<BoxCollider2D>(button.gameObject);
		sprite = Builder.add<SpriteRenderer>(Builder.obj("icon", go));
		return go;
	}

	// The hub's elevator: a button for each department the day and the completed sets open, and one back to the hub
	public static void elevator(GameObject go)
	{
		// Reads director.elevatorButtonX straight after the component is added, so the back button
		// uses that field's initial value.
		go.GetComponent<LevelGenerator>().localPrefabs = new[] { Levels.tile<ElevatorInteriorTile>("elevatorInterior") };
		HubElevator director = Builder.add<HubElevator>(go);
		director.eventSequenceFile = "Levels/[lvl]/elevator";
		// With a null parent, worldButton returns a prefab to instantiate. The back button has a
		// parent, so it stays a plain child of the level.
		director.levelButtonPrefab = worldButton("LevelButton", null, 0f, 0f, "");
		GameObject back = worldButton("backButton", go.transform, director.elevatorButtonX, 1.5f, "Back");
		back.GetComponent<WorldAccessButton>().worldToAccess = "Hub";
		back.GetComponent<WorldAccessButton>().returnToHub = true;
		director.backButton = back.transform;
	}

	/// <summary>
	/// Returns a prefab only when there is no parent. Otherwise the object stays in the given tree.
	/// </summary>
	static GameObject worldButton(string name, Transform parent, float x, float y, string label)
	{
		GameObject go = Builder.obj(name, parent, x, y);
		Builder.add<WorldAccessButton>(go);
		SelranexButton button = Builder.add<SelranexButton>(go);
		button.targetObject = go;
		button.messageName = "buttonPressed";
		Builder.text("label", go.transform, 0.8f, 0f, label);
		return parent == null ? Prefabs.prefab(go) : go;
	}

	// The gym: a workout button for each stat, its text the workout and its price, and back to the elevator
	public static void gym(GameObject go)
	{
		// The five workouts run from y = 6 down to -2 in steps of 2, and the back button sits
		// below them at -4.
		Gym gym = Builder.add<Gym>(go);
		gym.hpWorkoutButton = workout("hpButtonPressed", go, 6f, out gym.hpWorkoutText);
		gym.mpWorkoutButton = workout("mpButtonPressed", go, 4f, out gym.mpWorkoutText);
		gym.rockWorkoutButton = workout("rockButtonPressed", go, 2f, out gym.rockWorkoutText);
		gym.paperWorkoutButton = workout("paperButtonPressed", go, 0f, out gym.paperWorkoutText);
		gym.scissorsWorkoutButton = workout("scissorsButtonPressed", go, -2f, out gym.scissorsWorkoutText);
		gym.backButton = Builder.button("backButtonPressed", go, go.transform, -8f, -4f, "Back");
		Builder.add<GymStageDirector>(go).eventSequenceFile = "Levels/[lvl]/gym_intro";
	}

	/// <summary>
	/// The out text is the label child Builder.button adds.
	/// </summary>
	static SelranexButton workout(string message, GameObject gym, float y, out tk2dTextMesh text)
	{
		SelranexButton button = Builder.button(message, gym, gym.transform, -8f, y, "");
		text = button.GetComponentInChildren<tk2dTextMesh>();
		return button;
	}

}

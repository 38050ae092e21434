// The battle scene: GameManager and everything it references, and the battle enemies it spawns. The player stands on
// the left, the enemy on the right (GameManager puts it at x = 12), the cards along the bottom.
using System;
using UnityEngine;

/// <summary>
/// Builds the battle scene and the battle-enemy prefabs in code. registerEnemies has to run before
/// scene, because scene copies basicEnemy into GameManager. If it ran later, gm.basicEnemyPrefab
/// would stay null: Builder.fill leaves alone GameObject fields whose names end in "Prefab".
/// </summary>
public static class Battle
{
	/// <summary>
	/// The prefab for the Enemy base class itself. Unlike the subclass prefabs, it gets no path in
	/// Engine; scene only hands it to GameManager.
	/// </summary>
	public static GameObject basicEnemy;

	// Battle enemies: the basic one, and one prefab for each special enemy class, named after it
	public static void registerEnemies()
	{
		// The base class is built on its own because IsSubclassOf is false for Enemy itself, so
		// the loop below never registers it.
		basicEnemy = enemy(typeof(Enemy));
		// Only the assembly that declares Enemy is scanned. IsSubclassOf is also true for indirect
		// subclasses, so every class anywhere below Enemy in that assembly gets a prefab. For
		// example, BattleTowerBossEnemy would be registered as
		// "BattleEnemies/Prefabs/BattleTowerBossEnemy".
		foreach (Type type in typeof(Enemy).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(Enemy))) Engine.registerPrefab("BattleEnemies/Prefabs/" + type.Name, enemy(type));
		}
	}

	/// <summary>
	/// Builds one enemy object named after its class. It carries the enemy component, any
	/// companions from Builder's table, an AudioSource and a "sprite" child whose SpriteRenderer
	/// Builder gives a blank Sprite. The type checks below use `is`, so subclasses of those two
	/// bosses get the same extra wiring.
	/// </summary>
	static GameObject enemy(Type type)
	{
		GameObject go = Builder.obj(type.Name);
		// Builder.add walks the type's base classes for companion components before adding the
		// component itself.
		Component enemy = Builder.add(go, type);
		Builder.add<AudioSource>(go);
		Builder.add<SpriteRenderer>(Builder.obj("sprite", go));
		if (enemy is BattleTowerBossEnemy) ((BattleTowerBossEnemy)enemy).oracleSpritePrefab = Prefabs.sprite("Oracle");
		if (enemy is EscortBossEnemy)
		{
			EscortBossEnemy boss = (EscortBossEnemy)enemy;
			boss.boltPrefab = Prefabs.sprite("Bolt");
			// Every escort boss prefab shares the single cached shield object from the
			// thunderShield property. Levels.escort hands that same object to ThunderShieldSpell.
			boss.shieldPrefab = thunderShield;
			GameObject stats = Builder.obj("BossStats");
			// The stats object is named BossStats but carries ScottStats, with automatic updating
			// switched off. The ScottStats prefab in Levels.escort keeps the default.
			Builder.add<ScottStats>(stats).updateAutomatically = false;
			boss.statsPrefab = Prefabs.prefab(stats);
		}
		return Prefabs.prefab(go);
	}

	/// <summary>
	/// Built on first read and cached, so every reader gets the same object. The field keeps the
	/// object built here, not the value Prefabs.prefab returns.
	/// </summary>
	public static GameObject thunderShield
	{
		get
		{
			// Unity's overloaded equality also treats a destroyed object as null, so a destroyed
			// shield would be built again on the next read.
			if (_thunderShield == null)
			{
				_thunderShield = Builder.obj("ThunderShield");
				Builder.add<ThunderShield>(_thunderShield);
				Builder.add<SpriteRenderer>(_thunderShield);
				Prefabs.prefab(_thunderShield);
			}
			return _thunderShield;
		}
	}
	static GameObject _thunderShield;

	/// <summary>
	/// A plain pass-through to Builder.button. The message name also becomes the object's name, and
	/// the label is a text child at (0.8, 0).
	/// </summary>
	static SelranexButton button(string message, GameObject target, Transform parent, float x, float y, string label)
	{
		return Builder.button(message, target, parent, x, y, label);
	}

	/// <summary>
	/// Wires the camera, the transition spawner and GameManager with every reference it needs. The
	/// two Builder.finish calls come last on purpose: fill skips fields that already hold a live
	/// object, so it only puts placeholders where nothing was set here.
	/// </summary>
	public static void scene()
	{
		// With main set to true, Builder.camera tags the object MainCamera, places it at z = -10
		// and sets the orthographic size from GlobalManager.SCALE_ONE_WINDOW_HEIGHT and
		// CameraResize.PTMRatio.
		Camera cam = Builder.camera("Camera", true);
		cam.gameObject.AddComponent<InputCamera>();
		cam.gameObject.AddComponent<ScreenShake>();
		// The spawner's object is its own root, outside both trees that Builder.finish walks. So
		// only transitionObjPrefab is ever set on it.
		Builder.add<TransitionSpawner>(Builder.obj("TransitionSpawner")).transitionObjPrefab = Prefabs.transition;

		// The pause menu first, as in the dungeon, so that the key that opens it does not close it in the same frame
		GameObject gmObj = Builder.obj("GameManager");
		// Everything below hangs under this transform, which lets Builder.finish(gmObj) reach
		// every component in the scene's UI.
		Transform root = gmObj.transform;
		PauseMenu pauseMenu = Prefabs.pauseMenu(root);
		GameManager gm = Builder.add<GameManager>(gmObj);
		Builder.add<AudioSource>(gmObj);
		// This is only set if registerEnemies has already run; see the class comment.
		gm.basicEnemyPrefab = basicEnemy;
		gm.fortuneCardPrefab = Prefabs.basicCard;
		gm.tokenCardAnimator = Prefabs.cardAnimator;
		gm.neutralFlyTextPrefab = Prefabs.neutralFlyText;
		gm.blueFlyTextPrefab = Prefabs.blueFlyText;
		gm.redFlyTextPrefab = Prefabs.redFlyText;
		gm.magicEffectPrefab = Prefabs.magicEffect;
		gm.playerColor = new Color(0.35f, 0.6f, 1f);
		gm.enemyColor = new Color(1f, 0.35f, 0.35f);
		gm.neutralColor = Color.white;

		// The player's side
		gm.playerObjs = Builder.obj("playerObjs", root, -11f, -1f).transform;
		// playerTile is a child at local (0, 0), so it sits at playerObjs' position of (-11, -1).
		gm.playerTile = Builder.add<SpriteRenderer>(Builder.obj("playerTile", gm.playerObjs));
		// The two duel slots mirror each other at x = -3 and x = 3.
		gm.playerDuelSlot = Builder.obj("playerDuelSlot", root, -3f, 0f).transform;
		gm.enemyDuelSlot = Builder.obj("enemyDuelSlot", root, 3f, 0f).transform;
		// The idle slots run along y = -6. idleSlot4, spellCardPile and the three spell buttons
		// from spellButton all share (-2, -6).
		gm.idleSlot1 = Builder.obj("idleSlot1", root, -13f, -6f).transform;
		gm.idleSlot2 = Builder.obj("idleSlot2", root, -10f, -6f).transform;
		gm.idleSlot3 = Builder.obj("idleSlot3", root, -6f, -6f).transform;
		gm.idleSlot4 = Builder.obj("idleSlot4", root, -2f, -6f).transform;
		gm.spellCardPile = Builder.obj("spellCardPile", root, -2f, -6f).transform;
		// Each attack button is a child of its idle slot and sends its message to gmObj. The out
		// arguments write the icon and power text straight into GameManager's fields.
		gm.playerRockObjs = attack("rockAttackChosen", gmObj, gm.idleSlot1, "Rock", out gm.playerRockIcon, out gm.playerRockPowerText);
		gm.playerPaperObjs = attack("paperAttackChosen", gmObj, gm.idleSlot2, "Paper", out gm.playerPaperIcon, out gm.playerPaperPowerText);
		gm.playerScissorsObjs = attack("scissorsAttackChosen", gmObj, gm.idleSlot3, "Scissors", out gm.playerScissorsIcon, out gm.playerScissorsPowerText);
		// The three spell buttons overlap. ButtonOnlyActiveOnMode shows button 1 only in Action
		// mode and buttons 2 and 3 only in Spell mode.
		gm.spellCardButton1 = spellButton("castSpell1", root, GameManager.ActionMode.Action);
		gm.spellCardButton2 = spellButton("castSpell2", root, GameManager.ActionMode.Spell);
		gm.spellCardButton3 = spellButton("castSpell3", root, GameManager.ActionMode.Spell);
		// The mode switch sits at (2, -6). Its text mesh is the "label" child Builder.button
		// makes. Its SpriteRenderer is the companion Builder.add attaches with every
		// SelranexButton.
		SelranexButton modes = button("switchModes", gmObj, root, 2f, -6f, "Spells");
		gm.modeSwitchText = modes.GetComponentInChildren<tk2dTextMesh>();
		gm.modeSwitchSprite = modes.GetComponent<SpriteRenderer>();

		// Four slots, 3 units apart from x = -7: -7, -4, -1 and 2, all at y = -2.5. Each slot is
		// its own button target and sends onSlotPressed to itself.
		gm.cardSlots = new CardSlot[4];
		for (int i = 0; i < gm.cardSlots.Length; i++)
		{
			GameObject slot = Builder.obj("cardSlot" + (i + 1), root, -7f + 3f * i, -2.5f);
			gm.cardSlots[i] = Builder.add<CardSlot>(slot);
			SelranexButton slotButton = Builder.add<SelranexButton>(slot);
			slotButton.targetObject = slot;
			slotButton.messageName = "onSlotPressed";
			Builder.add<ObjShake>(slot);
		}

		// pile names each object after its message and points the button at the object itself. The
		// deck is at x = 14, the discard pile at 10 and the aux deck at 6.
		GameObject deckObj = pile("drawCard", root, 14f, -6f);
		gm.deck = Builder.add<Deck>(deckObj);
		gm.deck.cardPrefab = Prefabs.basicCard;
		gm.deck.cardsParent = Builder.obj("cards", deckObj).transform;
		// Each pile's count text is a child 2 units below it.
		Builder.add<DeckQuantityText>(Builder.text("deckQuantity", deckObj.transform, 0f, -2f).gameObject);
		GameObject discardObj = pile("showDiscardContents", root, 10f, -6f);
		gm.discardPile = Builder.add<DiscardPile>(discardObj);
		gm.discardPile.cardPrefab = Prefabs.basicCard;
		gm.discardPile.cardsParent = Builder.obj("cards", discardObj).transform;
		Builder.add<DiscardQuantityText>(Builder.text("discardQuantity", discardObj.transform, 0f, -2f).gameObject);
		// The aux deck gets a cards parent and an MP cost of 1 but no cardPrefab here. Its push
		// button is a child 2 units above it, with auxObj as its target.
		GameObject auxObj = pile("pullButtonPressed", root, 6f, -6f);
		gm.auxDeck = Builder.add<AuxDeck>(auxObj);
		gm.auxDeck.cardsParent = Builder.obj("cards", auxObj).transform;
		gm.auxDeck.mpCost = 1;
		SelranexButton push = button("pushButtonPressed", auxObj, auxObj.transform, 0f, 2f, "Push");
		// Like the piles themselves, the push button is only active on the player's turn.
		Builder.add<ButtonOnlyActiveOnPlayerTurn>(push.gameObject);
		gm.auxDeck.pushButton = push.gameObject;
		gm.auxDeck.pushText = push.GetComponentInChildren<tk2dTextMesh>();

		// Texts and effects
		gm.flavorText = Builder.add<ScrollText>(Builder.obj("flavorText", root, -6f, 7f));
		// The player's stats sit at the top left as three text lines, one unit apart.
		GameObject stats = Builder.obj("playerStatsBack", root, -15.5f, 8.5f);
		gm.playerStatsBack = stats;
		gm.playerHealthText = Builder.text("playerHealthText", stats.transform, 0f, 0f);
		gm.playerMpText = Builder.text("playerMpText", stats.transform, 0f, -1f);
		gm.playerMoneyText = Builder.text("playerMoneyText", stats.transform, 0f, -2f);
		// Both bars are built the same way. The player's sits above playerObjs' x of -11, and the
		// enemy's sits higher, at y = 4.5.
		gm.playerStatusEffects = statusEffects(root, -11f, 2.5f);
		gm.enemyStatusEffectsBar = statusEffects(root, 12f, 4.5f);
		gm.playerDamageText = flipText("playerDamageText", root, -11f, 3.5f);
		gm.enemyDamageText = flipText("enemyDamageText", root, 12f, 3.5f);
		gm.karmaText = flipText("karmaText", root, 0f, 4f);
		// gm.tooltip and gm.expandableTooltip are the same object. Builder pairs ExpandableTooltip
		// with a NineSliceWindow.
		GameObject tooltipObj = Builder.obj("tooltip", root);
		gm.tooltip = tooltipObj;
		gm.expandableTooltip = Builder.add<ExpandableTooltip>(tooltipObj);
		// The done button starts with an empty label. gm.doneButtonText keeps its text mesh.
		SelranexButton done = button("doneButtonPressed", gmObj, root, 23f, -4f, "");
		gm.doneButton = done.gameObject;
		gm.doneButtonText = done.GetComponentInChildren<tk2dTextMesh>();
		// The info button is created inactive.
		gm.enemyInfoButton = button("activateEnemyInfoWindow", gmObj, root, 15f, 6f, "Info").gameObject;
		gm.enemyInfoButton.SetActive(false);
		gm.pauseMenuButton = button("pauseMenuButtonPressed", gmObj, root, 15f, 8f, "Menu").gameObject;
		// Builder.add gives this SpriteRenderer a blank Sprite.
		gm.flashQuad = Builder.obj("flashQuad", root);
		Builder.add<SpriteRenderer>(gm.flashQuad);

		// The enemy's side
		gm.enemyHealthText = Builder.text("enemyHealthText", root, 10f, 3f);
		gm.enemyDistributionText = Builder.text("enemyDistributionText", root, 6f, 6f);
		// The three enemy attack rows are one unit apart at y = 1.5, 0.5 and -0.5, at x = 8. Their
		// distribution texts sit at x = 13 on the same rows.
		gm.enemyRockObjs = enemyAttack("enemyRockObjs", root, 1.5f, out gm.enemyRockIcon, out gm.enemyRockPowerText, out gm.enemyRockDistText);
		gm.enemyPaperObjs = enemyAttack("enemyPaperObjs", root, 0.5f, out gm.enemyPaperIcon, out gm.enemyPaperPowerText, out gm.enemyPaperDistText);
		gm.enemyScissorsObjs = enemyAttack("enemyScissorsObjs", root, -0.5f, out gm.enemyScissorsIcon, out gm.enemyScissorsPowerText, out gm.enemyScissorsDistText);

		// Rewards wait below the screen until a win brings them up
		gm.rewardMoneyText = Builder.text("rewardMoneyText", root, -3f, -20f);
		// The reward slots are children of the money text, so moving that text moves them too.
		// While hidden they sit at world y = -26.
		Transform rewards = gm.rewardMoneyText.transform;
		gm.firstRewardSlot = rewardSlot("firstRewardSlot", rewards, -4f);
		gm.secondRewardSlot = rewardSlot("secondRewardSlot", rewards, 1f);
		gm.thirdRewardSlot = rewardSlot("thirdRewardSlot", rewards, 6f);

		// Windows
		gm.chatWindow = Scenes.chatWindow(root);
		gm.deckDisplayWindow = Prefabs.deckWindow<DeckDisplayWindow>("DeckDisplayWindow", root.gameObject, "closeButtonPressed");
		gm.moveToFrontWindow = Prefabs.deckWindow<BattleMoveToFrontCardWindow>("MoveToFrontWindow", root.gameObject, "closeMoveToFrontWindowButtonPressed");
		// Like the rewards, the enemy info window starts at y = -20.
		gm.enemyInfoWindow = Builder.add<EnemyInfoWindow>(Builder.obj("EnemyInfoWindow", root, 0f, -20f));
		gm.enemyInfoWindow.infoText = Builder.text("infoText", gm.enemyInfoWindow.transform, -8f, 4f);
		gm.pauseMenu = pauseMenu;
		gm.holeOverlay = Builder.add<HoleOverlay>(Builder.obj("holeOverlay", root));
		gm.enemyActionCard = Prefabs.cardIn(root);

		Scenes.timerResetWindow();
		// The camera tree holds InputCamera, ScreenShake and CameraResize, and the second call
		// covers everything under gmObj. Both run after all the wiring above.
		Builder.finish(cam.gameObject);
		Builder.finish(gmObj);
	}

	// The attack's icon and power text, with the button that chooses it
	static GameObject attack(string message, GameObject gmObj, Transform slot, string label, out SpriteRenderer icon, out tk2dTextMesh power)
	{
		// The button sits at the slot's origin. Its label is at (0.8, 0) and the power text just
		// below at (0.8, -1).
		SelranexButton b = button(message, gmObj, slot, 0f, 0f, label);
		Builder.add<ButtonOnlyActiveOnMode>(b.gameObject).expectedMode = GameManager.ActionMode.Action;
		icon = Builder.add<SpriteRenderer>(Builder.obj("icon", b.transform));
		power = Builder.text("power", b.transform, 0.8f, -1f);
		return b.gameObject;
	}

	// A spell's button; a single spell stands face up where the spell pile would be, usable beside the attacks
	static SelranexButton spellButton(string name, Transform root, GameManager.ActionMode mode)
	{
		SelranexButton b = Builder.add<SelranexButton>(Builder.obj(name, root, -2f, -6f));
		b.messageName = "performEffect";
		Builder.add<ButtonOnlyActiveOnMode>(b.gameObject).expectedMode = mode;
		return b;
	}

	/// <summary>
	/// The object is named after its message and is its own button target. ObjShake is added for
	/// feedback on the pile.
	/// </summary>
	static GameObject pile(string message, Transform root, float x, float y)
	{
		GameObject go = Builder.obj(message, root, x, y);
		SelranexButton b = Builder.add<SelranexButton>(go);
		b.targetObject = go;
		b.messageName = message;
		Builder.add<ButtonOnlyActiveOnPlayerTurn>(go);
		Builder.add<ObjShake>(go);
		return go;
	}

	/// <summary>
	/// The distribution text is parented to root, not to go, so x = 13 is measured from root while
	/// go sits at x = 8. Its name comes from replacing "Objs": "enemyRockObjs" becomes
	/// "enemyRockDist".
	/// </summary>
	static GameObject enemyAttack(string name, Transform root, float y, out SpriteRenderer icon, out tk2dTextMesh power, out tk2dTextMesh dist)
	{
		GameObject go = Builder.obj(name, root, 8f, y);
		icon = Builder.add<SpriteRenderer>(Builder.obj("icon", go));
		power = Builder.text("power", go.transform, 0.8f, 0f);
		dist = Builder.text(name.Replace("Objs", "Dist"), root, 13f, y);
		return go;
	}

	/// <summary>
	/// Each slot sends grantAsReward, but no targetObject is set here. The slots sit at y = -6
	/// under the money text, at the x values passed in.
	/// </summary>
	static SelranexButton rewardSlot(string name, Transform rewards, float x)
	{
		SelranexButton slot = Builder.add<SelranexButton>(Builder.obj(name, rewards, x, -6f));
		slot.messageName = "grantAsReward";
		return slot;
	}

	/// <summary>
	/// Builds six effects in a fixed order. Effect i sits in slot i at x = 1.2·i, so the last one
	/// is at 6.0. Each starts inactive, with a collider, a text label and a tooltip string equal to
	/// its name.
	/// </summary>
	static StatusEffectsBar statusEffects(Transform root, float x, float y)
	{
		GameObject go = Builder.obj("statusEffects", root, x, y);
		StatusEffectsBar bar = Builder.add<StatusEffectsBar>(go);
		string[] names = { "blocking", "poison", "hitOnMiss", "blockOnDraw", "stunned", "endure" };
		bar.allStatusEffects = new StatusEffect[names.Length];
		bar.statusEffectSlots = new Transform[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			bar.statusEffectSlots[i] = Builder.obj("slot" + i, go, i * 1.2f, 0f).transform;
			GameObject effect = Builder.obj(names[i], bar.statusEffectSlots[i]);
			bar.allStatusEffects[i] = Builder.add<StatusEffect>(effect);
			bar.allStatusEffects[i].tooltipString = names[i];
			Builder.add<ObjShake>(effect);
			Builder.add<BoxCollider2D>(effect);
			Builder.text("label", effect.transform, 0f, 0f, names[i]);
			effect.SetActive(false);
		}
		// These fields are picked by index, so reordering the names array above means changing
		// these lines too.
		bar.blockingEffect = bar.allStatusEffects[0];
		bar.poisonEffect = bar.allStatusEffects[1];
		bar.hitOnMissEffect = bar.allStatusEffects[2];
		bar.blockOnDrawEffect = bar.allStatusEffects[3];
		bar.stunnedEffect = bar.allStatusEffects[4];
		bar.endureEffect = bar.allStatusEffects[5];
		return bar;
	}

	/// <summary>
	/// Builder pairs FlipText with a tk2dTextMesh on the same object.
	/// </summary>
	static FlipText flipText(string name, Transform root, float x, float y)
	{
		return Builder.add<FlipText>(Builder.obj(name, root, x, y));
	}
}

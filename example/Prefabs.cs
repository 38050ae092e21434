// The editor-made prefabs the code instantiates or loads: each built once, as an asset. Cards and battle enemies are
// named after the class they carry, which is their PrefabName in the tables.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds every prefab the scripts instantiate or load, inside one Engine.build call, and keeps
/// each one in a static field or registers it with Engine under a resource path. register calls
/// small builders. Each builder makes objects with Builder, wires its components' public fields to
/// child objects or to earlier prefabs, and passes the root through prefab. Card prefabs are found
/// by reflection: every class deriving from Card gets one, and its spell, burner or fortune flags
/// are worked out from the type itself. The dungeon prefab gathers most of the others: fly texts,
/// magic effect, card collider, basic card and the windows built by the helpers below.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Each field is assigned once, inside register's build delegate, and is null until that has
	/// run; later builders and the scene code read them.
	/// </summary>
	public static GameObject transition;
	public static GameObject dungeon;
	/// <summary>
	/// The plain Card prefab: cardIn instantiates it and the dungeon deck uses it as its card
	/// prefab, while subclass prefabs are registered by path instead of kept in a field.
	/// </summary>
	public static GameObject basicCard;
	public static GameObject zap;
	public static GameObject magicEffect;
	public static GameObject cardCollider;
	public static GameObject neutralFlyText;
	public static GameObject blueFlyText;
	public static GameObject redFlyText;
	/// <summary>
	/// Shared by every card prefab; cards fills its events before building any card, since card
	/// hands it to each card's Animator.
	/// </summary>
	public static RuntimeAnimatorController cardAnimator;

	public static void register()
	{
		// Order inside the delegate matters: card reads magicEffect, summonCard reads zap,
		// deckWindow reads cardCollider, and the dungeon reads the fly texts, basicCard and
		// Levels.allTiles, so those are all built first and dungeonPrefab comes last.
		Engine.build(() =>
		{
			transition = transitionEffect();
			zap = sprite("Zap");
			// A MagicTrail carrier with its own sprite and sound; DungeonManager and the attack
			// and damage-increase cards instantiate it and set its target, colour and lifetime.
			magicEffect = Builder.obj("MagicEffect");
			Builder.add<MagicTrail>(magicEffect);
			Builder.add<SpriteRenderer>(magicEffect);
			Builder.add<AudioSource>(magicEffect);
			prefab(magicEffect);
			cardCollider = Builder.obj("CardCollider");
			// The same 3.9 by 5.6 box that offer gives the reward buttons that hold cards.
			Builder.add<BoxCollider2D>(cardCollider).size = new Vector2(3.9f, 5.6f);
			prefab(cardCollider);
			// DungeonManager picks among these three by the colour of text it needs.
			neutralFlyText = flyText("NeutralFlyText");
			blueFlyText = flyText("BlueFlyText");
			redFlyText = flyText("RedFlyText");
			cards();
			Battle.registerEnemies();
			Levels.register();
			dungeon = dungeonPrefab();
		});
	}

	public static GameObject prefab(GameObject go)
	{
		// Finishes the object with Builder before Engine turns it into a prefab; every builder
		// here returns through this, and its return value is what callers keep.
		return Engine.makePrefab(Builder.finish(go));
	}

	static GameObject transitionEffect()
	{
		// The transition's card becomes a prefab of its own before the effect object exists, and
		// the effect only holds a reference to it in cardPrefab.
		GameObject card = Builder.obj("TransitionCard");
		Builder.add<TransitionCard>(card);
		Builder.add<Animator>(card);
		Builder.add<SpriteRenderer>(card);
		GameObject go = Builder.obj("TransitionEffect");
		Builder.add<TransitionEffect>(go).cardPrefab = prefab(card);
		Builder.add<AudioSource>(go);
		return prefab(go);
	}

	/// <summary>
	/// Makes an object with a FlyText and a child text named text at its centre; the name passed in
	/// is the only difference between the fly-text prefabs.
	/// </summary>
	static GameObject flyText(string name)
	{
		GameObject go = Builder.obj(name);
		Builder.add<FlyText>(go);
		Builder.text("text", go.transform, 0f, 0f);
		return prefab(go);
	}

	// A card's animations call back the card: its front shows halfway through a flip, it goes when it has burned
	static void cards()
	{
		// One controller for all card prefabs: events maps a clip name to its (time, method)
		// pairs, so an event added here reaches every card. FlipToBackAndBurn lists its two events
		// in time order, hideFront at 0.1 and destroySelf at 0.6.
		cardAnimator = new RuntimeAnimatorController();
		cardAnimator.events["BackToFrontFlip"] = events(0.1f, "revealFront");
		cardAnimator.events["FrontToBackFlip"] = events(0.1f, "hideFront");
		cardAnimator.events["Print"] = events(0.5f, "revealFront");
		cardAnimator.events["Burn"] = events(0.5f, "destroySelf");
		cardAnimator.events["FlipToBackAndBurn"] = events(0.1f, "hideFront", 0.6f, "destroySelf");

		// Card itself gets the plain prefab in basicCard; the loop skips it because IsSubclassOf
		// is false for a type compared with itself.
		basicCard = card(typeof(Card));
		// Every class deriving from Card, directly or indirectly and SpellCard included, gets its
		// prefab registered at Cards/Prefabs/ followed by the class name.
		foreach (Type type in typeof(Card).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(Card))) Engine.registerPrefab("Cards/Prefabs/" + type.Name, card(type));
		}
	}

	/// <summary>
	/// Pairs up a flat list of alternating time and method: events(0.1f, "hideFront", 0.6f,
	/// "destroySelf") gives [(0.1, hideFront), (0.6, destroySelf)]. The loop runs only while a full
	/// pair remains, so a trailing unpaired item is dropped. Times must be passed as float: a boxed
	/// int such as 1 fails the unboxing cast with InvalidCastException.
	/// </summary>
	public static List<KeyValuePair<float, string>> events(params object[] timesAndMethods)
	{
		List<KeyValuePair<float, string>> list = new List<KeyValuePair<float, string>>();
		for (int i = 0; i + 1 < timesAndMethods.Length; i += 2) list.Add(new KeyValuePair<float, string>((float)timesAndMethods[i], (string)timesAndMethods[i + 1]));
		return list;
	}

	static GameObject card(Type type)
	{
		// The object carries the class name; Builder.add with the runtime type attaches that exact
		// subclass, which is cast back to Card to set the shared fields.
		GameObject go = Builder.obj(type.Name);
		Card card = (Card)Builder.add(go, type);
		// Front sprite and text are children, both switched off below, so neither is visible on a
		// new card.
		card.cardFrontSprite = Builder.add<SpriteRenderer>(Builder.obj("front", go));
		card.cardText = Builder.text("text", go.transform, 0f, 0f);
		card.cardFrontSprite.gameObject.SetActive(false);
		card.cardText.gameObject.SetActive(false);
		// GetComponent returns null without an Animator, so the object must already carry one
		// here; the shared controller gives it the clip events set up in cards.
		go.GetComponent<Animator>().runtimeAnimatorController = cardAnimator;
		// Exactly one of the three flags ends true. A SpellCard subclass is a spell card and
		// nothing else. Any other class whose performBurnEffect is declared below Card, overridden
		// by the class or an ancestor short of Card, is a burner. A class that keeps Card's own
		// performBurnEffect is a fortune card.
		card.isSpellCard = type.IsSubclassOf(typeof(SpellCard));
		card.isBurner = type.GetMethod("performBurnEffect").DeclaringType != typeof(Card) && !card.isSpellCard;
		card.isFortuneCard = !card.isSpellCard && !card.isBurner;
		card.rockSprite = new Sprite();
		card.paperSprite = new Sprite();
		card.scissorSprite = new Sprite();
		// Checks on the instance wire only the kinds that need more: summon cards get their avatar
		// and chat files, and attack and damage-increase cards get the shared magic effect prefab.
		if (card is SummonCard) summonCard((SummonCard)card);
		if (card is ActionAttackCard) ((ActionAttackCard)card).magicTrailPrefab = magicEffect;
		if (card is SpellDamageIncreaseCard) ((SpellDamageIncreaseCard)card).magicTrailPrefab = magicEffect;
		return prefab(go);
	}

	// The summoned figure stands beside the player; three sages together seal the networking boss
	static void summonCard(SummonCard card)
	{
		// Every summon card class gets its own avatar prefab, because sprite builds a new one on
		// each call; the tag is set on the prefab, so every instance carries it.
		card.zapPrefab = zap;
		card.summonAvatarPrefab = sprite("SummonAvatar");
		card.summonAvatarPrefab.tag = "SummonAvatar";
		card.summonIntroFile = "GeneralChat/summon_intro";
		card.summonRepeatFile = "GeneralChat/summon_repeat";
		card.summonSpecialFile = "GeneralChat/summon_special";
		card.cardsNeededForSpecialEvent = new[] { "tom_card", "snake_card", "ghost_card" };
	}

	// An effect or a figure that is only a picture
	public static GameObject sprite(string name)
	{
		GameObject go = Builder.obj(name);
		Builder.add<SpriteRenderer>(go);
		return prefab(go);
	}

	// A basic card standing in a scene, face down
	public static Card cardIn(Transform parent)
	{
		// Instantiate copies the whole prefab, hidden front and text included. Setting parent
		// through the property keeps the clone's world position instead of moving it to the
		// parent's origin.
		GameObject go = UnityEngine.Object.Instantiate(basicCard);
		go.transform.parent = parent;
		return go.GetComponent<Card>();
	}

	// The dungeon: DungeonManager on its own object, which holds the level; its windows and stats beside it
	static GameObject dungeonPrefab()
	{
		// root becomes the prefab and the manager sits on a child of it, so when the manager
		// clears its own children for a new level, the windows, deck and texts, which are root's
		// other children, stay.
		GameObject root = Builder.obj("Dungeon");
		GameObject managerObj = Builder.obj("DungeonManager", root);
		DungeonManager manager = Builder.add<DungeonManager>(managerObj);
		manager.allTiles = Levels.allTiles;
		manager.neutralFlyTextPrefab = neutralFlyText;
		manager.blueFlyTextPrefab = blueFlyText;
		manager.redFlyTextPrefab = redFlyText;
		manager.magicEffectPrefab = magicEffect;

		// Chat window and pause menu come from the same builders the title scene uses, parented
		// under root.
		manager.chatWindow = Scenes.chatWindow(root.transform);
		manager.pauseMenu = pauseMenu(root.transform);
		// Each window type names its own close message; the button sends it to the window object,
		// so the string must match a method on that window's component.
		manager.deckDisplayWindow = deckWindow<DeckDisplayWindow>("DeckDisplayWindow", root, "closeButtonPressed");
		manager.addCardWindow = deckWindow<AddCardWindow>("AddCardWindow", root, "closeAddWindowButtonPressed");
		// The three offers share one rewardObjs group, at x -6, 0 and 6, three units up.
		manager.addCardWindow.rewardObjs = Builder.obj("rewardObjs", manager.addCardWindow.gameObject);
		manager.addCardWindow.cardOneButton = offer("cardOneButton", manager.addCardWindow.rewardObjs, -6f);
		manager.addCardWindow.cardTwoButton = offer("cardTwoButton", manager.addCardWindow.rewardObjs, 0f);
		manager.addCardWindow.cardThreeButton = offer("cardThreeButton", manager.addCardWindow.rewardObjs, 6f);
		manager.deleteCardWindow = deckWindow<DeleteCardWindow>("DeleteCardWindow", root, "closeDeleteWindowButtonPressed");
		manager.upgradeCardWindow = deckWindow<UpgradeCardWindow>("UpgradeCardWindow", root, "closeUpgradeWindowButtonPressed");
		manager.moveToFrontCardWindow = deckWindow<MoveToFrontCardWindow>("MoveToFrontCardWindow", root, "closeMoveToFrontWindowButtonPressed");
		manager.selectCardWindow = deckWindow<SelectCardWindow>("SelectCardWindow", root, "closeSelectWindowButtonPressed");
		manager.trapWindow = trapWindow(root);
		// Like the other windows it waits at y -20, below the view; its OK button sends
		// closeButtonPressed to the window's own object.
		manager.spellGainWindow = Builder.add<SpellGainWindow>(Builder.obj("SpellGainWindow", root, 0f, -20f));
		Builder.button("closeButtonPressed", manager.spellGainWindow.gameObject, manager.spellGainWindow.transform, 0f, -6f, "OK");
		manager.weaponStats = Builder.add<WeaponStatsWindow>(Builder.obj("WeaponStats", root, -12.9f, 0f));
		// The deck at (14, -7) gets the plain card prefab. A sprite pile at the same point carries
		// the deck count one unit below it, and the discard pile sits three units to the left, at
		// (11, -7).
		manager.deck = Builder.add<DungeonDeck>(Builder.obj("DungeonDeck", root, 14f, -7f));
		manager.deck.cardPrefab = basicCard;
		Builder.add<DungeonDeckQuantityText>(Builder.text("deckQuantity", Builder.add<SpriteRenderer>(Builder.obj("deckPile", root, 14f, -7f)).transform, 0f, -1f).gameObject);
		Builder.add<DungeonDiscardQuantityText>(Builder.text("discardQuantity", Builder.add<SpriteRenderer>(Builder.obj("discardPile", root, 11f, -7f)).transform, 0f, -1f).gameObject);

		// One object is both manager.tooltip, which the manager's Update switches off every frame,
		// and the carrier of the ExpandableTooltip.
		GameObject tooltipObj = Builder.obj("tooltip", root);
		manager.tooltip = tooltipObj;
		manager.expandableTooltip = Builder.add<ExpandableTooltip>(tooltipObj);
		// The enemy tooltip and both deckbuilder tooltips each pair an object with a text child,
		// and all three start switched off.
		manager.enemyTooltip = Builder.obj("enemyTooltip", root);
		manager.enemyTooltipText = Builder.text("enemyTooltipText", manager.enemyTooltip.transform, 0f, 0f);
		manager.enemyTooltip.SetActive(false);
		manager.deckbuilderTooltip = Builder.obj("deckbuilderTooltip", root, 0f, 6f);
		manager.deckbuilderTooltipText = Builder.text("deckbuilderTooltipText", manager.deckbuilderTooltip.transform, 0f, 0f);
		manager.deckbuilderTooltip.SetActive(false);
		manager.tallDeckbuilderTooltip = Builder.obj("tallDeckbuilderTooltip", root, 0f, 5f);
		manager.tallDeckbuilderTooltipText = Builder.text("tallDeckbuilderTooltipText", manager.tallDeckbuilderTooltip.transform, 0f, 0f);
		manager.tallDeckbuilderTooltip.SetActive(false);

		// Health, MP and money read top to bottom, one unit apart, from (-15.5, 8.5) in the
		// top-left corner.
		manager.playerStatsObj = Builder.obj("playerStats", root, -15.5f, 8.5f);
		manager.playerHealthText = Builder.text("playerHealthText", manager.playerStatsObj.transform, 0f, 0f);
		manager.playerMpText = Builder.text("playerMpText", manager.playerStatsObj.transform, 0f, -1f);
		manager.playerMoneyText = Builder.text("playerMoneyText", manager.playerStatsObj.transform, 0f, -2f);
		// The menu button's message goes to managerObj, where DungeonManager defines
		// pauseMenuButtonPressed; the button itself hangs under root at (14, 8).
		manager.pauseMenuButton = Builder.button("pauseMenuButtonPressed", managerObj, root.transform, 14f, 8f, "Menu").gameObject;
		return prefab(root);
	}

	// A card offered to the deck, the button as big as the card it holds
	static SelranexButton offer(string name, GameObject rewardObjs, float x)
	{
		// Offer buttons stand three units up in their group, each with a collider the size of
		// cardCollider's box.
		GameObject go = Builder.obj(name, rewardObjs, x, 3f);
		Builder.add<BoxCollider2D>(go).size = new Vector2(3.9f, 5.6f);
		return Builder.add<SelranexButton>(go);
	}

	// The new spell and the three carried ones, one of them to give up
	static TrapWindow trapWindow(GameObject root)
	{
		// The window waits at y -20. Its buttons share the spellGainTrapObjs group: the new spell
		// at x -9, the carried slots at -3, 1.5 and 6, and the confirm button five units below.
		// All of them message the window object.
		TrapWindow window = Builder.add<TrapWindow>(Builder.obj("TrapWindow", root, 0f, -20f));
		window.spellGainTrapObjs = Builder.obj("spellGainTrapObjs", window.gameObject);
		Transform objs = window.spellGainTrapObjs.transform;
		window.newSpellButton = Builder.button("newSpellSelected", window.gameObject, objs, -9f, 0f, "New spell");
		window.spellSlot1Button = Builder.button("spellSlot1Selected", window.gameObject, objs, -3f, 0f, "Spell 1");
		window.spellSlot2Button = Builder.button("spellSlot2Selected", window.gameObject, objs, 1.5f, 0f, "Spell 2");
		window.spellSlot3Button = Builder.button("spellSlot3Selected", window.gameObject, objs, 6f, 0f, "Spell 3");
		window.spellConfirmButton = Builder.button("spellConfirmPressed", window.gameObject, objs, 0f, -5f, "Give up this one");
		return window;
	}

	// A window that shows cards, each over a collider of its own, with the close button its code names
	public static T deckWindow<T>(string name, GameObject root, string closeMessage = null) where T : Component
	{
		// T must carry a DeckDisplayWindow component: GetComponent returns null otherwise, and
		// setting colliderPrefab then throws.
		T window = Builder.add<T>(Builder.obj(name, root, 0f, -20f));
		window.GetComponent<DeckDisplayWindow>().colliderPrefab = cardCollider;
		// With no close message there is no button. Otherwise a Close button at x 12 sends the
		// message to the window object, and a public field named closeButton, if T declares or
		// inherits one, gets the button's Transform. If that field has another type, SetValue
		// throws ArgumentException.
		if (closeMessage != null)
		{
			SelranexButton close = Builder.button(closeMessage, window.gameObject, window.transform, 12f, 0f, "Close");
			System.Reflection.FieldInfo field = typeof(T).GetField("closeButton");
			if (field != null) field.SetValue(window, close.transform);
		}
		return window;
	}

	// A spell's place in a window: its collider for the tooltip and its text
	public static GameObject spellSlot(string name, GameObject window, float x)
	{
		// Slots sit two units up in their window, with a 3 by 4 collider and a text child shifted
		// one unit left.
		GameObject slot = Builder.obj(name, window, x, 2f);
		Builder.add<BoxCollider2D>(slot).size = new Vector2(3f, 4f);
		Builder.text("text", slot.transform, -1f, 0f);
		return slot;
	}

	public static PauseMenu pauseMenu(Transform root)
	{
		// Like the windows, the menu waits at y -20; every button here sends its message to this
		// object, the PauseMenu.
		GameObject go = Builder.obj("PauseMenu", root, 0f, -20f);
		PauseMenu menu = Builder.add<PauseMenu>(go);
		// The six main buttons stand in one column at x -12, from y 5 down to -5, two units apart.
		menu.normalButtons = Builder.obj("normalButtons", go);
		Transform normal = menu.normalButtons.transform;
		Builder.button("resumeButtonPressed", go, normal, -12f, 5f, "Resume");
		Builder.button("deckButtonPressed", go, normal, -12f, 3f, "Deck");
		Builder.button("discardButtonPressed", go, normal, -12f, 1f, "Discard");
		Builder.button("spellsButtonPressed", go, normal, -12f, -1f, "Spells");
		Builder.button("optionsButtonPressed", go, normal, -12f, -3f, "Options");
		Builder.button("quitButtonPressed", go, normal, -12f, -5f, "Quit");
		// Quit confirmation, options and spells are separate groups beside normalButtons; of
		// these, only the spells group is switched off here.
		menu.quitConfirmButtons = Builder.obj("quitConfirmButtons", go);
		Builder.text("quitQuestion", menu.quitConfirmButtons.transform, -12f, 3f, "Quit to the title?");
		Builder.button("quitYesButtonPressed", go, menu.quitConfirmButtons.transform, -12f, 1f, "Yes");
		Builder.button("quitNoButtonPressed", go, menu.quitConfirmButtons.transform, -12f, -1f, "No");
		menu.optionsMenu = Builder.obj("optionsMenu", go);
		// The options group is filled by the shared Scenes builder, and a Back button is added
		// under it.
		Scenes.options(menu.optionsMenu.transform);
		Builder.button("optionsBackPressed", go, menu.optionsMenu.transform, -12f, -6f, "Back");
		GameObject spellsObj = Builder.obj("SpellDisplayWindow", go);
		menu.spellDisplayWindow = Builder.add<SpellDisplayWindow>(spellsObj);
		// Three spell slots at x -8, 0 and 8 fill the display window's slot fields.
		menu.spellDisplayWindow.spell1Obj = spellSlot("spell1", spellsObj, -8f);
		menu.spellDisplayWindow.spell2Obj = spellSlot("spell2", spellsObj, 0f);
		menu.spellDisplayWindow.spell3Obj = spellSlot("spell3", spellsObj, 8f);
		Builder.button("spellsBackPressed", go, spellsObj.transform, -12f, -6f, "Back");
		spellsObj.SetActive(false);
		return menu;
	}
}

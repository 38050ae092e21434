using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// A test that plays the game as the example does: its scene builders, then frames and input. Every test begins
// with the game's static fields as they were before any game ran.
public abstract class PlayTest : GameTest
{
	/// <summary>
	/// Values of every writable static field of the game's assembly, taken the first time any play
	/// test runs and kept for the rest of the run.
	/// </summary>
	static Dictionary<FieldInfo, object> initialStatics;

	protected PlayTest()
	{
		forgetStatics();
	}

	protected void forgetStatics()
	{
		List<FieldInfo> statics = new List<FieldInfo>();
		foreach (Type type in typeof(GameManager).Assembly.GetTypes())
		{
			// Generic type definitions cannot have their statics read. Types whose names contain
			// '<' are skipped too.
			if (type.IsGenericTypeDefinition || type.Name.Contains("<")) continue;
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Constants and readonly fields cannot be set, so they are left alone.
				if (!f.IsLiteral && !f.IsInitOnly && !f.Name.Contains("<")) statics.Add(f);
			}
		}
		// Only the first call takes the snapshot. Every later call only restores from it.
		if (initialStatics == null)
		{
			initialStatics = new Dictionary<FieldInfo, object>();
			foreach (FieldInfo f in statics) initialStatics[f] = copy(f.GetValue(null));
		}
		// Each restore gets its own copy, so a test that adds to a list or array does not change
		// the snapshot.
		foreach (FieldInfo f in statics) f.SetValue(null, copy(initialStatics[f]));
	}

	static object copy(object value)
	{
		// Lists are rebuilt through their constructor that takes a collection, and arrays are
		// cloned. Both copies are shallow, so the items are shared. Any other object is handed
		// back as is, so changes made to it in place carry over to later tests.
		if (value is IList && !(value is Array)) return Activator.CreateInstance(value.GetType(), value);
		return value is Array ? ((Array)value).Clone() : value;
	}

	// The game closed and run again: the same save folder, nothing else kept
	protected void restart()
	{
		Engine.reset();
		forgetStatics();
		start();
	}

	protected void start(bool devMode = false)
	{
		GlobalManager.devMode = devMode;
		Player.start();
		wait(1f);
	}

	protected string look() { return Player.look(); }
	protected void wait(float seconds) { Player.wait(seconds); }
	protected void key(KeyCode key) { Player.key(key); }

	protected void step(KeyCode direction)
	{
		key(direction);
		wait(0.4f);
	}

	protected void click(string name)
	{
		Assert.True(Player.click(name), "nothing to click named " + name);
	}

	// A new game in the first slot, on the first floor
	protected void newGame()
	{
		start();
		click("slot1ButtonPressed");
		wait(2f);
	}

	// A new game, then that level of that set
	protected void enterFloor(string set, int index)
	{
		newGame();
		goTo(set, index);
	}

	protected void walk(params KeyCode[] steps)
	{
		foreach (KeyCode direction in steps) step(direction);
	}

	// Reads the open chat to its end and closes it
	protected void closeChat()
	{
		key(KeyCode.Return);
		wait(2f);
		key(KeyCode.Return);
		wait(1f);
	}

	// Leaves for level index of set, as an exit that names them does
	protected void goTo(string set, int index)
	{
		// A throwaway exit carries the target, and onExit runs as if the player had stepped on it.
		DungeonExit exit = new GameObject("exit").AddComponent<DungeonExit>();
		exit.exitToSpecificLevel = true;
		exit.specificLevelName = set;
		exit.specificLevelIndex = index;
		exit.onExit();
		wait(2f);
	}

	// Reads the open chat until the battle it leads to is offered
	protected void readUntilBattleOffered()
	{
		// This tries at most 5 confirms. The assert after the loop fails if the offer never shows.
		for (int i = 0; i < 5 && !look().Contains("Battle this enemy?"); i++)
		{
			key(KeyCode.Return);
			wait(1f);
		}
		Assert.Contains("Battle this enemy?", look());
	}

	// From now on the battle's enemy picks only that attack, so each duel's outcome is sure
	protected void enemyPicks(GameManager.AttackType attack)
	{
		Enemy enemy = GameManager.instance.currentEnemy;
		// These are chance weights: 1 for the given attack and 0 for the others. Both start and
		// current values are set.
		enemy.startRockChances = enemy.rockChances = attack == GameManager.AttackType.Rock ? 1 : 0;
		enemy.startPaperChances = enemy.paperChances = attack == GameManager.AttackType.Paper ? 1 : 0;
		enemy.startScissorsChances = enemy.scissorsChances = attack == GameManager.AttackType.Scissors ? 1 : 0;
	}

	// Confirms the battle the open chat offers, leaves the loser one HP, duels with rock until it falls and goes back
	protected void winBattle(bool win = true)
	{
		key(KeyCode.Return);
		wait(4f);
		click("flavorText");
		wait(0.5f);
		// To win, the enemy has 1 HP and plays scissors against rock. To lose, it has 99 HP and
		// plays paper, and the player has 1 HP.
		GameManager.instance.currentEnemy.hp = win ? 1 : 99;
		GameManager.instance.currentEnemy.chanceOfSpawningReward = 0f;
		enemyPicks(win ? GameManager.AttackType.Scissors : GameManager.AttackType.Paper);
		if (!win) GameManager.instance.playerHp = 1;
		// At most 30 rounds are played, stopping as soon as the battle is won or lost.
		for (int i = 0; i < 30 && GameManager.instance.currentState != GameManager.GameState.Won && GameManager.instance.currentState != GameManager.GameState.Lost; i++)
		{
			// Player HP is refilled every round, so a battle meant to be won is never lost.
			if (win) GameManager.instance.playerHp = GameManager.instance.maxPlayerHp;
			click("rockAttackChosen");
			wait(3f);
		}
		wait(2f);
		click("doneButtonPressed");
		wait(5f);
	}

	protected void noErrors()
	{
		Assert.Empty(Engine.errors);
	}
}

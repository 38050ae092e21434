/*
 * Reads the card and enemy tables through CardsDatabase, EnemiesDatabase and GlobalFuncs.readTable
 * with no scene loaded. It checks single attributes, the rank, shred and special rules, and that
 * the tables name every Card and Enemy subclass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TableTests : GameTest
{
	[Fact]
	public void CardsAnswerTheirAttributesAndRules()
	{
		Assert.Equal("rock", CardsDatabase.getAttribute("rock_2", "SpecialValue"));
		Assert.Equal("2", CardsDatabase.getAttribute("rock_2", "SpecialValue2"));
		Assert.False(CardsDatabase.cardIsSpecial("rock_2"));
		Assert.True(CardsDatabase.canRankUp("rock_2"));
		Assert.Equal("rock_3", CardsDatabase.getAttribute("rock_2", "NextRank"));
		Assert.False(CardsDatabase.canRankUp("rock_4"));
		Assert.True(CardsDatabase.canShred("rock_2"));

		Assert.True(CardsDatabase.cardIsSpecial("the_tower"));
		Assert.Equal("TowerCard", CardsDatabase.getAttribute("the_tower", "PrefabName"));
		Assert.False(CardsDatabase.canShred("the_tower"));
		Assert.Equal("2", CardsDatabase.getAttribute("a_attack_1", "SpecialValue"));
		// An ID with no row throws UnityException instead of giving an empty value.
		Assert.Throws<UnityException>(() => CardsDatabase.getAttribute("no_such_card", "Text"));
	}

	[Fact]
	public void EnemiesAnswerTheirAttributesAndRules()
	{
		Assert.Equal("6", EnemiesDatabase.getAttribute("basic", "HP"));
		Assert.False(EnemiesDatabase.enemyIsSpecial("basic"));
		Assert.True(EnemiesDatabase.enemyIsSpecial("networking_boss"));
		Assert.Equal("NetworkingBossEnemy", EnemiesDatabase.getAttribute("networking_boss", "PrefabName"));
		// Reward lists are semicolon-separated card IDs, and this one holds three.
		Assert.Equal(3, EnemiesDatabase.getAttribute("reward_trap_1", "FirstRewards").Split(';').Length);
	}

	[Fact]
	public void EveryCardAndEnemyKindHasARowNamingItsClass()
	{
		foreach (var (table, kind) in new[] { ("CardsDatabase", typeof(Card)), ("EnemiesDatabase", typeof(Enemy)) })
		{
			HashSet<string> prefabs = new HashSet<string>();
			foreach (var row in GlobalFuncs.readTable(table).Values) prefabs.Add(row["PrefabName"]);
			foreach (Type type in kind.Assembly.GetTypes())
			{
				// IsSubclassOf counts indirect subclasses too, but not the base itself; SpellCard
				// alone needs no row of its own.
				if (type.IsSubclassOf(kind) && type != typeof(SpellCard)) Assert.Contains(type.Name, prefabs);
			}
		}
		foreach (string reward in EnemiesDatabase.getAttribute("basic", "ThirdRewards").Split(';'))
		{
			// Each reward must be a card with text, and an unknown ID would throw as shown above.
			Assert.NotEqual("", CardsDatabase.getAttribute(reward, "Text"));
		}
	}
}

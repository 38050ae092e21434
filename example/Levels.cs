// The dungeon's tiles and the levels of every level set: level i of set S is the prefab at Levels/S/i, carrying
// its generator (its grid is the text at the same path), its LevelDescriptor, level events and stage directors.
using System;
using UnityEngine;

public static class Levels
{
	public static GameObject[] allTiles;
	public static GameObject levelPrefabs;

	public static void register()
	{
		GameObject prefabsObj = Builder.obj("LevelPrefabs");
		LevelPrefabs prefabs = Builder.add<LevelPrefabs>(prefabsObj);
		prefabs.playerPrefab = player();
		prefabs.stairsPrefab = tile<DungeonExit>("Stairs");
		prefabs.wallSprites = new Sprite[] { new Sprite(), new Sprite(), new Sprite() };
		levelPrefabs = Prefabs.prefab(prefabsObj);

		allTiles = new GameObject[]
		{
			prefabs.stairsPrefab,
			prefabs.stairsPrefab,
		};

		level("Start", 0);
		level("Start", 1);
		level("Hub", 0);
	}

	static GameObject player()
	{
		GameObject go = Builder.obj("Player");
		go.tag = "PlayerTile";
		Builder.add<DungeonPlayer>(go);
		GameObject sprite = Builder.obj("sprite", go);
		Builder.add<SpriteRenderer>(sprite);
		Builder.add<Animator>(sprite);
		Builder.add<DungeonPlayerSprite>(sprite);
		return Prefabs.prefab(go);
	}

	// A tile of that class with its sprite (and animator) on a child
	public static GameObject tile<T>(string name, Action<T> setUp = null) where T : DungeonTile
	{
		GameObject go = Builder.obj(name);
		T tile = Builder.add<T>(go);
		GameObject sprite = Builder.obj("sprite", go);
		Builder.add<SpriteRenderer>(sprite);
		Builder.add<Animator>(sprite);
		if (tile is DungeonEnemy) ((DungeonEnemy)(object)tile).zapPrefab = Prefabs.zap;
		if (setUp != null) setUp(tile);
		return Prefabs.prefab(go);
	}

	// A level read from its grid by the base generator, or by the generator of the type given
	static GameObject level(string set, int index, Type generator = null, Action<GameObject> setUp = null)
	{
		GameObject go = Builder.obj(set + " " + index);
		LevelGenerator gen = (LevelGenerator)Builder.add(go, generator ?? typeof(LevelGenerator));
		gen.initialGridFile = Resources.Load<TextAsset>("Levels/" + set + "/" + index);
		gen.levelPrefabsPrefab = levelPrefabs;
		Builder.add<LevelDescriptor>(go);
		if (setUp != null) setUp(go);
		Engine.registerPrefab("Levels/" + set + "/" + index, Prefabs.prefab(go));
		return go;
	}
}

using UnityEngine;
using System.Collections.Generic;

// Every battle enemy's (and reward list's) attributes, read once from the table Resources/EnemiesDatabase.
public static class EnemiesDatabase {
	static Dictionary<string, Dictionary<string, string>> _enemies = null;

	public static string getAttribute(string enemyID, string attribute) {
		if(_enemies == null) {
			_enemies = GlobalFuncs.readTable("EnemiesDatabase");
		}
		return GlobalFuncs.tableAttribute(_enemies, enemyID, attribute);
	}

	// Special enemies have a prefab of their own class; the others use the basic enemy.
	public static bool enemyIsSpecial(string enemyID) {
		return getAttribute(enemyID, "PrefabName") != string.Empty;
	}
}

using UnityEngine;
using System.Collections.Generic;

// Every card's attributes, read once from the table Resources/CardsDatabase.
public static class CardsDatabase {
	static Dictionary<string, Dictionary<string, string>> _cards = null;

	public static string getAttribute(string cardID, string attribute) {
		if(_cards == null) {
			_cards = GlobalFuncs.readTable("CardsDatabase");
		}
		return GlobalFuncs.tableAttribute(_cards, cardID, attribute);
	}

	// Special cards have a prefab of their own class; the others are basic fortune cards.
	public static bool cardIsSpecial(string cardID) {
		return getAttribute(cardID, "PrefabName") != string.Empty;
	}

	public static bool canRankUp(string cardID) {
		return getAttribute(cardID, "NextRank") != string.Empty;
	}

	public static bool canShred(string cardID) {
		return getAttribute(cardID, "CanShred") == "yes";
	}
}

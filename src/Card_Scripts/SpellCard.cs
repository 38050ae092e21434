/*
 * Base for cards that cost MP. Start reads the cost from SpecialValue and puts it in place of
 * "[c]" in the card text. The mpCost setter rebuilds the text from the database whenever the cost
 * changes. Burning a spell card just performs its effect.
 */
using UnityEngine;

public class SpellCard : Card {
	
	protected int _mpCost;
	
	public int mpCost {
		get {
			return _mpCost;
		}
		set {
			if(_mpCost != value) {
				// Built from the database text again rather than the current text, because "[c]"
				// has already been replaced; "[n]" becomes a line break.
				cardText.text = CardsDatabase.getAttribute(cardID, "Text").Replace("[n]", "\n").Replace("[c]", value.ToString());
			}
			
			_mpCost = value;
		}
	}
	
	public override void Start() {
		base.Start();
		
		_mpCost = int.Parse(CardsDatabase.getAttribute(cardID, "SpecialValue"));
		cardText.text = cardText.text.Replace("[c]", _mpCost.ToString());
	}
	
	public override string description {
		get {
			// A card that reports it is not a spell card and sits in a slot gets a colored "Click
			// to USE (N MP)" line put before its description.
			if(!isSpellCard && _ourSlot != null) {
				string desc = _description;
				string neutralColor = GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor);
				string endNeutralColor = GlobalFuncs.ColorToStr(DungeonManager.instance.neutralColor);
				desc = string.Format("{0}Click to USE ({1} MP){2}\n", neutralColor, _mpCost, endNeutralColor) + desc;
				return desc;
			}
			return base.description;
		}
	}
	
	public override void performBurnEffect()
	{
		performEffect();
	}
}

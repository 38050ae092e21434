/*
 * Makes a chest that grants newSpellToGrant through the spell gain window, or shows a chat naming
 * the spell when the player already has it. Update keeps the sprite matched to _opened on every
 * frame.
 */
using UnityEngine;

public class DungeonFinaleChest : DungeonChest {

    protected Sprite _unopenedSprite;
    public string spellAlreadyOwnedText = "GeneralChat/spell_already_owned";
    public bool forceSpell = true;


    public override void init () {
        base.init();
        // The prefab's starting sprite is saved so Update can restore it while the chest is
        // closed.
        _unopenedSprite = _spriteRender.sprite;
    }

    public override void onChat() {
        if (_opened) {
            return;
        }
        if (DungeonManager.instance.hasSpellCurrently(newSpellToGrant)) {
            string spellName = CardsDatabase.getAttribute(newSpellToGrant, "Text");
            // The spell name is the card Text up to its first colon; e.g. "Fireball: burns" gives
            // "Fireball", which reaches the chat through ChatWindow.val0.
            spellName = spellName.Substring(0, spellName.IndexOf(':'));
            ChatWindow.val0 = spellName;
            DungeonManager.instance.activateChatWindow(spellAlreadyOwnedText);
        } else {
            GlobalManager.instance.justEarnedSpell(newSpellToGrant);
            DungeonManager.instance.currentState = DungeonManager.GameState.Text;
            DungeonManager.instance.spellGainWindow.activateWindow(newSpellToGrant,true,forceSpell);
        }
    }
    
    public override void Update() {
        base.Update();
        if (_opened) {
            _spriteRender.sprite = openedSprite;
        }
        else {
            _spriteRender.sprite = _unopenedSprite;
        }
    }
}

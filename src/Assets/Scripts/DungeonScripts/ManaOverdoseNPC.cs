/*
 * An NPC that, once its chat window closes, asks the player to pick a card and accepts only a card
 * whose ID starts with desiredCardStart. The selectCardWindow methods answer each step of the
 * select window. A match shows "That's it!", then delays, burns and closes the card. A mismatch
 * shakes the card and returns it for another try. On close, a granted card sets manaOverdose,
 * gives the player a persistent effect, plays the outro chat and then zaps the NPC away; otherwise
 * play simply resumes.
 */
using UnityEngine;

public class ManaOverdoseNPC : DungeonNPC
{
    public string outroTextFile;
    public GameObject zapPrefab;
    public string desiredCardStart = "mana";
    protected bool _grantedCard = false;

    public override void onChat()
    {
        // Makes requestCard run when this chat window closes.
        DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(requestCard);
        base.onChat();
    }

    public void requestCard()
    {
        // The game stays in the Trap state while the window is open; selectCardWindowClosed or
        // zapOut set it back to Running.
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        string infoString = string.Format("{0}Your mana source?", GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor));
        DungeonManager.instance.selectCardWindow.activateSelectCardWindow(this.gameObject, infoString);
    }

    public void selectCardWindowCardSelected()
    {
        // This is a case-sensitive prefix test, so with the default "mana" an ID such as "manaA"
        // matches and "Mana" does not.
        if (DungeonManager.instance.selectCardWindow.selectedCard.cardID.StartsWith(desiredCardStart))
        {
            _grantedCard = true;
            DungeonManager.instance.selectCardWindow.setExtraDescriptionText(string.Format("{0}That's it!", GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
            DungeonManager.instance.selectCardWindow.delayCard();
        }
        else
        {
            DungeonManager.instance.selectCardWindow.setExtraDescriptionText(string.Format("{0}That's not it!", GlobalFuncs.ColorToStr(DungeonManager.instance.enemyColor)));
            DungeonManager.instance.selectCardWindow.shakeCard();
        }
    }

    public void selectCardWindowCardBurned()
    {
        DungeonManager.instance.selectCardWindow.closeSelectWindow();
    }

    public void selectCardWindowCardShaked()
    {
        DungeonManager.instance.selectCardWindow.returnCard();
    }

    public void selectCardWindowCardDelayed()
    {
        DungeonManager.instance.selectCardWindow.burnCard();
    }

    public void selectCardWindowClosed()
    {
        if (_grantedCard)
        {
            DungeonManager.instance.manaOverdose = true;
            GameObject magicEffect = DungeonManager.instance.spawnPersistentMagicEffect(DungeonManager.instance.player.spriteRender, DungeonManager.instance.playerColor);
            // The effect is parented to the current generator, not to the player.
            magicEffect.transform.parent = DungeonManager.instance.currentGenerator.transform;
            // zapOut runs when the outro chat closes, which removes the NPC only after its last
            // lines.
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(zapOut);
            DungeonManager.instance.activateChatWindow(outroTextFile);
        }
        else
        {
            DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        }
    }

    public void zapOut()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        Instantiate(zapPrefab, this.transform.position - Vector3.forward, Quaternion.identity);
        DungeonManager.instance.playZapSound();
        // Frees this NPC's grid cell before its object is destroyed.
        DungeonManager.instance.removeCreatureFromGrid(_gridPos);
        Destroy(this.gameObject);
    }
}

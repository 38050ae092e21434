/*
 * Runs a scripted chat chain for an NPC. Before each chat opens, the next handler is subscribed to
 * DungeonManager.chatWindowCloseEvent, so closing the window moves the scene on. The first chat
 * leads to a forced add-card window for cardToInsert and the next to the Fade animation. An
 * optional last chat leads to removal from the creature grid.
 */
using UnityEngine;

public class DungeonEnemyOracleNPC : DungeonNPC {

    public string afterCardFilename = "Levels/Tower2/Chat/enemy_oracle_insert_1";
    public string afterFadeFilename = "Levels/Tower2/Chat/enemy_oracle_insert_2";
    public string cardToInsert = "the_tower";
    public bool cardOnTop = true;

    public override void onChat() {
        DungeonManager.instance.chatWindowCloseEvent += insertTowerCard;
        base.onChat();
    }

    public void insertTowerCard() {
        // Trap state is held while the forced card window is open; actuallyFinishFade sets Running
        // again.
        DungeonManager.instance.currentState = DungeonManager.GameState.Trap;
        DungeonManager.instance.addCardWindow.activateForceCardWindow(this.gameObject, cardToInsert, cardOnTop);
    }

    public void addCardWindowClosed() {
        chatFilename = afterCardFilename;
        DungeonManager.instance.chatWindowCloseEvent += fadeOut;
        base.onChat();
    }

    public void fadeOut() {
        _anim.Play("Fade");
    }

    public void exitAfterFade() {
        // A null or empty afterFadeFilename skips the final chat and finishes at once.
        if (afterFadeFilename != null && afterFadeFilename != string.Empty) {
            chatFilename = afterFadeFilename;
            DungeonManager.instance.chatWindowCloseEvent += actuallyFinishFade;
            base.onChat();
        } else {
            actuallyFinishFade();
        }
    }

    public void actuallyFinishFade() {
        DungeonManager.instance.removeCreatureFromGrid(_gridPos);
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
        Destroy(gameObject);
    }
}

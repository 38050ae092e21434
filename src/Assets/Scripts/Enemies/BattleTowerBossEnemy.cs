/*
 * A boss drawn beside a separate oracle sprite that strips the player's power. When its info
 * window is first closed, all three player powers are set to zero, with red fly text and a magic
 * effect. A post-duel move does the same if the player already holds the card named by
 * card_to_spawn in the deck or discard pile. Otherwise it plays an oracle chat. When the chat
 * closes, finishOracleChat spawns that card above the screen and tweens it down. The tween's
 * callback, finishAddingCard, puts the card in the discard pile and returns the turn to the
 * player.
 */
using UnityEngine;

public class BattleTowerBossEnemy : Enemy
{
    public string card_to_spawn = "the_tower";
    public Vector3 cardSpawnPos = new Vector3(4f, 15f, -1f);
    public string cardSpawnChatFilename = "Levels/Tower2/Chat/oracle_boss_chat";

    public GameObject oracleSpritePrefab;

    protected SpriteRenderer _oracleSprite;
    protected Card _newCard;
    protected GameObject _magicTrailObj;

    public override void init()
    {
        // The boss shifts left 1.2, and the oracle is placed 1.4 right of that shifted spot, so it
        // sits 0.2 right of the boss's starting position.
        _spriteRender.transform.position -= 1.2f * Vector3.right;

        GameObject oracleObj = (GameObject)Instantiate(oracleSpritePrefab);
        oracleObj.transform.position = _spriteRender.transform.position;
        oracleObj.transform.position += 1.4f * Vector3.right;

        _oracleSprite = oracleObj.GetComponent<SpriteRenderer>();
    }

    public override void onInfoWindowClosedFirstTime()
    {
        GameManager.instance.playerRockPower = 0;
        GameManager.instance.playerPaperPower = 0;
        GameManager.instance.playerScissorsPower = 0;

        // In Action mode a fly text goes to each power label; otherwise a single text goes to the
        // spell card pile.
        if (GameManager.instance.currentActionMode == GameManager.ActionMode.Action)
        {
            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0}", GameManager.instance.playerRockPowerText.gameObject);
            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0}", GameManager.instance.playerPaperPowerText.gameObject);
            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0}", GameManager.instance.playerScissorsPowerText.gameObject);
        }
        else
        {
            GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0}", GameManager.instance.spellCardPile.gameObject);
        }

        GameManager.instance.spawnMagicEffect(_spriteRender);
    }

    public override void performPostDuelMove(GameManager.DuelResult lastDuelResult)
    {
        bool towerCardInDeck = GameManager.instance.deck.cardIDList.Contains(card_to_spawn);
        bool towerCardInDiscard = GameManager.instance.discardPile.cardIDList.Contains(card_to_spawn);

        // Only spawn a new card if the player doesn't have a tower card already
        if (!towerCardInDeck && !towerCardInDiscard)
        {
            _magicTrailObj = GameManager.instance.spawnPersistentMagicEffect(_oracleSprite);
            // finishOracleChat runs when the chat window closes, and the persistent trail stays
            // until finishAddingCard destroys it.
            GameManager.instance.chatWindowCloseEvent += finishOracleChat;
            GameManager.instance.activateChatWindow(cardSpawnChatFilename);
        }
        else
        {
            GameManager.instance.playerRockPower = 0;
            GameManager.instance.playerPaperPower = 0;
            GameManager.instance.playerScissorsPower = 0;

            if (GameManager.instance.currentActionMode == GameManager.ActionMode.Action)
            {
                GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0}", GameManager.instance.playerRockPowerText.gameObject);
                GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0}", GameManager.instance.playerPaperPowerText.gameObject);
                GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0}", GameManager.instance.playerScissorsPowerText.gameObject);
            }
            else
            {
                GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "x0}", GameManager.instance.spellCardPile.gameObject);
            }

            GameManager.instance.spawnMagicEffect(_spriteRender);
        }
    }

    public void finishOracleChat()
    {
        // The state stays Text while the card falls, and finishAddingCard then sets PlayerTurn.
        GameManager.instance.currentState = GameManager.GameState.Text;

        GameObject cardObj = GameManager.instance.spawnCard(card_to_spawn);
        cardObj.transform.position = cardSpawnPos;
        _newCard = cardObj.GetComponent<Card>();
        _newCard.showFront();
        iTween.MoveTo(cardObj, iTween.Hash("y", 0, "time", 0.5f, "oncompletetarget", gameObject, "oncomplete", "finishAddingCard"));
    }

    public void finishAddingCard()
    {
        // The card is inserted at index 0 of the discard pile, then the pile's z values are
        // updated.
        GameManager.instance.discardPile.addCard(_newCard, 0);
        GameManager.instance.discardPile.updateZs();
        GameManager.instance.currentState = GameManager.GameState.PlayerTurn;

        Destroy(_magicTrailObj);
    }
}

/*
 * Sets up and runs an enemy whose health grows with the player's rock, paper and scissors cards
 * and powers, and which makes played cards burn instead of going to the discard pile. init counts
 * the card IDs in the run's deck and discard lists and turns those counts into health. It sets all
 * three enemy powers to just over half the player's max health and raises GameManager's burn flag.
 * chooseAttack steps in only once the player is running out of cards: it answers the player's
 * current choice, plays the attack animation itself and hands control to
 * GameManager.beginResolveAttacks when the tween ends; otherwise it defers to the base choice.
 */
using UnityEngine;

public class BattleBurnoutEnemy : Enemy {

	public override void init(){

		// Each card is counted under the first prefix that matches, so it adds to at most one
		// total; IDs that start with none of the three prefixes count toward nothing.
		int rockInDeck = 0;
		int paperInDeck = 0;
		int scissorsInDeck = 0;
     foreach (string cardID in DungeonManager.instance.currentDeck){
        if (cardID.StartsWith("rock")){
           rockInDeck++;
        }else if (cardID.StartsWith("paper")){
           paperInDeck++;
        }else if (cardID.StartsWith("scissors")){
           scissorsInDeck++;
        }
     }
     // Discarded cards count the same as cards still in the deck, so each total covers both lists.
     foreach (string cardID in DungeonManager.instance.currentDiscard){
        if (cardID.StartsWith("rock")){
           rockInDeck++;
        }else if (cardID.StartsWith("paper")){
           paperInDeck++;
        }else if (cardID.StartsWith("scissors")){
           scissorsInDeck++;
        }
     }

     // Health starts at one rock power and then adds each type's power times its card count.
     // Example: rock 2, paper 3 and scissors 1 with 3 rock, 2 paper and 1 scissors card gives 2 +
     // 6 + 6 + 1 = 15.
     int enemyHealth = GameManager.instance.playerRockPower;
     enemyHealth += GameManager.instance.playerRockPower * rockInDeck;
     enemyHealth += GameManager.instance.playerPaperPower * paperInDeck;
     enemyHealth += GameManager.instance.playerScissorsPower * scissorsInDeck;

     // Integer division: a max player health of 10 gives 6 in each power, and 9 gives 5.
     startRockPower = GameManager.instance.maxPlayerHp / 2 + 1;
			_rockPower = startRockPower;
			startPaperPower = GameManager.instance.maxPlayerHp / 2 + 1;
			_paperPower = startPaperPower;
			startScissorsPower = GameManager.instance.maxPlayerHp / 2 + 1;
			_scissorsPower = startScissorsPower;
     maxHp = enemyHealth;
     _hp = maxHp;

     // The flag lives on GameManager, and nothing in this class clears it.
     GameManager.instance.burnCardsInsteadOfDiscard = true;
	}

     public override void chooseAttack(){
          // Counts the cards still owned outside the hand: draw deck, discard pile and auxiliary
          // deck.
          int deckAmt = 0;

          deckAmt += GameManager.instance.deck.cardList.Count;
          deckAmt += GameManager.instance.discardPile.cardList.Count;
          deckAmt += GameManager.instance.auxDeck.cardList.Count;

          int cardsInHand = 0;
          foreach (CardSlot slot in GameManager.instance.cardSlots)
          {
               if (slot.hasCard)
               {
                    cardsInHand++;
               }
          }
          GameManager.AttackType playerAttack = GameManager.instance.playerAttackChoice;

          // True when the hand, discard pile or auxiliary deck holds a card. The draw deck is left
          // out, so the checks below can tell a fully empty run apart from one where only the draw
          // deck still has cards.
          bool playerHasCards = cardsInHand > 0 || GameManager.instance.discardPile.cardList.Count > 0 || GameManager.instance.auxDeck.cardList.Count > 0;
          if (deckAmt == 0 && !playerHasCards){
               int playerHealth = GameManager.instance.playerHp;
               // When any enemy power matches or exceeds the player's remaining health, the
               // mapping below (Rock to Scissors, Paper to Rock, anything else to Paper) picks,
               // under the usual rules, the choice that the player's attack beats.
               if (_rockPower >= playerHealth || _paperPower >= playerHealth || _scissorsPower >= playerHealth){
                    if (playerAttack == GameManager.AttackType.Rock){
                         _attackChoice = GameManager.AttackType.Scissors;
                         _attackIcon = scissorsIcon.transform;
                         _attackHomeObj = scissorsIcon.transform.parent;
                    }else if (playerAttack == GameManager.AttackType.Paper){
                         _attackChoice = GameManager.AttackType.Rock;
                         _attackIcon = rockIcon.transform;
                         _attackHomeObj = rockIcon.transform.parent;
                    }else{
                         _attackChoice = GameManager.AttackType.Paper;
                         _attackIcon = paperIcon.transform;
                         _attackHomeObj = paperIcon.transform.parent;
                    }
               }else{
                    // Otherwise it picks the choice that beats the player's attack: Rock to Paper,
                    // Paper to Scissors, anything else to Rock.
                    if (playerAttack == GameManager.AttackType.Rock){
                         _attackChoice = GameManager.AttackType.Paper;
                         _attackIcon = paperIcon.transform;
                         _attackHomeObj = paperIcon.transform.parent;
                    }else if (playerAttack == GameManager.AttackType.Paper){
                         _attackChoice = GameManager.AttackType.Scissors;
                         _attackIcon = scissorsIcon.transform;
                         _attackHomeObj = scissorsIcon.transform.parent;
                    }else{
                         _attackChoice = GameManager.AttackType.Rock;
                         _attackIcon = rockIcon.transform;
                         _attackHomeObj = rockIcon.transform.parent;
                    }
               }
          }else if (!playerHasCards){
               // Only the draw deck still has cards, so the enemy always answers with the counter
               // to the player's attack.
               if (playerAttack == GameManager.AttackType.Rock){
                    _attackChoice = GameManager.AttackType.Paper;
                    _attackIcon = paperIcon.transform;
                    _attackHomeObj = paperIcon.transform.parent;
               }else if (playerAttack == GameManager.AttackType.Paper){
                    _attackChoice = GameManager.AttackType.Scissors;
                    _attackIcon = scissorsIcon.transform;
                    _attackHomeObj = scissorsIcon.transform.parent;
               }else{
                    _attackChoice = GameManager.AttackType.Rock;
                    _attackIcon = rockIcon.transform;
                    _attackHomeObj = rockIcon.transform.parent;
               }
          }else{
               // The early return keeps the forced-choice animation below from running after the
               // base choice.
               base.chooseAttack();
               return;
          }

          // Both positions are stored before the sprite is reparented and moved.
          _spriteLocalPos = _spriteRender.transform.localPosition;
          _spriteGlobalPos = _spriteRender.transform.position;

          GameManager.instance.playAttackChosenSound();

          _attackIcon.transform.parent = _spriteRender.transform;

                iTween.MoveTo(_attackIcon.gameObject,iTween.Hash(	"islocal",true,
                                                                "x",0,
                                                                "y",2,
                                                                "time",0.25f));
                // The sprite's tween starts 0.1 s after the icon's. Its completion calls
                // beginResolveAttacks on GameManager, so attack resolution waits for this move to
                // finish.
                _spriteRender.transform.parent = GameManager.instance.enemyDuelSlot;
                iTween.MoveTo(_spriteRender.gameObject,iTween.Hash(	"islocal",true,
                                                                "x",0,
                                                                "y",0,
                                                                "time",0.25f,
                                                                "delay",0.1f,
                                                                "easetype",iTween.EaseType.easeInOutCubic,
                                                                "oncompletetarget",GameManager.instance.gameObject,
                                                                "oncomplete","beginResolveAttacks"));
     }

}

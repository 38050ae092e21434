/*
 * Runs a final battle decided by a race to ten duel wins instead of by health. When the intro info
 * window closes, it starts GameManager's final battle and plays a chat. When the chat closes, a
 * coroutine zeroes the player's magic and powers, slides the piles away and shifts the board, then
 * shows both win counters. Each round, after the first, chooseAttack predicts the player's move
 * from how they moved after earlier duels with the same result. performPostDuelMove records
 * results, updates the counters and leaves through retreat when a side reaches its goal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleFinalEnemy : Enemy
{

    /// <summary>
    /// These win tallies are shown in the damage texts; the first side to reach its needed count
    /// ends the battle.
    /// </summary>
    protected int _enemyWins;
    protected int _playerWins;
    protected int _enemyWinsNeeded = 10;
    protected int _playerWinsNeeded = 10;

    /// <summary>
    /// The two histories run in parallel: chooseAttack appends an attack and performPostDuelMove
    /// appends a result, so entry i of each belongs to the same round.
    /// </summary>
    protected List<GameManager.AttackType> _previousPlayerAttacks = new List<GameManager.AttackType>();
    protected List<GameManager.DuelResult> _previousDuelResults = new List<GameManager.DuelResult>();

    public string introFilename = "Levels/[lvl]/Chat/final_boss_battle_0";

    public override void init()
    {
        // Health is set to the player's max health, and base.init is not called.
        maxHp = GameManager.instance.maxPlayerHp;
        _hp = GameManager.instance.maxPlayerHp;
    }

    /// <summary>
    /// Static, so the outcome stays readable after this enemy object is gone. It is set only when a
    /// side reaches its win goal.
    /// </summary>
    public static bool playerWon = false;

    // Override funcion because won't roll damage numbers in this battle
    public override void receiveDamage(int damageAmount, GameManager.AttackType damageType)
    {

    }

    public override void onInfoWindowClosedFirstTime()
    {
		
        GameManager.instance.startFinalBattle();
        // The handler is added before the chat opens, so closing that chat starts the destroy
        // sequence.
        GameManager.instance.chatWindowCloseEvent += startDestroySequence;
        GameManager.instance.activateChatWindow(introFilename);
    }

    public void startDestroySequence()
    {
        StartCoroutine(destroyUISequence());
    }

    protected IEnumerator destroyUISequence()
    {
        // The state stays Transition until the last step sets PlayerTurn.
        GameManager.instance.currentState = GameManager.GameState.Transition;
        GameManager.instance.maxPlayerMp = 0;
        GameManager.instance.playerMp = 0;
        GameManager.instance.startPlayerRockPower = 0;
        GameManager.instance.startPlayerPaperPower = 0;
        GameManager.instance.startPlayerScissorsPower = 0;
        GameManager.instance.playerRockPower = 0;
        GameManager.instance.playerPaperPower = 0;
        GameManager.instance.playerScissorsPower = 0;
        yield return new WaitForSeconds(0.5f);
        // The three piles tween to world y -20, 0.1 s apart.
        iTween.MoveTo(GameManager.instance.deck.gameObject,iTween.Hash(	"y",-20,
                                                                        "time",0.25f));
        yield return new WaitForSeconds(0.1f);
        iTween.MoveTo(GameManager.instance.discardPile.gameObject,iTween.Hash(	"y",-20,
                                                                        "time",0.25f));
        yield return new WaitForSeconds(0.1f);
        iTween.MoveTo(GameManager.instance.auxDeck.gameObject,iTween.Hash(	"y",-20,
                                                                        "time",0.25f));
        // Everything below moves by this same offset, so the board shifts as one.
        float xDelta = -2.5f;
        float yDelta = -2f;
        // The health text is detached first so it stays put while this enemy's GameObject moves.
        healthText.transform.parent = null;
        iTween.MoveBy(GameManager.instance.enemyDamageText.gameObject,iTween.Hash(	"x",xDelta,
                                                                                    "y",yDelta,
                                                                                    "time",0.5f));
        iTween.MoveBy(gameObject,iTween.Hash(	"x",xDelta,
                                                "y",yDelta,
                                                "time",0.5f));
        iTween.MoveBy(GameManager.instance.idleSlot1.gameObject,iTween.Hash(	"x",xDelta,
                                                                                    "y",yDelta,
                                                                                    "time",0.5f));
        iTween.MoveBy(GameManager.instance.idleSlot2.gameObject,iTween.Hash(	"x",xDelta,
                                                                                    "y",yDelta,
                                                                                    "time",0.5f));
        iTween.MoveBy(GameManager.instance.idleSlot3.gameObject,iTween.Hash(	"x",xDelta,
                                                                                    "y",yDelta,
                                                                                    "time",0.5f));
        iTween.MoveBy(GameManager.instance.idleSlot4.gameObject,iTween.Hash(	"x",xDelta,
                                                                                    "y",yDelta,
                                                                                    "time",0.5f));
        iTween.MoveBy(GameManager.instance.spellCardPile.gameObject,iTween.Hash(	"x",xDelta,
                                                                                    "y",yDelta,
                                                                                    "time",0.5f));
        iTween.MoveBy(GameManager.instance.playerTile.gameObject,iTween.Hash(	"x",xDelta,
                                                                                    "y",yDelta,
                                                                                    "time",0.5f));
        iTween.MoveBy(GameManager.instance.playerDamageText.gameObject,iTween.Hash(	"x",xDelta,
                                                                                    "y",yDelta,
                                                                                    "time",0.5f));
        // The duel slots jump at once instead of tweening.
        GameManager.instance.playerDuelSlot.transform.position += new Vector3(xDelta,yDelta,0);
        GameManager.instance.enemyDuelSlot.transform.position += new Vector3(xDelta,yDelta,0);
        // The 0.6 s wait outlasts the 0.5 s tweens, so the counters appear after the board has
        // settled.
        yield return new WaitForSeconds(0.6f);
        GameManager.instance.playerDamageText.setText("0 Wins");
        GameManager.instance.playerDamageText.doFlipIn();
        GameManager.instance.enemyDamageText.setText("0 Wins");
        GameManager.instance.enemyDamageText.doFlipIn();
        GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
    }

    public override void chooseAttack()
    {
        GameManager.AttackType playerAttack = GameManager.instance.playerAttackChoice;
        if (_previousPlayerAttacks.Count == 0){
            base.chooseAttack();
        }else{
            chooseAttackBasedOnPreviousDuelResults();
        }
        // The player's choice is appended only after the enemy has chosen, so the prediction never
        // uses the move being played this round.
        _previousPlayerAttacks.Add(playerAttack);
    }

    protected void chooseAttackBasedOnPreviousDuelResults(){
        // Expects at least one recorded result, which means performPostDuelMove ran for each
        // earlier round. The last result and the player's last attack form the context to match.
        GameManager.DuelResult previousResult = _previousDuelResults[_previousDuelResults.Count-1];
        GameManager.AttackType lastAttack = _previousPlayerAttacks[_previousPlayerAttacks.Count - 1];
        int sameCounter = 0;
        int counterCounter = 0;
        int shiftCounter = 0;

        // For each earlier round with the same result, compares the player's attack with their
        // attack in the next round. An unchanged attack counts as same. Rock to Scissors, Paper to
        // Rock or Scissors to Paper counts as counter. Rock to Paper, Paper to Scissors or
        // Scissors to Rock counts as shift. A pair that fits none of these adds nothing.
        for (int i=0;i<_previousDuelResults.Count-1;i++){
            if (_previousDuelResults[i] == previousResult){
                GameManager.AttackType playerAttack = _previousPlayerAttacks[i];
                GameManager.AttackType upcomingAttack = _previousPlayerAttacks[i+1];
                if (playerAttack == upcomingAttack){
                    sameCounter++;
                    continue;
                }
                if (playerAttack == GameManager.AttackType.Rock){
                    if (upcomingAttack == GameManager.AttackType.Scissors){
                        counterCounter++;
                        continue;
                    }
                    if (upcomingAttack == GameManager.AttackType.Paper){
                        shiftCounter++;
                        continue;
                    }
                }
                if (playerAttack == GameManager.AttackType.Paper){
                    if (upcomingAttack == GameManager.AttackType.Rock){
                        counterCounter++;
                        continue;
                    }
                    if (upcomingAttack == GameManager.AttackType.Scissors){
                        shiftCounter++;
                        continue;
                    }
                }
                if (playerAttack == GameManager.AttackType.Scissors){
                    if (upcomingAttack == GameManager.AttackType.Paper){
                        counterCounter++;
                        continue;
                    }
                    if (upcomingAttack == GameManager.AttackType.Rock){
                        shiftCounter++;
                        continue;
                    }
                }
            }
        }

        // No matching earlier rounds means no pattern, so the base choice is used.
        if (sameCounter+counterCounter+shiftCounter == 0){
            base.chooseAttack();
            return;
        }
        // Picks a branch weighted by the three counts. Example: same 2, counter 1 and shift 1 draw
        // from 0 to 3, where 0 or 1 predicts a repeat, 2 a counter move and 3 a shift move. Each
        // prediction is answered with counterAttack, so after a last attack of Rock these give
        // Paper, Rock and Scissors.
        int rand = UnityEngine.Random.Range(0,(sameCounter+counterCounter+shiftCounter));
        if (rand < sameCounter){
            chooseSpecificAttack(counterAttack(lastAttack));
        }else if (rand < (sameCounter+counterCounter)){
            chooseSpecificAttack(counterAttack(shiftLeftAttack(lastAttack)));
        }else{
            chooseSpecificAttack(counterAttack(shiftRightAttack(lastAttack)));
        }
    }

    /// <summary>
    /// Maps Rock to Paper, Paper to Scissors and Scissors to Rock; any other value gives Rock.
    /// </summary>
    protected GameManager.AttackType counterAttack(GameManager.AttackType attack){
        if (attack == GameManager.AttackType.Rock){
            return GameManager.AttackType.Paper;
        }
        if (attack == GameManager.AttackType.Paper){
            return GameManager.AttackType.Scissors;
        }
        if (attack == GameManager.AttackType.Scissors){
            return GameManager.AttackType.Rock;
        }
        return GameManager.AttackType.Rock;
    }

    /// <summary>
    /// The inverse of counterAttack: Rock to Scissors, Paper to Rock and Scissors to Paper; any
    /// other value gives Rock.
    /// </summary>
    protected GameManager.AttackType shiftLeftAttack(GameManager.AttackType attack){
        if (attack == GameManager.AttackType.Rock){
            return GameManager.AttackType.Scissors;
        }
        if (attack == GameManager.AttackType.Paper){
            return GameManager.AttackType.Rock;
        }
        if (attack == GameManager.AttackType.Scissors){
            return GameManager.AttackType.Paper;
        }
        return GameManager.AttackType.Rock;
    }

    /// <summary>
    /// Uses the same mapping as counterAttack; it names the shift move in the weighting above.
    /// </summary>
    protected GameManager.AttackType shiftRightAttack(GameManager.AttackType attack){
        return counterAttack(attack);
    }

    public override void resetDistribution()
	{
        // Game time is set back to normal speed before the base reset runs.
        Time.timeScale = 1;
        base.resetDistribution();
    }

    /// <summary>
    /// Invoke calls this by name, so renaming it breaks the delayed exit.
    /// </summary>
    public void retreat()
    {
        GameManager.instance.retreatFromBattle();
    }

    public override void performPostDuelMove(GameManager.DuelResult lastDuelResult){
        _previousDuelResults.Add(lastDuelResult);
        // Results other than PlayerWon and EnemyWon are recorded but add to neither tally.
        if (lastDuelResult == GameManager.DuelResult.PlayerWon)
        {
            _playerWins++;
            GameManager.instance.playerDamageText.doFlipOutAndIn(string.Format("{0} Wins",_playerWins));
           
        }
        else if (lastDuelResult == GameManager.DuelResult.EnemyWon)
        {
            _enemyWins++;
            GameManager.instance.enemyDamageText.doFlipOutAndIn(string.Format("{0} Wins",_enemyWins));
        }
        // When a goal is reached, the state switches to Transition at once and retreat runs one
        // second later.
        if (_playerWins >= _playerWinsNeeded)
        {
            Debug.Log("DONE");
            playerWon = true;
            GameManager.instance.currentState = GameManager.GameState.Transition;
            Invoke("retreat",1);
        }
        else if (_enemyWins >= _enemyWinsNeeded)
        {
            Debug.Log("DONE!");
            playerWon = false;
            GameManager.instance.currentState = GameManager.GameState.Transition;
            Invoke("retreat",1);
        }

    }
}

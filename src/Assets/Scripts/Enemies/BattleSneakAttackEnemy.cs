/*
 * An enemy that strikes once, outside any duel, when its info window is first closed. The game is
 * put in a transition state while a coroutine lunges the enemy sprite to the player's x and deals
 * damage equal to the highest of its three powers. It then knocks the player back, returns both
 * sprites, hands the turn back to the player and opens a chat file. iTween completion callbacks
 * call tweenDone to clear _waitingForTween, which the coroutine polls once per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleSneakAttackEnemy : Enemy
{
    protected bool _waitingForTween;

    public string sneakAttackChatFile = "Levels/[lvl]/Chat/sneak_attack_intro";

    public override void onInfoWindowClosedFirstTime()
    {
        GameManager.instance.currentState = GameManager.GameState.Transition;
        StartCoroutine(doSneakAttack());
    }

    protected IEnumerator doSneakAttack()
    {
        GameManager.instance.flavorText.setText("A sneak attack!");

        GameManager.instance.spawnMagicEffect(_spriteRender);
        yield return new WaitForSeconds(0.1f);

        float enemyX = _spriteRender.transform.position.x;
        float playerX = GameManager.instance.playerTile.transform.position.x;

        _waitingForTween = true;
        iTween.MoveTo(_spriteRender.gameObject,
            iTween.Hash("x", playerX, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo, "oncompletetarget", gameObject, "oncomplete", "tweenDone"));

        while (_waitingForTween)
            yield return 0;

        // Damage is the largest of the three powers; for example, rock 3, paper 5 and scissors 2
        // deal 5.
        int damage = _rockPower;
        if (_paperPower > damage)
            damage = _paperPower;

        if (_scissorsPower > damage)
            damage = _scissorsPower;

        GameManager.instance.receiveDamageOutsideDuel(damage);

        _waitingForTween = true;
        iTween.MoveTo(GameManager.instance.playerTile.gameObject,
            iTween.Hash("x", playerX - 1f, "time", 0.15f, "oncompletetarget", gameObject, "oncomplete", "tweenDone"));
        iTween.MoveTo(_spriteRender.gameObject,
            iTween.Hash("x", enemyX, "time", 0.25f));

        // If the damage left the game in JustLost, the coroutine stops here and never restores
        // PlayerTurn or opens the chat.
        if (GameManager.instance.currentState == GameManager.GameState.JustLost)
            yield break;

        while (_waitingForTween)
            yield return 0;

        iTween.MoveTo(GameManager.instance.playerTile.gameObject,
            iTween.Hash("x", playerX, "time", 0.25f, "easetype", iTween.EaseType.easeInExpo));

        yield return new WaitForSeconds(0.5f);

        GameManager.instance.currentState = GameManager.GameState.PlayerTurn;
        GameManager.instance.activateChatWindow(sneakAttackChatFile);
    }

    protected void tweenDone()
    {
        _waitingForTween = false;
    }
}

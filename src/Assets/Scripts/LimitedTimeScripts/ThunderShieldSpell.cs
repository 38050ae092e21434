/*
 * Casts Scott's shield spell in the escort battle. A button press is checked for the player's
 * turn, a director override and enough MP, while castShield skips those checks. The coroutine
 * spends 10 MP, shows flying text, a magic effect and a flash, then creates a shield or adds 5
 * charge to the existing one. Finally it clears the attack choice and has the enemy choose its
 * attack.
 */
using UnityEngine;
using System.Collections;

public class ThunderShieldSpell : MonoBehaviour
{
    public EscortStageDirector myDirector;
    public GameObject thunderShieldPrefab;
    protected int _mpCost = 10;
    public Vector3 shieldSpawnPos = new Vector3(0.45f, -0.25f, 0);

    public void buttonPressed()
    {
        // Ignores presses when no GameManager exists or when it is not the player's turn.
        if (GameManager.instance == null || GameManager.instance.isPlayerTurn == false)
        {
            return;
        }
        // When shieldSpellOverride returns true, the press does nothing here.
        if (myDirector.shieldSpellOverride())
        {
            return;
        }
        // For example, 9 MP is refused, while exactly 10 MP is allowed and leaves 0.
        if (EscortStageDirector.scottMp < _mpCost)
        {
            return;
        }
        StartCoroutine(doShieldSequence());
    }

    public void castShield()
    {
        StartCoroutine(doShieldSequence());
    }

    protected IEnumerator doShieldSequence()
    {
        GameManager.instance.currentState = GameManager.GameState.PerformingAttack;
        EscortStageDirector.scottMp -= _mpCost;

        GameManager.instance.spawnBlueFlyText(this.transform.position, string.Format("-{0}", _mpCost), myDirector.scottStats.manaText.gameObject, new Vector2(2f, -.4f));
        GameManager.instance.spawnMagicEffect(GameManager.instance.playerTile, 0.5f, GameManager.instance.playerColor, true);
        if (myDirector.thunderShield == null)
        {
            GameManager.instance.flavorText.setText("Scott E creates a shield!");
        }
        else
        {
            GameManager.instance.flavorText.setText("Scott E strengthens the shield!");
        }

        yield return new WaitForSeconds(0.5f);

        GameManager.instance.flash(0.2f, GameManager.instance.neutralColor);

        yield return new WaitForSeconds(0.1f);

        // Checked again after the waits. A destroyed shield compares equal to null under Unity's
        // overloaded ==, so a spent shield is replaced with a new one.
        if (myDirector.thunderShield == null)
        {
            GameObject tempShield = Instantiate(thunderShieldPrefab, shieldSpawnPos, Quaternion.identity) as GameObject;
            myDirector.thunderShield = tempShield.GetComponent<ThunderShield>();            
        }
        else
        {
            // Going through the property keeps its zero-or-below destruction check.
            myDirector.thunderShield.currentCharge += 5;
        }

        yield return new WaitForSeconds(0.6f);

        GameManager.instance.playerAttackChoice = GameManager.AttackType.None;
        // The enemy's chooseAttack runs by name 0.4 s later, about 1.6 s after the cast began.
        GameManager.instance.currentEnemy.Invoke("chooseAttack", 0.4f);
    }
}

/*
 * An enemy with one strong attack type and two normal ones, each shown by a matching sprite. init
 * picks the strong type at random and sets the start powers from strongWeaponPower and
 * normalWeaponPower. After each duel, those start values and the sprite are reapplied for the
 * current strong type. Each sub-move rotates the strong type from rock to paper to scissors and
 * back to rock, swapping the live powers of the old and new strong types.
 */
using UnityEngine;

public class BattleSwitchWeaponsEnemy: Enemy
{
    public int strongWeaponPower = 2;
    public int normalWeaponPower;

    public Sprite rockEnemySprite;
    public Sprite paperEnemySprite;
    public Sprite scissorsEnemySprite;

    protected GameManager.AttackType _strongWeapon;

    public override void changeStatsBasedOnLevel(int level)
    {
        // At level 1 or below, the inspector values stay unchanged.
        if (level <= 1)
            return;

        // Scaling is relative to level 1. For example, level 3 gives diff 2: maxHp +4 with hp
        // refilled, strong power +2, normal power +1 (by integer division) and reward money +20.
        int diff = level - 1;

        maxHp += diff * 2;
        _hp = maxHp;

        strongWeaponPower += diff;
        normalWeaponPower += diff / 2;
        _baseRewardMoney += 10 * diff;
    }

    public override void init()
    {
        // The type drawn here is kept in _strongWeapon, and both performPostDuelMove and
        // performSubMove branch on it.
        _strongWeapon = GlobalFuncs.getRandom(GameManager.AttackType.Rock, GameManager.AttackType.Paper, GameManager.AttackType.Scissors);

        if (_strongWeapon == GameManager.AttackType.Rock)
        {
            startRockPower = strongWeaponPower;
            startPaperPower = normalWeaponPower;
            startScissorsPower = normalWeaponPower;
            _spriteRender.sprite = rockEnemySprite;
        }
        else if (_strongWeapon == GameManager.AttackType.Paper)
        {
            startRockPower = normalWeaponPower;
            startPaperPower = strongWeaponPower;
            startScissorsPower = normalWeaponPower;
            _spriteRender.sprite = paperEnemySprite;
        }
        else if (_strongWeapon == GameManager.AttackType.Scissors)
        {
            startRockPower = normalWeaponPower;
            startPaperPower = normalWeaponPower;
            startScissorsPower = strongWeaponPower;
            _spriteRender.sprite = scissorsEnemySprite;
        }
    }

    public override void performPostDuelMove(GameManager.DuelResult lastDuelResult)
    {
        // This uses _strongWeapon as last rotated by performSubMove, so the next round's start
        // powers follow the rotated type.
        if (_strongWeapon == GameManager.AttackType.Rock)
        {
            startRockPower = strongWeaponPower;
            startPaperPower = normalWeaponPower;
            startScissorsPower = normalWeaponPower;
            _spriteRender.sprite = rockEnemySprite;
        }
        else if (_strongWeapon == GameManager.AttackType.Paper)
        {
            startRockPower = normalWeaponPower;
            startPaperPower = strongWeaponPower;
            startScissorsPower = normalWeaponPower;
            _spriteRender.sprite = paperEnemySprite;
        }
        else if (_strongWeapon == GameManager.AttackType.Scissors)
        {
            startRockPower = normalWeaponPower;
            startPaperPower = normalWeaponPower;
            startScissorsPower = strongWeaponPower;
            _spriteRender.sprite = scissorsEnemySprite;
        }
    }

    public override void performSubMove()
    {
        if (_strongWeapon == GameManager.AttackType.Rock)
        {
            _strongWeapon = GameManager.AttackType.Paper;

            // The swap moves the strong value onto the next type; for example, rock 4 and paper 1
            // become rock 1 and paper 4, and the third power is untouched.
            int oldRock = rockPower;
            rockPower = paperPower;
            paperPower = oldRock;
            _spriteRender.sprite = paperEnemySprite;
        }
        else if (_strongWeapon == GameManager.AttackType.Paper)
        {
            _strongWeapon = GameManager.AttackType.Scissors;

            int oldPaper = paperPower;
            paperPower = scissorsPower;
            scissorsPower = oldPaper;
            _spriteRender.sprite = scissorsEnemySprite;
        }
        else if (_strongWeapon == GameManager.AttackType.Scissors)
        {
            _strongWeapon = GameManager.AttackType.Rock;

            int oldScissor = scissorsPower;
            scissorsPower = rockPower;
            rockPower = oldScissor;
            _spriteRender.sprite = rockEnemySprite;
        }

        GameManager.instance.spawnMagicEffect(_spriteRender);
    }
}

/// <summary>
/// An enemy whose sub-move lowers each of its three powers by one, clamped at zero. It then shows a
/// -1 fly text at each power label and a magic effect.
/// </summary>
public class BattleTowerEnemy: Enemy
{
    public override void performSubMove()
    {
        _rockPower--;

        if (_rockPower < 0)
            _rockPower = 0;

        _paperPower--;

        if (_paperPower < 0)
            _paperPower = 0;

        _scissorsPower--;

        if (_scissorsPower < 0)
            _scissorsPower = 0;

        // The fly text shows -1 even when a power was already zero and did not drop.
        GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "-1}", rockPowerText.gameObject, new UnityEngine.Vector2(0.4f, 0), true);
        GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "-1}", paperPowerText.gameObject, new UnityEngine.Vector2(0.4f, 0), true);
        GameManager.instance.spawnRedFlyText(_spriteRender.transform.position, "-1}", scissorsPowerText.gameObject, new UnityEngine.Vector2(0.4f, 0), true);

        GameManager.instance.spawnMagicEffect(_spriteRender);
    }
}

/*
 * Each frame, checks the hand for a card whose ID equals cardToUnlock. While one is there, the
 * enemy shows its open sprite, stops blocking and is stunned. Otherwise it shows the closed sprite
 * and blocks.
 */
using UnityEngine;

public class BattleLockEnemy : Enemy {

    public Sprite openSprite;
    public Sprite closedSprite;
    public string cardToUnlock = "key";

    public override void Update()
    {
        bool keyPresent = false;
        foreach (CardSlot slot in GameManager.instance.cardSlots)
        {
            if (slot.hasCard && slot.ourCard.GetComponent<Card>().cardID == cardToUnlock)
            {
                keyPresent = true;
                break;
            }
        }
        if (keyPresent)
        {
            _spriteRender.sprite = openSprite;
        }
        else
        {
            _spriteRender.sprite = closedSprite;
        }
        _blocking = !keyPresent;
        stunned = keyPresent;
        base.Update();
    }

}

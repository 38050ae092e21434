/*
 * A boss that is sealed while the cards named by all three sage fields sit in the game's card
 * slots. Each frame it checks the slots, sets stunned while sealed and _blocking while not. On the
 * frame the seal begins, it saves the player's three powers and multiplies them by ten; on the
 * frame the seal ends, it restores the saved values.
 */
using UnityEngine;

public class NetworkingBossEnemy : Enemy
{
    public string firstSageCard = "tom_card";
    public string secondSageCard = "snake_card";
    public string thirdSageCard = "ghost_card";

    protected bool _sealedLastFrame;
    protected int _originalPlayerRockPower;
    protected int _originalPlayerPaperPower;
    protected int _originalPlayerScissorsPower;

    public override void Update()
    {
        base.Update();

        bool hasFirstSage = false;
        bool hasSecondSage = false;
        bool hasThirdSage = false;

        foreach (CardSlot slot in GameManager.instance.cardSlots)
        {
            if (slot.hasCard && slot.ourCard.GetComponent<Card>().cardID == firstSageCard)
                hasFirstSage = true;

            if (slot.hasCard && slot.ourCard.GetComponent<Card>().cardID == secondSageCard)
                hasSecondSage = true;

            if (slot.hasCard && slot.ourCard.GetComponent<Card>().cardID == thirdSageCard)
                hasThirdSage = true;
        }

        bool sealed_ = hasFirstSage && hasSecondSage && hasThirdSage;

        stunned = sealed_;
        _blocking = !sealed_;

        // Checking against _sealedLastFrame means the tenfold boost applies once per sealing; for
        // example, rock 3 becomes 30, not 300 on the next frame.
        if (sealed_ && !_sealedLastFrame)
        {
            _originalPlayerRockPower = GameManager.instance.playerRockPower;
            _originalPlayerPaperPower = GameManager.instance.playerPaperPower;
            _originalPlayerScissorsPower = GameManager.instance.playerScissorsPower;

            GameManager.instance.playerRockPower *= 10;
            GameManager.instance.playerPaperPower *= 10;
            GameManager.instance.playerScissorsPower *= 10;
        }
        else if (!sealed_ && _sealedLastFrame)
        {
            // Restoring writes back the saved values, so any change to player power made while
            // sealed is discarded.
            GameManager.instance.playerRockPower = _originalPlayerRockPower;
            GameManager.instance.playerPaperPower = _originalPlayerPaperPower;
            GameManager.instance.playerScissorsPower = _originalPlayerScissorsPower;
        }

        _sealedLastFrame = sealed_;
    }
}

using UnityEngine;

public class DungeonTrap : DungeonTile
{
    public Sprite pressedSprite;

    public override void activateTrap()
    {
        if (this.pressedSprite != null)
        {
            base.GetComponent<SpriteRenderer>().sprite = this.pressedSprite;
        }
    }

    public override void init()
    {
        base.init();
        this.type = 0x20;
    }
}

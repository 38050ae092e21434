using UnityEngine;

public class ElevatorInteriorTile : DungeonTile
{
    public Animator shaftAnim;
    public Animator doorsAnim;

    public void closeDoors()
    {
        DungeonManager.instance.playZapSound();
        this.doorsAnim.Play("InteriorDoorsClosing");
    }

    public void moveElevatorDown()
    {
        this.shaftAnim.Play("ShaftUp");
    }

    public void moveElevatorUp()
    {
        this.shaftAnim.Play("ShaftDown");
    }

    public void openDoors()
    {
        DungeonManager.instance.playLowBeepSound();
        this.doorsAnim.Play("InteriorDoorsOpening");
    }

    public void stopMoving()
    {
        DungeonManager.instance.playSlowRumbleSound();
        this.shaftAnim.SetTrigger("Stopping");
    }
}

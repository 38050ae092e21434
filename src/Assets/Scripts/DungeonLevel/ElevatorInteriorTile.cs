/*
 * Elevator interior tile that plays door and shaft animations, each paired with a sound, under
 * names the animators must contain.
 */
using UnityEngine;

public class ElevatorInteriorTile : DungeonTile
{
    public Animator shaftAnim;
    public Animator doorsAnim;

    public void closeDoors()
    {
        DungeonManager.instance.playZapSound();
        doorsAnim.Play("InteriorDoorsClosing");
    }

    public void moveElevatorDown()
    {
        shaftAnim.Play("ShaftUp");
    }

    public void moveElevatorUp()
    {
        shaftAnim.Play("ShaftDown");
    }

    public void openDoors()
    {
        DungeonManager.instance.playLowBeepSound();
        doorsAnim.Play("InteriorDoorsOpening");
    }

    public void stopMoving()
    {
        DungeonManager.instance.playSlowRumbleSound();
        // Stopping uses an animator trigger rather than playing a state directly.
        shaftAnim.SetTrigger("Stopping");
    }
}

/*
 * Adds each frame's scaled delta time to the manager's total play time.
 */
using UnityEngine;

public class GlobalManagerUpdater : MonoBehaviour
{
    private void Update()
    {
        GlobalManager.instance.totalPlayTime += Time.deltaTime;
    }
}

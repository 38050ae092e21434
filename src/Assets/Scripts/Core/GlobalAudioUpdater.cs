using UnityEngine;

/// <summary>
/// Scene component that ticks the GlobalAudio singleton each frame and forwards battle-music
/// transition calls to it.
/// </summary>
public class GlobalAudioUpdater : MonoBehaviour
{
    
    // Update is called once per frame
    void Update()
    {
        GlobalAudio.instance.Update();
    }

    public void finishTransitioningBattleMusic(){
        GlobalAudio.instance.finishTransitioningBattleMusic();
    }
}

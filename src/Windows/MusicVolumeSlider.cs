/*
 * Links an APSlider to the music volume. The slider starts at the current volume, and while it is
 * dragged the volume follows it live. The value is saved only once, on the first frame after the
 * drag ends.
 */
using UnityEngine;

public class MusicVolumeSlider : MonoBehaviour
{
    protected APSlider _slider;
    protected bool _draggingLastFrame;

    void Start()
    {
        _slider = GetComponent<APSlider>();
        _slider.sliderValue = GlobalAudio.instance.musicVolume;
    }

    void Update()
    {
        if( _slider.dragging )
        {
            GlobalAudio.instance.musicVolume = _slider.sliderValue;
        }
        else if( !_slider.dragging && _draggingLastFrame )
        {
            GlobalAudio.instance.musicVolume = _slider.sliderValue;
            SaveData.setMusicVolume( GlobalAudio.instance.musicVolume );
        }

        _draggingLastFrame = _slider.dragging;
    }
}

/*
 * Links an APSlider to the sound-effect volume. The volume tracks the slider live while it is
 * dragged. On the first frame after a drag ends, the value is saved and testSound plays once at
 * the new volume.
 */
using UnityEngine;

public class SFXVolumeSlider : MonoBehaviour
{
    public AudioClip testSound;

    protected APSlider _slider;
    protected bool _draggingLastFrame;

    void Start()
    {
        _slider = GetComponent<APSlider>();
        _slider.sliderValue = GlobalAudio.instance.sfxVolume;
    }

    void Update()
    {
        if( _slider.dragging )
        {
            GlobalAudio.instance.sfxVolume = _slider.sliderValue;
        }
        else if( !_slider.dragging && _draggingLastFrame )
        {
            GlobalAudio.instance.sfxVolume = _slider.sliderValue;
            SaveData.setSfxVolume( GlobalAudio.instance.sfxVolume );
            GlobalAudio.instance.playOneShot(testSound);
        }

        _draggingLastFrame = _slider.dragging;
    }
}

/*
 * Creates one persistent object on first access that holds five audio sources and a
 * GlobalAudioUpdater. The updater calls Update every frame to run fades, and it receives the
 * delayed Invoke that finishes a battle transition. Dungeon and battle music loop at 0.7 times the
 * music volume. They are faded by lowering volume each frame and pausing at zero. Normal music
 * calls are blocked while the stage director holds the music; the stage* variants skip that check.
 * Sound effects use three sources: a one-shot source that can overlap, and two single-clip
 * channels that limit repeats.
 */
using UnityEngine;

public class GlobalAudio
{
    protected static GlobalAudio _instance;

    /// <summary>
    /// These static flags gate every play call. The constructor sets the music flag back to true.
    /// </summary>
    protected static bool _shouldPlayMusic = true;
    protected static bool _shouldPlaySFX = true;

    //Stagedirector's music takes precedence over GlobalAudio's- it doesn't get paused and stuff
    protected bool _stageDirectorControlsMusic;

    /// <summary>
    /// Update and the string-based Invoke of finishTransitioningBattleMusic both reach this class
    /// through this component.
    /// </summary>
    protected GlobalAudioUpdater _audioUpdater;

    protected AudioSource _audio;
    // this one is for sound effects like hero damage, we can have these overlap so they need to be a different audiosource
    protected AudioSource _playOnceAudio;
    /// <summary>
    /// This is the second channel used by playTwiceClip, so one clip can overlap itself once.
    /// </summary>
    protected AudioSource _playTwiceAudio;
    protected AudioSource _dungeonAudio;
    protected AudioSource _battleAudio;

    protected float _sfxVolume = 1;
    protected float _musicVolume = 1;

    /// <summary>
    /// The speed is in volume units per second. For example, 0.7 falling at 2.0 reaches zero in
    /// 0.35 s.
    /// </summary>
    protected float _dungeonAudioFadeSpeed = 2.00f;
    /// <summary>
    /// While this is true, Update keeps lowering the volume and the musicVolume setter leaves this
    /// source alone.
    /// </summary>
    protected bool _fadingOutDungeonAudio = false;
    protected float _battleAudioFadeSpeed = 2.00f;
    protected bool _fadingOutBattleAudio = false;

    /// <summary>
    /// This is set by the start calls and cleared by the stop calls. resumeDungeonMusic only brings
    /// music back while it is true.
    /// </summary>
    protected bool _shouldPlayDungeonMusic;

    public GlobalAudio() {
        _shouldPlayMusic = true;
        GameObject obj = new GameObject("_GlobalAudio");
        // Keeping all the sources on a DontDestroyOnLoad object lets music continue across scene
        // loads.
        GameObject.DontDestroyOnLoad(obj);
        _audioUpdater = obj.AddComponent<GlobalAudioUpdater>();

        _audio = obj.AddComponent<AudioSource>();

        _audio.pitch = 1;
        _audio.playOnAwake = false;

        _dungeonAudio = obj.AddComponent<AudioSource>();

        _dungeonAudio.pitch = 1;
        _dungeonAudio.playOnAwake = false;
        _dungeonAudio.loop = true;

        _battleAudio = obj.AddComponent<AudioSource>();

        _battleAudio.pitch = 1;
        _battleAudio.playOnAwake = false;
        _battleAudio.loop = true;

        _playOnceAudio = obj.AddComponent<AudioSource>();
        _playOnceAudio.pitch = 1;
        _playOnceAudio.volume = 1;
        _playOnceAudio.playOnAwake = false;

        _playTwiceAudio = obj.AddComponent<AudioSource>();
        _playTwiceAudio.pitch = 1;
        _playTwiceAudio.volume = 1;
        _playTwiceAudio.playOnAwake = false;

        // The volume setters write to every source, so they must run after all sources exist.
        sfxVolume = SaveData.getSfxVolume();
        musicVolume = SaveData.getMusicVolume();
    }

    public static GlobalAudio instance{
        get{
            // The first access builds the object and its sources.
            if(_instance == null){
                _instance = new GlobalAudio();
            }
            return _instance;
        }
    }

    public bool stageDirectorControlsMusic{
        get{return _stageDirectorControlsMusic;}set{_stageDirectorControlsMusic=value;}
    }

    protected bool canPlayMusicNormally{
        get{
            return _shouldPlayMusic && !_stageDirectorControlsMusic;
        }
    }

    public AudioSource audio{
        get{return _audio;}
    }

    /// <summary>
    /// The new volume applies immediately to the three sound-effect sources, not to the music
    /// sources.
    /// </summary>
    public float sfxVolume{
        get{return _sfxVolume;}
        set{_sfxVolume = value;
            _audio.volume = _sfxVolume;
            _playOnceAudio.volume = _sfxVolume;
            _playTwiceAudio.volume = _sfxVolume;}
    }

    public float musicVolume{
        get{return _musicVolume;}
        // Music plays at 0.7 times this value, so 0.5 gives 0.35. A source that is mid-fade is
        // skipped so the fade isn't undone.
        set{_musicVolume = value;
            if(!_fadingOutDungeonAudio){_dungeonAudio.volume = 0.7f*_musicVolume;}
            if(!_fadingOutBattleAudio){_battleAudio.volume = 0.7f*_musicVolume;}}
    }

    public AudioSource dungeonAudio{
        get{return _dungeonAudio;}
    }

    public bool fadingOutDungeonAudio{
        get{return _fadingOutDungeonAudio;}
        set{_fadingOutDungeonAudio = value;}
    }

    public float dungeonAudioFadeSpeed{
        get{
            return _dungeonAudioFadeSpeed;
        }
    }

    /// <summary>
    /// When music is blocked, the request is ignored and the speed is not stored. A stored speed is
    /// reused by later calls without an argument.
    /// </summary>
    public void fadeOutDungeonAudio(float fadeSpeed){
        if(canPlayMusicNormally){
            _dungeonAudioFadeSpeed = fadeSpeed;
            _fadingOutDungeonAudio = true;
        }
    }

    public void fadeOutDungeonAudio(){
        fadeOutDungeonAudio(_dungeonAudioFadeSpeed);
    }

    /// <summary>
    /// Starts a fade even while the stage director holds the music, using the last stored speed.
    /// </summary>
    public void stageFadeOutDungeonAudio(){
        _fadingOutDungeonAudio = true;
    }

    public AudioSource battleAudio{
        get{return _battleAudio;}
    }

    public bool fadingOutBattleAudio{
        get{return _fadingOutBattleAudio;}
        set{_fadingOutBattleAudio = value;}
    }

    public float battleAudioFadeSpeed{
        get{
            return _battleAudioFadeSpeed;
        }
    }

    public void fadeOutBattleAudio(float fadeSpeed){
        if(canPlayMusicNormally){
            _battleAudioFadeSpeed = fadeSpeed;
            _fadingOutBattleAudio = true;
        }
    }

    public void fadeOutBattleAudio(){
        fadeOutBattleAudio(_battleAudioFadeSpeed);
    }

    public void stageFadeOutBattleAudio(){
        _fadingOutBattleAudio = true;
    }

    /// <summary>
    /// PlayOneShot lets several clips overlap on the same source.
    /// </summary>
    public void playOneShot(AudioClip clip){
        if(_shouldPlaySFX){
            _audio.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// A new clip is dropped, not queued, while the previous one is still playing.
    /// </summary>
    public void playOnceClip(AudioClip clip){
        if(_shouldPlaySFX && !_playOnceAudio.isPlaying){
            _playOnceAudio.clip = clip;
            _playOnceAudio.Play();
        }
    }

    public void playTwiceClip(AudioClip clip){
        // The primary channel is used when it is idle and the second channel is idle or at least
        // 0.1 s in. Otherwise the second channel is used if the primary is at least 0.1 s in. This
        // gives at most two copies, started at least 0.1 s apart, and anything else is dropped.
        if(_shouldPlaySFX && !_playOnceAudio.isPlaying && (!_playTwiceAudio.isPlaying || _playTwiceAudio.time >= 0.1f)){
            _playOnceAudio.clip = clip;
            _playOnceAudio.Play();
        }
        else if(_shouldPlaySFX && _playOnceAudio.time >= 0.1f && !_playTwiceAudio.isPlaying){
            _playTwiceAudio.clip = clip;
            _playTwiceAudio.Play();
        }
    }

    public void startBattleMusic(AudioClip music){
        if(canPlayMusicNormally){
            _battleAudio.Stop();
            // Clearing the flag stops Update from fading the new clip. Resetting the volume undoes
            // a fade that may have left it at zero.
            _fadingOutBattleAudio = false;
            _battleAudio.volume = 0.7f*_musicVolume;
            _battleAudio.clip = music;
            _battleAudio.Play();
        }
    }

    public void stageStartBattleMusic(AudioClip music){
        // This runs even while the stage director holds the music, checking only the global music
        // flag.
        if(_shouldPlayMusic){
            _battleAudio.Stop();
            _fadingOutBattleAudio = false;
            _battleAudio.volume = 0.7f*_musicVolume;
            _battleAudio.clip = music;
            _battleAudio.Play();
        }
    }

    public void stopBattleMusic(){
        _battleAudio.Stop();
    }

    public AudioClip currentDungeonClip{
        get{
            return _dungeonAudio.clip;
        }
    }

    public void startDungeonMusic(AudioClip music){
        if(canPlayMusicNormally){
            // Battle music is stopped too, so only the dungeon track plays.
            _battleAudio.Stop();
            _dungeonAudio.Stop();
            _fadingOutDungeonAudio = false;
            _dungeonAudio.volume = 0.7f*_musicVolume;
            _dungeonAudio.clip = music;
            _dungeonAudio.Play();
            _shouldPlayDungeonMusic = true;
        }
    }

    public void stageStartDungeonMusic(AudioClip music){
        if(_shouldPlayMusic){
            _battleAudio.Stop();
            _dungeonAudio.Stop();
            _fadingOutDungeonAudio = false;
            _dungeonAudio.volume = 0.7f*_musicVolume;
            _dungeonAudio.clip = music;
            _dungeonAudio.Play();
            _shouldPlayDungeonMusic = true;
        }
    }

    public bool isDungeonMusicPlaying(){
        return _dungeonAudio.isPlaying;
    }

    public void stopDungeonMusic(){
        _dungeonAudio.Stop();
        _shouldPlayDungeonMusic = false;
    }

    /// <summary>
    /// Only clears the flag, so a running fade still ends in a pause but resumeDungeonMusic won't
    /// restart it.
    /// </summary>
    public void stopDungeonMusicAfterFade(){
        _shouldPlayDungeonMusic = false;
    }

    public void resumeDungeonMusic(){
        // With musicVolume at 1, an unfaded source sits at 0.7 and is left alone. A faded one at 0
        // gets its volume back and Play is called.
        if(_shouldPlayDungeonMusic && canPlayMusicNormally){
            _fadingOutDungeonAudio = false;
            if(_dungeonAudio.volume<0.7f){
                _dungeonAudio.volume = 0.7f*_musicVolume;
                _dungeonAudio.Play();
            }
        }
    }

    public bool isBattleMusicPlaying(){
        return _battleAudio.isPlaying;
    }

    public void transitionToBattleAudio(AudioClip music, AudioClip transitionSound){
        // This doesn't check the stage director flag. stopDungeonMusic also clears the resume
        // flag.
        if(_dungeonAudio.isPlaying){stopDungeonMusic();}
        _battleAudio.Stop();
        _fadingOutBattleAudio = false;
        _battleAudio.volume = 0.7f*_musicVolume;
        _battleAudio.clip = music;
        // The transition sound plays on the battle source while the music is only assigned. The
        // music starts 0.4 s before the sound ends, so a 2.0 s sound schedules it at 1.6 s.
        _battleAudio.PlayOneShot(transitionSound);
        _audioUpdater.Invoke("finishTransitioningBattleMusic",transitionSound.length-0.4f);
    }

    public void finishTransitioningBattleMusic(){
        // A stop, fade or dungeon restart during the transition cancels the music start, because a
        // finished fade leaves the volume at 0.
        if(_shouldPlayMusic && canPlayMusicNormally && !_dungeonAudio.isPlaying && !_fadingOutBattleAudio && _battleAudio.volume > 0){
            _fadingOutBattleAudio = false;
            _battleAudio.volume = 0.7f*_musicVolume;
            _battleAudio.Play();
        }
    }

    public void Update(){
        if(_fadingOutDungeonAudio){
            float volume = _dungeonAudio.volume;
            // Unscaled time keeps fades running while the game's time scale is zero. At 60 fps and
            // speed 2, each frame removes about 0.033.
            volume -= Time.unscaledDeltaTime * _dungeonAudioFadeSpeed;
            if(volume <= 0){
                // Reaching zero pauses the source and ends the fade. The volume stays at 0 until a
                // start or resume call restores it.
                _dungeonAudio.Pause();
                volume = 0;
                _fadingOutDungeonAudio = false;
            }
            _dungeonAudio.volume = volume;
        }
        if(_fadingOutBattleAudio){
            float volume = _battleAudio.volume;
            volume -= Time.unscaledDeltaTime * _battleAudioFadeSpeed;
            if(volume <= 0){
                _battleAudio.Pause();
                volume = 0;
                _fadingOutBattleAudio = false;
            }
            _battleAudio.volume = volume;
        }
    }
}

using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton. A plain class, so coroutines run on the GlobalManagerUpdater it adds to an object
/// kept across scenes.
/// </summary>
public class GlobalManager
{
    public const int MAX_MONEY = 99999;

    // if this is true we can play the game without loading a save file and we don't write to any save file
    // Set this to true if you want cheats on the pause menu to let you mess with things live
    public static bool devMode = false;
    // if this is true then we do everything *except* write to the save file
    public const bool demoMode = false;
    // if this is true then we do everything special festival mode things
    public const bool festivalMode = false;
    // this is for when festival mode is off but you want to keep the festival-mode warning in the load game screen
    public const bool includeFestivalWarning = false;

    // if this is true it will play version 1.0 when you press alt
    public const bool switchMode = false;

    //Set this to set which file the game saves to
    public static int indexToSave = 0;

    public static bool shouldSave = true;
    public static bool shouldLoad = true;

    // 320 by 180 is the minimum resolution we need scaled up so that every screen size still fits
    public const int SCALE_ONE_WINDOW_WIDTH = 320;
    public const int SCALE_ONE_WINDOW_HEIGHT = 180;

    // these don't come from save data, we always initialize them at start to the current screen
    // after that they're only written to if you switch to the options menu, but we never read from here in settings
    // except when initializing
    public static int screenWidth;
    public static int screenHeight;

    // this one is to fix a weird issue with mac builds writing huge strings for some reason
    // if the resolution gets set while we're at the title screen or load game screen, in a particular range of frames
    // where *we're loading files*
    public static bool settingResolution = false;

    protected static GlobalManager _instance;

    protected GlobalManagerUpdater _ourUpdater;

    protected int _currentMoney = 0;

    //These two only get updated when you change day. They should probably move to the Save Data
    protected System.Collections.Generic.HashSet<string> _sequenceTriggers = new System.Collections.Generic.HashSet<string>();
    protected System.Collections.Generic.HashSet<string> _earnedSpells = new System.Collections.Generic.HashSet<string>( new string[]{"a_attack_1"});

    protected List<string> _currentSpells = new List<string>(new string[]{"a_attack_1"});


    /// <summary>
    /// A fresh instance starts on day 4, while resetToStartValues sets day 0.
    /// </summary>
    protected int _dayNumber = 4;
    protected int _moneyAtStartOfDay;
    protected string _startDungeonWorld = "Start";
    protected int _startDungeonLevel;

    protected float _totalPlayTime = 0;
    protected int _numDuelsWon = 0;
    protected int _numDuelsLost = 0;
    protected int _karmaGained = 0;
    protected int _totalProfit = 0;
    protected int _liesTold = 0;

    protected int _baseMaxHp = 10;
    protected int _baseMaxMp = 10;
    protected int _baseRockPower = 2;
    protected int _basePaperPower = 2;
    protected int _baseScissorsPower = 2;

    protected string[] _baseDeck = new string[]{"rock_2","paper_2","scissors_2","paper_4","paper_3","rock_4","rock_3","scissors_4","scissors_3","mana_3"};
    // strings of cards that you get from resonate items, so if you go from 10 mana to 9 mana then it knows which one to remove
    protected List<string> _extraBaseCards = new List<string>();

    // Prevent instantiation, this class can only be used from within singleton accessor
    protected GlobalManager() {
        GameObject obj = new GameObject("_GlobalManager");
        GameObject.DontDestroyOnLoad(obj);
        _ourUpdater = obj.AddComponent<GlobalManagerUpdater>();

        // The flag is read at construction only. Turning devMode on later leaves shouldSave as it
        // was.
        if(devMode){
            // stop it from saving when you're in dev mode
            shouldSave = false;
        }
    }

    // Singleton instance property
    public static GlobalManager instance {
        get {
            if( _instance == null ){
                _instance = new GlobalManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// settingResolution stays true for the whole 32-frame wait, until initResolution clears it.
    /// </summary>
    protected static IEnumerator initResolutionInAFrame(){
        settingResolution = true;
        int numFramesToWait = 32;
        for(int i=0;i<numFramesToWait;i++){
            yield return 0;
        }
        initResolution();
    }

    // does not need to be called unless you're messing with the screen resolution manually
    // it's already called by the coroutine when we load our first save
    public static void initResolution(){
        settingResolution = false;
        // In the editor only the flag is cleared. The screen size fields stay as they were.
        if(Application.isEditor){
            return;
        }
        if(SaveData.isFullscreen()){


            // Fullscreen takes the display's current resolution, not the saved zoom.
            screenWidth = Screen.currentResolution.width;
            screenHeight = Screen.currentResolution.height;

            // Can't call both functions in one frame on Mac, sadly
            // https://answers.unity.com/questions/1267747/unity-choppy-brief-lock-up-when-changing-resolutio.html?source=search_box_4
            Screen.SetResolution(Screen.currentResolution.width,Screen.currentResolution.height,true);
        }
        else{
            // The saved zoom times 320 by 180: zoom 3 gives 960 by 540. CameraResize then derives
            // the same zoom from the height.
            int zoom = SaveData.windowZoomLevel();

            int nextWidth = zoom*SCALE_ONE_WINDOW_WIDTH;
            screenWidth = nextWidth;
            int nextHeight = zoom*SCALE_ONE_WINDOW_HEIGHT;
            screenHeight = nextHeight;

            Screen.SetResolution(nextWidth,nextHeight,false);

        }
        // Every CameraResize recomputes its size next frame, because Screen.SetResolution takes
        // effect after the current frame.
        for(int i =0; i <GameObject.FindObjectsOfType<CameraResize>().Length;++i){
            GameObject.FindObjectsOfType<CameraResize>()[i].setCameraSizeNextFrame();
        }
    }

    /// <summary>
    /// Only this path schedules the resolution coroutine. If the instance getter creates the
    /// singleton first, this does nothing.
    /// </summary>
    public static void maybeInit(){
        if(_instance == null){
            _instance = new GlobalManager();
            _instance.updater.StartCoroutine(initResolutionInAFrame());
        }
    }

	public GlobalManagerUpdater updater{
		get{return _ourUpdater;}
	}

    public HashSet<string> earnedSpells{
        get{return _earnedSpells;}
    }

    public bool hasSpellCurrently(string spellID){
        return _currentSpells.Contains(spellID);
    }

    /// <summary>
    /// setCurrentSpells skips empty IDs, so slots are compacted: ("", "b", "c") makes spellID1 "b",
    /// spellID2 "c" and spellID3 "".
    /// </summary>
    public string spellID1{
        get{
            if(_currentSpells.Count > 0){
                return _currentSpells[0];
            }
            else{
                return "";
            }
        }
    }
    public string spellID2{
        get{
            if(_currentSpells.Count > 1){
                return _currentSpells[1];
            }
            else{
                return "";
            }
        }
    }
    public string spellID3{
        get{
            if(_currentSpells.Count > 2){
                return _currentSpells[2];
            }
            else{
                return "";
            }
        }
    }

    public void setCurrentSpells(string _spellID1, string _spellID2, string _spellID3){
        _currentSpells.Clear();
        if(_spellID1 != ""){
            _currentSpells.Add(_spellID1);
        }
        if(_spellID2 != ""){
            _currentSpells.Add(_spellID2);
        }
        if(_spellID3 != ""){
            _currentSpells.Add(_spellID3);
        }
        // no longer saving here, just updating the list
    }

    // since you don't use the setter manually with the global variable, use this when you load a save
    // or when you save
    public void updateCurrentSpells(){
        // Needs DungeonManager.instance to exist.
        setCurrentSpells(DungeonManager.instance.spellID1,DungeonManager.instance.spellID2,DungeonManager.instance.spellID3);
    }

    // sets the dungeon spells to the values saved in the global manager currentspells list (which is set with updateCurrentSpells
    // when it saves or loads)
    public void applyCurrentSpells(){
        DungeonManager.instance.spellID1 = spellID1;
        DungeonManager.instance.spellID2 = spellID2;
        DungeonManager.instance.spellID3 = spellID3;
    }

    public void updateCurrentMoney(){
        _currentMoney = DungeonManager.instance.playerMoney;
    }

    public int currentMoney{
        get{return _currentMoney;}
        set{_currentMoney = value;}
    }

    //No setters for day Number or start dungeon world, should have those be load-only. Starting a dungeon doesn't change the start world
    public int dayNumber{
        get{return _dayNumber;}
    }

    public int moneyAtStartOfDay{
        get{return _moneyAtStartOfDay;}
    }

    public float totalPlayTime{
        get{return _totalPlayTime;}
        set{_totalPlayTime = value;}
    }
    public int numDuelsWon{
        get{return _numDuelsWon;}
        set{_numDuelsWon = value;}
    }
    public int numDuelsLost{
        get{return _numDuelsLost;}
        set{_numDuelsLost = value;}
    }
    public int karmaGained{
        get{return _karmaGained;}
        set{_karmaGained = value;}
    }
    public int totalProfit{
        get{return _totalProfit;}
        set{_totalProfit = value;}
    }
    public int liesTold{
        get{return _liesTold;}
        set{_liesTold = value;}
    }

    public int startDungeonLevel{
        get{return _startDungeonLevel;}
    }

    public string startDungeonWorld{
        get{return _startDungeonWorld;}
    }

    public int baseMaxHp{
        get{return _baseMaxHp;}
        set{_baseMaxHp = value;}
    }
    public int baseMaxMp{
        get{return _baseMaxMp;}
        set{_baseMaxMp = value;}
    }
    public int baseRockPower{
        get{return _baseRockPower;}
        set{_baseRockPower = value;}
    }
    public int basePaperPower{
        get{return _basePaperPower;}
        set{_basePaperPower = value;}
    }
    public int baseScissorsPower{
        get{return _baseScissorsPower;}
        set{_baseScissorsPower = value;}
    }

    public void addExtraBaseCard(string extraBaseCard){
        _extraBaseCards.Add(extraBaseCard);
    }
    public void removeExtraBaseCard(string extraBaseCard){
        _extraBaseCards.Remove(extraBaseCard);
    }

    /// <summary>
    /// The ten fixed cards come first, then extras in the order they were added.
    /// removeExtraBaseCard drops only the first matching copy.
    /// </summary>
    public IEnumerable<string> currentBaseDeck(){
        foreach(string originalBaseCard in _baseDeck){
            yield return originalBaseCard;
        }
        foreach(string extraBaseCard in _extraBaseCards){
            yield return extraBaseCard;
        }

    }

    // I know it's the constructor but we're reseting a singleton so sue me
    public void resetToStartValues(){
        _sequenceTriggers.Clear();
        _earnedSpells.Clear();
        _earnedSpells.Add("a_attack_1");

        _currentSpells.Clear();
        _currentSpells.Add("a_attack_1");

        _dayNumber = 0;
        _startDungeonLevel = 0;
        _currentMoney = 0;
        _moneyAtStartOfDay = 0;
        _startDungeonWorld = "Start";
        _baseMaxHp = 10;
        _baseMaxMp = 10;
        _baseRockPower = 2;
        _basePaperPower = 2;
        _baseScissorsPower = 2;
        _totalPlayTime = 0;
        _numDuelsWon = 0;
        _numDuelsLost = 0;
        _karmaGained = 0;
        _totalProfit = 0;
        _liesTold = 0;
        _extraBaseCards.Clear();
    }
    
    public void goToNextDay(){
        _dayNumber++;
        // Money at the start of the new day is what was held at the change. The save follows.
        _moneyAtStartOfDay = _currentMoney;
        saveGame();
    }

    // only called from dev menu
    public void setDayNumber(int newDayNumber){
        _dayNumber = newDayNumber;
        saveGame();
    }

    public void justSawSequenceTrigger(string sequenceTrigger){
        _sequenceTriggers.Add(sequenceTrigger);
    }

    public bool haveWeSeenSequenceTrigger(string sequenceTrigger){
        return _sequenceTriggers.Contains(sequenceTrigger);
    }

    public void justEarnedSpell(string spellID){
        _earnedSpells.Add(spellID);
    }

    public bool haveWeEarnedSpell(string spellID){
        return _earnedSpells.Contains(spellID);
    }

    //Only be calling this from above loads. Mostly for Dev-mode
    public void clearCollections(){
        _sequenceTriggers.Clear();
        _earnedSpells.Clear();
        _currentSpells.Clear();
    }

    public void resetAndLoad(){
        _sequenceTriggers.Clear();
        // Triggers stay cleared if shouldLoad is false.
        loadGame();
    }

    // Example usage only:
    // GlobalManager.instance.saveGame();
    public void saveGame() {
        if(shouldSave){
            saveToSlot(indexToSave);
        }
    }

    public void loadGame() {
        if(shouldLoad){
            loadFromSlot(indexToSave);
        }
    }

    protected void saveToSlot(int saveIndex) {
        //Can only save DungeonManager stuff if DungeonManager is around
        //Don't write to save file if we're checking the active save file from the "Continue" menu option
        if(!shouldSave || DungeonManager.instance == null){
            return;
        }
        SaveData.setSequenceTriggers(saveIndex, _sequenceTriggers);
        SaveData.setEarnedSpells(saveIndex, _earnedSpells);
        // Rebuilds the spell list from the dungeon the same way as updateCurrentSpells, empty IDs
        // skipped.
        _currentSpells.Clear();
        if(DungeonManager.instance.spellID1 != ""){
            _currentSpells.Add(DungeonManager.instance.spellID1);
        }
        if(DungeonManager.instance.spellID2 != ""){
            _currentSpells.Add(DungeonManager.instance.spellID2);
        }
        if(DungeonManager.instance.spellID3 != ""){
            _currentSpells.Add(DungeonManager.instance.spellID3);
        }

        SaveData.setCurrentSpells(saveIndex, _currentSpells);
        SaveData.setDayNumber(saveIndex, _dayNumber);
        SaveData.setCurrentMoney(saveIndex, _currentMoney);
        // The world comes from a static name, the level from the live instance.
        SaveData.setCurrentWorld(saveIndex, DungeonManager.currentLevelSetName);
        SaveData.setCurrentLevel(saveIndex, DungeonManager.instance.currentLevelIndex);
        SaveData.setBaseMaxHp(saveIndex, _baseMaxHp);
        SaveData.setBaseMaxMp(saveIndex, _baseMaxMp);

        SaveData.setBaseRockPower(saveIndex, _baseRockPower);
        SaveData.setBasePaperPower(saveIndex, _basePaperPower);
        SaveData.setBaseScissorsPower(saveIndex, _baseScissorsPower);
        SaveData.setExtraBaseCards(saveIndex, _extraBaseCards);

        SaveData.setMoneyAtStartOfDay(saveIndex,_moneyAtStartOfDay);
        SaveData.setTotalPlayTime(saveIndex,_totalPlayTime);
        SaveData.setNumDuelsWon(saveIndex,_numDuelsWon);
        SaveData.setNumDuelsLost(saveIndex,_numDuelsLost);
        SaveData.setKarmaGained(saveIndex,_karmaGained);
        SaveData.setTotalProfit(saveIndex,_totalProfit);
        SaveData.setLiesTold(saveIndex,_liesTold);

        // Called once, after every field has been set.
        SaveData.finishSave();
    }

    // Note: This will generally be called from the FrontPagers after the user picks a specific save slot, so won't need a param
    protected void loadFromSlot(int saveIndex) {
        if(!shouldLoad){
            return;
        }
        // The collection fields are replaced by what SaveData returns, not refilled.
        _sequenceTriggers = SaveData.getSequenceTriggers(saveIndex);
        _earnedSpells = SaveData.getEarnedSpells(saveIndex);
        _currentSpells = SaveData.getCurrentSpells(saveIndex);

        _dayNumber = SaveData.getDayNumber(saveIndex);
        // Loading is the only place that sets the start world and level.
        _startDungeonWorld = SaveData.getCurrentWorld(saveIndex);
        _startDungeonLevel = SaveData.getCurrentLevel(saveIndex);
        // DungeonManager's money is separate. updateCurrentMoney copies it back here.
        _currentMoney = SaveData.getCurrentMoney(saveIndex);

        _baseMaxHp = SaveData.getBaseMaxHp(saveIndex);
        _baseMaxMp = SaveData.getBaseMaxMp(saveIndex);
        _baseRockPower = SaveData.getBaseRockPower(saveIndex);
        _basePaperPower = SaveData.getBasePaperPower(saveIndex);
        _baseScissorsPower = SaveData.getBaseScissorsPower(saveIndex);
        _extraBaseCards = SaveData.getExtraBaseCards(saveIndex);

        _moneyAtStartOfDay = SaveData.getMoneyAtStartOfDay(saveIndex);
        _totalPlayTime = SaveData.getTotalPlayTime(saveIndex);
        _numDuelsWon = SaveData.getNumDuelsWon(saveIndex);
        _numDuelsLost = SaveData.getNumDuelsLost(saveIndex);
        _karmaGained = SaveData.getKarmaGained(saveIndex);
        _totalProfit = SaveData.getTotalProfit(saveIndex);
        _liesTold = SaveData.getLiesTold(saveIndex);
    }
}

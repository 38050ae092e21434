/*
 * Level event hooks for a summoner puzzle: a chat trigger named talkedToSummoner arms a hint, each
 * defeated enemy's battle id is remembered, and when an enemy explodes after that chat a hint chat
 * plays unless the last enemy fought was lvl_1_basic_summoner.
 */
using UnityEngine;

public class ProductionPuzzleEvents : LevelEvents
{
    protected string _lastEnemyFought;
    protected bool _talkedToSummonerYet;
    public string enemiesRespawnedChat = "Levels/[lvl]/Chat/summoner_chat_3_big";
    public string smallEnemyChat = "Levels/[lvl]/Chat/summoner_chat_3_small";

    public override void onChatTrigger(string triggerName)
    {
        if (triggerName == "talkedToSummoner")
        {
            _talkedToSummonerYet = true;
        }
    }

    /// <summary>
    /// Every room respawn plays the respawn chat.
    /// </summary>
    public override void onEnemiesRespawnedByRoom()
    {
        DungeonManager.instance.activateChatWindow(enemiesRespawnedChat);
    }

    public override void onEnemyDefeated()
    {
        _lastEnemyFought = DungeonManager.instance.enemyWereFighting.battleEnemyID;
    }

    public override void onEnemyExploded()
    {
        if (_lastEnemyFought != "lvl_1_basic_summoner" && _talkedToSummonerYet)
        {
            DungeonManager.instance.activateChatWindow(smallEnemyChat);
        }
    }
}

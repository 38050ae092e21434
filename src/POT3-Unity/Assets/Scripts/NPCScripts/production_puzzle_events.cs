using System;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProductionPuzzleEvents : LevelEvents
{
    protected String _lastEnemyFought;
    protected Boolean _talkedToSummonerYet;
    public String enemiesRespawnedChat = "Levels/[lvl]/Chat/summoner_chat_3_big";
    public String smallEnemyChat = "Levels/[lvl]/Chat/summoner_chat_3_small";

    public override void onChatTrigger(String triggerName)
    {
        if (triggerName == "talkedToSummoner")
        {
            _talkedToSummonerYet = true;
        }
    }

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

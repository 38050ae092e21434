/// <summary>
/// Enemy NPC that starts a StageDirector sequence on the first chat, handing itself to the director
/// as the current enemy, unless no id is set, in which case it chats normally. On death, if a
/// defeat sequence id is set, it starts that sequence instead of the base death.
/// </summary>
public class DungeonStageDirectorNPCEnemy : DungeonNPCEnemy
{
    public string stageDirectorToStart;
    public string stageDirectorOnDefeated;
    protected bool _startedStageDirectorAlready;

    public override void onChat()
    {
        if (_startedStageDirectorAlready || stageDirectorToStart == null || stageDirectorToStart == string.Empty)
        {
            base.onChat();
        }
        else
        {
            _startedStageDirectorAlready = true;
            StageDirector director = DungeonManager.instance.getLevelEventsById(stageDirectorToStart) as StageDirector;
            director.currentEnemy = this;
            director.beginEventSequence();
        }
    }

    public override void die()
    {
        if (stageDirectorOnDefeated != null && stageDirectorOnDefeated != string.Empty)
        {
            StageDirector director = DungeonManager.instance.getLevelEventsById(stageDirectorOnDefeated) as StageDirector;
            director.beginEventSequence();
        }
        else
        {
            base.die();
        }
    }
}

/// <summary>
/// Starts a level's StageDirector sequence, looked up by id, the first time the player talks to
/// this NPC; every later chat falls back to the normal NPC chat.
/// </summary>
public class DungeonStageDirectorNPC : DungeonNPC
{
    public string stageDirectorToStart;
    protected bool _startedStageDirectorAlready;

    public override void onChat()
    {
        if (!_startedStageDirectorAlready)
        {
            _startedStageDirectorAlready = true;
            StageDirector director = DungeonManager.instance.getLevelEventsById(stageDirectorToStart) as StageDirector;
            director.beginEventSequence();
        }
        else
        {
            base.onChat();
        }
    }
}

public class DungeonStageDirectorNPC : DungeonNPC
{
    public string stageDirectorToStart;
    protected bool _startedStageDirectorAlready;

    public override void onChat()
    {
        if (!this._startedStageDirectorAlready)
        {
            this._startedStageDirectorAlready = true;
            StageDirector director = DungeonManager.instance.getLevelEventsById(this.stageDirectorToStart) as StageDirector;
            director.beginEventSequence();
        }
        else
        {
            base.onChat();
        }
    }
}

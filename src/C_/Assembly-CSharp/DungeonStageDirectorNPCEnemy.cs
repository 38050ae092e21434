public class DungeonStageDirectorNPCEnemy : DungeonNPCEnemy
{
    public string stageDirectorToStart;
    public string stageDirectorOnDefeated;
    protected bool _startedStageDirectorAlready;

    public override void onChat()
    {
        if (this._startedStageDirectorAlready || (this.stageDirectorToStart == null) || (this.stageDirectorToStart == string.Empty))
        {
            base.onChat();
        }
        else
        {
            this._startedStageDirectorAlready = true;
            StageDirector director = DungeonManager.instance.getLevelEventsById(this.stageDirectorToStart) as StageDirector;
            director.currentEnemy = this;
            director.beginEventSequence();
        }
    }

    public override void die()
    {
        if ((this.stageDirectorOnDefeated != null) && (this.stageDirectorOnDefeated != string.Empty))
        {
            StageDirector director = DungeonManager.instance.getLevelEventsById(this.stageDirectorOnDefeated) as StageDirector;
            director.beginEventSequence();
        }
        else
        {
            base.die();
        }
    }
}

using UnityEngine;

public class DungeonWaterCooler : DungeonNPC
{
    public string waterCoolerIntroFilename = "GeneralChat/water_cooler_cost";
    public string waterCoolerNotEnoughMoneyFilename = "GeneralChat/water_cooler_not_enough_money";
    public string waterCoolerMpFullFilename = "GeneralChat/water_cooler_mp_full";
    public int waterCoolerCost = 30;
    public int mpAmount = 2;

    public void activateChoice()
    {
        string displayText = string.Format("Buy {0} MP for $ {1}", this.mpAmount, this.waterCoolerCost);
        DungeonManager.instance.chatWindow.activateConfirmWindow(base.gameObject, displayText, "activateYes", "activateNo");
    }

    public void activateNo()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public void activateYes()
    {
        DungeonManager.instance.playerMoney -= this.waterCoolerCost;
        DungeonManager.instance.playerMp += this.mpAmount;
        DungeonManager.instance.spawnBlueFlyText(base.transform.position, string.Format("+{0}MP", this.mpAmount), DungeonManager.instance.playerMpText.gameObject, new Vector2(2f, -0.4f));
        DungeonManager.instance.spawnNeutralFlyText(base.transform.position, string.Format("-${0}", this.waterCoolerCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2f, -0.4f));
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public override void onChat()
    {
        ChatWindow.val0 = this.mpAmount.ToString();
        ChatWindow.val1 = this.waterCoolerCost.ToString();
        ChatWindow.val2 = DungeonManager.instance.playerMoney.ToString();
        if (DungeonManager.instance.playerMp >= DungeonManager.instance.maxPlayerMp)
        {
            this.chatFilename = this.waterCoolerMpFullFilename;
        }
        else if (this.waterCoolerCost > DungeonManager.instance.playerMoney)
        {
            this.chatFilename = this.waterCoolerNotEnoughMoneyFilename;
        }
        else
        {
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(this.activateChoice);
            this.chatFilename = this.waterCoolerIntroFilename;
        }
        base.onChat();
    }
}

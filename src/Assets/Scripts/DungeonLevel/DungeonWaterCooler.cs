/*
 * Shop tile that sells MP for money. onChat picks a chat by priority: MP full, then not enough
 * money, then the intro. Only the intro subscribes activateChoice, which opens a yes/no prompt
 * when the chat closes. Yes charges the cost, adds MP and shows both changes as flying text; both
 * answers return the game to the Running state.
 */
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
        // With the defaults this reads "Buy 2 MP for $ 30".
        string displayText = string.Format("Buy {0} MP for $ {1}", mpAmount, waterCoolerCost);
        DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, displayText, "activateYes", "activateNo");
    }

    public void activateNo()
    {
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public void activateYes()
    {
        DungeonManager.instance.playerMoney -= waterCoolerCost;
        DungeonManager.instance.playerMp += mpAmount;
        DungeonManager.instance.spawnBlueFlyText(transform.position, string.Format("+{0}MP", mpAmount), DungeonManager.instance.playerMpText.gameObject, new Vector2(2f, -0.4f));
        DungeonManager.instance.spawnNeutralFlyText(transform.position, string.Format("-${0}", waterCoolerCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2f, -0.4f));
        DungeonManager.instance.currentState = DungeonManager.GameState.Running;
    }

    public override void onChat()
    {
        ChatWindow.val0 = mpAmount.ToString();
        ChatWindow.val1 = waterCoolerCost.ToString();
        ChatWindow.val2 = DungeonManager.instance.playerMoney.ToString();
        // Full MP takes priority over money, so a player who is both full and short of money sees
        // the MP-full chat.
        if (DungeonManager.instance.playerMp >= DungeonManager.instance.maxPlayerMp)
        {
            chatFilename = waterCoolerMpFullFilename;
        }
        else if (waterCoolerCost > DungeonManager.instance.playerMoney)
        {
            chatFilename = waterCoolerNotEnoughMoneyFilename;
        }
        else
        {
            DungeonManager.instance.chatWindowCloseEvent += new DungeonManager.BasicEvent(activateChoice);
            chatFilename = waterCoolerIntroFilename;
        }
        base.onChat();
    }
}

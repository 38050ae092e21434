/*
 * Checks SaveData's slot storage by reading the written save back through a fresh SaveDict. Keys
 * carry a slot-number prefix, deleteData clears one slot only, and replaceData swaps in a whole
 * save text.
 */
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	[Fact]
	public void SlotKeysSurviveSaveAndReloadAndGoWithTheirPrefix()
	{
		SaveData.justStartedGame(0);
		SaveData.setDayNumber(1, 3);
		SaveData.setCurrentWorld(1, "Hub");
		SaveData.finishSave();

		SaveDict reloaded = new SaveDict();
		// Slot 0's in-use flag is stored under 0-slotInUse as 1.
		Assert.Equal(1, reloaded.GetInt("0-slotInUse"));
		Assert.Equal(3, reloaded.GetInt("1-dayNumber"));
		Assert.Equal("Hub", reloaded.GetString("1-currentWorld"));

		SaveData.deleteData(1);
		Assert.True(SaveData.isSlotInUse(0));
		Assert.False(new SaveDict().HasKey("1-dayNumber"));
		// A deleted slot's world reads as Start.
		Assert.Equal("Start", SaveData.getCurrentWorld(1));
	}

	[Fact]
	public void TestSavesReplaceEverySlot()
	{
		SaveData.justStartedGame(2);
		SaveData.finishSave();

		SaveData.replaceData(Resources.Load<TextAsset>("testSave").text);

		Assert.True(SaveData.isSlotInUse(0));
		Assert.True(SaveData.isSlotInUse(1));
		Assert.False(SaveData.isSlotInUse(2));
		Assert.Equal(2, SaveData.getDayNumber(1));
		Assert.Contains("auxDeckActive", SaveData.getSequenceTriggers(1));
		Assert.Equal(2700f, SaveData.getTotalPlayTime(1));
		Assert.Equal(2, new SaveDict().GetInt("1-dayNumber"));
	}
}

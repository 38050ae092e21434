/*
 * Scripts the confirm key with Input.setKey and Engine.frame and checks what InputMan reads.
 * Setting cancelConfirmUp while Return is held hides that press's release, and the next press
 * reads normally. A second down read in the same frame stays true, while the later release is
 * still hidden.
 */
using UnityEngine;
using Xunit;

public class InputTests : GameTest
{
	[Fact]
	public void AConfirmTakenByAClosingWindowIsNotSeenWhenTheKeyComesUp()
	{
		Input.setKey(KeyCode.Return, true);
		Engine.frame();
		InputMan.cancelConfirmUp = true;
		Input.setKey(KeyCode.Return, false);
		Assert.False(InputMan.GetConfirmButtonUp());
		Engine.frame();

		Input.setKey(KeyCode.Return, true);
		Assert.True(InputMan.GetConfirmButtonDown());
		Engine.frame();
		Input.setKey(KeyCode.Return, false);
		Assert.True(InputMan.GetConfirmButtonUp());
		Engine.frame();

		// a second reader in the frame the confirm was taken does not bring it back
		Input.setKey(KeyCode.Return, true);
		Assert.True(InputMan.GetConfirmButtonDown());
		InputMan.cancelConfirmUp = true;
		Assert.True(InputMan.GetConfirmButtonDown());
		Engine.frame();
		Input.setKey(KeyCode.Return, false);
		Assert.False(InputMan.GetConfirmButtonUp());
	}
}

/*
 * Runs the gym screen, where money buys permanent stat raises. Start fills each label with either
 * a price or a capped notice. Each button handler follows the same path: it refuses the purchase
 * during a transition, when money is short or when the stat is at its cap. Otherwise it takes the
 * money, raises the live stat in DungeonManager and the base stat in GlobalManager, and relabels
 * the button. It then locks every button and opens a chat, and enableAllButtons unlocks them when
 * that chat closes. The back button saves the game and transitions to the hub.
 */
using UnityEngine;

public class Gym : MonoBehaviour
{
	/// <summary>
	/// These are caps on the GlobalManager base stats. A button is offered only while its base stat
	/// is below the cap.
	/// </summary>
	public const int MAX_HP = 22;
	public const int MAX_MP = 22;
	
	public const int MAX_ROCK 		= 5;
	public const int MAX_PAPER 		= 5;
	public const int MAX_SCISSORS 	= 5;
	
	public tk2dTextMesh hpWorkoutText;
	public tk2dTextMesh mpWorkoutText;
	
	public tk2dTextMesh rockWorkoutText;
	public tk2dTextMesh paperWorkoutText;
	public tk2dTextMesh scissorsWorkoutText;
	
	public SelranexButton hpWorkoutButton;
	public SelranexButton mpWorkoutButton;
	public SelranexButton rockWorkoutButton;
	public SelranexButton paperWorkoutButton;
	public SelranexButton scissorsWorkoutButton;
	public SelranexButton backButton;
	
	/// <summary>
	/// Integer division sets the price in steps of 4 HP. A base of 10 costs 100, 14 costs 150 and
	/// 18 costs 200. At 22 the button is capped.
	/// </summary>
	protected int hpWorkoutCost()
	{
		int multiplier = (GlobalManager.instance.baseMaxHp-10) / 4;
		return 100 + (multiplier * 50);
	}
	
	/// <summary>
	/// MP rises in steps of 3. A base of 10 costs 100, 13 costs 150, 16 costs 200 and 19 costs 250.
	/// </summary>
	protected int mpWorkoutCost()
	{
		int multiplier = (GlobalManager.instance.baseMaxMp-10) / 3;
		return 100 + (multiplier * 50);
	}
	
	/// <summary>
	/// A power of 2 costs 100, 3 costs 175 and 4 costs 250. The cap is 5.
	/// </summary>
	protected int rockWorkoutCost()
	{
		int multiplier = GlobalManager.instance.baseRockPower - 2;
		return 100 + (multiplier * 75);
	}	
	
	/// <summary>
	/// A power of 2 costs 200, 3 costs 300 and 4 costs 400.
	/// </summary>
	protected int paperWorkoutCost()
	{
		int multiplier = GlobalManager.instance.basePaperPower - 2;
		return 200 + (multiplier * 100);
	}
	
	/// <summary>
	/// A power of 2 costs 150, 3 costs 200 and 4 costs 250.
	/// </summary>
	protected int scissorsWorkoutCost()
	{
		int multiplier = GlobalManager.instance.baseScissorsPower - 2;
		return 150 + (multiplier * 50);
	}
	
	/// <summary>
	/// Disabling the button components locks input while a workout chat is open.
	/// </summary>
	public void disableAllButtons()
	{
		hpWorkoutButton.enabled = false;
		mpWorkoutButton.enabled = false;
		
		rockWorkoutButton.enabled = false;
		paperWorkoutButton.enabled = false;
		scissorsWorkoutButton.enabled = false;
		
		backButton.enabled = false;
	}
	
	/// <summary>
	/// Runs as a chatWindowCloseEvent handler. It also sets the game state back to Running, which
	/// the chat is expected to have changed.
	/// </summary>
	public void enableAllButtons()
	{		
		hpWorkoutButton.enabled = true;
		mpWorkoutButton.enabled = true;
		
		rockWorkoutButton.enabled = true;
		paperWorkoutButton.enabled = true;
		scissorsWorkoutButton.enabled = true;
		
		backButton.enabled = true;
		
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
	
	// Use this for initialization
	void Start ()
	{
		// Each label is built here once and then rebuilt only by its own button handler after a
		// purchase.
		if(GlobalManager.instance.baseMaxHp >= Gym.MAX_HP)
		{
			hpWorkoutText.text = "Cardio: Unavailable (HP MAX)";
			hpWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else {
			hpWorkoutText.text = string.Format("Cardio (HP+4): ${0}", hpWorkoutCost());	
			hpWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		if(GlobalManager.instance.baseMaxMp >= Gym.MAX_MP)
		{
			mpWorkoutText.text = "Yoga: Unavailable (MP MAX)";
			mpWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else {
			mpWorkoutText.text = string.Format("Yoga (MP+3): ${0}", mpWorkoutCost());	
			mpWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		if(GlobalManager.instance.baseRockPower >= Gym.MAX_ROCK)
		{
			rockWorkoutText.text = "Bench: Unavailable (R} Max)";
			rockWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else 
		{
			// Inside string.Format the "}}" escape prints a single "}". This matches the
			// unformatted capped text, which shows "R}" directly.
			rockWorkoutText.text = string.Format("Bench (R}}+1): ${0}", rockWorkoutCost());	
			rockWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		if(GlobalManager.instance.basePaperPower >= Gym.MAX_PAPER)
		{
			paperWorkoutText.text = "Squats: Unavailable (P} MAX)";
			paperWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else {
			paperWorkoutText.text = string.Format("Squats (P}}+1): ${0}", paperWorkoutCost());	
			paperWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		if(GlobalManager.instance.baseScissorsPower >= Gym.MAX_SCISSORS)
		{
			scissorsWorkoutText.text = "Aerobics: Unavailable (S} MAX)";
			scissorsWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else {
			scissorsWorkoutText.text = string.Format("Aerobics (S}}+1): ${0}", scissorsWorkoutCost());	
			scissorsWorkoutText.color = DungeonManager.instance.playerColor;			
		}
	}
	
	/// <summary>
	/// The Transition state set below makes any repeated press return early until the scene
	/// reloads.
	/// </summary>
	public void backButtonPressed()
	{
		if(DungeonManager.instance.currentState == DungeonManager.GameState.Transition)
		{
			return;
		}
		
		// Money is recorded and the game saved before the scene changes.
		GlobalManager.instance.updateCurrentMoney();
		GlobalManager.instance.saveGame();
		
		DungeonManager.instance.playNormalClickSound();
		DungeonManager.instance.playZapSound();
			
		DungeonManager.instance.currentState = DungeonManager.GameState.Transition;
		
		// These static fields tell the next scene load to open level index 1 of the "Hub" set.
		DungeonManager.loadingSpecificLevelIndex = true;
		DungeonManager.specificLevelIndexToLoad = 1;
		DungeonManager.currentLevelSetName = "Hub";
		// The string has to stay equal to the name of the finishChangingWorld method on this
		// object.
		TransitionEffect.instance.transitionIn(this.gameObject, "finishChangingWorld", TransitionEffect.TransitionMode.Random);	
	}
	
	public void hpButtonPressed()
	{
		int cashCost = hpWorkoutCost();
		// A purchase needs three things: no transition in progress, money at least equal to the
		// cost, and the base stat below its cap.
		if(DungeonManager.instance.currentState == DungeonManager.GameState.Transition ||
				DungeonManager.instance.playerMoney < cashCost || GlobalManager.instance.baseMaxHp >= Gym.MAX_HP)
		{
			return;
		}
		
		DungeonManager.instance.playCashSound();
		DungeonManager.instance.playerMoney -= cashCost;
		
		// The cost text starts at the mouse position, flattened to z 0 so it lies on the game
		// plane.
		Vector3 flyTextSource = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		flyTextSource.z = 0;
		DungeonManager.instance.spawnNeutralFlyText(flyTextSource, string.Format("-${0}", cashCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2, -0.4f));		
		
		int amt = 4;
		// Setting Override before Play lets the gym animation take over the player's animator.
		DungeonManager.instance.player.GetComponentInChildren<Animator>().SetBool("Override",true);
		DungeonManager.instance.player.GetComponentInChildren<Animator>().Play("GymTreadmill");
		DungeonManager.instance.maxPlayerHp += amt;
		// Current HP rises along with max HP, so the player gains the full 4 right away.
		DungeonManager.instance.playerHp += amt;
		GlobalManager.instance.baseMaxHp += amt;
		
		DungeonManager.instance.spawnRedFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}MAX", amt), DungeonManager.instance.playerHealthText.gameObject, new Vector2(2, -0.4f));		
		
		if(GlobalManager.instance.baseMaxHp >= Gym.MAX_HP)
		{
			hpWorkoutText.text = "Cardio: Unavailable (HP MAX)";
			hpWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else {
			hpWorkoutText.text = string.Format("Cardio (HP+4): ${0}", hpWorkoutCost());	
			hpWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		// The buttons are locked first, then the unlock handler is hooked, then the chat opens.
		disableAllButtons();
		DungeonManager.instance.chatWindowCloseEvent += enableAllButtons;
		DungeonManager.instance.activateChatWindow("Levels/[lvl]/Chat/hp_chat_1");
	}
	
	public void mpButtonPressed()
	{
		int cashCost = mpWorkoutCost();
		if(DungeonManager.instance.currentState == DungeonManager.GameState.Transition ||
				DungeonManager.instance.playerMoney < cashCost || GlobalManager.instance.baseMaxMp >= Gym.MAX_MP)
		{
			return;
		}
		
		DungeonManager.instance.playCashSound();
		DungeonManager.instance.playerMoney -= cashCost;
		
		Vector3 flyTextSource = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		flyTextSource.z = 0;
		DungeonManager.instance.spawnNeutralFlyText(flyTextSource, string.Format("-${0}", cashCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2, -0.4f));		
		
		int amt = 3;
		DungeonManager.instance.player.GetComponentInChildren<Animator>().SetBool("Override",true);		
		DungeonManager.instance.player.GetComponentInChildren<Animator>().Play("GymYoga");
		DungeonManager.instance.maxPlayerMp += amt;
		// Only the maximum MP is raised here. Current MP is left as it is.
		GlobalManager.instance.baseMaxMp += amt;
		
		DungeonManager.instance.spawnBlueFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}MAX", amt), DungeonManager.instance.playerMpText.gameObject, new Vector2(2, -0.4f));		
		if(GlobalManager.instance.baseMaxMp >= Gym.MAX_MP)
		{
			mpWorkoutText.text = "Yoga: Unavailable (MP MAX)";
			mpWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else {
			mpWorkoutText.text = string.Format("Yoga (MP+3): ${0}", mpWorkoutCost());	
			mpWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		disableAllButtons();
		DungeonManager.instance.chatWindowCloseEvent += enableAllButtons;
		DungeonManager.instance.activateChatWindow("Levels/[lvl]/Chat/mp_chat_1");
	}
	
	
	public void rockButtonPressed()
	{
		int cashCost = rockWorkoutCost();
		if(DungeonManager.instance.currentState == DungeonManager.GameState.Transition ||
				DungeonManager.instance.playerMoney < cashCost || GlobalManager.instance.baseRockPower >= Gym.MAX_ROCK)
		{
			return;
		}
		
		DungeonManager.instance.playCashSound();
		DungeonManager.instance.playerMoney -= cashCost;
		
		Vector3 flyTextSource = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		flyTextSource.z = 0;
		DungeonManager.instance.spawnNeutralFlyText(flyTextSource, string.Format("-${0}", cashCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2, -0.4f));		
		
		int amt = 1;
		DungeonManager.instance.player.GetComponentInChildren<Animator>().SetBool("Override",true);		
		DungeonManager.instance.player.GetComponentInChildren<Animator>().Play("GymBench");	
		DungeonManager.instance.playerRockPower += amt;
		GlobalManager.instance.baseRockPower += amt;
		// The format "+{0}}}" prints "+1}" when the amount is 1.
		DungeonManager.instance.spawnRedFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}}}", amt), DungeonManager.instance.weaponStats.rockText.gameObject, new Vector2(0, -0.4f));		
		
		if(GlobalManager.instance.baseRockPower >= Gym.MAX_ROCK)
		{
			rockWorkoutText.text = "Bench: Unavailable (R} Max)";
			rockWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else 
		{
			rockWorkoutText.text = string.Format("Bench (R}}+1): ${0}", rockWorkoutCost());	
			rockWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		disableAllButtons();
		DungeonManager.instance.chatWindowCloseEvent += enableAllButtons;
		DungeonManager.instance.activateChatWindow("Levels/[lvl]/Chat/rock_chat_1");
	}
	
	/// <summary>
	/// This follows the same purchase steps as rockButtonPressed, but for paper power.
	/// </summary>
	public void paperButtonPressed()
	{
		int cashCost = paperWorkoutCost();
		if(DungeonManager.instance.currentState == DungeonManager.GameState.Transition ||
				DungeonManager.instance.playerMoney < cashCost || GlobalManager.instance.basePaperPower >= Gym.MAX_PAPER)
		{
			return;
		}
		DungeonManager.instance.playCashSound();
		DungeonManager.instance.playerMoney -= cashCost;
		
		Vector3 flyTextSource = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		flyTextSource.z = 0;
		DungeonManager.instance.spawnNeutralFlyText(flyTextSource, string.Format("-${0}", cashCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2, -0.4f));		
		
		int amt = 1;
		DungeonManager.instance.player.GetComponentInChildren<Animator>().SetBool("Override",true);		
		DungeonManager.instance.player.GetComponentInChildren<Animator>().Play("GymSquat");
		DungeonManager.instance.playerPaperPower += amt;
		GlobalManager.instance.basePaperPower += amt;
		DungeonManager.instance.spawnRedFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}}}", amt), DungeonManager.instance.weaponStats.paperText.gameObject, new Vector2(0, -0.4f));		
		
		if(GlobalManager.instance.basePaperPower >= Gym.MAX_PAPER)
		{
			paperWorkoutText.text = "Squats: Unavailable (P} MAX)";
			paperWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else {
			paperWorkoutText.text = string.Format("Squats (P}}+1): ${0}", paperWorkoutCost());	
			paperWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		disableAllButtons();
		DungeonManager.instance.chatWindowCloseEvent += enableAllButtons;
		DungeonManager.instance.activateChatWindow("Levels/[lvl]/Chat/paper_chat_1");		
	}
	
	/// <summary>
	/// This follows the same purchase steps as rockButtonPressed, but for scissors power.
	/// </summary>
	public void scissorsButtonPressed()
	{
		int cashCost = scissorsWorkoutCost();
		if(DungeonManager.instance.currentState == DungeonManager.GameState.Transition ||
				DungeonManager.instance.playerMoney < cashCost || GlobalManager.instance.baseScissorsPower >= Gym.MAX_SCISSORS)
		{
			return;
		}
		DungeonManager.instance.playCashSound();
		DungeonManager.instance.playerMoney -= cashCost;
		
		Vector3 flyTextSource = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		flyTextSource.z = 0;
		DungeonManager.instance.spawnNeutralFlyText(flyTextSource, string.Format("-${0}", cashCost), DungeonManager.instance.playerMoneyText.gameObject, new Vector2(2, -0.4f));		
		
		int amt = 1;
		DungeonManager.instance.player.GetComponentInChildren<Animator>().SetBool("Override",true);		
		DungeonManager.instance.player.GetComponentInChildren<Animator>().Play("GymJump");
		DungeonManager.instance.playerScissorsPower += amt;
		GlobalManager.instance.baseScissorsPower += amt;
		DungeonManager.instance.spawnRedFlyText(DungeonManager.instance.player.transform.position, string.Format("+{0}}}", amt), DungeonManager.instance.weaponStats.scissorsText.gameObject, new Vector2(0, -0.4f));		
		
		if(GlobalManager.instance.baseScissorsPower >= Gym.MAX_SCISSORS)
		{
			scissorsWorkoutText.text = "Aerobics: Unavailable (S} MAX)";
			scissorsWorkoutText.color = DungeonManager.instance.neutralColor;
		}
		else {
			scissorsWorkoutText.text = string.Format("Aerobics (S}}+1): ${0}", scissorsWorkoutCost());	
			scissorsWorkoutText.color = DungeonManager.instance.playerColor;
		}
		
		disableAllButtons();
		DungeonManager.instance.chatWindowCloseEvent += enableAllButtons;
		DungeonManager.instance.activateChatWindow("Levels/[lvl]/Chat/scissors_chat_1");		
	}
	
	public void finishChangingWorld()
	{
		// The scene reload reads the static level fields set in backButtonPressed.
		DungeonLoader.instance.reloadDungeonScene();
		TransitionEffect.instance.transitionOut();
	}
}

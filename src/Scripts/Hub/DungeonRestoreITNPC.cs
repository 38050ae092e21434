/*
 * Lets the player restore the deck and discard pile to their saved floor state and refill the
 * linked printers, shredders and filers. Start finds each listed tile ID through DungeonManager
 * and records its numUses at that moment. Chatting subscribes activateChoice to the chat-close
 * event, so closing the chat opens a yes/no window that calls activateYes or activateNo by name on
 * this object. Yes copies the saved lists back, refreshes the deck, and restores each device's
 * recorded count with a zap effect. Both answers return the game to Running.
 */
using UnityEngine;

public class DungeonRestoreITNPC : DungeonNPC
{
	public string[] printerIDs;
	/// <summary>
	/// Parallel arrays: _printers[i] and _printerStartQuantities[i] belong to printerIDs[i]. They
	/// stay null when printerIDs is null or empty, and the shredder and filer arrays work the same
	/// way.
	/// </summary>
	protected DungeonPrinter[] _printers;
	protected int[] _printerStartQuantities;
	
	public string[] shredderIDs;
	protected DungeonShredder[] _shredders;
	protected int[] _shredderStartQuantities;
	
	public string[] filerIDs;
	protected DungeonFrontFiler[] _filers;
	protected int[] _filerStartQuantities;
	
	public GameObject zapPrefab;
	
	void Start()
	{
		if ((printerIDs != null) && (printerIDs.Length > 0))
		{
			_printers = new DungeonPrinter[printerIDs.Length];
			_printerStartQuantities = new int[printerIDs.Length];
			
			for (int i=0; i < printerIDs.Length; i++)
			{
				// Counts are captured at Start, so a restore goes back to the count at scene
				// start, not at chat time.
				DungeonPrinter dp = DungeonManager.instance.findTileWithID(printerIDs[i]) as DungeonPrinter;
				_printers[i] = dp;
				_printerStartQuantities[i] = dp.numUses;
			}
		}
		
		if ((shredderIDs != null) && (shredderIDs.Length > 0))
		{
			_shredders = new DungeonShredder[shredderIDs.Length];
			_shredderStartQuantities = new int[shredderIDs.Length];
			
			for (int i=0; i < shredderIDs.Length; i++)
			{
				DungeonShredder ds = DungeonManager.instance.findTileWithID(shredderIDs[i]) as DungeonShredder;
				_shredders[i] = ds;
				_shredderStartQuantities[i] = ds.numUses;
			}
		}
		
		if ((filerIDs != null) && (filerIDs.Length > 0))
		{
			_filers = new DungeonFrontFiler[filerIDs.Length];
			_filerStartQuantities = new int[filerIDs.Length];
			
			for (int i=0; i < filerIDs.Length; i++)
			{
				DungeonFrontFiler df = DungeonManager.instance.findTileWithID(filerIDs[i]) as DungeonFrontFiler;
				_filers[i] = df;
				_filerStartQuantities[i] = df.numUses;
			}
		}
	}
	
	public override void onChat()
	{	
		// Subscribed before the chat opens, so the confirm window follows the close of this chat.
		DungeonManager.instance.chatWindowCloseEvent += activateChoice;
		base.onChat();
	}
	
	public void activateChoice()
	{
		// These strings match this class's method names, so renaming either method means changing
		// them here too.
		DungeonManager.instance.chatWindow.activateConfirmWindow(gameObject, 
																 "Reboot deck to reboot all equipment?",
																 "activateYes", "activateNo");
	}
	
	public void activateNo()
	{
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
	
	public void activateYes()
	{
		// first, reset the current deck
		DungeonManager.instance.currentDeck.Clear();
		// The lists are cleared and refilled in place, so the list objects themselves stay the
		// same.
		foreach (string card in DungeonManager.instance.savedFloorCurrentDeck)
		{
			DungeonManager.instance.currentDeck.Add(card);
		}

		DungeonManager.instance.currentDiscard.Clear();
		foreach (string card in DungeonManager.instance.savedFloorCurrentDiscard)
		{
			DungeonManager.instance.currentDiscard.Add(card);
		}
		
		// next, update everyone	
		DungeonManager.instance.deck.updateDeck();

		// Each loop indexes the arrays built in Start, and the same null-or-empty guard keeps
		// those arrays from being read when they were never created.
		if ((printerIDs != null) && (printerIDs.Length > 0))
		{	
			for (int i=0; i < printerIDs.Length; i++)
			{
				_printers[i].resetUsedSprite();
				// Restores the count recorded in Start. For example, a printer with 2 uses at
				// start and 0 now goes back to 2.
				_printers[i].numUses = _printerStartQuantities[i];
				
				// spawn a zap
				GameObject.Instantiate(zapPrefab,
							   		   _printers[i].transform.position - Vector3.forward,
							           Quaternion.identity);
			}
		}
		
		if ((shredderIDs != null) && (shredderIDs.Length > 0))
		{	
			for (int i=0; i < shredderIDs.Length; i++)
			{
				_shredders[i].resetUsedSprite();
				_shredders[i].numUses = _shredderStartQuantities[i];
				
				// spawn a zap
				GameObject.Instantiate(zapPrefab,
							   		   _shredders[i].transform.position - Vector3.forward,
							           Quaternion.identity);
			}
		}
		
		if ((filerIDs != null) && (filerIDs.Length > 0))
		{	
			for (int i=0; i < filerIDs.Length; i++)
			{
				_filers[i].resetUsedSprite();
				_filers[i].numUses = _filerStartQuantities[i];
				
				// spawn a zap
				GameObject.Instantiate(zapPrefab,
							   		   _filers[i].transform.position - Vector3.forward,
							           Quaternion.identity);
			}
		}
		
		DungeonManager.instance.playZapSound();
		DungeonManager.instance.currentState = DungeonManager.GameState.Running;
	}
}

using UnityEngine;
using System.Xml;
using System.Collections.Generic;

/// <summary>
/// Let's see how moving this stuff into its own director class goes!
/// </summary>
public class DreamEmailStageDirector : StageDirector {
	public ComputerWindow computerWindow;
	/// <summary>
	/// Set by waitForComputerToClose and cleared only by computerWindowClosed. currentEventDone
	/// reports that event finished once it is cleared.
	/// </summary>
	protected bool _waitingForComputerToClose = false;
	/// <summary>
	/// Holds every email path added so far. The whole list is re-sent on each add, so the window
	/// always shows all of them.
	/// </summary>
	protected List<string> _currentEmails = new List<string>();

	/// <summary>
	/// Start the given eventToStart.
	/// </summary>
	/// <param name="eventToStart">Event to start.</param>
	protected override void startEvent(XmlElement eventToStart) {
		if (eventToStart.Name == "openComputer") {
			// The window opens with no emails. They arrive through later addEmail or
			// addTrailerEmail events.
			string[] testEmail = new string[] {};
			computerWindow.activateComputerWindow(this.gameObject, testEmail, true, true);
			startNextEvent();
		} else if (eventToStart.Name == "addEmail") {
			string emailPath = "Levels/Dream/Emails/"+eventToStart.GetAttribute ("email");
			_currentEmails.Add(emailPath);
			// use resetEmails instead of addEmail incase any emails were removed between windows
			computerWindow.resetEmails(_currentEmails.ToArray()); 
			startNextEvent();
		} else if (eventToStart.Name == "addTrailerEmail") {
			string emailPath = "Levels/Trailer/Emails/"+eventToStart.GetAttribute ("email");
			_currentEmails.Add(emailPath);
			// use resetEmails instead of addEmail incase any emails were removed between windows
			computerWindow.resetEmails(_currentEmails.ToArray()); 
			startNextEvent();
		} else if (eventToStart.Name == "deactivateComputerButtons") {
			computerWindow.deactivateButtons();
			startNextEvent();
		} else if (eventToStart.Name == "reactivateComputerButtons") {
			computerWindow.reactivateCloseButtons();
			startNextEvent();
		} else if (eventToStart.Name == "waitForComputerToClose") {
			// No startNextEvent here. The sequence stays on this event until the window reports it
			// closed.
			_waitingForComputerToClose = true;
		} else {
			base.startEvent(eventToStart);
		}
	}

	/// <summary>
	/// Is the current event done?
	/// </summary>
	/// <returns><c>true</c>, if event done was currented, <c>false</c> otherwise.</returns>
	protected override bool currentEventDone() {
		if (_currentEvent == null) {
			return false;
		}
		
		if (_currentEvent.Name == "waitForComputerToClose") {
			return !_waitingForComputerToClose;
		}
		
		return base.currentEventDone();
	}

	/// <summary>
	/// Handler for when the computerWindow closes (called by ComputerWindow).
	/// </summary>
	public void computerWindowClosed() {
		_waitingForComputerToClose = false;
	}
}

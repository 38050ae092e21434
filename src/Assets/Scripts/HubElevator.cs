/*
 * Builds the hub elevator's floor buttons from the day number and completed sequence triggers. A
 * script event named spawnLevelButtons starts the build. Each button is stacked below the last at
 * a fixed spacing. The back button is pushed down to stay clear of the stack, and the whole
 * elevator shifts up once the list grows long.
 */
using UnityEngine;
using System.Xml;

public class HubElevator : StageDirector
{
	public float elevatorButtonX = 4.8f;
	public float elevatorButtonStartY = 3.5f;
	public float elevatorButtonYDistance = 2.0f;
	
	public Transform backButton;
	
	public GameObject levelButtonPrefab;
	
	/// <summary>
	/// This is the y of the next button. It is reset to the start y at the beginning of each build.
	/// </summary>
	protected float _currentButtonY;
	
	/// <summary>
	/// This counter is not reset in spawnLevelButtons.
	/// </summary>
	protected int _buttonCount;
	
	protected void spawnLevelButtons()
	{
		GlobalAudio.instance.fadeOutDungeonAudio();
		
		_currentButtonY = elevatorButtonStartY;
		
		// Day 1 offers only the HR floor. From day 2 on, the Gym comes first and is drawn in the
		// enemy colour.
		if(GlobalManager.instance.dayNumber == 1)
		{
			spawnElevatorButton("Test", "F3. HR Department");
		}
		else
		{
		
			spawnElevatorButton("Gym", "B2. Gym (improve stats)", true);
			
			// At most one story floor is added, chosen in order: Finale, then Legal, then Escort.
			// Escort needs both IT and Networking to be complete.
			if(GlobalManager.instance.haveWeSeenSequenceTrigger("Legal-complete"))
			{
				spawnElevatorButton("Finale", "F500. Executive Suite");
			}
			else if(GlobalManager.instance.haveWeSeenSequenceTrigger("Dream-complete"))
			{
				spawnElevatorButton("Legal", "FXI. Legal");
			}
			else if(GlobalManager.instance.haveWeSeenSequenceTrigger("IT-complete") &&
				GlobalManager.instance.haveWeSeenSequenceTrigger("Networking-complete"))
			{
				spawnElevatorButton("Escort", "F14. Marketing");	
			}
			
			if(!GlobalManager.instance.haveWeSeenSequenceTrigger("Tower2-complete"))
			{
				spawnElevatorButton("Tower2", "B1. Security Desk");	
			}
			
			if(!GlobalManager.instance.haveWeSeenSequenceTrigger("Production-complete"))
			{
				spawnElevatorButton("Production", "F4. Production");	
			}
			
			// From day 4, Networking appears until it is complete. Accounting is offered first,
			// and IT only after Accounting is done.
			if(GlobalManager.instance.dayNumber >= 4)
			{
				if(!GlobalManager.instance.haveWeSeenSequenceTrigger("Networking-complete"))
				{
					spawnElevatorButton("Networking", "F666. Hellmouth");	
				}
				
				
				if(!GlobalManager.instance.haveWeSeenSequenceTrigger("Accounting-complete"))
				{
					spawnElevatorButton("Accounting", "F22. Accounting");
				}
				else if(!GlobalManager.instance.haveWeSeenSequenceTrigger("IT-complete"))
				{
					spawnElevatorButton("IT", "B22. IT");	
				}
			}
		}
		
		// Dev mode adds IT and Dream to whatever is already listed, so IT can appear twice.
		if(GlobalManager.devMode)
		{
			spawnElevatorButton("IT", "B22. IT");
			spawnElevatorButton("Dream", "Dream");
		}
	}
	
	protected void spawnElevatorButton(string buttonWorldName, string buttonLabel, bool useRedColor = false)
	{
		_buttonCount++;
		
		// Once a button comes within 0.8 of the back button, the back button moves one spacing
		// below it. With a start of 3.5, a spacing of 2 and the back button at -2, buttons sit at
		// 3.5, 1.5 and -0.5. The fourth, at -2.5, pushes the back button to -4.5.
		if(_currentButtonY <= backButton.localPosition.y + 0.8f)
		{
			float newBackY = _currentButtonY - elevatorButtonYDistance;
			backButton.localPosition = new Vector3(backButton.localPosition.x, newBackY, backButton.localPosition.z);
		}
		GameObject newButton = Instantiate(levelButtonPrefab) as GameObject;
		newButton.transform.parent = this.transform;
		newButton.transform.localPosition = new Vector3(elevatorButtonX, _currentButtonY, 0);
		newButton.GetComponent<WorldAccessButton>().worldToAccess = buttonWorldName;
		newButton.GetComponentInChildren<tk2dTextMesh>().text = buttonLabel;
		
		if(useRedColor)
		{
			newButton.GetComponentInChildren<tk2dTextMesh>().color = DungeonManager.instance.enemyColor;
		}
		
		_currentButtonY -= elevatorButtonYDistance;
		
		// From the sixth button on, each new button lifts the elevator by one spacing.
		if(_buttonCount >= 6)
		{
			this.transform.position += Vector3.up * elevatorButtonYDistance;
		}
	}
	
	protected override void startEvent(XmlElement eventToStart)
	{
		if(eventToStart.Name == "spawnLevelButtons")
		{
			spawnLevelButtons();
			startNextEvent();	
		}
		else
		{
			base.startEvent(eventToStart);
		}
	}
}

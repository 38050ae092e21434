/*
 * Presents one newly gained spell and, on close, stores it in the first free of the three
 * DungeonManager spell slots and sets the game state back to Running. When all three slots are
 * full it hands the spell to the trap window instead, which reports back through trapWindowClosed;
 * 0.35 s later the game resumes and the trap window's buttons are purged.
 */
using UnityEngine;
using System;


	public class SpellGainWindow : MonoBehaviour
	{
		public SpriteRenderer spellSprite;
		public tk2dTextMesh spellNameText;
		public tk2dTextMesh spellDescriptionText;
		
		protected bool _isUp;
		
		protected bool _waitOneFrame;
		protected string _spellID;
		protected bool _forceSpell;
		
		
		public void activateWindow( string spellID, bool tweenUp = true, bool forceSpell = false )
		{
			string spellName = CardsDatabase.getAttribute( spellID, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spellID, "SpecialValue" ) );
			spellNameText.text = spellName;
			
			string description = CardsDatabase.getAttribute( spellID, "Description" );
			spellDescriptionText.text = description;
			
			
			// The icon is loaded from Resources under Cards/Sprites using the spell's Sprite
			// attribute.
			string sprite = CardsDatabase.getAttribute( spellID, "Sprite" );
			string iconPath = string.Format( "Cards/Sprites/{0}", sprite );
			spellSprite.sprite = Resources.Load<Sprite>( iconPath );
			
			
			// If already up the window stays in place and only its contents change; otherwise it
			// tweens to y 0 or snaps there.
			if( !_isUp )
			{	
				if( tweenUp )
				{
					iTween.MoveTo( gameObject, iTween.Hash( "y", 0f, "time", 0.25f ) );
				}
				else
				{
					transform.position = new Vector3( transform.position.x, 0f, transform.position.z );
				}
			}
			_isUp = true;
			
			_spellID = spellID;
			_forceSpell = forceSpell;
		}
		
		
		public void closeButtonPressed()
		{
			if( _isUp )
			{	
				DungeonManager.instance.playNormalClickSound();
				
				_isUp = false;
				iTween.MoveTo( gameObject, iTween.Hash( "y", -20, "time", 0.25f ) );
				
				// A slot counts as free when its ID is null or empty.
				bool spell1Set = DungeonManager.instance.spellID1 != null && DungeonManager.instance.spellID1 != string.Empty;
				bool spell2Set = DungeonManager.instance.spellID2 != null && DungeonManager.instance.spellID2 != string.Empty;
				bool spell3Set = DungeonManager.instance.spellID3 != null && DungeonManager.instance.spellID3 != string.Empty;
				
				bool allSlotsFilled = spell1Set && spell2Set && spell3Set;
				
				// Only the lowest free slot receives the spell; e.g. slot 1 filled and slot 2
				// empty puts it in slot 2.
				if( !allSlotsFilled )
				{
					if( !spell1Set )
					{
						DungeonManager.instance.spellID1 = _spellID;
					}
					else if( !spell2Set )
					{
						DungeonManager.instance.spellID2 = _spellID;
					}
					else if( !spell3Set )
					{
						DungeonManager.instance.spellID3 = _spellID;
					}
					
					DungeonManager.instance.currentState = DungeonManager.GameState.Running;
				}
				else
				{
					// Passes this object so the trap window can call trapWindowClosed; _forceSpell
					// is forwarded unchanged.
					DungeonManager.instance.trapWindow.activateSpellGainWindow( gameObject, _spellID, _forceSpell );
				}
			}
		}
		

		public void trapWindowClosed()
		{
			Invoke( "finishTrapWindowClosed", 0.35f );
		}
		
		
		public void finishTrapWindowClosed()
		{
			DungeonManager.instance.currentState = DungeonManager.GameState.Running;
			DungeonManager.instance.trapWindow.purgeAllButtons();
		}
	}

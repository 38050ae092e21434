/*
 * Lets the player change which earned spells fill the three active DungeonManager slots.
 * activateSpellSwitcher loads the current slots and fills the inventory slots with earned spells
 * not currently held. A slot button moves its spell into the first empty inventory slot, and
 * maybeFillWithSpell puts a spell into the first empty active slot, starting its icon at a given
 * position. Edits live in the local ID fields until deactivateSpellSwitcher writes them back
 * packed toward slot 1. While up, Update shows tooltips and eases each visible icon to its home
 * position, which gives the fly-in animation.
 */
using UnityEngine;
using System;


	public class SpellSwitcher : MonoBehaviour
	{
		public GameObject spell1Obj;
		public GameObject spell2Obj;
		public GameObject spell3Obj;
		protected tk2dTextMesh _spell1Text;
		protected tk2dTextMesh _spell2Text;
		protected tk2dTextMesh _spell3Text;
		
		public SpriteRenderer spell1Sprite;
		public SpriteRenderer spell2Sprite;
		public SpriteRenderer spell3Sprite;
		
		protected SelranexButton _spell1Button;
		protected SelranexButton _spell2Button;
		protected SelranexButton _spell3Button;
		
		protected Collider2D _spell1Collider;
		protected Collider2D _spell2Collider;
		protected Collider2D _spell3Collider;
		
		/// <summary>
		/// Home local positions of the icons, captured on the first activation only, so later
		/// activations keep the original layout even if an icon was moved.
		/// </summary>
		protected Vector3 _spell1IconPos;
		protected Vector3 _spell2IconPos;
		protected Vector3 _spell3IconPos;
		
		/// <summary>
		/// Earned spells not in an active slot are written here in order and the remaining slots
		/// are cleared.
		/// </summary>
		public SpellSwitcherSlot[] inventorySlots;
		
		protected bool _alreadyActivated = false;
		
		/// <summary>
		/// Working copies of the active slots, changed by the button handlers and
		/// maybeFillWithSpell and written back only by deactivateSpellSwitcher.
		/// </summary>
		protected string _spell1ID;
		protected string _spell2ID;
		protected string _spell3ID;
		
		protected bool _isUp;
		
		
		public bool isUp
		{
			get { return _isUp; }
		}
		
		
		public void activateSpellSwitcher()
		{
			_isUp = true;
			if( !_alreadyActivated )
			{
				_spell1IconPos = spell1Sprite.transform.localPosition;
				_spell2IconPos = spell2Sprite.transform.localPosition;
				_spell3IconPos = spell3Sprite.transform.localPosition;
			}
			_alreadyActivated = true;
			
			_spell1Text = spell1Obj.GetComponentInChildren<tk2dTextMesh>();
			_spell2Text = spell2Obj.GetComponentInChildren<tk2dTextMesh>();
			_spell3Text = spell3Obj.GetComponentInChildren<tk2dTextMesh>();
			
			_spell1Button = spell1Obj.GetComponentInChildren<SelranexButton>();
			_spell2Button = spell2Obj.GetComponentInChildren<SelranexButton>();
			_spell3Button = spell3Obj.GetComponentInChildren<SelranexButton>();
			
			_spell1Collider = spell1Obj.GetComponentInChildren<Collider2D>();
			_spell2Collider = spell2Obj.GetComponentInChildren<Collider2D>();
			_spell3Collider = spell3Obj.GetComponentInChildren<Collider2D>();
			
			// An empty ID hides the icon, shows None and disables that slot's button.
			string spell = DungeonManager.instance.spellID1;
			_spell1ID = spell;
			if( spell != string.Empty )
			{
				string sprite = CardsDatabase.getAttribute( spell, "Sprite" );
				string iconPath = string.Format( "Cards/Sprites/{0}", sprite );
				spell1Sprite.sprite = Resources.Load<Sprite>( iconPath );
				spell1Sprite.enabled = true;
				
				_spell1Text.text = CardsDatabase.getAttribute( spell, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spell, "SpecialValue" ) );
				
				_spell1Button.enabled = true;
			}
			else
			{
				spell1Sprite.enabled = false;
				
				_spell1Text.text = "None";
				
				_spell1Button.enabled = false;
			}
			
			spell = DungeonManager.instance.spellID2;
			_spell2ID = spell;
			if( spell != string.Empty )
			{
				string sprite = CardsDatabase.getAttribute( spell, "Sprite" );
				string iconPath = string.Format( "Cards/Sprites/{0}", sprite );
				spell2Sprite.sprite = Resources.Load<Sprite>( iconPath );
				spell2Sprite.enabled = true;
				
				_spell2Text.text = CardsDatabase.getAttribute( spell, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spell, "SpecialValue" ) );
				
				_spell2Button.enabled = true;
			}
			else
			{
				spell2Sprite.enabled = false;
				
				_spell2Text.text = "None";
				
				_spell2Button.enabled = false;
			}
			
			spell = DungeonManager.instance.spellID3;
			_spell3ID = spell;
			if( spell != string.Empty )
			{
				string sprite = CardsDatabase.getAttribute( spell, "Sprite" );
				string iconPath = string.Format( "Cards/Sprites/{0}", sprite );
				spell3Sprite.sprite = Resources.Load<Sprite>( iconPath );
				spell3Sprite.enabled = true;
				
				_spell3Text.text = CardsDatabase.getAttribute( spell, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spell, "SpecialValue" ) );
				
				_spell3Button.enabled = true;
			}
			else
			{
				spell3Sprite.enabled = false;
				
				_spell3Text.text = "None";
				
				_spell3Button.enabled = false;
			}
			
			int index = 0;			
			// index advances only when a spell is placed, so inventory fills from slot 0; e.g.
			// earned A, B, C with B held puts A in slot 0, C in slot 1 and empties the rest.
			foreach( string earnedSpell in GlobalManager.instance.earnedSpells )
			{
				if( !DungeonManager.instance.hasSpellCurrently( earnedSpell ) )
				{
					inventorySlots[index].fillWithSpell( earnedSpell );
					++index;
				}
			}
			
			for( ; index < inventorySlots.Length; ++index )
			{
				inventorySlots[index].fillWithSpell( string.Empty );
			}
		}
		
		
		public void deactivateSpellSwitcher()
		{
			_isUp = false;
			// Counts the non-empty local slots so each goes to the next DungeonManager slot in
			// order. Example: local (empty, X, Y) writes X to spellID1 and Y to spellID2,
			// updatedSlots ends at 2, and spellID3 is cleared below.
			int updatedSlots = 0;
			
			if( _spell1ID != string.Empty )
			{
				DungeonManager.instance.spellID1 = _spell1ID;
				++updatedSlots;
			}
			
			if( _spell2ID != string.Empty )
			{
				if( updatedSlots == 0 )
				{
					DungeonManager.instance.spellID1 = _spell2ID;
				}
				else if( updatedSlots == 1 )
				{
					DungeonManager.instance.spellID2 = _spell2ID;
				}
				
				++updatedSlots;
			}
			
			if( _spell3ID != string.Empty )
			{
				if( updatedSlots == 0 )
				{
					DungeonManager.instance.spellID1 = _spell3ID;	
				}
				else if( updatedSlots == 1 )
				{
					DungeonManager.instance.spellID2 = _spell3ID;
				}
				else if( updatedSlots == 2 )
				{
					DungeonManager.instance.spellID3 = _spell3ID;
				}
				
				++updatedSlots;
			}
			
			// Clears each DungeonManager slot after the last one written; with no spells all three
			// become empty.
			if( updatedSlots <= 2 )
			{
				DungeonManager.instance.spellID3 = string.Empty;
			}
			
			if( updatedSlots <= 1 )
			{
				DungeonManager.instance.spellID2 = string.Empty;
			}
			
			if( updatedSlots <= 0 )
			{
				DungeonManager.instance.spellID1 = string.Empty;
			}
		}
		
		
		/// <summary>
		/// Moves slot 1's spell into the first empty inventory slot, animating from the icon's
		/// world position; if no inventory slot is empty nothing changes. The slot 2 and 3 handlers
		/// work the same way.
		/// </summary>
		public void spell1ButtonPressed()
		{
			if( _spell1ID != string.Empty )
			{
				SpellSwitcherSlot firstEmptySlot = null;
				
				foreach( SpellSwitcherSlot inventorySlot in inventorySlots )
				{
					if( inventorySlot.isEmpty )
					{
						firstEmptySlot = inventorySlot;

						break;
					}
				}
				
				if( firstEmptySlot != null )
				{
					DungeonManager.instance.playComputerClickSound();
					
					firstEmptySlot.moveInSpell( _spell1ID, spell1Sprite.transform.position );
					
					spell1Sprite.enabled = false;
					_spell1Text.text = "None";
					_spell1Button.enabled = false;
					
					// Clearing the ID frees the slot for maybeFillWithSpell and leaves it out of
					// what deactivateSpellSwitcher writes back.
					_spell1ID = string.Empty;
				}
			}
		}
		
		
		public void spell2ButtonPressed()
		{
			if( _spell2ID != string.Empty )
			{
				SpellSwitcherSlot firstEmptySlot = null;
				
				foreach( SpellSwitcherSlot inventorySlot in inventorySlots )
				{
					if( inventorySlot.isEmpty )
					{
						firstEmptySlot = inventorySlot;

						break;
					}
				}
				
				if( firstEmptySlot != null )
				{
					DungeonManager.instance.playComputerClickSound();
					
					firstEmptySlot.moveInSpell( _spell2ID, spell2Sprite.transform.position );
					
					spell2Sprite.enabled = false;
					_spell2Text.text = "None";
					_spell2Button.enabled = false;
					
					_spell2ID = string.Empty;
				}
			}
		}
		
		
		public void spell3ButtonPressed()
		{
			if( _spell3ID != string.Empty )
			{
				SpellSwitcherSlot firstEmptySlot = null;
				
				foreach( SpellSwitcherSlot inventorySlot in inventorySlots )
				{
					if( inventorySlot.isEmpty )
					{
						firstEmptySlot = inventorySlot;

						break;
					}
				}
				
				if( firstEmptySlot != null )
				{
					DungeonManager.instance.playComputerClickSound();
					
					firstEmptySlot.moveInSpell( _spell3ID, spell3Sprite.transform.position );
					
					spell3Sprite.enabled = false;
					_spell3Text.text = "None";
					_spell3Button.enabled = false;
					
					_spell3ID = string.Empty;
				}
			}
		}
		
		
		/// <summary>
		/// Fills the lowest-numbered empty active slot and returns true, or returns false when all
		/// three are taken. The icon starts at iconPosition and Update eases it to its home
		/// position.
		/// </summary>
		public bool maybeFillWithSpell( string spellID, Vector2 iconPosition )
		{
			if( _spell1ID == string.Empty )
			{
				string sprite = CardsDatabase.getAttribute( spellID, "Sprite" );
				string iconPath = string.Format( "Cards/Sprites/{0}", sprite );
				spell1Sprite.sprite = Resources.Load<Sprite>( iconPath );
				spell1Sprite.enabled = true;
				
				_spell1Text.text = CardsDatabase.getAttribute( spellID, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spellID, "SpecialValue" ) );
				
				_spell1Button.enabled = true;
				
				// Only x and y come from iconPosition; the icon keeps its own z.
				spell1Sprite.transform.position = new Vector3( iconPosition.x, iconPosition.y, spell1Sprite.transform.position.z );
				
				_spell1ID = spellID;
				
				return true;
			}
			else if( _spell2ID == string.Empty )
			{
				string sprite = CardsDatabase.getAttribute( spellID, "Sprite" );
				string iconPath = string.Format( "Cards/Sprites/{0}", sprite );
				spell2Sprite.sprite = Resources.Load<Sprite>( iconPath );
				spell2Sprite.enabled = true;
				
				_spell2Text.text = CardsDatabase.getAttribute( spellID, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spellID, "SpecialValue" ) );
				
				_spell2Button.enabled = true;
				
				spell2Sprite.transform.position = new Vector3( iconPosition.x, iconPosition.y, spell2Sprite.transform.position.z );
				
				_spell2ID = spellID;
				
				return true;
			}
			else if( _spell3ID == string.Empty )
			{
				string sprite = CardsDatabase.getAttribute( spellID, "Sprite" );
				string iconPath = string.Format( "Cards/Sprites/{0}", sprite );
				spell3Sprite.sprite = Resources.Load<Sprite>( iconPath );
				spell3Sprite.enabled = true;
				
				_spell3Text.text = CardsDatabase.getAttribute( spellID, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spellID, "SpecialValue" ) );
				
				_spell3Button.enabled = true;
				
				spell3Sprite.transform.position = new Vector3( iconPosition.x, iconPosition.y, spell3Sprite.transform.position.z );
				
				_spell3ID = spellID;
				
				return true;
			}
			
			return false;
		}
		
		
		void Update()
		{
			if( _isUp )
			{	
				Vector2 mousePos = InputCamera.main.ScreenToWorldPoint( Input.mousePosition );
				
				// Checked by ID because this class never toggles the colliders, only the buttons.
				if( _spell1ID != string.Empty && _spell1Collider.OverlapPoint( mousePos ) )
				{
					// Tooltips sit 1 unit right and 0.8 up from the slot, at the z of
					// DungeonManager's tooltip object.
					Vector3 position = new Vector3( spell1Obj.transform.position.x + 1f, spell1Obj.transform.position.y + .8f, DungeonManager.instance.tooltip.transform.position.z );
					DungeonManager.instance.expandableTooltip.activateTooltip( CardsDatabase.getAttribute( _spell1ID, "Description" ), position, ExpandableTooltip.Alignment.Above );
				}
				
				if( _spell2ID != string.Empty && _spell2Collider.OverlapPoint( mousePos ) )
				{
					Vector3 position = new Vector3( spell2Obj.transform.position.x + 1f, spell2Obj.transform.position.y + .8f, DungeonManager.instance.tooltip.transform.position.z );
					DungeonManager.instance.expandableTooltip.activateTooltip( CardsDatabase.getAttribute( _spell2ID, "Description" ), position, ExpandableTooltip.Alignment.Above );
				}
				
				if( _spell3ID != string.Empty && _spell3Collider.OverlapPoint( mousePos ) )
				{
					Vector3 position = new Vector3( spell3Obj.transform.position.x + 1f, spell3Obj.transform.position.y + .8f, DungeonManager.instance.tooltip.transform.position.z );
					DungeonManager.instance.expandableTooltip.activateTooltip( CardsDatabase.getAttribute( _spell3ID, "Description" ), position, ExpandableTooltip.Alignment.Above );
				}

				if( spell1Sprite.enabled )
				{
					// Each frame covers a fraction 20 × deltaTime of the remaining distance, about
					// a third at 60 fps, so the icon moves fast and slows near home; at very low
					// frame rates Lerp clamps the fraction to 1 and the icon lands on home.
					Vector2 result = Vector2.Lerp( spell1Sprite.transform.localPosition, _spell1IconPos, 20f * Time.deltaTime );
					spell1Sprite.transform.localPosition = new Vector3( result.x, result.y, spell1Sprite.transform.localPosition.z );
				}
				
				if( spell2Sprite.enabled )
				{
					Vector2 result = Vector2.Lerp( spell2Sprite.transform.localPosition, _spell2IconPos, 20f * Time.deltaTime );
					spell2Sprite.transform.localPosition = new Vector3( result.x, result.y, spell2Sprite.transform.localPosition.z );
				}
				
				if( spell3Sprite.enabled )
				{
					Vector2 result = Vector2.Lerp( spell3Sprite.transform.localPosition, _spell3IconPos, 20f * Time.deltaTime );
					spell3Sprite.transform.localPosition = new Vector3( result.x, result.y, spell3Sprite.transform.localPosition.z );
				}
			}
		}
	}

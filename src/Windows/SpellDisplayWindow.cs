/*
 * Shows the three spell slots held in DungeonManager as text with hover tooltips.
 * activateSpellDisplay caches each slot's text mesh, collider and spell ID, then enables the
 * object; from then on Update tests the mouse against each enabled collider every frame and opens
 * the shared expandable tooltip with that spell's description above the slot.
 */
using UnityEngine;
using System;


	public class SpellDisplayWindow : MonoBehaviour
	{
		public GameObject spell1Obj;
		public GameObject spell2Obj;
		public GameObject spell3Obj;
		
		protected tk2dTextMesh _spell1Text;
		protected tk2dTextMesh _spell2Text;
		protected tk2dTextMesh _spell3Text;
		
		/// <summary>
		/// IDs are copied at activation, so later changes to the DungeonManager slots show only
		/// after activateSpellDisplay runs again.
		/// </summary>
		protected string _spell1ID;
		protected string _spell2ID;
		protected string _spell3ID;
		
		protected Collider2D _spell1Collider;
		protected Collider2D _spell2Collider;
		protected Collider2D _spell3Collider;
		
		
		public void activateSpellDisplay()
		{
			_spell1Text = spell1Obj.GetComponentInChildren<tk2dTextMesh>();
			_spell2Text = spell2Obj.GetComponentInChildren<tk2dTextMesh>();
			_spell3Text = spell3Obj.GetComponentInChildren<tk2dTextMesh>();
			
			_spell1Collider = spell1Obj.GetComponentInChildren<Collider2D>();
			_spell2Collider = spell2Obj.GetComponentInChildren<Collider2D>();
			_spell3Collider = spell3Obj.GetComponentInChildren<Collider2D>();

			// An empty ID is an unused slot: it shows None in the neutral color and its collider
			// is disabled, so Update never opens a tooltip for it.
			string spell = DungeonManager.instance.spellID1;
			_spell1ID = spell;
			if( spell != string.Empty )
			{
				// The name has its [c] placeholder replaced by the spell's SpecialValue; for
				// example Text "Heal [c]" with SpecialValue "3" shows "Heal 3".
				_spell1Text.text = CardsDatabase.getAttribute( spell, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spell, "SpecialValue" ) );
				_spell1Text.color = DungeonManager.instance.playerColor;
				_spell1Collider.enabled = true;
			}
			else
			{	
				_spell1Text.text = "None";
				_spell1Text.color = DungeonManager.instance.neutralColor;
				_spell1Collider.enabled = false;
			}
			
			spell = DungeonManager.instance.spellID2;
			_spell2ID = spell;
			if( spell != string.Empty )
			{
				_spell2Text.text = CardsDatabase.getAttribute( spell, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spell, "SpecialValue" ) );
				_spell2Text.color = DungeonManager.instance.playerColor;
				_spell2Collider.enabled = true;
			}
			else
			{	
				_spell2Text.text = "None";
				_spell2Text.color = DungeonManager.instance.neutralColor;
				_spell2Collider.enabled = false;
			}
			
			spell = DungeonManager.instance.spellID3;
			_spell3ID = spell;
			if( spell != string.Empty )
			{
				_spell3Text.text = CardsDatabase.getAttribute( spell, "Text" ).Replace( "[c]", CardsDatabase.getAttribute( spell, "SpecialValue" ) );
				_spell3Text.color = DungeonManager.instance.playerColor;
				_spell3Collider.enabled = true;
			}
			else
			{	
				_spell3Text.text = "None";
				_spell3Text.color = DungeonManager.instance.neutralColor;
				_spell3Collider.enabled = false;
			}

			// The object is enabled only after all caches and texts are set.
			gameObject.SetActive( true );
		}
		
		
		public void deactivateSpellDisplay()
		{
			gameObject.SetActive( false );
		}
		
		
		void Update()
		{
			// The world point comes from InputCamera; converting to Vector2 drops z, so
			// OverlapPoint tests x and y only.
			Vector2 mousePos = InputCamera.main.ScreenToWorldPoint( Input.mousePosition );
			
			if( _spell1Collider.enabled && _spell1Collider.OverlapPoint( mousePos ) )
			{
				// The tooltip is anchored 0.8 units above the slot's world position.
				Vector2 position = (Vector2)new Vector3( spell1Obj.transform.position.x, spell1Obj.transform.position.y + .8f );
				DungeonManager.instance.expandableTooltip.activateTooltip( CardsDatabase.getAttribute( _spell1ID, "Description" ), position, ExpandableTooltip.Alignment.Above );
			}
			
			if( _spell2Collider.enabled && _spell2Collider.OverlapPoint( mousePos ) )
			{
				Vector2 position = new Vector2( spell2Obj.transform.position.x, spell2Obj.transform.position.y + .8f );
				DungeonManager.instance.expandableTooltip.activateTooltip( CardsDatabase.getAttribute( _spell2ID, "Description" ), position, ExpandableTooltip.Alignment.Above );
			}
			
			if( _spell3Collider.enabled && _spell3Collider.OverlapPoint( mousePos ) )
			{
				Vector2 position = new Vector2( spell3Obj.transform.position.x, spell3Obj.transform.position.y + .8f );
				DungeonManager.instance.expandableTooltip.activateTooltip( CardsDatabase.getAttribute( _spell3ID, "Description" ), position, ExpandableTooltip.Alignment.Above );
			}
		}
	}

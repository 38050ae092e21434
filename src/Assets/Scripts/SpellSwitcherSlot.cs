/*
 * Shows one spell's icon in a slot whose parent holds a SpellSwitcher, and hands that spell to the
 * switcher when pressed. fillWithSpell stores the ID and loads the sprite named by the database's
 * Sprite attribute, then enables the collider, button and icon; for an empty ID it disables all
 * three instead. moveInSpell also puts the icon at a given world position, and while the switcher
 * is up Update eases it back to the slot centre. Components are fetched lazily, so the public
 * methods work even before the first Update.
 */
using UnityEngine;

/// <summary>
/// A single slot in the spell switcher. Holds one spell icon that can be pressed to move it into the switcher.
/// </summary>
public class SpellSwitcherSlot : MonoBehaviour
{
	protected BoxCollider2D _collider;
	protected SelranexButton _button;
	protected SpriteRenderer _iconSprite;
	protected SpellSwitcher _ourSwitcher;
	/// <summary>
	/// An empty string marks an empty slot, and isEmpty, fillWithSpell and buttonPressed all test
	/// against it.
	/// </summary>
	protected string _spellID = string.Empty;

	public bool isEmpty
	{
		get { return _spellID == string.Empty; }
	}

	public void maybeInitComponents()
	{
		if (_collider == null || _button == null || _iconSprite == null)
		{
			_collider = GetComponent<BoxCollider2D>();
			_button = GetComponent<SelranexButton>();
			_iconSprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
			_ourSwitcher = transform.parent.GetComponent<SpellSwitcher>();
		}
	}

	public void fillWithSpell(string spellID)
	{
		maybeInitComponents();
		_spellID = spellID;

		if (spellID == string.Empty)
		{
			_collider.enabled = false;
			_button.enabled = false;
			_iconSprite.enabled = false;
		}
		else
		{
			string spriteName = CardsDatabase.getAttribute(spellID, "Sprite");
			string spritePath = string.Format("Cards/Sprites/{0}", spriteName);
			_iconSprite.sprite = Resources.Load<Sprite>(spritePath);

			_collider.enabled = true;
			_button.enabled = true;
			_iconSprite.enabled = true;
		}
	}

	public void moveInSpell(string spellID, Vector2 iconPosition)
	{
		fillWithSpell(spellID);
		_iconSprite.transform.position = new Vector3(iconPosition.x, iconPosition.y, _iconSprite.transform.position.z);
	}

	public void buttonPressed()
	{
		maybeInitComponents();

		// The switcher is asked only once the slot holds a spell, and the slot is cleared only
		// when maybeFillWithSpell returns true.
		if (_ourSwitcher.isUp && _spellID != string.Empty && _ourSwitcher.maybeFillWithSpell(_spellID, (Vector2)_iconSprite.transform.position))
		{
			DungeonManager.instance.playComputerClickSound();
			_iconSprite.enabled = false;
			_button.enabled = false;
			_collider.enabled = false;
			_spellID = string.Empty;
		}
	}

	private void Update()
	{
		maybeInitComponents();

		if (_ourSwitcher.isUp && _iconSprite.enabled)
		{
			if (!_button.buttonPressed)
			{
				// A lerp factor of 20*deltaTime covers about a third of the remaining gap per
				// frame at 60 fps. This easing is skipped while the button is held.
				Vector2 iconPos = Vector2.Lerp((Vector2)_iconSprite.transform.localPosition, Vector2.zero, 20f * Time.deltaTime);
				_iconSprite.transform.localPosition = new Vector3(iconPos.x, iconPos.y, _iconSprite.transform.localPosition.z);
			}

			Vector3 mouseWorldPos = InputCamera.main.ScreenToWorldPoint(Input.mousePosition);

			if (_collider.OverlapPoint((Vector2)mouseWorldPos))
			{
				Vector3 tooltipPos = new Vector3(transform.position.x, transform.position.y + 1f, DungeonManager.instance.tooltip.transform.position.z);
				DungeonManager.instance.expandableTooltip.activateTooltip(CardsDatabase.getAttribute(_spellID, "Description"), (Vector2)tooltipPos, ExpandableTooltip.Alignment.Above);
			}
		}
	}
}

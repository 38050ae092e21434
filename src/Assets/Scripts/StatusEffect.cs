/*
 * Turns a status icon on and off with a shake, and shows its tooltip while the mouse is over its
 * collider and GameManager allows tooltips. Deactivation shakes first and hides the object 0.25 s
 * later through finishDeactivate. finishDeactivate does not hide it if the effect was activated
 * again in the meantime.
 */
using UnityEngine;

/// <summary>
/// A status effect icon that shakes when activated or deactivated and shows a tooltip on hover.
/// </summary>
public class StatusEffect : MonoBehaviour
{
	public string tooltipString;
	public Vector2 tooltipOffset;
	public ExpandableTooltip.Alignment tooltipAlignment;

	protected bool _activeEffect;

	private void Update()
	{
		if (shouldShowTooltip())
		{
			Vector3 tooltipPos = new Vector3(transform.position.x + tooltipOffset.x, transform.position.y + tooltipOffset.y, GameManager.instance.tooltip.transform.position.z);
			GameManager.instance.expandableTooltip.activateTooltip(tooltipString, (Vector2)tooltipPos, tooltipAlignment);
		}
	}

	protected virtual bool shouldShowTooltip()
	{
		bool canShow = false;

		if (GameManager.instance != null && GameManager.instance.canShowTooltip)
		{
			canShow = true;
		}

		if (!canShow)
		{
			return false;
		}

		Vector3 mouseWorldPos = InputCamera.main.ScreenToWorldPoint(Input.mousePosition);
		return GetComponent<Collider2D>().OverlapPoint((Vector2)mouseWorldPos);
	}

	public void activateEffect(int effectValue = 0)
	{
		// Shakes only on the change from off to on, so repeated activations keep the icon still;
		// effectValue is not read here.
		if (!_activeEffect)
		{
			GetComponent<ObjShake>().shake();
		}

		gameObject.SetActive(true);
		_activeEffect = true;
	}

	public void deactivateEffect()
	{
		if (_activeEffect)
		{
			GetComponent<ObjShake>().shake();
			Invoke("finishDeactivate", 0.25f);
			_activeEffect = false;
		}
	}

	public void finishDeactivate()
	{
		if (!_activeEffect)
		{
			gameObject.SetActive(false);
		}
	}

	public void shake()
	{
		GetComponent<ObjShake>().shake();
	}
}

/*
 * Each frame packs the active effects into the slots in the order of allStatusEffects. Each one is
 * reparented to the next free slot and centred there, so gaps close when an effect is hidden.
 */
using UnityEngine;

/// <summary>
/// Lays out the active status effects into the available slots.
/// </summary>
public class StatusEffectsBar : MonoBehaviour
{
	public StatusEffect[] allStatusEffects;
	public Transform[] statusEffectSlots;

	public StatusEffect blockingEffect;
	public StatusEffect poisonEffect;
	public StatusEffect hitOnMissEffect;
	public StatusEffect blockOnDrawEffect;
	public StatusEffect stunnedEffect;
	public StatusEffect endureEffect;

	private void Update()
	{
		int slotIndex = 0;

		foreach (StatusEffect effect in allStatusEffects)
		{
			if (effect.gameObject.activeInHierarchy)
			{
				Transform slot = statusEffectSlots[slotIndex++];
				effect.transform.parent = slot.transform;
				effect.transform.localPosition = Vector3.zero;
			}
		}
	}

	/// <summary>
	/// Shakes only the icons that are currently shown.
	/// </summary>
	public void shakeAllActiveEffects()
	{
		foreach (StatusEffect effect in allStatusEffects)
		{
			if (effect.gameObject.activeInHierarchy)
			{
				effect.GetComponent<ObjShake>().shake();
			}
		}
	}
}

/*
 * A shield whose charge starts at 5. Setting the charge to zero or below destroys its object. Each
 * frame it flips the displayed text whenever it differs from the charge.
 */
using UnityEngine;

public class ThunderShield : MonoBehaviour {
    public FlipText chargeText;

    protected int _currentCharge = 5;
    public int currentCharge
    {
        get { return _currentCharge; }
        set
        {
            // Only writes made through this property trigger destruction; writing _currentCharge
            // directly skips the check.
            _currentCharge = value;
            if (_currentCharge <= 0)
            {
                Destroy(gameObject);
            }
        }
    }

    void Update()
    {
        string tempStr = _currentCharge.ToString();
        if (tempStr != chargeText.getText())
        {
            chargeText.doFlipOutAndIn(tempStr);
        }
    }
}

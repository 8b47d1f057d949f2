// Stand-in for the FxPro camera effect (the plug-in is not on this machine): keeps the bloom settings;
// nothing is drawn.
using UnityEngine;

public class FxPro : MonoBehaviour
{
    public class BloomSettings
    {
        public Color BloomTint = Color.white;
    }

    public BloomSettings BloomParams = new BloomSettings();

    // Applies the settings to the effect; with nothing drawn there is nothing to apply.
    public void Init()
    {
    }
}

using UnityEngine;

public static class VibrateHelper
{
    /// <summary>
    /// Vibrates only while vibration is on in the settings. The device decides the length.
    /// </summary>
    public static void Vibrate(long milliseconds)
    {
        if (DataModel.Instance.isVibrateOn)
        {
            Handheld.Vibrate();
        }
    }
}

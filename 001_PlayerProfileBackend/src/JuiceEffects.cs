using UnityEngine;

/// <summary>
/// Groups the shared feedback fired together when the player hits something.
/// </summary>
public static class JuiceEffects {
    #region Traps Tutorial and hitting
    /// <summary>
    /// Basic Hit Effects that should play for all collision with an Enemy
    /// </summary>
    public static void TriggerBasicHitEffects() {
        // Vibration, a short slow-motion punch and a camera shake fire together on every enemy
        // collision.
        HapticsHandler.Vibrate(HapticsHandler.VibrateType.MediumImpact);
        TimescaleManager.SloMoPunch(0.1f);
        FollowPlayerCamera.ShakePlayerCamera(0.8f);
    }
    #endregion
}

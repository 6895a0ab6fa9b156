using UnityEngine;

/// <summary>
/// Class to by attached to a Character that may be hurt. Will play effects when the character is hurt.
/// </summary>
public class HurtEffectsPlayer : MonoBehaviour {
    // The Particle Systems to play when the player takes damage
    [SerializeField] ParticleSystem[] particlesToPlay;

    /// <summary>
    /// Subscribes only while enabled, so disabled or destroyed characters don't receive hurt
    /// events.
    /// </summary>
    private void OnEnable() {
        PlayerCharacter.OnPlayerHurt += PlayerHurt;
    }

    private void OnDisable() {
        PlayerCharacter.OnPlayerHurt -= PlayerHurt;
    }

    /// <summary>
    /// Every listed system restarts from time zero on each hit, even one already playing; the
    /// damage amount is ignored.
    /// </summary>
    private void PlayerHurt(float damageTaken) {
        foreach (ParticleSystem particleSystem in particlesToPlay) {
            particleSystem.time = 0f;
            particleSystem.Play();
            Debug.Log(particleSystem.name + " Play");
        }
    }
}

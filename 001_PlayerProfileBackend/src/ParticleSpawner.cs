using UnityEngine;

/// <summary>
/// Spawns an unparented copy of the prefab at this object, aimed along its forward with its up
/// kept.
/// </summary>
public class ParticleSpawner : MonoBehaviour {
    [SerializeField] GameObject particleSystemObject;

    /// <summary>
    /// Spawn the particle system in the direction of the script
    /// </summary>
    public void PlayParticle() {
        Quaternion rot = Quaternion.LookRotation(gameObject.transform.forward, gameObject.transform.up);
        GameObject particle = Instantiate(particleSystemObject, gameObject.transform.position, rot) as GameObject;
        // The prefab must have a ParticleSystem on its root object.
        particle.GetComponent<ParticleSystem>().Play();
    }
}

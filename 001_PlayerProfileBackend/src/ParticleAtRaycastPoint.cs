/*
 * Spawns a particle prefab at a raycast hit, facing along the surface normal, parents it to this
 * object, starts it, schedules its removal and plays a sound if one is set.
 */
using UnityEngine;

public class ParticleAtRaycastPoint : MonoBehaviour {

    public GameObject particleRenderer;

    public float destroyTime;

    [SerializeField] SoundEffect soundEffectToPlay;

    public void PlayPRAtHitPoint(RaycastHit hit)
    {
        //Play a spark from a point:

        Vector3 reflect = hit.normal;

        // The prefab must carry ParticleSystem and DestroyAfterTime components, or the
        // GetComponent calls below return null.
        GameObject spark = Instantiate(particleRenderer) as GameObject;
        spark.transform.position = hit.point;
        spark.transform.rotation = Quaternion.LookRotation(reflect * 57.295776f);

        spark.transform.SetParent(gameObject.transform);

        spark.GetComponent<ParticleSystem>().Play();
        spark.GetComponent<DestroyAfterTime>().DestroyTime(destroyTime);

        if(soundEffectToPlay != null) {
            AudioManager.PlaySound(soundEffectToPlay, gameObject.transform);
        }
    }
}

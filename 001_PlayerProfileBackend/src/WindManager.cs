/*
 * Pushes characters sideways while they are inside wind triggers. WindTrigger calls the static
 * enter and exit methods, which route to a single instance and keep one WindTarget per character.
 * If no instance exists, one is created on a new GameObject. Each frame, Update steers the
 * sideways velocity of every tracked character that still exists toward the wind, while keeping
 * its forward and vertical speed. It also places one shared particle effect behind the character
 * and stops the effect once no targets remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindManager : MonoBehaviour
{
    private class WindTarget
    {
        public RollingMovement character;
        public Vector3 windDirection;
        public WindTrigger tracker;
        public float timeEntered;
    }

    [SerializeField]
    private ParticleSystem windParticlePrefab;
    private ParticleSystem currentWindParticles;
    private List<WindTarget> windTargets = new List<WindTarget>();

    private const float WIND_STRENGTH = 30;
    private const float WIND_LERP_SPEED = 100;
    private static WindManager instance;

    /// <summary>
    /// Creates the instance on demand; AddComponent runs Awake, which assigns instance, but that
    /// object has no particle prefab, so no wind particles play. Returns true on every path.
    /// </summary>
    private static bool InstanceCheck()
    {
        if (instance == null)
        {
            instance = new GameObject("Wind Manager (instance)").AddComponent<WindManager>();
        }

        return true;
    }

    private void Awake()
    {
        instance = this;

        if (windParticlePrefab)
        {
            currentWindParticles = Instantiate(windParticlePrefab);
        }
    }

    private void Update()
    {
        if (windTargets.Count > 0)
        {
            for (int i = 0; i < windTargets.Count; i++)
            {
                if (windTargets[i].character != null)
                {
                    Vector3 currentVelocity = windTargets[i].character.GetVelocity();

                    // Only the x part comes from the wind (30 units per second along the wind
                    // direction); y and z keep the character's current velocity.
                    Vector3 targetVelocity = windTargets[i].windDirection * WIND_STRENGTH
                        + Vector3.forward * currentVelocity.z
                        + Vector3.up * currentVelocity.y;

                    // The blend factor grows with time spent in the trigger, and Lerp clamps it at
                    // 1. With a fixedDeltaTime of 0.02, 100 × 0.02 × 0.25 = 0.5 after a quarter
                    // second, and from half a second on the velocity matches the target fully.
                    windTargets[i].character.HardSetVelocity(Vector3.Lerp(currentVelocity, targetVelocity, WIND_LERP_SPEED * (Time.time - windTargets[i].timeEntered) * Time.fixedDeltaTime));

                    if (currentWindParticles)
                    {
                        // With several targets, the single effect ends up at the last one in the
                        // list: 4 units upwind, 2 units forward, facing along the wind.
                        currentWindParticles.transform.position = windTargets[i].character.transform.position - windTargets[i].windDirection * 4 + Vector3.forward * 2;
                        currentWindParticles.transform.rotation = Quaternion.LookRotation(windTargets[i].windDirection);
                        if (!currentWindParticles.isPlaying)
                        {
                            currentWindParticles.Play();
                        }
                    }
                }
            }
        }
        else
        {
            if (currentWindParticles)
            {
                if (currentWindParticles.isPlaying)
                {
                    currentWindParticles.Stop();
                }
            }
        }
    }

    public static void TargetEnteredTrigger(RollingMovement target, Vector3 windDirecction, WindTrigger caller)
    {
        if (!InstanceCheck())
            return;

        instance.Local_TargetEnteredTrigger(target, windDirecction, caller);
    }

    public static void TargetExitedTrigger(RollingMovement target, WindTrigger caller)
    {
        if (!InstanceCheck())
            return;

        instance.Local_TargetExitedTrigger(target, caller);
    }

    private void Local_TargetEnteredTrigger(RollingMovement target, Vector3 windDirecction, WindTrigger caller)
    {
        WindTarget existingTarget = null;
        int index = 0;
        // A character that is already tracked keeps its first wind direction, but its trigger and
        // entry time are replaced, so the ramp in Update starts over.
        if (IsTargetAlreadyUsed(ref index, target))
        {
            existingTarget = windTargets[index];
        }
        else
        {
            existingTarget = new WindTarget();
            windTargets.Add(existingTarget);
            existingTarget.windDirection = windDirecction;
        }

        existingTarget.character = target;
        existingTarget.tracker = caller;
        existingTarget.timeEntered = Time.time;
    }

    private void Local_TargetExitedTrigger(RollingMovement target, WindTrigger caller)
    {
        for (int i = 0; i < windTargets.Count; i++)
        {
            // Removes an entry only when the trigger matches too, so leaving an earlier trigger
            // after entering a later one keeps the character tracked.
            if (windTargets[i].character == target && windTargets[i].tracker == caller)
            {
                windTargets.RemoveAt(i);
            }
        }
    }

    private bool IsTargetAlreadyUsed(ref int index, RollingMovement target)
    {
        if (windTargets.Count > 0)
        {
            for (int i = 0; i < windTargets.Count; i++)
            {
                if (windTargets[i].character == target)
                {
                    index = i;
                    return true;
                }
            }
        }
        return false;
    }
}

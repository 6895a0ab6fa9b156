/*
 * Pulls a particle system's live particles toward MagnetPoint each frame, in edit mode too. Each
 * velocity blends from its own toward the pull as life runs out; particles within
 * distanceThreshold are ended and raise OnParticleReachesDestination.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleAttractTimed : MonoBehaviour {

	public delegate void ParticleReachesDestination();

	public Transform MagnetPoint;
	public float InfluenceDelay = 1.5f;
	public float distanceThreshold = 30f;
	public float MagnetPower = 50f;
	public ParticleReachesDestination OnParticleReachesDestination;

	bool WorldSpace = true;
	public bool useSlerp = true;
	public bool enableDebug = true;

	// Use this for initialization
	void Start () {
		simSpaceCheck ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (!Application.isPlaying) {
			simSpaceCheck ();
		}

		ParticlePull ();
	}

	void OnDrawGizmosSelected(){
		if (enableDebug) {
			Gizmos.color = Color.red;
			Gizmos.DrawLine (transform.position, MagnetPoint.position);
			Gizmos.DrawWireSphere (MagnetPoint.position, distanceThreshold);
		}
	}

	void ParticlePull()
	{
		ParticleSystem.Particle[] p = new ParticleSystem.Particle[gameObject.GetComponent<ParticleSystem> ().particleCount + 1];

		int l = GetComponent<ParticleSystem>().GetParticles (p); 

		// Matches particle coordinates: local simulation needs the magnet in this transform's
		// space.
		Vector3 MagnetPosition = WorldSpace ? MagnetPoint.position : transform.InverseTransformPoint (MagnetPoint.position);

		for (int i = 0; i < l; i++) {
			Vector3 Direction = MagnetPosition - p [i].position;

			// Pull equals the offset times MagnetPower: 2 units away with power 50 gives speed
			// 100.
			Direction = Direction.normalized * Direction.magnitude * MagnetPower;

			// Life fraction left, 1 at birth to 0 at the end; times 1.5, the blend stays at the
			// particle's own velocity through the first third of life, since t is clamped at 1.
			float timeHandling = p[i].remainingLifetime / p[i].startLifetime;

			if (!useSlerp) {			
				p [i].velocity = Vector3.Lerp (Direction, p [i].velocity, (timeHandling * InfluenceDelay));
			} else {			
				p [i].velocity = Vector3.Slerp (Direction, p [i].velocity, (timeHandling * InfluenceDelay));
			}

			if ((p [i].position - MagnetPosition).magnitude <= distanceThreshold) {
				p [i].remainingLifetime = 0;
				if (OnParticleReachesDestination != null) {
					OnParticleReachesDestination ();
				}
			}

		}

		gameObject.GetComponent<ParticleSystem>().SetParticles(p , l);
	}

	void simSpaceCheck()
	{
		if (GetComponent<ParticleSystem> ().main.simulationSpace == ParticleSystemSimulationSpace.World) {
			WorldSpace = true; 
		} else {
			WorldSpace = false;
		}
	}
}

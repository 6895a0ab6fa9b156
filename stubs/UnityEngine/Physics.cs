// Stand-in for Unity's physics types (engine host, not rebuilt): physics is not simulated; bodies and colliders keep what is set, raycasts hit the spheres of SphereColliders and the top face of a MeshCollider's mesh; tests build Collision values themselves.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider collider { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }

    // What OnCollisionEnter receives; a test fills it where the physics engine would.
    public class Collision
    {
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Vector3 relativeVelocity { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }

    public class Collider : Component
    {
        // World-space box around the collider's shape (a point for shapes without a size).
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SphereCollider : Collider
    {
        [SerializeField] float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.position, Vector3.one * (2f * r));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] float m_MaxAngularVelocity = 7f;
        [SerializeField] Vector3 m_Velocity;
        [SerializeField] Vector3 m_AngularVelocity;
        [SerializeField] Vector3 m_CenterOfMass;

        public float mass => m_Mass;
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public float maxAngularVelocity { get => m_MaxAngularVelocity; set => m_MaxAngularVelocity = value; }
        public Vector3 velocity { get => m_Velocity; set => m_Velocity = value; }
        public Vector3 angularVelocity { get => m_AngularVelocity; set => m_AngularVelocity = Vector3.ClampMagnitude(value, m_MaxAngularVelocity); }
        public Vector3 centerOfMass { get => m_CenterOfMass; set => m_CenterOfMass = value; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        // No simulation: a force changes the velocity at once, as one fixed step would
        // (Force/Acceleration over fixedDeltaTime, Impulse at once; mass divides Force and Impulse).
        Vector3 Change(Vector3 force, ForceMode mode)
        {
            float m = m_Mass > 0f ? m_Mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / m;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!m_IsKinematic) m_Velocity += Change(force, mode);
        }

        // The turning part of an off-centre force is not modelled.
        public void AddForceAtPosition(Vector3 force, Vector3 position) => AddForce(force);

        // Treats the body's inertia as its mass.
        public void AddTorque(Vector3 torque)
        {
            if (!m_IsKinematic) angularVelocity = m_AngularVelocity + Change(torque, ForceMode.Force);
        }

        public void MoveRotation(Quaternion rot) => transform.rotation = rot;
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // Called by EngineLoop.Reset.
        internal static void Reset() => gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        // Active SphereColliders and MeshColliders on the mask's layers are hit (the nearest one); a ray that
        // starts inside a sphere does not hit it, as in Unity.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -5)
        {
            hitInfo = default;
            bool found = false;
            Vector3 d = direction.normalized;
            foreach (Object o in EngineLoop.FindObjects(typeof(SphereCollider), false))
            {
                var sphere = (SphereCollider)o;
                if ((layerMask & (1 << sphere.gameObject.layer)) == 0) continue;
                Vector3 centre = sphere.transform.position, oc = origin - centre;
                float r = sphere.bounds.extents.x, b = Vector3.Dot(oc, d), c = oc.sqrMagnitude - r * r, disc = b * b - c;
                if (c <= 0f || disc < 0f) continue;
                float t = -b - (float)System.Math.Sqrt(disc);
                if (t < 0f || t > maxDistance) continue;
                maxDistance = t;
                found = true;
                Vector3 point = origin + d * t;
                hitInfo = new RaycastHit { point = point, normal = (point - centre).normalized, collider = sphere };
            }
            // A MeshCollider stands for a plain surface: the top of the box around its mesh's world vertices, hit from above.
            foreach (Object o in EngineLoop.FindObjects(typeof(MeshCollider), false))
            {
                var surface = (MeshCollider)o;
                if (surface.sharedMesh == null || surface.sharedMesh.vertexCount == 0 || d.y >= 0f || (layerMask & (1 << surface.gameObject.layer)) == 0) continue;
                Vector3[] v = Array.ConvertAll(surface.sharedMesh.vertices, surface.transform.TransformPoint);
                float top = v.Max(p => p.y), t = (top - origin.y) / d.y;
                Vector3 point = origin + d * t;
                if (t <= 0f || t > maxDistance || point.x < v.Min(p => p.x) || point.x > v.Max(p => p.x) || point.z < v.Min(p => p.z) || point.z > v.Max(p => p.z)) continue;
                maxDistance = t;
                found = true;
                hitInfo = new RaycastHit { point = point, normal = Vector3.up, collider = surface };
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -5) => Raycast(origin, direction, out _, maxDistance, layerMask);
    }
}

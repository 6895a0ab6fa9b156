// Stand-in for the Dreamteck Splines library (Dreamteck.Splines): a spline computer keeps its points; a mesh generator's rebuild lays a
// flat strip over them, which UpdateCollider hands to the object's MeshCollider; a spline mesh keeps its mesh channels.
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineComputer : MonoBehaviour
    {
        // The control points, in this object's local space.
        [SerializeField] private Vector3[] points = new Vector3[0];

        internal Vector3[] GetPoints() => points;

        public void RebuildImmediate()
        {
        }
    }

    public class SplineUser : MonoBehaviour
    {
        public virtual void RebuildImmediate(bool sampleComputer)
        {
        }
    }

    // A user that generates a mesh along the spline computer on its object: a strip size wide across x through the points.
    public class MeshGenerator : SplineUser
    {
        [SerializeField] private float size = 1f;
        private Mesh mesh;

        public override void RebuildImmediate(bool sampleComputer)
        {
            SplineComputer spline = GetComponent<SplineComputer>();
            var vertices = new List<Vector3>();
            if (spline != null)
                foreach (Vector3 point in spline.GetPoints())
                {
                    vertices.Add(point + Vector3.left * (size / 2f));
                    vertices.Add(point + Vector3.right * (size / 2f));
                }
            mesh = new Mesh { vertices = vertices.ToArray() };
        }

        public void UpdateCollider()
        {
            MeshCollider meshCollider = GetComponent<MeshCollider>();
            if (meshCollider != null) meshCollider.sharedMesh = mesh;
        }
    }

    public class PathGenerator : MeshGenerator
    {
    }

    public class SplineMesh : MeshGenerator
    {
        // A list of meshes laid along the spline.
        [System.Serializable]
        public class Channel
        {
            [SerializeField] private List<Mesh> meshes = new List<Mesh>();

            public int GetMeshCount()
            {
                return meshes.Count;
            }

            public void AddMesh(Mesh mesh)
            {
                meshes.Add(mesh);
            }

            public void RemoveMesh(int index)
            {
                meshes.RemoveAt(index);
            }
        }

        [SerializeField] private List<Channel> channels = new List<Channel> { new Channel() };

        public Channel GetChannel(int index)
        {
            return channels[index];
        }
    }
}

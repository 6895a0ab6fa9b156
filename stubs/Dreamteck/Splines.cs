// Stand-in for the Dreamteck Splines library (Dreamteck.Splines): spline components that keep their mesh channels; rebuilding generates nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineComputer : MonoBehaviour
    {
        public void RebuildImmediate()
        {
        }
    }

    public class SplineUser : MonoBehaviour
    {
        public void RebuildImmediate(bool sampleComputer)
        {
        }
    }

    // A user that owns a generated mesh; physics is not simulated, so its collider has nothing to take up.
    public class MeshGenerator : SplineUser
    {
        public void UpdateCollider()
        {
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

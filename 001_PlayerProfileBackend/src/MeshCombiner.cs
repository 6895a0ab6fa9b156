/*
 * Merges a target's rendered child meshes into new child objects, one or more per material, each
 * kept under the vertex limit. Splines under the target are rebuilt and stripped first, then each
 * eligible mesh is grouped and its original filter and renderer destroyed. Every merged mesh goes
 * into a static list, which drops meshes whose holder object is gone on each new request and is
 * emptied whenever a scene unloads.
 */
using Dreamteck.Splines;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary> Class for Combining meshes in-game </summary>
public class MeshCombiner : Object 
{
    #region FIELDS

    /// <summary> Vertex limit for Unity meshes. </summary>
    private const int VERTEX_LIMIT = 65536;
    
    /// <summary> Whether the mesh combiner has been initialized. </summary>
    private static bool initialized = false;
	
	/// <summary>
	/// Every mesh made here with its holder object; only ClearMeshCache and
	/// GetCombinedMeshReference destroy these meshes.
	/// </summary>
	private static List<CombinedMesh> createdMeshes = new List<CombinedMesh>();

	#endregion FIELDS

	#region STATIC_METHODS
	
	private static void Initialize()
    {
        initialized = true;
        // Runs once because of the initialized flag, so the cache is cleared on every scene unload
        // without duplicate subscriptions.
        SceneManager.sceneUnloaded += ClearMeshCache;
    }

	/// <summary> Combines meshes from each child object. </summary>
	public static void CombineChildMeshes(GameObject target, bool isStatic)
    {
        if (!initialized)
        {
            Initialize();
        }
        // Splines are rebuilt before their components go, so the meshes they produce are current
        // when gathered below.
        ClearSplines(target);

        MeshFilter[] filters = target.GetComponentsInChildren<MeshFilter>();

        List<CombineGroup> combinedMeshes = new List<CombineGroup>();
        
        for (int i = 0; i < filters.Length; i++)
        {
            if (!filters[i])
            {
                continue;
            }

            MeshRenderer mr = filters[i].GetComponent<MeshRenderer>();

            // Disabled, inactive, material-less or DontCombine-tagged renderers are left untouched
            // and keep drawing themselves.
            if (!mr || !mr.enabled || !mr.gameObject.activeInHierarchy || mr.sharedMaterial == null || mr.gameObject.tag == "DontCombine")
            {
                continue;
            }

            CombineGroup target_Group = null;

            int myVertexCount = filters[i].mesh.vertexCount;

            if (combinedMeshes.Count > 0)
            {
                for (int j = 0; j < combinedMeshes.Count; j++)
                {
                    // First fit: a mesh joins the first group with its material whose total stays
                    // below 65536; a group at 60000 accepts 5000 vertices (65000) but not 6000
                    // (66000), which starts a new group.
                    if (combinedMeshes[j].material == mr.sharedMaterial && combinedMeshes[j].vertices + myVertexCount < VERTEX_LIMIT)
                    {
                        target_Group = combinedMeshes[j];
                        break;
                    }
                }
            }

            if (target_Group == null)
            {
                target_Group = new CombineGroup();
                target_Group.material = mr.sharedMaterial;
                combinedMeshes.Add(target_Group);
            }

            CombineInstance ci = new CombineInstance();

            ci.mesh = filters[i].sharedMesh;

            ci.transform = filters[i].transform.localToWorldMatrix;

            target_Group.instances.Add(ci);
            
            target_Group.vertices += myVertexCount;

            pb_Object thisEntity = filters[i].GetComponent<pb_Object>();

            if (thisEntity)
            {
                Destroy(thisEntity);
            }

            Destroy(filters[i]);

            Destroy(mr);
        }

        for (int i = 0; i < combinedMeshes.Count; i++)
        {
            GameObject newGo = new GameObject(combinedMeshes[i].material.name + " Generated Mesh");
            // The new object is placed at the origin and SetParent keeps its world pose, so
            // vertices baked with world matrices land where the originals were.
            newGo.transform.position = Vector3.zero;
            newGo.transform.SetParent(target.transform);
            MeshFilter target_MF = newGo.AddComponent<MeshFilter>();

            CombinedMesh newMeshHolder = GetCombinedMeshReference();

            // Merging submeshes gives one submesh for the group's single material, and the
            // matrices flag applies each stored world matrix.
            newMeshHolder.createdMesh.CombineMeshes(combinedMeshes[i].instances.ToArray(), true, true);

            target_MF.sharedMesh = newMeshHolder.createdMesh;

            // Linking the holder lets a later GetCombinedMeshReference call spot a destroyed
            // holder and free its mesh.
            newMeshHolder.attachedObject = newGo;

            newGo.isStatic = isStatic;

            MeshRenderer newMr = newGo.AddComponent<MeshRenderer>();

            newMr.sharedMaterial = combinedMeshes[i].material;
        }
    }
	
	/// <summary> Attached to the scene unloaded delegate to avoid using memory after this mono object dies </summary>
	private static void ClearMeshCache(Scene scene)
	{
		// Destroys every cached mesh still alive, whichever scene unloaded.
		for(int i = 0; i < createdMeshes.Count; i++)
		{
			if(createdMeshes[i].createdMesh)
			{
				Destroy(createdMeshes[i].createdMesh);
			}
		}
		
		createdMeshes.Clear();
	}
	
	private static CombinedMesh GetCombinedMeshReference()
	{
		if(createdMeshes.Count > 0)
		{
			// Iterates backwards so RemoveAt never shifts an entry not yet visited.
			for(int i = createdMeshes.Count - 1; i >= 0; --i)
			{
				if(createdMeshes[i].attachedObject == null)
				{
					Destroy(createdMeshes[i].createdMesh);
					createdMeshes.RemoveAt(i);
				}
			}
		}
		
		CombinedMesh mesh = new CombinedMesh();
		mesh.createdMesh = new Mesh();
		createdMeshes.Add(mesh);
		
		return mesh;

	}

	#endregion
	
	#region HELPER_METHODS

	/// <summary>
	/// Computers are rebuilt first, then each user is rebuilt and destroyed, with computers
	/// destroyed last so no user rebuilds against a removed computer.
	/// </summary>
	private static void ClearSplines(GameObject target)
    {
        SplineComputer[] splineComputers = target.GetComponentsInChildren<SplineComputer>();

        foreach (SplineComputer cmptr in splineComputers)
        {
            cmptr.RebuildImmediate();
        }

        SplineUser[] users = target.GetComponentsInChildren<SplineUser>();

        foreach (SplineUser user in users)
        {
            user.RebuildImmediate(true);
            PathGenerator pathGen = user as PathGenerator;
            if (pathGen)
            {
                pathGen.UpdateCollider();
            }
            Destroy(user);
        }

        foreach (SplineComputer cmptr in splineComputers)
        {
            Destroy(cmptr);
        }
    }

    #endregion

    #region NESTED_CLASSES

    private class CombinedMesh
    {
        public Mesh createdMesh;
        public GameObject attachedObject;
    }
	
    /// <summary> Class holding mesh combine data. </summary>
    private class CombineGroup
    {
        public Material material;
        public int vertices;
        public List<CombineInstance> instances = new List<CombineInstance>();
    }
    #endregion
}

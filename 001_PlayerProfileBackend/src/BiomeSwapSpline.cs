/*
 * Applies the art kit's mesh and material for this object's spline category. An object with a
 * SplineMesh gets its channel 0 meshes replaced by the kit's mesh. Its own renderer is enabled and
 * its parent's renderer is disabled. An object without a SplineMesh but with a PathGenerator only
 * gets the material. In both cases ground splines stop casting shadows and other splines cast
 * them.
 */
using Dreamteck.Splines;
using UnityEngine;

public class BiomeSwapSpline : MonoBehaviour
{
    [SerializeField]
    private BiomeSplineTypes splineType;

    public void ApplySplineSwap(BiomeArtKit kit)
    {
        var splineSwap = kit.GetSplineSwapData(splineType);

        SplineMesh theMesh = GetComponent<SplineMesh>();

        if (theMesh == null)
        {
            PathGenerator path = GetComponent<PathGenerator>();

            if (path)
            {
                var meshRender = GetComponent<MeshRenderer>();

                if (meshRender)
                {
                    meshRender.sharedMaterial = splineSwap.material;
                    if (splineType == BiomeSplineTypes.SplineGround)
                    {
                        meshRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    }
                    else
                    {
                        meshRender.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
                    }
                }
            }
        }
        else
        {
            SplineMesh.Channel channel = theMesh.GetChannel(0);
            int meshCount = channel.GetMeshCount();
            // meshCount is read once, so the loop removes that many meshes from the end and
            // empties the channel; the AddMesh below then leaves the kit's mesh as the only one.
            for (int i = 0; i < meshCount; i++)
            {
                channel.RemoveMesh(channel.GetMeshCount() - 1);
            }

            var meshRenderer = GetComponent<MeshRenderer>();
            meshRenderer.enabled = true;
            if (splineType == BiomeSplineTypes.SplineGround)
            {
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            }
            else
            {
                meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
            }

            // This path needs a parent with a MeshRenderer.
            var defaultRenderer = transform.parent.GetComponent<MeshRenderer>();
            defaultRenderer.enabled = false;

            channel.AddMesh(splineSwap.mesh);

            meshRenderer.sharedMaterial = splineSwap.material;
        }
    }
}

/*
 * Owns a preview camera and a spawn point for showing one mount model at a time. PreviewMount
 * replaces the current model and spawns the new one under the spawn point at its per-mount offset.
 * All of the model's mesh renderers then share one copy of the first renderer's material, with
 * _ShinePower set to 0 where that property exists. WipePreview slides the current model in from
 * the left or right, in the spawn point's local space, over wipeTime seconds of unscaled time.
 */
using System.Collections;
using UnityEngine;

public class Garage3DPreview : MonoBehaviour {

    [SerializeField]
    private Transform mountPreviewSpawnPoint;

    private Camera previewCamera;
    private GameObject currentMountObject;
    private Material previewMaterial;

    private Vector3 offset;

    [SerializeField]
    private float wipeDistance = 2f;
    [SerializeField]
    private float wipeTime = 0.5f;

    private void Awake(){

        // Searches inactive children as well. The camera stays disabled until ActivateCamera hands
        // it to MainMenuCameraHandler.
        previewCamera = GetComponentInChildren<Camera>(true);
        previewCamera.enabled = false;

    }

    public Transform GetSpawnTransform(){
        return mountPreviewSpawnPoint;
    }

    public void ActivateCamera(){
        MainMenuCameraHandler.ActivateCamera(previewCamera);
    }

    public void PreviewMount(MountInfo mountInfo){

        if(currentMountObject != null){
            Destroy(currentMountObject);
        }

        offset = mountInfo.previewSpawnOffset;

        currentMountObject = Instantiate(mountInfo.mountPrefab.gameObject, mountPreviewSpawnPoint.position + offset, mountPreviewSpawnPoint.rotation, mountPreviewSpawnPoint);
        
        if(previewMaterial != null){
            // Each call creates a new Material, so the copy from the previous preview is destroyed
            // first.
            Destroy(previewMaterial);
        }

        MeshRenderer[] mRenderers = currentMountObject.GetComponentsInChildren<MeshRenderer>();
        if(mRenderers.Length > 0){

            // The copy means setting _ShinePower does not touch the material asset shared with
            // other objects. Every renderer of the model is then pointed at this single copy.
            previewMaterial = new Material(mRenderers[0].sharedMaterial);

            if (previewMaterial.HasProperty("_ShinePower"))
            {
                previewMaterial.SetFloat("_ShinePower", 0);
            }

            foreach(MeshRenderer renderer in mRenderers){
                renderer.sharedMaterial = previewMaterial;
            }

        }


    }

    public void WipePreview(bool wipeLeft)
    {
        // Stops any wipe still running, so two routines never move the model at the same time.
        StopAllCoroutines();

        if (currentMountObject)
        {
            StartCoroutine(WipeInRoutine(wipeLeft));
        }
    }

    private IEnumerator WipeInRoutine(bool wipeLeft)
    {
        float percentage = 0;

        Vector3 endPosition = offset;
        Vector3 startPosition = mountPreviewSpawnPoint.position;

        if (wipeLeft)
        {
            startPosition += (Vector3.left * wipeDistance);
        }
        else
        {
            startPosition += (Vector3.right * wipeDistance);
        }

        // The sideways start is worked out in world space, then converted into the spawn point's
        // local space and shifted by the offset. The loop then lerps localPosition toward the
        // offset.
        startPosition = mountPreviewSpawnPoint.InverseTransformPoint(startPosition);
        startPosition += offset;

        while (percentage < 1)
        {
            // With wipeTime 0.5, percentage grows by 2 per second of real time, so the wipe ends
            // after about 0.5 s. Vector3.Lerp clamps any overshoot past 1 to the end position.
            percentage += (1 / wipeTime) * Time.unscaledDeltaTime;

            currentMountObject.transform.localPosition = Vector3.Lerp(startPosition, endPosition, percentage);

            yield return null;
        }

    }

}

/*
 * Shows one 3D fruit preview in front of a UI anchor, replacing any previous preview. It places
 * the preview camera-side of the anchor, and when no preview prefab is given, it falls back to a
 * cube.
 */
using UnityEngine;

public class UI_3DFruitPreviewHandler : MonoBehaviour
{
    [SerializeField] private RectTransform fruitLocation;

    FruitPreviewCharacter spawnedCharacter;

    /// <summary>
    /// Distance the preview is pulled back along world -Z from the anchor.
    /// </summary>
    const float offset = 5f;

    Canvas m_Canvas;

    void Awake()
    {
        m_Canvas = GetComponentInParent<Canvas>();
    }

    /// <summary>
    /// Removes the old preview first, then pins the parent canvas's plane distance to 30 before
    /// spawning.
    /// </summary>
    public void SpawnCharacterPreview(FruitPreviewCharacter previewCharacter, Camera previewCamera)
    {
        RemovePreview();

        if (m_Canvas)
        {
            m_Canvas.planeDistance = 30;
        }

        if (previewCharacter)
        {
            spawnedCharacter = Instantiate(previewCharacter, fruitLocation.transform.position - Vector3.forward * offset, previewCharacter.transform.rotation);            
        }
        else
        {
            // With no prefab, a primitive cube gets a FruitPreviewCharacter and sits exactly at
            // the anchor, without the offset.
            spawnedCharacter = GameObject.CreatePrimitive(PrimitiveType.Cube).AddComponent<FruitPreviewCharacter>();

            spawnedCharacter.transform.position = fruitLocation.position;
        }

        spawnedCharacter.SetPreviewLocation(fruitLocation);

        spawnedCharacter.SetPreviewCamera(previewCamera);
    }

    public void RemovePreview()
    {
        if (spawnedCharacter)
        {
            Destroy(spawnedCharacter.gameObject);
        }
    }
}

/*
 * Test helper that shows a 3D preview of one fruit definition at a time. The left and right arrow
 * keys step through the list and wrap at both ends. It relies on a UI_3DFruitPreviewHandler on the
 * same GameObject, fetched in Awake before Start spawns the first preview.
 */
using UnityEngine;

public class FruitPreviewTester : MonoBehaviour {

    [SerializeField]
    private FruitDefinition[] testDefinitions;
    [SerializeField]
    private Camera previewCamera;

    private int currentFruitIndex;

    private UI_3DFruitPreviewHandler previewHandler;

    private void Awake(){

        // Must run before Start, which uses the handler at once.
        previewHandler = GetComponent<UI_3DFruitPreviewHandler>();
    }

    private void Start() {
        // Index 0 is shown first, so testDefinitions needs at least one entry.
        previewHandler.SpawnCharacterPreview(testDefinitions[currentFruitIndex].GetFruitPreviewCharacterPrefab(), previewCamera);
    }

    private void Update() {

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            NewPreview(-1);
        }
        else if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            NewPreview(1);
        }

    }

    private void NewPreview(int direction)
    {
        // With 3 definitions, moving right from index 2 gives 3, which wraps to 0. Moving left
        // from 0 gives -1, which wraps to 2.
        currentFruitIndex += direction;

        if (currentFruitIndex >= testDefinitions.Length)
        {
            currentFruitIndex = 0;
        }
        else if (currentFruitIndex < 0)
        {
            currentFruitIndex = testDefinitions.Length - 1;
        }

        previewHandler.SpawnCharacterPreview(testDefinitions[currentFruitIndex].GetFruitPreviewCharacterPrefab(), previewCamera);
    }
}

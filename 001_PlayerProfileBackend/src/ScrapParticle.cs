/*
 * Emits one UI particle on a canvas at the spot matching a world position, through a static call
 * that forwards to the last instance awakened.
 */
using UnityEngine;

public class ScrapParticle : MonoBehaviour {

    static ScrapParticle instance;
    RectTransform m_RectTransform;
    ParticleSystem pSystem;
    public Canvas parentCanvas;

    private void Awake() {
        instance = this;

        m_RectTransform = GetComponent<RectTransform>();
        pSystem = GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// With no instance it only logs a warning, and nothing is shown.
    /// </summary>
    public static void SpawnScrapVFX(Vector3 collectPosition) {
        if(instance) {
            instance.spawnScrap(collectPosition);
        } else {
            Debug.LogWarning("Failed to create scrap particle instance");
        }
    }


    public void spawnScrap(Vector3 collectPosition) {
        Vector2 canvasPosition = parentCanvas.WorldToCanvas(collectPosition);
        // Moves the emitter first, so the particle is emitted at the new position.
        m_RectTransform.anchoredPosition = canvasPosition;
        pSystem.Emit(1);
    }

}

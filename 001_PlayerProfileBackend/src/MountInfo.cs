using UnityEngine;

/// <summary>
/// One cosmetic mount (car or glider): id, scrap price, stat bars (0..1 of a full bar), prefab and
/// name key (without its "MountNames/" category).
/// </summary>
[System.Serializable]
public class MountInfo
{
    public int Id;
    public int cost;
    public float speedRating;
    public float lifeRating;
    public GameObject mountPrefab;
    public string nameLocalizationKey;
    public Vector3 previewSpawnOffset;
}

/*
 * Test sequence started from Start: after one second it loads the referenced biome by its file
 * name without extension, one second later destroys that object immediately, and two seconds after
 * that unloads all asset bundles with their loaded objects.
 */
using UnityEngine;

public class SaveTestingComponent : MonoBehaviour
{
    [SerializeField]
    [AssetReferenceType(typeof(BiomeDefinition))]
    private string biomeReference;
    private BiomeDefinition loadedBiome;

    private void Start()
    {
        Invoke("LoadBiome", 1.0f);
    }

    private void LoadBiome()
    {
        loadedBiome = AssetLoader.LoadBiome(System.IO.Path.GetFileNameWithoutExtension(biomeReference));

        Debug.Log("BiomeLoaded");
        Invoke("DestroyBiome", 1.0f);
    }
    
    private void DestroyBiome()
    {
        DestroyImmediate(loadedBiome);

        Debug.Log("Biome Destroyed");
        Invoke("UnloadBundles", 2.0f);
    }
    
    private void UnloadBundles()
    {
        AssetBundle.UnloadAllAssetBundles(true);

        Debug.Log("Bundles Unloaded");
    }
}

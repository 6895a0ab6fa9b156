using System.Collections.Generic;
using UnityEngine;
using System.IO;

public static class AssetLoader
{
    #region AssetBundles

    static Dictionary<string, AssetBundle> biomeBundles = new Dictionary<string, AssetBundle>();
    static Dictionary<string, AssetBundle> loadedDependancies = new Dictionary<string, AssetBundle>();


    static AssetBundle fruitDataBundle;
    static AssetBundle challengeDictionaryBundle;
    static AssetBundle worldBiomeLineUpBundle;
    static AssetBundle cannonUpgradeConfigBundle;
    static AssetBundle limitedTimeOffersBundle;
    static AssetBundle mountDictionaryBundle;
    static AssetBundle fruitodexBundle;
    static AssetBundle uiMenusBundle;

    static AssetBundleManifest manifest;
    static bool initialized = false;
    #endregion //AssetBundles

    static void InitCheck ()
    {
        if (initialized) { return; }
        AssetBundle mainBundle = AssetBundle.LoadFromFile(
            Path.Combine(Application.streamingAssetsPath, GetAssetBundleManifestName()));
        manifest = (AssetBundleManifest)mainBundle.LoadAsset("assetbundlemanifest");
        initialized = true;
    }
    static void CheckForFruitData()
    {
        if (fruitDataBundle == null)
        {
            string bundleName = "fruit_data_0";
            LoadDependanciesForBundle(bundleName);
            fruitDataBundle = AssetBundle.LoadFromFile(
            System.IO.Path.Combine(Application.streamingAssetsPath, bundleName));
        }
    }
    static void LoadDependanciesForBundle(string bundleName)
    {
        string[] dependancies = manifest.GetAllDependencies(bundleName);
        AssetBundle loadedBundle;
        foreach (string dependency in dependancies)
        {
            if (!loadedDependancies.ContainsKey(dependency))
            {
                loadedBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, dependency));
                loadedDependancies.Add(dependency, loadedBundle);
            }
        }
    }
    #region Loading Commons

    public static MountainDefinition GetMountain(string name)
    {
        InitCheck();
        CheckForFruitData();
        MountainDefinition mountain = fruitDataBundle.LoadAsset<MountainDefinition>(name);
        return mountain;
    }
    public static FruitDefinition GetFruitDefinition(string name)
    {
        InitCheck();
        CheckForFruitData();
        FruitDefinition fruit = fruitDataBundle.LoadAsset<FruitDefinition>(name);
        return fruit;
    }
    public static FruitTreeDefinition GetTreeDefinition(string name)
    {
        InitCheck();
        CheckForFruitData();
        FruitTreeDefinition tree = fruitDataBundle.LoadAsset<FruitTreeDefinition>(name);
        return tree;
    }
    public static TreeStoreTierListDefinition GetTreeStoreTeirListDefinition()
    {
        InitCheck();
        CheckForFruitData();
        TreeStoreTierListDefinition tier = fruitDataBundle.LoadAsset<TreeStoreTierListDefinition>("Base Tree Store Tree List");
        return tier;
    }
    
    public static BiomeDefinition LoadBiome(string name)
    {
        InitCheck();
        string bundleName = name.ToLower();
        if (!biomeBundles.ContainsKey(bundleName))
        {
            
            LoadDependanciesForBundle(bundleName);
            biomeBundles.Add(bundleName, AssetBundle.LoadFromFile(
                    System.IO.Path.Combine(Application.streamingAssetsPath, bundleName)));
            
        }
        BiomeDefinition biome = biomeBundles[bundleName].LoadAsset<BiomeDefinition>(name);
        return biome;
    }

    public static GameObject GetUIMenuPrefab(string name)
    {
        InitCheck();
        string bundleName = "ui_menus";
        if (uiMenusBundle == null)
        {
            LoadDependanciesForBundle(bundleName);
            uiMenusBundle = AssetBundle.LoadFromFile(
                System.IO.Path.Combine(Application.streamingAssetsPath, bundleName));
        }
        GameObject itemPrefab = uiMenusBundle.LoadAsset<GameObject>(name);
        return itemPrefab;
    }

    public static ChallengeDictionary LoadChallengeDictionary()
    {
        InitCheck();
        if (challengeDictionaryBundle == null)
        {
            challengeDictionaryBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "challenge dictionary"));
        }
        ChallengeDictionary dictionary = challengeDictionaryBundle.LoadAsset<ChallengeDictionary>("Challenge Dictionary");
        return dictionary;
    }
    public static WorldBiomeLineUp LoadWorldBiomeLineUp()
    {
        InitCheck();
        if (worldBiomeLineUpBundle == null)
        {
            worldBiomeLineUpBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "world biome line up"));
        }
        WorldBiomeLineUp lineUp = worldBiomeLineUpBundle.LoadAsset<WorldBiomeLineUp>("World Biome Line Up");
        return lineUp;
    }
    public static CannonUpgradeConfig LoadCannonUpgradeConfig()
    {
        InitCheck();
        if (cannonUpgradeConfigBundle == null)
        {
            cannonUpgradeConfigBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "cannon upgrade config"));
        }
        CannonUpgradeConfig cannonUpgradeConfig = cannonUpgradeConfigBundle.LoadAsset<CannonUpgradeConfig>("Cannon Upgrade Config");
        return cannonUpgradeConfig;
    }
    public static LimitedTimeOfferDictionary LoadLimitedTimeOfferDictionary()
    {
        InitCheck();
        if (limitedTimeOffersBundle == null)
        {
            limitedTimeOffersBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, "limited time offers"));
        }
        LimitedTimeOfferDictionary ltoDictionary = limitedTimeOffersBundle.LoadAsset<LimitedTimeOfferDictionary>("Limited Time Offers");
        return ltoDictionary;
    }

    public static MountDictionary LoadMountDictionary()
    {
        InitCheck();
        string bundleName = "mount dictionary";
        if (mountDictionaryBundle == null)
        {
            LoadDependanciesForBundle(bundleName);
            mountDictionaryBundle = AssetBundle.LoadFromFile(
                System.IO.Path.Combine(Application.streamingAssetsPath, bundleName));
        }
        MountDictionary mDictionary = mountDictionaryBundle.LoadAsset<MountDictionary>("Mount Dictionary");
        return mDictionary;
    }

    public static FruitodexData LoadFruitodexData()
    {
        InitCheck();
        string bundleName = "fruitodex data";
        if (fruitodexBundle == null)
        {
            LoadDependanciesForBundle(bundleName);
            fruitodexBundle = AssetBundle.LoadFromFile(
                System.IO.Path.Combine(Application.streamingAssetsPath, bundleName));
        }
        FruitodexData fData = fruitodexBundle.LoadAsset<FruitodexData>("Fruitodex Data");
        return fData;
    }
    #endregion // Loading Commons
    public static string GetAssetBundleManifestName()
    {
#if UNITY_ANDROID
        return "Android";
#elif UNITY_IPHONE || UNITY_IOS
        return "iOS";
#else
        return "WebGL";
#endif
    }
}

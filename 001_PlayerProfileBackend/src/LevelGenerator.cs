/*
 * Builds an endless path ahead of the player from PathPiece rows and keeps a fixed number of rows
 * alive. Each time the player passes row 1, the oldest row is destroyed and a new one is appended.
 * Start reads the starting and following biomes from the distance profile, pauses time and asks
 * LevelChunkSpawner to load both; the load callback unpauses time and builds the first rows. After
 * that, each frame either advances the path or gives one row ahead a population update. Once the
 * distance travelled passes the threshold, an ending chunk is appended, later rows use the
 * following biome, and lighting and skybox blend as the boundary nears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Seconds for the lighting and skybox blend when the path crosses into a new biome.
    /// </summary>
    private const float LIGHTING_BLEND_TRANSITION_TIME = 1f;
    /// <summary>
    /// Set in Awake; the static accessors below return defaults while it is null.
    /// </summary>
    private static LevelGenerator instance;

    [SerializeField] bool useTutorialBiome = false;
    [SerializeField, HideInInspector] bool useTestBiomes = false;
    [SerializeField, HideInInspector, AssetReferenceType(typeof(BiomeDefinition))] private string startingBiomeReference;
    [SerializeField, HideInInspector, AssetReferenceType(typeof(BiomeDefinition))] private string followingBiomeReference;

    private BiomeDefinition startingBiome;
    private BiomeDefinition followingBiome;
    private BiomeDefinition currentBiome;

    /// <summary>
    /// Distance reported by PlayerScoreTracker after which the next appended row ends the current
    /// biome; Start overwrites it.
    /// </summary>
    [SerializeField, HideInInspector] private float distanceToChangeBiome = 500f;
    /// <summary>
    /// Number of rows kept once generation starts; each advance removes one row and adds one, so
    /// the count stays the same.
    /// </summary>
    [SerializeField] private int activePathLength = 5;
    private bool canSpawnMarkets = true;
    
    private const int chunkSpawnBuffer = 2;

    /// <summary>
    /// Counts every row ever created, destroyed ones included; the start row is 0, and PathPiece
    /// uses the value for market and connecting chunk frequency.
    /// </summary>
    private int numberOfPiecesCreated;
    /// <summary>
    /// Ordered from behind the player forward: index 0 is already behind, index 1 is the row whose
    /// end the player must pass to advance, and higher indexes lie ahead.
    /// </summary>
    private List<PathPiece> activePathPieces = new List<PathPiece>();
    /// <summary>
    /// Next row to get a population update; cycles over indexes 2 and above, one row per frame.
    /// </summary>
    private int populationUpdateIndex;

    /// <summary>
    /// Stays false until StartGeneration runs, which blocks Update and IsLevelLoaded before any row
    /// exists.
    /// </summary>
    private bool started = false;

    private bool isCurrentlyInMarketPiece = false;

    private void Awake()
    {
        instance = this;
        gameObject.isStatic = true;
    }

    public static bool IsLevelLoaded()
    {
        if(instance && instance.started)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static BiomeDefinition GetCurrentBiome()
    {
        if(instance && instance.currentBiome)
        {
            return instance.currentBiome;
        }
        else
        {
            return null;
        }
    }

    private void OnEnable()
    {
        PlayerCharacter.OnPlayerDeath += PlayerDied;
    }

    private void OnDisable()
    {
        PlayerCharacter.OnPlayerDeath -= PlayerDied;
    }

    private void Start()
    {
        // The flag is cleared first, so the branch below always takes biomes from the persistent
        // distance profile.
        useTestBiomes = false;

        if (!useTestBiomes)
        {
            if (!useTutorialBiome)
            {
                startingBiome = PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentBiome();
                followingBiome = PlayerProfileHandler.GetPersistantDistanceProfile().GetUpcomingBiome();
                distanceToChangeBiome = PlayerProfileHandler.GetPersistantDistanceProfile().GetDistanceToNextBiome();
            }
            else
            {
                // The tutorial puts one biome in both slots and sets a distance no run reaches;
                // because currentBiome equals followingBiome, the swap in Update never fires.
                startingBiome = PlayerProfileHandler.GetPersistantDistanceProfile().GetTutorialBiome();
                followingBiome = PlayerProfileHandler.GetPersistantDistanceProfile().GetTutorialBiome();
                distanceToChangeBiome = 1000000f;
            }
        }

        currentBiome = startingBiome;

        // A null starting biome logs an error and skips loading, so StartGeneration never runs and
        // no path is built.
        if (currentBiome)
        {
            // The skybox material is copied first, so later texture and blend edits go to this
            // copy rather than the shared material asset.
            CreateSkyboxInstance();
            ApplyBiomeRenderSettings(currentBiome, 0.1f);

            // StartGeneration is passed as the completion callback for the biome load.
            LevelChunkSpawner.LoadBiomes(new BiomeDefinition[] { startingBiome, followingBiome }, StartGeneration);
        }
        else
        {
            Debug.LogError("Biome Load Failed!");
        }

        // Time stays paused until StartGeneration runs after the biomes load.
        TimescaleManager.Pause();
    }

    void StartGeneration()
    {
        TimescaleManager.UnPause();
        // The first call creates the start row because numberOfPiecesCreated is still 0.
        ExtendPath(activePathLength);
        started = true;
    }

    void CreateSkyboxInstance()
    {
        Material newSkybox = new Material(RenderSettings.skybox);
        RenderSettings.skybox = newSkybox;
    }

    void Update()
    {
        if (started)
        {
            if (IsReadyToExtendPath())
            {
                //swap biomes
                bool endOfCurrentBiome = false;
                // This can fire only once: after currentBiome becomes followingBiome below, the
                // second condition is false.
                if (PlayerScoreTracker.GetDistanceTravelled() > distanceToChangeBiome && currentBiome != followingBiome)
                {
                    endOfCurrentBiome = true;
                }

                //swap the visuals to next biome visuals if on the second to last chunk
                if (activePathPieces[2].GetBiome() == currentBiome && activePathPieces[1].GetBiome() != currentBiome)
                {
                    // Rows created after the swap carry the new currentBiome, so this fires when
                    // the first such row reaches index 2 while row 1 still has the old biome.
                    ApplyBiomeRenderSettings(currentBiome, LIGHTING_BLEND_TRANSITION_TIME);
                }

                // A row with more ends than chunks contains a split. It is measured before the
                // shift, on the row just passed, and in that case only the branch nearest the
                // player is extended.
                bool splitOnPreviousChunkPass = activePathPieces[1].GetNumberOfChunkEnds() > activePathPieces[1].GetChunkWidth();
                // Removing index 0 shifts every row down by one; with 5 rows, rows 1 to 4 become 0
                // to 3 and the new row becomes 4.
                DestroyFirstPathPiece();
                ExtendPath(!splitOnPreviousChunkPass, endOfCurrentBiome);
                // A row gets its gameplay objects when it reaches index 2; the initial build
                // already covered the first three rows.
                activePathPieces[2].SpawnGameplayObjects();
                activePathPieces[1].RunPopulationComplete();

                if (endOfCurrentBiome)
                {
                    // Set after the ending row is created, so that row keeps the old biome and
                    // every later row uses the new one.
                    currentBiome = followingBiome;
                }
            }
            else
            {
                // Wraps back to 2, so rows 0 and 1 are never updated here; with 5 rows the order
                // is 2, 3, 4, 2 and so on.
                if (populationUpdateIndex < 2 || populationUpdateIndex >= activePathPieces.Count)
                {
                    populationUpdateIndex = 2;
                }
                activePathPieces[populationUpdateIndex].RunPopulationUpdate();
                populationUpdateIndex++;
            }
        }
    }

    private void PlayerDied()
    {
        // The end of row 1 nearest the player picks the reported chunk; GetChunkInfo clamps that
        // end index because a split chunk has more ends than the row has chunks.
        PathPiece closestPathPiece = activePathPieces[1];

        LevelChunkInfo chunkInfo = closestPathPiece.GetChunkInfo(closestPathPiece.GetIndexOfClosestEnd(PlayerCharacter.GetPlayerPosition()));
        string chunkName = chunkInfo.name;

        // Subsection indexes are appended, so a chunk named A with indexes 3 and 5 is reported as
        // "A | 3 | 5".
        if (chunkInfo.subSectionIndexes != null && chunkInfo.subSectionIndexes.Length > 0)
        {
            for (int i = 0; i < chunkInfo.subSectionIndexes.Length; i++)
            {
                chunkName += " | " + chunkInfo.subSectionIndexes[i];
            }
        }

        if (TutorialHandler.IsInTutorial())
        {
            AnalyticsHandler.Tutorial_Intro_Death();
        }
        else
        {
            AnalyticsHandler.OnDeath(chunkName);
        }
    }

    void ApplyBiomeRenderSettings(BiomeDefinition biome, float transistionTime)
    {
        // Only one blend runs at a time; a new blend starts from the current ambient and fog
        // colors, so those colors do not jump.
        StopAllCoroutines();
        StartCoroutine(RenderSettingsSwapRoutine(biome, transistionTime));
    }

    IEnumerator RenderSettingsSwapRoutine(BiomeDefinition biome, float transistionTime)
    {
        // Start colors are captured once, so every frame lerps from the same origin toward the art
        // kit colors.
        Color startGroundColor = RenderSettings.ambientGroundColor;
        Color startEquatorColor = RenderSettings.ambientEquatorColor;
        Color startSkyColor = RenderSettings.ambientSkyColor;
        Color startFogColor = RenderSettings.fogColor;

        Color ambientGroundColor = biome.GetArtKit().GetAmbientGroundColor();
        Color ambientEquatorColor = biome.GetArtKit().GetAmbientEquatorColor();
        Color ambientSkyColor = biome.GetArtKit().GetAmbientSkyColor();
        Color fogColor = biome.GetArtKit().GetFogColor();


        SwapSkybox(biome);

        float blendPercentage = 0;
        // Each frame adds deltaTime divided by the transition time; a 1 second blend at 60 frames
        // per second adds about 0.0167 per frame, and the last pass can exceed 1, which Color.Lerp
        // clamps.
        while (blendPercentage <= 1)
        {
            blendPercentage += (1 / transistionTime) * Time.deltaTime;

            RenderSettings.ambientGroundColor = Color.Lerp(startGroundColor, ambientGroundColor, blendPercentage);
            RenderSettings.ambientEquatorColor = Color.Lerp(startEquatorColor, ambientEquatorColor, blendPercentage);
            RenderSettings.ambientSkyColor = Color.Lerp(startSkyColor, ambientSkyColor, blendPercentage);
            RenderSettings.fogColor = Color.Lerp(startFogColor, fogColor, blendPercentage);

            if (RenderSettings.skybox.HasProperty("_Blend"))
            {
                RenderSettings.skybox.SetFloat("_Blend", blendPercentage);
            }

            yield return null;
        }

        // Once the blend ends, the secondary textures become the primary set, so the sky looks the
        // same with _Blend back at 0.
        ResetSkybox();
    }

    void SwapSkybox(BiomeDefinition biome)
    {
        // Only materials with _Blend receive art kit faces 0 to 5, as front, back, left, right, up
        // and down, in the secondary slots; other materials keep their sky.
        if (RenderSettings.skybox.HasProperty("_Blend"))
        {
            Texture front = biome.GetArtKit().GetSkybox(0);
            Texture back = biome.GetArtKit().GetSkybox(1);
            Texture left = biome.GetArtKit().GetSkybox(2);
            Texture right = biome.GetArtKit().GetSkybox(3);
            Texture up = biome.GetArtKit().GetSkybox(4);
            Texture down = biome.GetArtKit().GetSkybox(5);

            RenderSettings.skybox.SetTexture("_FrontTex2", front);
            RenderSettings.skybox.SetTexture("_BackTex2", back);
            RenderSettings.skybox.SetTexture("_LeftTex2", left);
            RenderSettings.skybox.SetTexture("_RightTex2", right);
            RenderSettings.skybox.SetTexture("_UpTex2", up);
            RenderSettings.skybox.SetTexture("_DownTex2", down);
        }
        else
        {
            Debug.LogWarning("Skybox material doesn't support biome blending, please replace");
        }
    }

    void ResetSkybox()
    {
        if (RenderSettings.skybox.HasProperty("_Blend"))
        {
            Texture front = RenderSettings.skybox.GetTexture("_FrontTex2");
            Texture back = RenderSettings.skybox.GetTexture("_BackTex2");
            Texture left = RenderSettings.skybox.GetTexture("_LeftTex2");
            Texture right = RenderSettings.skybox.GetTexture("_RightTex2");
            Texture up = RenderSettings.skybox.GetTexture("_UpTex2");
            Texture down = RenderSettings.skybox.GetTexture("_DownTex2");

            RenderSettings.skybox.SetTexture("_FrontTex", front);
            RenderSettings.skybox.SetTexture("_BackTex", back);
            RenderSettings.skybox.SetTexture("_LeftTex", left);
            RenderSettings.skybox.SetTexture("_RightTex", right);
            RenderSettings.skybox.SetTexture("_UpTex", up);
            RenderSettings.skybox.SetTexture("_DownTex", down);

            // _Blend is zeroed only after the primary slots hold the new faces, and the secondary
            // slots are then cleared for the next SwapSkybox.
            RenderSettings.skybox.SetFloat("_Blend", 0);

            RenderSettings.skybox.SetTexture("_FrontTex2", null);
            RenderSettings.skybox.SetTexture("_BackTex2", null);
            RenderSettings.skybox.SetTexture("_LeftTex2", null);
            RenderSettings.skybox.SetTexture("_RightTex2", null);
            RenderSettings.skybox.SetTexture("_UpTex2", null);
            RenderSettings.skybox.SetTexture("_DownTex2", null);
        }
    }

    bool IsReadyToExtendPath()
    {
        // Without a player the path never advances.
        if (PlayerCharacter.IsThereAPlayer())
        {
            //if player passes through chunkEndPoint of first chunk of closest chunk group
            Vector3 playerPos = PlayerCharacter.GetPlayerPosition();
            // The player counts as past row 1 once their z exceeds the z of any end in that row.
            if (activePathPieces[1].IsPastPiece(playerPos))
            {
                //set safe position
                int index_of_chunkEnd = activePathPieces[1].GetIndexOfClosestEnd(playerPos);
                // The safe position is two units above the end of row 1 nearest the player.
                Vector3 savePosition = activePathPieces[1].GetChunkEndPoint(index_of_chunkEnd) + (Vector3.up * 2);
                PlayerCharacter.SetSafePosition(savePosition);

                // Row 2 becomes row 1 after Update shifts the list, so this records the market
                // state of the row being entered.
                isCurrentlyInMarketPiece = activePathPieces[2].IsMarketPiece();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// PathPiece reads CanSpawnMarkets when choosing a chunk type, so this stops new market rows.
    /// </summary>
    public static void RestrictMarketSpawning()
    {
        if (instance != null)
        {
            instance.canSpawnMarkets = false;
        }
    }

    public static void LiftMarketSpawningRestriction()
    {
        if (instance != null)
        {
            instance.canSpawnMarkets = true;
        }
    }

    public static bool IsCurrentlyInMarket()
    {
        if(instance != null)
        {
            return instance.isCurrentlyInMarketPiece;
        }
        return false;
    }

    public static bool CanSpawnMarkets()
    {
        if(instance != null)
        {
            return instance.canSpawnMarkets;
        }
        // Markets are allowed when no generator exists.
        return true;
    }

    /// <summary>
    /// Builds the initial rows: each is completed at once, only i of 0, 1 and 2 spawn gameplay
    /// objects, and the rest wait until Update moves them to index 2.
    /// </summary>
    void ExtendPath(int numberOfChunksForward)
    {
        for (int i = 0; i < numberOfChunksForward; i++)
        {
            ExtendPath(true, false);
            activePathPieces[activePathPieces.Count - 1].RunPopulationComplete();
            if (i <= 2)
            {
                activePathPieces[activePathPieces.Count - 1].SpawnGameplayObjects();
            }
        }
    }

    /// <summary>
    /// extendAll adds a chunk at every end of the last row; otherwise one chunk extends from a
    /// single index. The very first call ignores both flags and places the start row at this
    /// object's position.
    /// </summary>
    void ExtendPath(bool extendAll, bool endOfBiome)
    {
        PathPiece newPathPiece = null;
        if (numberOfPiecesCreated == 0)
        {
            newPathPiece = PathPiece.CreateStartPiece(currentBiome, transform.position);
        }
        else if(extendAll)
        {
            newPathPiece = PathPiece.CreateExtensionPiece(currentBiome, activePathPieces[activePathPieces.Count - 1], numberOfPiecesCreated, endOfBiome);
        }
        else
        {
            // The end index found on row 1 becomes extendFromChunkIndex, which
            // CreateExtensionPiece applies to the chunks of the last row unless that row has one
            // end.
            newPathPiece = PathPiece.CreateExtensionPiece(currentBiome, activePathPieces[activePathPieces.Count - 1], numberOfPiecesCreated, activePathPieces[1].GetIndexOfClosestEnd(PlayerCharacter.GetPlayerPosition()), endOfBiome);
        }

        // CreateExtensionPiece reads the counter before the increment, so the first extension row
        // is numbered 1.
        numberOfPiecesCreated++;
        activePathPieces.Add(newPathPiece);
        newPathPiece.RunPopulationStart(currentBiome);
    }

    void DestroyFirstPathPiece()
    {
        PathPiece pieceToDestroy = activePathPieces[0];
        // The row leaves the list before its chunks are destroyed.
        activePathPieces.RemoveAt(0);
        pieceToDestroy.SelfDestruct();
    }

    /// <summary>
    /// Marks the path start in the editor with an icon above and a 3 by 1 by 3 cube just below.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.grey;
        Gizmos.DrawIcon(transform.position + Vector3.up, "PlayerStart Icon");
        Gizmos.DrawCube(transform.position + (Vector3.down * 0.5f), new Vector3(3, 1, 3));
    }
}

/*
 * Base for a level chunk, a piece of track with a start point and one or more end points that is
 * set up in stages. At load time LevelChunkSpawner applies the art kit's spline data and builds
 * every spline once on a template copy. Later, RunPopulationStart chooses subsections and mounts
 * and hands the biome to each IChunkPopulator, RunPopulationUpdate advances the populators a few
 * steps per call, and RunPopulationComplete runs any stages still pending and then finishes each
 * populator. The populator list, the stored biome and the stage and index counters are shared by
 * these three calls, so Start has to come first: stage 0 of an update reads the biome it stores.
 */
using UnityEngine;
using System;
using Dreamteck.Splines;

public abstract class LevelChunkBase : MonoBehaviour
{
    [SerializeField][HideInInspector]
    private string chunkID = Guid.NewGuid().ToString();

    private LevelChunkInfo chunkInfo;
    private BiomeDefinition m_Biome;

    private IChunkPopulator[] chunkPopulators;

    /// <summary>
    /// Number of populator steps a single RunPopulationUpdate call makes once it reaches its final
    /// stage.
    /// </summary>
    const int POPULATION_UPDATES_PER_FRAME = 6;
    private int currentPopulaterIndex = 0;
    private bool populationComplete;

    /// <summary>
    /// Marks the chunk static, lets every populator found among the active children confirm itself,
    /// and starts a fresh chunkInfo carrying the object's name.
    /// </summary>
    private void Awake()
    {
        gameObject.isStatic = true;
        chunkPopulators = GetComponentsInChildren<IChunkPopulator>();
        foreach(IChunkPopulator chunkPopulator in chunkPopulators)
        {
            chunkPopulator.ConfirmPopulatorOnChunk();
        }
        chunkInfo = new LevelChunkInfo();
        chunkInfo.name = name;
    }
    public abstract Vector3 GetStartPosition();
    public abstract Vector3 GetEndPosition();

    /// <summary>
    /// Passes true, so inactive decorations are evaluated too; each one gets the position type and
    /// the chunk's current start point.
    /// </summary>
    public void EvaluateOuterDecorations(PathPiece.ChunkPositionType chunkPositionType)
    {
        OuterChunkDecoration[] decorations = GetComponentsInChildren<OuterChunkDecoration>(true);
        if(decorations != null && decorations.Length > 0)
        {
            for(int i = 0; i < decorations.Length; i++)
            {
                decorations[i].EvaluateOutDecorationStatus(chunkPositionType, GetStartPosition());
            }
        }
    }
    public void SpawnGameplayObjects()
    {
        IGameplayObjectSpawner[] gameplaySpawners = GetComponentsInChildren<IGameplayObjectSpawner>();
        if(gameplaySpawners != null && gameplaySpawners.Length > 0)
        {
            foreach(IGameplayObjectSpawner spawner in gameplaySpawners)
            {
                spawner.SpawnObject();
            }
        }
    }

    public void RunPopulationStart(BiomeDefinition biome)
    {
        // A copy of a hidden template wakes here, as the start chunk does before this call, so the
        // lookups below reach its children.
        gameObject.SetActive(true);
        EvaluateSubSections();
        EvaluateMountSpawns(biome);
        m_Biome = biome;
        // Gathered again after subsections and mounts are settled, replacing the list from Awake,
        // so only the populators that survived are started, updated and completed.
        chunkPopulators = GetComponentsInChildren<IChunkPopulator>();
        foreach(IChunkPopulator chunkPopulator in chunkPopulators)
        {
            chunkPopulator.PopulationStart(biome);
        }
    }

    /// <summary>
    /// Stage 0 spawns the biome swap objects, stage 1 activates the chunk, and every later call
    /// steps the populators.
    /// </summary>
    private int populationStage = 0;
    public void RunPopulationUpdate()
    {
        if(populationStage == 0)
        {
            SpawnBiomeSwapObjects(m_Biome.GetArtKit());
            populationStage++;
        }
        else if(populationStage == 1)
        {
            gameObject.SetActive(true);
            populationStage++;
        }
        else
        {
            // Round robin over the populators: with 4 of them one call updates 0, 1, 2, 3, 0, 1
            // and the next call starts at 2; with none, the index resets each pass and nothing
            // runs.
            for (int i = 0; i < POPULATION_UPDATES_PER_FRAME; i++ )
            {
                if(currentPopulaterIndex >= chunkPopulators.Length)
                {
                    currentPopulaterIndex = 0;
                }
                if(chunkPopulators != null && chunkPopulators.Length > 0)
                {
                    if(chunkPopulators[currentPopulaterIndex] != null)
                        chunkPopulators[currentPopulaterIndex].PopulationUpdate();
                }
                currentPopulaterIndex++;
            }
        }
    }

    public void RunPopulationComplete()
    {
        // Runs stages 0 and 1 now if they have not run yet, so the swap objects exist and the
        // chunk is active before any populator's PopulationComplete; a chunk already past stage 1
        // goes straight to the loop.
        while(populationStage < 2)
        {
            RunPopulationUpdate();
        }
        for (int i = 0; i < chunkPopulators.Length; i++)
        {
            chunkPopulators[i].PopulationComplete();
        }
    }

    private SplineComputer[] splineComputers;
    private SplineUser[] splineUsers;

    private int splineComputerIndex;
    private int splineUserIndex;

    private bool isSplineGenComplete;
    private bool isSplineStarted;
    public void InitializeSplines()
    {
        isSplineStarted = true;
        splineComputers = GetComponentsInChildren<SplineComputer>();
        splineUsers = GetComponentsInChildren<SplineUser>();

    }
    /// <summary>
    /// Handles exactly one component per call: first each SplineComputer in turn is rebuilt,
    /// disabled and its object activated; then each SplineUser is rebuilt, its collider refreshed
    /// when it is a PathGenerator or a SplineMesh with a MeshCollider, and the user component
    /// destroyed. The call after both lists are exhausted sets isSplineGenComplete. The indices
    /// persist between calls, so the work could be spread over frames, though BuildSplines runs it
    /// all at once.
    /// </summary>
    void SplineUpdateStep()
    {
        if(splineComputerIndex < splineComputers.Length)
        {
            splineComputers[splineComputerIndex].RebuildImmediate();
            splineComputers[splineComputerIndex].enabled = false;
            splineComputers[splineComputerIndex].gameObject.SetActive(true);
            splineComputerIndex++;
        }
        else if(splineUserIndex < splineUsers.Length)
        {
            splineUsers[splineUserIndex].RebuildImmediate(true);


            PathGenerator pathGenerator = splineUsers[splineUserIndex] as PathGenerator;
            if(pathGenerator)
            {
                pathGenerator.UpdateCollider();
            }
            else if(splineUsers[splineUserIndex] as SplineMesh && splineUsers[splineUserIndex].GetComponent<MeshCollider>() != null)
            {
                SplineMesh mesh = splineUsers[splineUserIndex] as SplineMesh;
                mesh.UpdateCollider();
            }



            // Destroy only takes effect at the end of the frame, so the reference is still usable
            // on the next line.
            Destroy(splineUsers[splineUserIndex]);
            splineUsers[splineUserIndex].gameObject.SetActive(true);
            splineUserIndex++;
        }
        else
        {
            isSplineGenComplete = true;
        }
    }

    /// <summary>
    /// Initializes if needed, steps until every computer and user is done, all in this call, then
    /// destroys the SplineComputer components and any SplineUser still referenced.
    /// </summary>
    public void BuildSplines()
    {
        if(!isSplineStarted)
        {
            InitializeSplines();
        }
       
        while(!isSplineGenComplete)
        {
            SplineUpdateStep();
        }

        for (int i = splineUsers.Length - 1; i >= 0; i--)
        {
            if(splineUsers[i] != null)
                Destroy(splineUsers[i]);
        }
        for (int i = splineComputers.Length - 1; i >= 0; i-- )
        {
            if(splineComputers[i] != null)
                Destroy(splineComputers[i]);
        }
    }
    
    /// <summary>
    /// Moves the whole chunk by the gap between its start point and the target: a start at (0, 0,
    /// -1) and a target at (0, 0, 50) shift the chunk by (0, 0, 51).
    /// </summary>
    public virtual void PositionStartAtPoint(Vector3 targetPoint)
    {
        transform.position += targetPoint - GetStartPosition();
    }

    void EvaluateSubSections()
    {
        LevelChunkSubSection[] subSections = GetComponentsInChildren<LevelChunkSubSection>();
        if(subSections != null && subSections.Length > 0)
        {
            chunkInfo.subSectionIndexes = new int[subSections.Length];
            for (int i = 0; i < subSections.Length; i++)
            {
                // Stored in child order, so chunkInfo records which variant each subsection kept.
                int index = subSections[i].EvaluateSubSection();
                chunkInfo.subSectionIndexes[i] = index;
            }
        }
    }

    void EvaluateMountSpawns(BiomeDefinition biome)
    {
        MountSpawner[] mountSpawners = GetComponentsInChildren<MountSpawner>();
        float carMountChance = biome.GetCarMountSpawnChance();
        float gliderMountChance = biome.GetGliderMountSpawnChance();

        if(mountSpawners != null && mountSpawners.Length > 0)
        {
            foreach(MountSpawner mountSpawner in mountSpawners)
            {
                if(mountSpawner.GetMountClassification() == MountTypes.Car)
                {
                    // Random.value lies between 0 and 1, so with a chance of 0.3 the car mount is
                    // removed when the draw exceeds 0.3 and kept about 30% of the time; a chance
                    // of 1 always keeps it.
                    if(UnityEngine.Random.value > carMountChance)
                    {
                        // Deactivated at once, since Destroy only takes effect at the end of the
                        // frame; the populator lookup and SpawnGameplayObjects skip inactive objects.
                        mountSpawner.gameObject.SetActive(false);
                        UnityEngine.Object.Destroy(mountSpawner.gameObject);
                    }
                }
                else if(mountSpawner.GetMountClassification() == MountTypes.Glider)
                {
                    if(UnityEngine.Random.value > gliderMountChance)
                    {
                        mountSpawner.gameObject.SetActive(false);
                        UnityEngine.Object.Destroy(mountSpawner.gameObject);
                    }
                }
            }
        }
    }

    public LevelChunkInfo GetChunkInfo()
    {
        return chunkInfo;
    }

    /// <summary>
    /// Swaps placeholder objects for art-kit objects, then applies the kit to the chunk's splines.
    /// </summary>
    public void ApplyKitToChunk(BiomeArtKit artKit)
    {
        SpawnBiomeSwapObjects(artKit);
        ApplySplineDataToChunk(artKit);
    }

    public void ApplySplineDataToChunk(BiomeArtKit artKit)
    {
        BiomeSwapSpline[] biomeSplines = GetComponentsInChildren<BiomeSwapSpline>();
        if(biomeSplines != null && biomeSplines.Length > 0)
        {
            foreach(BiomeSwapSpline biomeSpline in biomeSplines)
            {
                biomeSpline.ApplySplineSwap(artKit);
            }
        }
        // Only in the editor outside play mode are the splines rebuilt here, so the swap shows at
        // once; at runtime LevelChunkSpawner builds them after this call.
        if(UnityEngine.Application.isEditor && !UnityEngine.Application.isPlaying)
        {
            SplineComputer[] splines = GetComponentsInChildren<SplineComputer>();
            foreach(SplineComputer spline in splines)
            {
                spline.RebuildImmediate();
            }
        }
    }

    public void SpawnBiomeSwapObjects(BiomeArtKit artKit)
    {
        BiomeSwapObject[] biomeObjects = GetComponentsInChildren<BiomeSwapObject>();
        if(biomeObjects != null && biomeObjects.Length > 0)
        {
            for(int i = 0; i < biomeObjects.Length; i++)
            {
                GameObject[] potentialGameObjects = null;
                // GetObjects fills the array by ref; if the kit has nothing for this type, the
                // list is empty, or the chosen entry is null, the marker is left in place.
                if(artKit.GetObjects(biomeObjects[i].GetObjectType(), ref potentialGameObjects))
                {
                    if(potentialGameObjects.Length > 0)
                    {
                        GameObject possibleObject = potentialGameObjects[UnityEngine.Random.Range(0, potentialGameObjects.Length)];
                        if(possibleObject != null)
                        {
                            // The copy takes the marker's position, rotation and parent, and then
                            // its local scale, so it sits exactly where the marker was.
                            GameObject _instantiatedObject = GameObject.Instantiate(possibleObject, biomeObjects[i].transform.position, biomeObjects[i].transform.rotation, biomeObjects[i].transform.parent);
                            _instantiatedObject.transform.localScale = biomeObjects[i].transform.localScale;

                            // In the editor outside play mode, the copy gets a BiomeSwapObject of
                            // the same type, added if missing, so a later kit can swap it again,
                            // and the marker is removed at once; in play mode the marker is
                            // destroyed at the end of the frame.
                            if(Application.isEditor && !Application.isPlaying)
                            {
                                biomeObjects[i].gameObject.SetActive(false);
                                BiomeSwapObject bSwap = _instantiatedObject.GetComponent<BiomeSwapObject>();
                                if(!bSwap)
                                {
                                    bSwap = _instantiatedObject.AddComponent<BiomeSwapObject>();
                                }
                                bSwap.SetObjectType(biomeObjects[i].GetObjectType());
                                DestroyImmediate(biomeObjects[i].gameObject);
                            }
                            else
                            {
                                Destroy(biomeObjects[i].gameObject);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset from the inspector, giving the chunk
    /// a new id and fresh start and end points.
    /// </summary>
    private void Reset()
    {
        chunkID = Guid.NewGuid().ToString();
        CreateNewStartAndEndObjects();
    }
    protected abstract void CreateNewStartAndEndObjects();

    public string GetChunkGUID()
    {
        return chunkID;
    }
}

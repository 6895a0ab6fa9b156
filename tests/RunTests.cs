using PlayerProfileBackend;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// J19-J24: the run scene built as it holds the player start and level geometry; the fruit's ball is the shipped one.
/// Physics is not simulated: a test moves the ball and calls the trigger/collision messages.
/// </summary>
public class RunTests : EngineTest
{
    // A fruit of the shipped data, in the player's stash; its character spawns the data's ball prefab.
    protected static Fruit OwnedFruit(string name = "Red Apple")
    {
        Fruit fruit = NewFruit(name, 50);
        PlayerProfileHandler.GivePlayerProfile_Fruit(fruit);
        return fruit;
    }

    // The run scene's player start at the origin; its Start spawns the equipped fruit's character.
    protected static PlayerCharacter StartPlayer(Vector3 startingForce = default)
    {
        PlayerCharacter player = Make<PlayerCharacter>();
        Set(player, "startingForce", startingForce);
        Set(player, "fallbackFruitDefinition", AssetLoader.GetFruitDefinition("Red Apple"));
        player.gameObject.SetActive(true);
        Steps(1);
        return player;
    }

    protected static RollingMovement Ball() => Object.FindObjectOfType<RollingMovement>();

    // One finger on the screen from the next frame on.
    protected static void Touch(TouchPhase phase, float deltaX = 0f) =>
        Input.SetTouches(new Touch { fingerId = 1, phase = phase, position = new Vector2(500f, 500f), deltaPosition = new Vector2(deltaX, 0f) });

    protected static void Release() => Input.SetTouches();

    // Moves the ball forward each frame, as the physics engine would.
    protected static void RollOn(RollingMovement ball, int frames, float metresPerFrame)
    {
        for (int i = 0; i < frames; i++)
        {
            ball.transform.position += Vector3.forward * metresPerFrame;
            Steps(1);
        }
    }

    protected static float Health() => PlayerCharacter.GetCharacterHealthInfo().currentHealth;

    protected static void Trigger(Component target, Component other) => Call(target, "OnTriggerEnter", other.GetComponent<Collider>());

    [Fact]
    public void J19_LaunchARun()
    {
        SceneManager.SetInitialScene("MainMenu");
        Fruit fruit = OwnedFruit();

        GameObject cannonArt = new GameObject("Launch Effects");
        cannonArt.SetActive(false);
        RollStarter starter = Make<RollStarter>();
        Set(starter, "objectsToActivate", new[] { cannonArt });
        starter.gameObject.SetActive(true);

        CannonVisuals cannon = Make<CannonVisuals>();
        New<Animator>("Menu Animator", cannon);
        Set(cannon, "cannonSpawnLocation", New<Transform>("Spawn", cannon));
        Set(cannon, "cannonLevelPrefabs", new[] { Prefab<Animator>("Cannon Level 1").gameObject });
        cannon.gameObject.SetActive(true);
        Canvas menuCanvas = New<Canvas>("Menu Canvas");
        OrchardMenu orchard = Make<OrchardMenu>();
        New<CanvasScaler>("Scaler", orchard);
        orchard.gameObject.SetActive(true);

        FruitLayoutItem item = Make<FruitLayoutItem>();
        Set(item, "fruitName", New<TextMeshProUGUI>("Name", item));
        Set(item, "fruitImage", New<Image>("Image", item));
        Set(item, "fruitValue", New<TextMeshProUGUI>("Value", item));
        Set(item, "compostValue", New<TextMeshProUGUI>("Compost", item));
        item.gameObject.SetActive(true);
        item.SetFruit(fruit);
        Steps(1);

        item.RollButton();
        Assert.Same(fruit, PlayerCharacter.GetEquippedFruit());
        Assert.True(cannonArt.activeSelf);
        Steps(2);
        Assert.False(menuCanvas.gameObject.activeSelf);
        Assert.True(cannon.GetComponentInChildren<Animator>().GetBool("Shoot"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        EngineLoop.RunFor(5f);
        Assert.Equal("Endless_Test_Level", SceneManager.GetActiveScene().name);
        Assert.Same(fruit, PlayerCharacter.GetEquippedFruit());
    }

    [Fact]
    public void J21_RollTheFruitFromInput()
    {
        PlayerCharacter.EquipNewFruit(OwnedFruit());
        Ground();
        float jumped = -1f;
        PlayerCharacter.PlayerJumpAction onJump = p => jumped = p;
        PlayerCharacter.OnPlayerJump += onJump;
        FollowPlayerCamera followCamera = new GameObject("Follow Camera", typeof(Camera)).AddComponent<FollowPlayerCamera>();
        try
        {
            StartPlayer(new Vector3(0f, 0f, 10f));
            RollingMovement ball = Ball();
            Assert.Equal(10f, ball.GetVelocity().z, 3);
            Steps(1);
            Assert.True(PlayerCharacter.GetPlayerGroundStatus().grounded);

            // A swipe to the right rolls and pushes the ball right.
            Touch(TouchPhase.Began);
            Steps(1);
            Assert.True(PlayerCharacter.HasPlayerGivenInputOnCurrentCharacter());
            Touch(TouchPhase.Moved, 60f);
            Steps(2);
            Assert.True(ball.GetVelocity().x > 0f);
            Assert.True(ball.GetComponent<Rigidbody>().angularVelocity.z < 0f);
            Assert.True(followCamera.transform.position.x < 0f); // sideways speed offsets the camera
            Release();
            Steps(1);

            // Hold still to charge, release to jump: about half a charge after 0.6 s.
            Touch(TouchPhase.Began);
            Steps(1);
            Touch(TouchPhase.Stationary);
            Steps(36);
            Assert.True(ball.IsCharging());
            float before = ball.GetVelocity().y;
            Touch(TouchPhase.Ended);
            Steps(1);
            Assert.InRange(jumped, 0.35f, 0.65f);
            Assert.False(ball.IsCharging());
            Assert.True(ball.GetVelocity().y > before + 5f);
            Release();
            Steps(1);

            // In the air beside a wall, a held charge rides the wall; letting go pushes off it.
            ball.transform.position = new Vector3(0f, 5f, 0f);
            Solid("Wall", new Vector3(10000.6f, 5f, 0f), 10000f);
            Touch(TouchPhase.Began);
            Steps(1);
            Touch(TouchPhase.Stationary);
            Steps(12);
            Assert.True(PlayerCharacter.GetPlayerWallStickStatus().isWallRiding);
            Assert.Equal(-1f, PlayerCharacter.GetPlayerWallStickStatus().wallNormal.x, 3);
            float sideways = ball.GetVelocity().x;
            Touch(TouchPhase.Ended);
            Steps(2);
            Assert.False(PlayerCharacter.GetPlayerWallStickStatus().isWallRiding);
            Assert.True(ball.GetVelocity().x < sideways - 4f);
        }
        finally { PlayerCharacter.OnPlayerJump -= onJump; }
    }

    [Fact]
    public void J22_TakeDamageAndDie()
    {
        Fruit fruit = OwnedFruit();
        PlayerCharacter.EquipNewFruit(fruit);
        // Level 3 of the fruit type: +10% health and decay time (10 health over 30 s in the data).
        PlayerProfileHandler.GetChallengeProfile().GetProgress(FruitTypes.Apple).SetCurrentLevel(3, false);
        Ground();
        HealthDisplay display = Make<HealthDisplay>();
        Set(display, "fillImage", New<Image>("Fill", display));
        Set(display, "trailingFillImage", New<Image>("Trail", display));
        Set(display, "healthBarIcons", new GameObject[0]);
        display.gameObject.SetActive(true);
        HurtEffectsPlayer hurtEffects = Make<HurtEffectsPlayer>();
        ParticleSystem burst = New<ParticleSystem>("Burst", hurtEffects);
        Set(hurtEffects, "particlesToPlay", new[] { burst });
        hurtEffects.gameObject.SetActive(true);
        int gameOvers = 0;
        GameOverTracker.GameOverAction onGameOver = () => gameOvers++;
        GameOverTracker.OnGameOver += onGameOver;
        try
        {
            StartPlayer();
            Assert.Equal(11f, PlayerCharacter.GetCharacterHealthInfo().maxHealth, 3);
            Steps(30);
            Assert.Equal(11f, Health(), 3);

            // After the first touch, health drains while grounded: 11 over 33 s.
            Touch(TouchPhase.Began);
            Steps(1);
            Release();
            Steps(60);
            Assert.InRange(Health(), 11f - 0.35f, 11f - 0.3f);
            Assert.Equal(Mathf.Pow(Health() / 11f, 1.25f), ((Image)Get(display, "fillImage")).fillAmount, 2);

            // An obstacle breaks, hurts by its damage and flashes the screen.
            RollingMovement ball = Ball();
            Obstacle obstacle = New<Obstacle>("Tree");
            obstacle.gameObject.layer = LayerMask.NameToLayer("Obstacle");
            obstacle.gameObject.AddComponent<SphereCollider>();
            float before = Health();
            Trigger(ball.GetComponent<CharacterCollisionHandler>(), obstacle);
            Assert.False(obstacle.gameObject.activeSelf);
            Assert.Equal(before - 3f, Health(), 3);
            Assert.True(burst.isPlaying);
            Image flash = Object.FindObjectOfType<ScreenEffector>().hitFlash;
            Assert.True(flash.color.a > 0.5f);
            Steps(5);
            Assert.Equal(0f, flash.color.a);

            // A kill net ends the run: the fruit leaves the stash, game over starts.
            KillCollider net = New<KillCollider>("Net");
            Trigger(net, ball);
            Assert.True(PlayerCharacter.IsPlayerDead());
            Assert.Equal(1, gameOvers);
            Assert.DoesNotContain(fruit, PlayerProfileHandler.GetPlayerProfile_Fruit());
            Steps(1);
            Assert.False(PlayerCharacter.IsThereAPlayer());
            Assert.Equal(1, gameOvers); // a character dies once
        }
        finally { GameOverTracker.OnGameOver -= onGameOver; }
    }

    [Fact]
    public void J23_ScoreTheRun()
    {
        PlayerCharacter.EquipNewFruit(OwnedFruit());
        UI_PlayerTricksDisplay tricks = Make<UI_PlayerTricksDisplay>();
        GameObject trickRoot = new GameObject("Root");
        trickRoot.transform.SetParent(tricks.transform);
        TextMeshProUGUI title = New<TextMeshProUGUI>("Title", tricks);
        title.fontSharedMaterial = new Material((Shader)null);
        TextMeshProUGUI points = New<TextMeshProUGUI>("Points", tricks);
        Set(tricks, "displayRoot", trickRoot);
        I2.Loc.Localize titleTerm = title.gameObject.AddComponent<I2.Loc.Localize>();
        Set(tricks, "titleText", titleTerm);
        Set(tricks, "titleTextDisplay", title);
        Set(tricks, "pointsGainedText", points);
        Set(tricks, "fadeOutCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)));
        tricks.gameObject.SetActive(true);
        UI_ScrapDisplay scrap = Make<UI_ScrapDisplay>("Scrap", New<Canvas>("HUD").transform);
        GameObject scrapRoot = new GameObject("Scrap Root");
        Set(scrap, "displayRoot", scrapRoot);
        Set(scrap, "scrapDisplay", New<TextMeshProUGUI>("Scrap Text", scrap));
        scrap.gameObject.SetActive(true);
        DistanceTravelledDisplay distance = Make<DistanceTravelledDisplay>();
        TextMeshProUGUI distanceText = New<TextMeshProUGUI>("Distance", distance);
        Set(distance, "displayText", distanceText);
        distance.gameObject.SetActive(true);
        // 26 m short of a million lifetime metres, counting the run's starting distance.
        float lifetime = 999974f - PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentStartingDistance();
        Set(PlayerProfileHandler.GetPlayerProfile_FruitStats(), "totalDistanceTravelled", lifetime);

        StartPlayer();
        RollingMovement ball = Ball();
        float start = PlayerScoreTracker.GetDistanceTravelled();
        // Rolling forward 0.2 m a frame for 2 s in the air: distance, and air time after 1.5 s.
        RollOn(ball, 120, 0.2f);
        Assert.Equal(start + 23.8f, PlayerScoreTracker.GetDistanceTravelled(), 1);
        Assert.InRange(PlayerScoreTracker.GetTotalAirTime(), 0.45f, 0.55f);
        float airPoints = PlayerScoreTracker.GetTrickPoints();
        Assert.InRange(airPoints, 10f, 14f);
        Assert.True(trickRoot.activeSelf);
        Assert.Equal("TrickTitles/AirTime", titleTerm.Term);
        Assert.Equal("+" + StringUtilities.FormatTrickPointsOutput(airPoints), points.text);
        Assert.Equal(StringUtilities.FormatDistanceOutput((int)PlayerScoreTracker.GetDistanceTravelled()), distanceText.text);

        new GameObject("Achievements").AddComponent<AchievementHandler>();
        SignIn();

        // Riding a wall with a held charge: wall-ride tricks continue the combo, and the lifetime passes a million metres.
        var last = (PlayerTrickTypes.AirTime, 0f, 0);
        PlayerScoreTracker.TrickAction onTrick = (type, value, combo) => last = (type, value, combo);
        PlayerScoreTracker.OnPlayerPerformedTrick += onTrick;
        Solid("Wall", ball.transform.position + new Vector3(10000.6f, 0f, 0f), 10000f);
        Touch(TouchPhase.Began);
        Steps(1);
        Touch(TouchPhase.Stationary);
        RollOn(ball, 30, 0.2f);
        Assert.True(PlayerScoreTracker.GetDistanceWallRidden() > 1f);
        Assert.True(PlayerProfileHandler.GetAchievementProfile().CheckAchievementStatus(AchievementTypes.OneMillionMeters));
        Assert.Equal("TrickTitles/WallRide", titleTerm.Term);
        // The last trick event: 0.2 m of wall ride at 10 points a metre, combo 2.
        Assert.Equal((PlayerTrickTypes.WallRide, 4f, 2), (last.Item1, (float)Math.Round(last.Item2, 3), last.Item3));
        Assert.Equal("TrickTitles/WallRide x2", title.text);

        // Straight from one mount into another: the new mount raises the combo again.
        PlayerScoreTracker tracker = Object.FindObjectOfType<PlayerScoreTracker>();
        Call(tracker, "OnMountEntered");
        RollOn(ball, 1, 0.2f);
        Call(tracker, "OnMountExited");
        Call(tracker, "OnMountEntered");
        RollOn(ball, 1, 0.2f);
        Assert.Equal((PlayerTrickTypes.MountCombo, 4), (last.Item1, last.Item3));
        PlayerScoreTracker.OnPlayerPerformedTrick -= onTrick;

        // Scrap counts each pickup's value; the HUD counter shows.
        PlayerScoreTracker.AddCoinValue(5);
        Assert.Equal(5, PlayerScoreTracker.GetScrapCollected());
        Assert.True(scrapRoot.activeSelf);

        float run = PlayerScoreTracker.GetDistanceTravelled();
        PlayerCharacter.SellAndCollectCurrentFruit();
        Assert.Equal(lifetime + run, PlayerProfileHandler.GetPlayerProfile_FruitStats().GetTotalDistanceTraveled(), 3);
        Assert.Equal(5, PlayerProfileHandler.GetPlayerProfile_FruitStats().GetStats(FruitTypes.Apple).scrapCollected);
    }

    [Fact]
    public void J24_CollectPickups()
    {
        PlayerCharacter.EquipNewFruit(OwnedFruit());
        new GameObject("Level Generator").AddComponent<LevelGenerator>();
        // The HUD's scrap effect, emitting over each collected pickup.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        Canvas hud = New<Canvas>("HUD");
        GameObject vfx = Make<RectTransform>("Scrap VFX", hud.transform).gameObject;
        Set(vfx.AddComponent<ParticleSystem>(), "m_SimulationSpace", ParticleSystemSimulationSpace.World);
        vfx.AddComponent<ScrapParticle>().parentCanvas = hud;
        vfx.SetActive(true);
        Func<Vector3[]> emitted = () => { var p = new ParticleSystem.Particle[16]; return Array.ConvertAll(p[..vfx.GetComponent<ParticleSystem>().GetParticles(p)], e => e.position); };

        StartPlayer();
        Steps(14); // the track loads
        RollingMovement ball = Ball();
        ball.transform.position = new Vector3(0f, 0.5f, 10f); // the connecting chunk's pickups (100-110 m) are within 100 m
        Steps(2);
        // Its coin line: 10 m long at half a coin per metre.
        Coin[] spawned = Object.FindObjectsOfType<Coin>();
        Assert.Equal(5, spawned.Length);
        Assert.Contains(spawned, c => c.transform.position == new Vector3(0f, 1f, 108f));
        Trigger(spawned[0], ball);
        Assert.Equal(1, PlayerScoreTracker.GetScrapCollected());
        Assert.False(spawned[0].gameObject.activeSelf);
        Assert.Equal(new[] { (Vector3)hud.WorldToCanvas(spawned[0].transform.position) }, emitted());

        // Its super coin, bobbing at the pick-up spawner, bursts into ten small coins, once though the fruit
        // enters it again during the burst.
        SuperCoin superCoin = Object.FindObjectOfType<SuperCoin>();
        Assert.Equal((3f, 105f), (superCoin.transform.position.x, superCoin.transform.position.z));
        Trigger(superCoin, ball);
        Steps(60);
        Trigger(superCoin, ball);
        EngineLoop.RunFor(2f);
        Assert.Equal(11, PlayerScoreTracker.GetScrapCollected());
        Assert.False(superCoin.gameObject.activeSelf);
        // Each small coin's scrap shows where that coin was caught, not at the big coin.
        Assert.Equal(11, emitted().Length);
        Assert.DoesNotContain((Vector3)hud.WorldToCanvas(superCoin.transform.position), emitted());
        // An effect trigger spawns a fresh copy of its effect on each entry.
        EffectTrigger effect = Make<EffectTrigger>();
        Set(effect, "particleEffectToTrigger", Prefab<ParticleSystem>("Puff"));
        effect.gameObject.SetActive(true);
        Trigger(effect, ball);
        Trigger(effect, ball);
        Assert.Equal(2, Array.FindAll(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Puff(Clone)").Length);

        // The basic chunk's boost pad, the connecting chunk's launch pad and its wind, from the right of its centre.
        ball.HardSetVelocity(Vector3.zero);
        Assert.NotNull(Object.FindObjectOfType<SpeedBoost>().GetComponent<Collider>()); // the pad's trigger
        Trigger(Object.FindObjectOfType<SpeedBoost>(), ball);
        Assert.Equal(new Vector3(0f, 0f, 20f), ball.GetVelocity());
        ball.HardSetVelocity(new Vector3(0f, -4f, 0f));
        Steps(10);
        ball.HardSetVelocity(new Vector3(0f, -4f, 0f));
        Trigger(Object.FindObjectOfType<LaunchPad>(), ball);
        Assert.Equal(new Vector3(0f, 20f, 5f), ball.GetVelocity());
        ball.transform.position = new Vector3(1f, 0.5f, 105f);
        Trigger(Object.FindObjectOfType<WindTrigger>(), ball);
        Steps(40);
        Assert.Equal(30f, ball.GetVelocity().x, 1);

        // A path's end is its last waypoint, though its segments' shares of the length add up to just under 1.
        WaypointPath path = New<WaypointPath>();
        Set(path, "waypoints", new List<Waypoint>(Array.ConvertAll(new[] { 0f, 1f, 11f, 12f }, z => new Waypoint(new Vector3(0f, 0f, z), path.transform))));
        Assert.Equal(new Vector3(0f, 0f, 12f), path.GetPointAtPathPercentage(1f));

        // Rolling on to the third connecting chunk (260 m): its spawner takes the pool's first super coin again, and it stays at its new place.
        RollOn(ball, 20, 10f);
        Assert.True(superCoin.gameObject.activeSelf);
        Assert.Equal((3f, 265f), (superCoin.transform.position.x, superCoin.transform.position.z));
        Assert.InRange(superCoin.transform.position.y, 0.75f, 1.25f);
    }

    [Fact]
    public void J20_GenerateTheEndlessTrack()
    {
        PlayerCharacter.EquipNewFruit(OwnedFruit());
        UnityEngine.Random.InitState(1);
        LevelGenerator generator = Make<LevelGenerator>();
        Set(generator, "activePathLength", 5);
        generator.gameObject.SetActive(true);
        RenderSettings.skybox.SetFloat("_Blend", 0f); // the scene's skybox blends between biomes
        StartPlayer();
        Assert.False(LevelGenerator.IsLevelLoaded());
        Assert.True(TimescaleManager.IsPaused());
        Steps(14);
        Assert.True(LevelGenerator.IsLevelLoaded());
        Assert.False(TimescaleManager.IsPaused());
        Assert.Equal("Meadow", LevelGenerator.GetCurrentBiome().name);
        // Start, two basic chunks, a connecting one (the biome's small-chunk frequency) and a market (its market frequency), joined end to start.
        LevelChunkBase[] track = Track(generator);
        Assert.Equal(new[] { "Start", "Basic", "Basic", "Connecting", "Market" }, Array.ConvertAll(track, c => c.name.Split(' ')[0]));
        Assert.Equal(new[] { 0f, 20f, 60f, 100f, 110f }, Array.ConvertAll(track, c => c.GetStartPosition().z));
        // Each chunk's spline track is baked into its ground: the meadow's material, a collider the fruit rolls on, no spline left.
        Steps(1);
        Assert.All(track, c => Assert.Equal("Meadow Ground", c.GetComponentInChildren<MeshRenderer>().sharedMaterial.name));
        Assert.Empty(Object.FindObjectsOfType<Dreamteck.Splines.SplineUser>());
        RollingMovement ball = Ball();
        ball.transform.position = new Vector3(0f, 0.5f, 30f);
        Steps(1);
        Assert.True(PlayerCharacter.GetPlayerGroundStatus().grounded);
        // The start chunk keeps one variant of its sub-section; the nearest pieces get their boost pads and mounts.
        Assert.Equal(1, track[0].GetComponentInChildren<LevelChunkSubSection>().transform.childCount);
        Assert.Single(track[0].GetChunkInfo().subSectionIndexes);
        Assert.All(new[] { track[1], track[2] }, c => Assert.NotNull(c.GetComponentInChildren<SpeedBoost>()));
        Assert.NotNull(track[2].GetComponentInChildren<LandMount>());
        Assert.NotNull(track[2].GetComponentInChildren<GlidingMount>());
        // Every basic chunk is populated: its beam swapped for the meadow's, and the biome's rocks on the track under its
        // 4 x 4 spawn zone with 2 m padding: 2 columns by 3 rows (0..yUnits), each jittered within its cell.
        Assert.Null(track[2].GetComponentInChildren<BiomeSwapObject>());
        Assert.Contains(track[2].GetComponentsInChildren<Transform>(), t => t.name == "Meadow Beam(Clone)");
        Vector3[] rocks = Array.ConvertAll(Array.FindAll(Object.FindObjectsOfType<Obstacle>(), r => r.transform.position.z > 77f && r.transform.position.z < 83f), r => r.transform.position);
        Assert.Equal(6, rocks.Length);
        Assert.All(rocks, p => { Assert.InRange(p.x, -2f, 2f); Assert.Equal(0f, p.y); });
        Assert.Contains(rocks, p => p.x > 1f);

        // Rolling on: pieces behind are dropped, and past 500 m an ending chunk closes the meadow and ice follows, where
        // paths split; beside a split, each chunk loses the decorations that face the other.
        bool ending = false, split = false;
        float blend = 0f;
        for (int i = 0; i < 80; i++)
        {
            ball.transform.position += Vector3.forward * 10f;
            Steps(1);
            Assert.Equal(5, Pieces(generator).Count);
            float b = RenderSettings.skybox.GetFloat("_Blend");
            Assert.False(b > 0f && b < blend); // the lighting swap to ice runs once: its blend never starts over part-way
            blend = b;
            ending |= Array.Exists(Track(generator), c => c.name.StartsWith("Ending"));
            foreach (PathPiece piece in Pieces(generator))
            {
                var pair = (LevelChunkBase[])Get(piece, "chunks");
                if (pair.Length == 2 && pair[0].name.StartsWith("Basic"))
                {
                    split = true;
                    Assert.Null(pair[0].GetComponentInChildren<OuterChunkDecoration>(true));
                    Assert.NotNull(pair[1].GetComponentInChildren<OuterChunkDecoration>(true));
                }
            }
            // Each filled zone ahead still holds its six rocks where it laid them: the pool hands out none still in use.
            foreach (SpawnZone zone in Object.FindObjectsOfType<SpawnZone>())
                if ((bool)Get(zone, "isComplete") && zone.transform.position.z > ball.transform.position.z)
                    Assert.All(Assert.IsType<System.Collections.Generic.List<GameObject>>(Get(zone, "objectsSpawned")), r =>
                        Assert.True(r.activeSelf && Vector3.Distance(r.transform.position, zone.transform.position) < 4f));
        }
        Assert.True(ending && split);
        Assert.True(Track(generator)[0].GetStartPosition().z > 500f);
        Assert.Equal("Ice", LevelGenerator.GetCurrentBiome().name);
        Steps(70);
        Assert.Equal(new Color(0.9f, 0.95f, 1f), RenderSettings.fogColor);

        // Death reports the chunk the fruit is on.
        Assert.Contains("gp_onDeath chunkConfiguration=" + Track(generator)[1].name + Environment.NewLine, Output(() => PlayerCharacter.KillCharacter()));
    }

    static System.Collections.Generic.List<PathPiece> Pieces(LevelGenerator generator) =>
        (System.Collections.Generic.List<PathPiece>)Get(generator, "activePathPieces");

    // The chunks of the generator's path pieces, nearest first (a piece after a split has one at each end).
    static LevelChunkBase[] Track(LevelGenerator generator)
    {
        var chunks = new System.Collections.Generic.List<LevelChunkBase>();
        foreach (PathPiece piece in Pieces(generator))
            chunks.AddRange((LevelChunkBase[])Get(piece, "chunks"));
        return chunks.ToArray();
    }

    [Fact]
    public void TwoInOneFruit_NextRollerTakesOverUntilTheLast()
    {
        Fruit fruit = OwnedFruit("Golden Apple"); // the data's two-in-one fruit: two rollers, one inside the other
        PlayerCharacter.EquipNewFruit(fruit);
        StartPlayer();

        // The outer roller dies on its own: the inner one rolls on from where it was, and the run goes on.
        RollingMovement first = Ball();
        first.transform.position = new Vector3(1f, 2f, 30f);
        first.GetComponent<CharacterHealth>().Kill();
        Steps(1);
        RollingMovement second = Ball();
        Assert.NotSame(first, second);
        Assert.Equal(new Vector3(1f, 2f, 30f), second.transform.position);
        Assert.False(PlayerCharacter.IsPlayerDead());
        Assert.Contains(fruit, PlayerProfileHandler.GetPlayerProfile_Fruit());

        second.GetComponent<CharacterHealth>().Kill();
        Assert.True(PlayerCharacter.IsPlayerDead());
        Assert.DoesNotContain(fruit, PlayerProfileHandler.GetPlayerProfile_Fruit());

        Steps(1);

        // After a revive, a forced kill (a kill net) ends the whole chain at once.
        PlayerCharacter.SpawnCharacterAtPosition(Vector3.zero);
        Steps(1);
        Assert.False(PlayerCharacter.IsPlayerDead());
        PlayerCharacter.KillCharacter();
        Assert.True(PlayerCharacter.IsPlayerDead());
        Steps(1);
        Assert.Null(Ball());
    }

    // The data's other kinds: a banana bunch rolls three together; a royal banana rolls alone, then breaks into a bunch.
    [Fact]
    public void GroupFruits_RollTogether()
    {
        new GameObject("Follow Camera", typeof(Camera)).AddComponent<FollowPlayerCamera>();
        PlayerCharacter.EquipNewFruit(OwnedFruit("Banana"));
        StartPlayer();
        Steps(2);
        Assert.Equal(3, Object.FindObjectsOfType<RollingMovement>().Length);
        PlayerCharacter.KillCharacter();
        Steps(2);
        Assert.True(PlayerCharacter.IsPlayerDead());
        Assert.Empty(Object.FindObjectsOfType<RollingMovement>());

        PlayerCharacter.EquipNewFruit(OwnedFruit("Royal Banana"));
        PlayerCharacter.SpawnCharacterAtPosition(Vector3.zero);
        Steps(2);
        Assert.Single(Object.FindObjectsOfType<RollingMovement>()).GetComponent<CharacterHealth>().Kill();
        Steps(2);
        Assert.Equal(3, Object.FindObjectsOfType<RollingMovement>().Length); // breaks up once
        Assert.False(PlayerCharacter.IsPlayerDead());

        // Killed outright before it breaks up: the run ends and the character still answers queries.
        PlayerCharacter.SpawnCharacterAtPosition(Vector3.zero);
        Steps(2);
        PlayerCharacter.KillCharacter();
        Steps(2);
        Assert.True(PlayerCharacter.IsPlayerDead());
        Assert.False(PlayerCharacter.GetPlayerGroundStatus().grounded);
    }

    [Fact]
    public void WallHits_HurtOnlyHeadOnAndAreCapped()
    {
        PlayerCharacter.EquipNewFruit(OwnedFruit());
        StartPlayer();
        Steps(1);
        CharacterCollisionHandler ball = Ball().GetComponent<CharacterCollisionHandler>();
        Collider wall = Solid("Wall", new Vector3(0f, 0f, 10f), 1f);
        Collider ground = Solid("Ground", new Vector3(0f, -10f, 0f), 1f);

        // Head-on into a wall at 12 m/s: 12 x 0.25 = 3 damage.
        Call(ball, "OnCollisionEnter", Hit(wall, Vector3.back, 12f));
        Assert.Equal(7f, Health(), 3);
        // A glancing wall contact and a ground hit do nothing.
        Call(ball, "OnCollisionEnter", Hit(wall, new Vector3(-1f, 0f, -0.5f), 40f));
        Call(ball, "OnCollisionEnter", Hit(ground, Vector3.back, 40f));
        Assert.Equal(7f, Health(), 3);
        // A hard head-on hit is capped at 5.
        Call(ball, "OnCollisionEnter", Hit(wall, Vector3.back, 40f));
        Assert.Equal(2f, Health(), 3);
    }

    static Collision Hit(Collider other, Vector3 normal, float speed) => new Collision
    {
        collider = other,
        contacts = new[] { new ContactPoint { normal = normal } },
        relativeVelocity = Vector3.forward * speed,
    };

    [Fact]
    public void RunStart_WithoutItsSceneObjects_IsRefused()
    {
        // No roll starter in the scene: nothing is equipped and no scene load begins.
        Fruit fruit = OwnedFruit();
        string log = Output(() => RollStarter.RollFruit(fruit));
        Assert.Contains("No Roll Starter set up in this scene!", log);
        Assert.Null(PlayerCharacter.GetEquippedFruit());
        // Chunks asked for before their biome has loaded: an error and no chunk.
        BiomeDefinition meadow = AssetLoader.LoadBiome("Meadow");
        LevelChunk chunk = null;
        log = Output(() => chunk = LevelChunkSpawner.GetBasicChunk(meadow));
        Assert.Null(chunk);
        Assert.Contains("Meadow not loaded", log);
        // Asked for twice at once, the biome loads without error and the latest callback hears of each load.
        int loaded = 0;
        LevelChunkSpawner.LoadBiomes(new[] { meadow }, () => loaded++);
        LevelChunkSpawner.LoadBiomes(new[] { meadow }, () => loaded++);
        Steps(8);
        Assert.Equal(2, loaded);
        Assert.NotNull(LevelChunkSpawner.GetBasicChunk(meadow));
        // No player character: no health config; one whose Start has not yet made its character gives neutral answers.
        Assert.Null(PlayerCharacter.GetCharacterHealthConfig());
        Make<PlayerCharacter>().gameObject.SetActive(true);
        Assert.False(PlayerCharacter.IsThereAPlayer());
        Assert.Equal(0f, PlayerCharacter.GetCharacterHealthInfo().currentHealth);
        Assert.Equal(Vector3.zero, PlayerCharacter.GetPlayerPosition());
        Assert.False(PlayerCharacter.GetPlayerGroundStatus().grounded);
        Assert.False(PlayerCharacter.GetPlayerWallStickStatus().isWallRiding);
        Assert.False(PlayerCharacter.IsAtSpeedLinesSpeed());
    }
}

using System.Collections.Generic;
using System.IO;
using FMOD.Studio;
using MoreMountains.NiceVibrations;
using PlayerProfileBackend;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Fmod = FMODUnity.RuntimeManager;

/// <summary>J41–J44: sound, haptics and hit juice, the rating ask, sharing a picture.</summary>
public class PresentationTests : EngineTest
{
    /// <summary>
    /// Builds a SoundEffect in memory, named after its event path, and writes eventName and
    /// soundPlayType through Set; Set hands back the same asset, so the last call can be returned
    /// directly, and the default makes one-shots unless Loop is passed.
    /// </summary>
    internal static SoundEffect Sound(string eventName, AudioManager.SoundPlayType type = AudioManager.SoundPlayType.OneShot)
    {
        SoundEffect sound = ScriptableObject.CreateInstance<SoundEffect>();
        sound.name = eventName;
        Set(sound, "eventName", eventName);
        return Set(sound, "soundPlayType", type);
    }

    /// <summary>
    /// Same as Sound for a MusicReference, which needs only its event path; tracks are later told
    /// apart purely by that path.
    /// </summary>
    static MusicReference Music(string eventName)
    {
        MusicReference music = ScriptableObject.CreateInstance<MusicReference>();
        music.name = eventName;
        return Set(music, "eventName", eventName);
    }

    /// <summary>
    /// Keeps only live instances whose path matches and whose state is PLAYING, so starting or
    /// stopping ones are not counted; tests use Assert.Single and Assert.Empty on the result to
    /// count audible copies.
    /// </summary>
    static List<EventInstance> Playing(string path) => Fmod.GetLiveInstances().FindAll(i =>
    {
        i.getPlaybackState(out PLAYBACK_STATE state);
        return i.Path == path && state == PLAYBACK_STATE.PLAYING;
    });

    /// <summary>
    /// Reads the current value of a named parameter, used to check values the game code writes such
    /// as AmbienceFocus and MidRun.
    /// </summary>
    static float Param(EventInstance instance, string name)
    {
        instance.getParameter(name, out ParameterInstance parameter);
        parameter.getValue(out float value);
        return value;
    }

    [Fact]
    public void J41_MusicAndSound()
    {
        // A new object sits at the origin facing +z, so a one-shot placed 10 units ahead of the
        // camera lands at (0, 0, 10).
        GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(MountainCamera)) { tag = "MainCamera" };
        MusicPlayer menuMusic = Make<MusicPlayer>();
        Set(menuMusic, "music", Music("event:/J41/Menu")).gameObject.SetActive(true);
        AmbientSoundObject bees = Make<AmbientSoundObject>();
        Set(bees, "soundToPlay", Sound("event:/J41/Bees", AudioManager.SoundPlayType.Loop)).gameObject.SetActive(true);
        SoundEffectsUI button = new GameObject("Button", typeof(Button)).AddComponent<SoundEffectsUI>();
        Set(button, "submitSound", Sound("event:/J41/Click"));
        Steps(2);

        EventInstance menu = Assert.Single(Playing("event:/J41/Menu"));
        EventInstance beeLoop = Assert.Single(Playing("event:/J41/Bees"));
        // Loops are attached to the emitting object's transform, which is how StopSound later
        // tells two copies of one loop apart.
        Assert.Same(bees.transform, beeLoop.AttachedTo);
        Assert.Equal(1f, Param(beeLoop, "AmbienceFocus"), 3);      // it faces the way the camera looks
        // Deactivating the object stops its loop, and reactivating starts exactly one new instance
        // rather than a duplicate.
        bees.gameObject.SetActive(false);
        Assert.Empty(Playing("event:/J41/Bees"));
        bees.gameObject.SetActive(true);
        Assert.Single(Playing("event:/J41/Bees"));

        button.OnPointerClick(null);                                     // one-shot heard 10 ahead of the camera
        Assert.Equal("event:/J41/Click", Fmod.LastOneShotPath);
        Assert.Equal(new Vector3(0f, 0f, 10f), Fmod.LastOneShotPosition);

        // The same track is not restarted; another one replaces it.
        menuMusic.PlayMusic();
        // The same EventInstance is still valid, proving PlayMusic with the current track keeps
        // the instance instead of restarting it.
        Assert.True(menu.isValid());
        MusicPlayer runMusic = Make<MusicPlayer>();
        Set(runMusic, "music", Music("event:/J41/Run")).gameObject.SetActive(true);
        Steps(1);
        Assert.Empty(Playing("event:/J41/Menu"));
        Assert.Single(Playing("event:/J41/Run"));

        // Pausing stops the loops and muffles music and effects; unpausing brings them back to full.
        TimescaleManager.Pause();
        // Thirty frames give the muffle fade time to settle at 0.4 before the volumes are read.
        Steps(30);
        Assert.Empty(Playing("event:/J41/Bees"));
        Assert.Equal(0.4f, Volume("vca:/Music"), 3);
        Assert.Equal(0.4f, Volume("vca:/Sound Effects"), 3);
        TimescaleManager.UnPause();
        Steps(30);
        Assert.Equal(1f, Volume("vca:/Music"), 3);
        Assert.Single(Playing("event:/J41/Run"));
    }

    [Fact]
    public void AudioSettings_SwitchVCAs_AndLoopsStopPerObject()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        // The audio manager is created first so the settings calls below have VCAs to switch.
        AudioManager.InstanceCheck();
        GameSettings.SetMusicStatus(true);
        GameSettings.SetSFXStatus(false);                                // effects and UI share the switch
        Assert.Equal(0f, Volume("vca:/Sound Effects"));
        Assert.Equal(0f, Volume("vca:/UI"));
        // With effects switched off, muffling still scales music to 0.4 but leaves Sound Effects
        // at 0, because the switch wins over the muffle factor.
        AudioManager.MuffleSound();                                      // muffling leaves a switched-off VCA silent
        Steps(30);
        Assert.Equal(0f, Volume("vca:/Sound Effects"));
        Assert.Equal(0.4f, Volume("vca:/Music"), 3);
        AudioManager.UnMuffleSound();
        GameSettings.SetSFXStatus(true);
        Steps(30);
        Assert.Equal(1f, Volume("vca:/Sound Effects"));

        // The same loop on two objects: stopping it on one leaves the other playing.
        SoundEffect roll = Sound("event:/Rules/Roll", AudioManager.SoundPlayType.Loop);
        // Both players share one SoundEffect asset; passing b's transform to StopSound stops only
        // the instance attached to b, so a's single copy remains.
        SoundEffectPlayer a = Set(new GameObject("A").AddComponent<SoundEffectPlayer>(), "soundEffect", roll);
        SoundEffectPlayer b = Set(new GameObject("B").AddComponent<SoundEffectPlayer>(), "soundEffect", roll);
        a.PlaySoundOnSelf();
        b.PlaySoundOnSelf();
        AudioManager.StopSound(roll, b.transform);
        Assert.Same(a.transform, Assert.Single(Playing("event:/Rules/Roll")).AttachedTo);
        // The one-shot counter is sampled so the call below can be shown to play nothing.
        int oneShots = Fmod.OneShotCount;
        SoundEffectPlayer.PlaySoundOnObject(new GameObject("No Player"));  // an object without a player stays quiet
        Assert.Equal(oneShots, Fmod.OneShotCount);
        UnityEngine.SceneManagement.SceneManager.LoadScene("Next");      // a scene change stops the loops
        // Two frames let the scene load finish before checking that the loops are gone.
        Steps(2);
        Assert.Empty(Playing("event:/Rules/Roll"));
    }

    [Fact]
    public void RunAudio_BiomeMusic_Trigger_AndCharacterLoops()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        // The run scene's generator; only the biome its Start takes from the profile matters here (generation is J20's).
        LevelGenerator generator = Make<LevelGenerator>();
        // The generator is disabled so it generates nothing but stays active; its currentBiome,
        // taken from the profile, is what BiomeMusicPlayer reads, and the assertion expects it to
        // pick the Meadow entry of the array.
        generator.enabled = false;
        generator.gameObject.SetActive(true);
        Set(generator, "currentBiome", PlayerProfileHandler.GetPersistantDistanceProfile().GetCurrentBiome());
        BiomeMusicPlayer biomeMusic = Make<BiomeMusicPlayer>();
        Set(biomeMusic, "music", new[] { Music("event:/Run/Meadow"), Music("event:/Run/Ice"), Music("event:/Run/Tornado") });
        biomeMusic.gameObject.SetActive(true);
        Steps(1);
        EventInstance meadow = Assert.Single(Playing("event:/Run/Meadow"));

        // The fruit's ball carries its sounds, as its character definition names them.
        FruitDefinition apple = AssetLoader.GetFruitDefinition("Red Apple");
        Fruit fruit = new Fruit(apple, System.DateTime.Now.ToString());
        // The fruit is given to the profile and equipped before the player spawns, so the ball is
        // built from the Red Apple definition and plays its roll loop.
        PlayerProfileHandler.GivePlayerProfile_Fruit(fruit);
        PlayerCharacter.EquipNewFruit(fruit);
        // Ground gives the ball a surface; the roll loop plays only while it is on the ground.
        Ground();
        PlayerCharacter player = Make<PlayerCharacter>();
        Set(player, "fallbackFruitDefinition", apple).gameObject.SetActive(true);
        Steps(3);
        RollingMovement ball = Object.FindObjectOfType<RollingMovement>();
        Assert.Same(ball.transform, Assert.Single(Playing("event:/Fruit/Roll")).AttachedTo);

        // Five units up counts as airborne: within one frame the roll loop stops and the air loop
        // starts.
        ball.transform.position = new Vector3(0f, 5f, 0f);                  // off the ground: the air loop takes over
        Steps(1);
        Assert.Empty(Playing("event:/Fruit/Roll"));
        Assert.Single(Playing("event:/Fruit/In Air"));
        ball.transform.position = Vector3.zero;

        // The biome-end trigger ends the track; landing starts the gameplay music with a yeehaw.
        BiomeMusicTrigger trigger = Make<BiomeMusicTrigger>();
        Set(trigger, "gameplayMusic", Music("event:/Run/Gameplay"));
        Set(trigger, "yeehawSound", Sound("event:/Run/Yeehaw")).gameObject.SetActive(true);
        // Calls the private trigger handler with the ball's collider; the biome track is released
        // at once, while the gameplay music (MidRun 1) and the yeehaw one-shot appear within two
        // frames, and the trigger destroys itself, which Unity's overloaded == reports as null.
        Call(trigger, "OnTriggerEnter", ball.GetComponent<Collider>());
        Assert.False(meadow.isValid());
        Steps(2);
        EventInstance gameplay = Assert.Single(Playing("event:/Run/Gameplay"));
        Assert.Equal(1f, Param(gameplay, "MidRun"));
        Assert.Equal("event:/Run/Yeehaw", Fmod.LastOneShotPath);
        Assert.True(trigger == null);

        // Death plays a one-shot and stops the roll loop on the ball.
        PlayerCharacter.KillCharacter();
        Assert.Equal("event:/Fruit/Death", Fmod.LastOneShotPath);
        Assert.Empty(Playing("event:/Fruit/Roll"));
    }

    [Fact]
    public void J42_HitJuice()
    {
        GameSettings.SetVibrateStatus(true);
        MMVibrationManager.DeviceHasHaptics = true;
        FollowPlayerCamera followCamera = new GameObject("Follow Camera", typeof(Camera)).AddComponent<FollowPlayerCamera>();
        TimescaleManager.IsPaused();                                     // the gameplay scene's manager
        Steps(40);                                                       // past the first half second
        // The haptic count is sampled so the hit can be shown to add exactly one.
        int haptics = MMVibrationManager.HapticCount;

        // One basic hit gives a single MediumImpact haptic and a 0.8 camera shake at once, slows
        // time to 0.1 on the next frame, and within 30 more frames restores timescale 1 and zero
        // shake.
        JuiceEffects.TriggerBasicHitEffects();
        Assert.Equal(haptics + 1, MMVibrationManager.HapticCount);
        Assert.Equal(HapticTypes.MediumImpact, MMVibrationManager.LastHaptic);
        Assert.Equal(0.8f, (float)Get(followCamera, "currentShakeAmount"), 3);
        Steps(1);
        Assert.Equal(0.1f, Time.timeScale, 3);

        Steps(30);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, (float)Get(followCamera, "currentShakeAmount"));
    }

    [Fact]
    public void Haptics_FollowSettingAndDevice_PunchesNeedAGap()
    {
        MMVibrationManager.DeviceHasHaptics = true;
        // Vibration needs both the setting and device support: with either off, Vibrate adds no
        // haptic.
        GameSettings.SetVibrateStatus(false);
        int haptics = MMVibrationManager.HapticCount;
        HapticsHandler.Vibrate(HapticsHandler.VibrateType.HeavyImpact);
        Assert.Equal(haptics, MMVibrationManager.HapticCount);
        GameSettings.SetVibrateStatus(true);
        MMVibrationManager.DeviceHasHaptics = false;
        HapticsHandler.Vibrate(HapticsHandler.VibrateType.HeavyImpact);
        Assert.Equal(haptics, MMVibrationManager.HapticCount);
        MMVibrationManager.DeviceHasHaptics = true;

        // A button that can't be pressed gives neither click nor buzz.
        Button button = new GameObject("Button", typeof(Button)).GetComponent<Button>();
        SoundEffectsUI sounds = Set(button.gameObject.AddComponent<SoundEffectsUI>(), "submitSound", Sound("event:/Rules/Click"));
        // A non-interactable button swallows the submit, so neither the click one-shot nor the
        // Selection haptic happens; once interactable, the same call produces the Selection
        // haptic.
        button.interactable = false;
        int oneShots = Fmod.OneShotCount;
        sounds.OnSubmit(null);
        Assert.Equal(oneShots, Fmod.OneShotCount);
        Assert.Equal(haptics, MMVibrationManager.HapticCount);
        button.interactable = true;
        sounds.OnSubmit(null);
        Assert.Equal(HapticTypes.Selection, MMVibrationManager.LastHaptic);

        // A second punch within half a second of game time is ignored.
        TimescaleManager.IsPaused();
        // As in J42, 40 frames pass the first half second before punches take effect.
        Steps(40);
        TimescaleManager.SloMoPunch(0.5f);
        Steps(1);
        // The 0.01 punch comes one frame after the 0.5 one, inside the half-second gap, so it is
        // dropped and timescale stays above 0.5.
        TimescaleManager.SloMoPunch(0.01f);
        Steps(1);
        Assert.True(Time.timeScale > 0.5f);
    }

    /// <summary>
    /// Finds the live rating popup and returns its child button with the given object name, or null
    /// when no popup exists or no button matches; tests use null to show no popup opened.
    /// </summary>
    static Button PopUpButton(string name)
    {
        CustomRatingPopUp popUp = Object.FindObjectOfType<CustomRatingPopUp>();
        if (popUp != null)
            foreach (Button button in popUp.GetComponentsInChildren<Button>())
                if (button.name == name) return button;
        return null;
    }

    [Fact]
    public void J43_AskForAStoreRating()
    {
        RatingHandler.QueueRatingAsk();
        new GameObject("Main Menu").AddComponent<RatingAskIfQueued>();
        // RatingAskIfQueued consumes the queued ask on its first frame, which clears the queue and
        // opens the popup.
        Steps(1);
        Assert.False(RatingHandler.IsRatingAskQueued());
        Assert.True((bool)GetStatic(typeof(StandardCanvasLoader), "initialized")); // the definition is loaded once

        // Output captures the log, where the Rate button writes the store URL it opens.
        string log = Output(() => PopUpButton("Rate").onClick.Invoke());
        Assert.Contains("market://details?id=", log);
        Steps(1);
        // The popup is gone one frame after Rate, and the saved profile records exactly one ask
        // and no further asking; GetData returns whether the key existed and fills asks by
        // reference.
        Assert.Null(Object.FindObjectOfType<CustomRatingPopUp>());
        Assert.False(PlayerProfileHandler.GetRatingProfile().CanAskForRating());
        PlayerProfile saved = Saved();
        int asks = 0;
        Assert.True(saved.GetRatingProfile().GetSavableChunk().GetData("numberOfAsks", ref asks));
        Assert.Equal(1, asks);
        Assert.False(saved.GetRatingProfile().CanAskForRating());

        RatingHandler.ShowRateGamePopupIfPossible();                     // rated: never asked again
        Assert.Null(PopUpButton("Rate"));
    }

    [Fact]
    public void RatingProfile_CoolingOff_MaxAsks_AndDismiss()
    {
        RatingHandler.ShowRateGamePopupIfPossible();
        // Not Now closes the popup and counts an ask without disabling asking for good.
        PopUpButton("Not Now").onClick.Invoke();                         // dismissed: asked once, not disabled
        Steps(1);
        RatingProfile rating = PlayerProfileHandler.GetRatingProfile();
        Assert.False(rating.CanAskForRating());                          // five days must pass
        RatingHandler.ShowRateGamePopupIfPossible();
        Assert.Null(PopUpButton("Not Now"));

        SaveChunk chunk = rating.GetSavableChunk();
        // Backdating the last ask by six days, then reloading the chunk, clears the five-day wait.
        chunk.UpdateData("timeOfLastAsk", System.DateTime.UtcNow.AddDays(-6).ToString());
        rating.LoadFromChunk(chunk);
        Assert.True(rating.CanAskForRating());
        // Even with the wait over, ten recorded asks block any further ask.
        chunk.UpdateData("numberOfAsks", 10);                             // ten asks is the limit
        rating.LoadFromChunk(chunk);
        Assert.False(rating.CanAskForRating());
    }

    [Fact]
    public void J44_ShareAPicture()
    {
        new GameObject("Achievements").AddComponent<AchievementHandler>();
        // The achievement handler and signed-in state let the share complete the SocialMediaShare
        // achievement checked at the end.
        SignIn();

        // The fruit card, 2 x 2 units, 10 units in front of the share camera.
        RectTransform card = new GameObject("Card").AddComponent<RectTransform>();
        card.sizeDelta = new Vector2(2f, 2f);
        card.position = new Vector3(0f, 0f, 10f);
        // The share camera captures the screen area covered by the card rect set as
        // targetCaptureRect.
        CameraCaptureSharableRect capture = Make<CameraCaptureSharableRect>("Share Camera");
        capture.gameObject.AddComponent<Camera>();
        Set(capture, "targetCaptureRect", card).gameObject.SetActive(true);

        capture.CaptureAndShare();
        // The capture and share happen on the next frame, so that step's log is captured.
        string log = Output(() => Steps(1));

        // In a PNG the width is stored big-endian at bytes 16 to 19 and the height at 20 to 23,
        // after the signature and the IHDR length and type.
        byte[] png = File.ReadAllBytes(Path.Combine(dataPath, "ScreenShot.png"));
        Assert.Equal(332, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);   // the card's size on screen
        Assert.Equal(332, (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23]);
        Assert.Contains("EasyMobile: sharing", log);
        Assert.Equal("fruit_shared", UnityEngine.Analytics.AnalyticsEvent.LastEventName);
        Assert.True(RatingHandler.IsRatingAskQueued());
        Assert.True(PlayerProfileHandler.GetAchievementProfile().CheckAchievementStatus(AchievementTypes.SocialMediaShare));
        Assert.Equal(100.0, EasyMobile.GameServices.GetAchievementProgressForTest("SocialMediaShare"));
        // A further frame logs no second share, so one CaptureAndShare call shares once.
        Assert.DoesNotContain("sharing", Output(() => Steps(1)));
    }
}

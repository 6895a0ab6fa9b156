/*
 * Drives the game's start-up and platform code through a stepped engine loop and checks what a
 * player would see. It covers the intro and first scene change, the ad-consent dialog,
 * game-services sign-in and sign-out, and choosing between local and cloud saves. It also covers
 * writing profile changes to disk and cloud, deleting the save, settings that survive a new run,
 * the loading screen, the back key and menus, and two-step confirmation prompts. The static
 * helpers build save chunks with a chosen save date and version, write them where the cloud copy
 * is read, and parse chunks back into fresh profiles. Tests advance time with Steps or StepUntil,
 * so sign-in, cloud writes, scene loads and time-outs are all measured in frames of simulated
 * seconds.
 */
using System;
using System.IO;
using System.Reflection;
using EasyMobile;
using I2.Loc;
using OddUI;
using PlayerProfileBackend;
using SavingBackend;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// J01-J10: start, consent, sign-in, the profile's load/save/delete, settings, scene loads, menus and prompts.
/// </summary>
public class StartAndPlatformTests : EngineTest
{
    /// <summary>
    /// Path of the cloud copy inside the saved-games folder; the same name, without the extension,
    /// is the one the conflict and write-log checks use.
    /// </summary>
    static string CloudFile => Path.Combine(GameServices.SavedGames.FolderPath, "Farm_Punks_Save.bin");

    // Steps 0.1 s frames until the condition holds (at most 20 s).
    static void StepUntil(Func<bool> condition)
    {
        // Checks the condition before each step, so a condition that already holds costs no
        // frames; 200 steps of 0.1 s give the 20 s ceiling.
        for (int i = 0; i < 200 && !condition(); i++)
            EngineLoop.Step(0.1f);
        // Re-evaluates after the loop so a condition that never became true fails the test here,
        // not at some later, less telling assertion.
        Assert.True(condition());
    }

    static PlayerProfile LoadProfile()
    {
        // Initialization finishes over later frames, so the handler is polled until it reports
        // ready before the profile is fetched.
        PlayerProfileHandler.InitializePlayerProfile();
        StepUntil(PlayerProfileHandler.IsInitialized);
        return PlayerProfileHandler.GetPlayerProfile();
    }

    // A save as SavingHandler writes it, with the save date given.
    static SaveChunk Save(PlayerProfile profile, DateTime saved, string version = SavingHandler.SAVESYSTEM_VERSIONNUMBER)
    {
        // The chunk carries the profile's own data; the two keys written below replace whatever
        // date and version it held, so tests control which copy counts as newer and whether the
        // version matches.
        SaveChunk chunk = profile.GetSavableChunk();
        chunk.UpdateData("lastSaveDate", saved.ToString());
        chunk.UpdateData("saveVersion", version);
        return chunk;
    }

    /// <summary>
    /// Sets the balance to exactly the requested amount whatever the new profile starts with; a
    /// fresh profile at 50 asked for 950 gets ChangeMoney(900). Scrap is added to the profile's
    /// starting scrap, not set.
    /// </summary>
    static PlayerProfile ProfileWith(double money, int scrap = 0)
    {
        PlayerProfile profile = new PlayerProfile();
        profile.ChangeMoney(money - profile.GetMoney());
        profile.ChangeScrap(scrap);
        return profile;
    }

    static void WriteCloud(SaveChunk chunk)
    {
        // Creating the folder first lets the write succeed on a clean run; CreateDirectory does
        // nothing when the folder already exists.
        Directory.CreateDirectory(GameServices.SavedGames.FolderPath);
        File.WriteAllBytes(CloudFile, FileHandler.GetBytesFromSaveChunk(chunk));
    }

    static PlayerProfile ReadBack(SaveChunk chunk)
    {
        PlayerProfile profile = new PlayerProfile();
        // Fails the test if the chunk does not parse, so later assertions never read from a
        // half-loaded profile.
        Assert.True(profile.LoadFromChunk(chunk));
        return profile;
    }

    [Fact]
    public void J01_StartTheGame()
    {
        // An earlier run left a save with music off; the scene spawns a persistent managers prefab.
        GameSettings.SetMusicStatus(false);
        PlayerProfile earlier = ProfileWith(950);
        // Marks the app as left once before, which the touch at the intro depends on.
        earlier.UpdateDateTimeOfAppLeave(); // not the first boot, so a touch may skip the intro
        FileHandler.SaveChunkToFile(Save(earlier, DateTime.UtcNow));
        // Music is turned back on only after the save was written with it off, so the off value in
        // the save is what the start-up must restore.
        GameSettings.SetMusicStatus(true);
        string bundle = Path.Combine(dataPath, "start_objects");
        File.WriteAllText(bundle, "{\"assets\":{\"Managers\":{\"type\":\"GameObject\",\"components\":[{\"type\":\"DontDestroyOnLoad\"},{\"type\":\"UIHandler\"}]}}}");
        SceneManager.SetInitialScene(SceneHandler.Scenes.INITIALIZATION);
        // Starts the music bus at full volume so a volume of 0 later proves the restored setting
        // was applied.
        FMODUnity.RuntimeManager.GetVCA("vca:/Music").setVolume(1f);

        // Behind the piracy check: Awake counts as run, the engine runs Start and the object's own sequence.
        GameInitializer initializer = Make<GameInitializer>();
        // The private flag is set before the object is activated, so activation at the next steps
        // runs Start and the object's sequence without Awake.
        typeof(Component).GetField("awoken", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(initializer, true);
        // The spawn list holds a prefab carrying DontDestroyOnLoad and UIHandler; finding a
        // UIHandler later shows the spawn ran.
        Set(initializer, "objectsToSpawn", new[] { AssetBundle.LoadFromFile(bundle).LoadAsset<GameObject>("Managers") });
        initializer.gameObject.SetActive(true);
        StepUntil(() => UnityEngine.Object.FindObjectOfType<UIHandler>() != null);
        // One ended touch stands in for a tap; the 2 s of steps below then cover the scene change
        // to the main menu.
        Input.SetTouches(new Touch { phase = TouchPhase.Ended }); // skips the 6.7 s intro
        Steps(20, 0.1f);

        Assert.Equal(SceneHandler.Scenes.MAINMENU, SceneManager.GetActiveScene().name);
        Assert.True(ServicesSignInHandler.IsSignedIn());
        Assert.Equal(950, PlayerProfileHandler.GetPlayerProfile_Money());
        // Reads false although the setting was set to true above, showing the value came back from
        // the saved profile.
        Assert.False(GameSettings.GetMusicStatus());
        Assert.Equal(0f, Volume("vca:/Music"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIHandler>());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PiracyCheckStopsTheStart()
    {
        // Added the normal way, so Awake runs and the check fires.
        GameInitializer initializer = new GameObject("Initializer").AddComponent<GameInitializer>();
        Steps(3);

        Assert.Equal("CRITICAL ERROR", NativeUI.CurrentAlert.Title);
        // Unity's overloaded equality treats a destroyed component as null, so this shows the
        // initializer destroyed itself.
        Assert.True(initializer == null);
        Assert.True(TimescaleManager.IsPaused());
        Assert.Equal(0f, Time.timeScale);
        // Start never ran: no consent check, no sign-in, no profile.
        Assert.Null(UnityEngine.Object.FindObjectOfType<ConsentDialogueHandler>());
        Assert.False(ServicesSignInHandler.IsTryingToSignIn());
        Assert.False(PlayerProfileHandler.IsInitialized());

        // The alert's only checked button requests that the application quit.
        NativeUI.CurrentAlert.PressButton(0);
        Assert.True(EngineLoop.QuitRequested);
    }

    [Fact]
    public void J02_AskForAdsConsent()
    {
        // Forces the region answer to EEA so the dialog is shown instead of being skipped.
        Privacy.RegionStatusForTest = EEARegionStatus.InEEA;
        int calls = 0;
        ConsentDialogueHandler.ShowStartUpDialogueIfNotSet(() => calls++);
        Steps(2);
        Assert.NotNull(ConsentDialog.Current);
        // The callback waits for the player's choice; nothing runs while the dialog is open.
        Assert.Equal(0, calls);

        ConsentDialog.Current.PressButton("ACCEPT_BUTTON");
        Steps(40, 0.1f); // past the region check's time-out

        Assert.Equal(1, calls);
        Assert.Equal(ConsentStatus.Granted, Advertising.DataPrivacyConsent);
        // The stored flag is what lets a later start skip the dialog, as the call below shows.
        Assert.Equal(1, PlayerPrefs.GetInt("ConsentSet"));
        // A later start finds consent set: no dialog, the callback runs at once.
        ConsentDialogueHandler.ShowStartUpDialogueIfNotSet(() => calls++);
        Assert.Equal(2, calls);
        Assert.Null(ConsentDialog.Current);
    }

    [Fact]
    public void ConsentOutsideTheEeaAndFromThePrivacyButtons()
    {
        // Outside the EEA: no dialog, callback once, nothing stored; the privacy button removes itself.
        int calls = 0;
        // No region is forced here, so this call takes the outside-EEA path.
        ConsentDialogueHandler.ShowStartUpDialogueIfNotSet(() => calls++);
        Steps(40, 0.1f);
        GameObject privacyButton = new GameObject("Privacy Button", typeof(UI_PrivacyButtonHandler));
        Steps(3);
        Assert.Equal(1, calls);
        Assert.Null(ConsentDialog.Current);
        Assert.False(ConsentDialogueHandler.HasSetConsent());
        // The button removes its own object within three frames when consent does not apply.
        Assert.True(privacyButton == null);

        // In the EEA the button shows; the settings' privacy dialog opens the policy, comes back, and accepting
        // tells the player with an alert.
        Privacy.RegionStatusForTest = EEARegionStatus.InEEA;
        privacyButton = new GameObject("Privacy Button", typeof(UI_PrivacyButtonHandler));
        Steps(3);
        Assert.True(privacyButton.activeSelf);
        ConsentDialogueHandler.ShowManualConsentPopUp();
        // Output captures the log, and pressing the privacy button is expected to log an OpenURL
        // call instead of closing the dialog.
        string log = Output(() => ConsentDialog.Current.PressButton("PRIVACY_BUTTON"));
        Assert.Contains("Application.OpenURL", log);
        // Gives the dialog time to return before accept is pressed on it again.
        Steps(10, 0.1f);
        ConsentDialog.Current.PressButton("ACCEPT_BUTTON");
        Assert.True(ConsentDialogueHandler.HasSetConsent());
        Assert.Equal("Verifications/ConsentChangeTitle", NativeUI.CurrentAlert.Title);
        // Still one call: the manual pop-up does not run the start-up callback.
        Assert.Equal(1, calls);
    }

    [Fact]
    public void J03_SignInAndOutOfGameServices()
    {
        PromptHandler();
        // The component is made inactive so its button fields can be set before it first runs.
        UI_SignInAndOutButtons signInAndOut = Make<UI_SignInAndOutButtons>("Sign In And Out", New<Canvas>("Canvas").transform);
        Button signInButton = New<Button>("Sign In"), signOutButton = New<Button>("Sign Out");
        Set(signInAndOut, "SignInButton", signInButton);
        Set(signInAndOut, "SignOutButton", signOutButton);
        signInAndOut.gameObject.SetActive(true);
        // Interactable follows the sign-in state, so it starts false while signed out.
        Button achievements = new GameObject("Achievements", typeof(Button), typeof(UI_AchievementButton)).GetComponent<Button>();
        Steps(1);
        Assert.True(signInButton.gameObject.activeSelf);
        Assert.False(signOutButton.gameObject.activeSelf);
        Assert.False(achievements.interactable);

        signInAndOut.SignIn();
        Steps(3);
        Assert.True(ServicesSignInHandler.IsSignedIn());
        Assert.True(signOutButton.gameObject.activeSelf);
        Assert.False(signInButton.gameObject.activeSelf);
        Assert.True(achievements.interactable);

        // Signing out asks first; only the confirmation signs out.
        signInAndOut.SignOut();
        Steps(1);
        // Still signed in after a frame: the prompt is open and nothing has happened yet.
        Assert.True(ServicesSignInHandler.IsSignedIn());
        OpenPrompt().ConfirmButtonPressed();
        Steps(2);
        Assert.False(ServicesSignInHandler.IsSignedIn());
        Assert.Equal("Verifications/SignOutNotification", NativeUI.LastToast);
        // A sign-out is recorded as a failed sign-in, and the achievements button becomes
        // non-interactive again.
        Assert.True(ServicesSignInHandler.HasFailedSignInBefore());
        Assert.True(signInButton.gameObject.activeSelf);
        Assert.False(achievements.interactable);
    }

    [Fact]
    public void SignInFailureAndTimeOutCallBackOnce()
    {
        // A failed sign-in calls back once and is remembered; a second request while one is pending does nothing.
        int calls = 0;
        // Makes sign-in unavailable so the first request fails.
        GameServices.SignInAvailableForTest = false;
        ServicesSignInHandler.SignIn(() => calls++);
        // Issued while the first request is pending; had it run, calls would reach 101, so the
        // check of 1 shows it was dropped.
        ServicesSignInHandler.SignIn(() => calls += 100);
        Steps(200, 0.1f);
        Assert.Equal(1, calls);
        Assert.True(ServicesSignInHandler.HasFailedSignInBefore());

        // A new try clears the mark; when the services never answer, the time-out calls back once, marking nothing.
        ServicesSignInHandler.SignIn(() => calls++);
        Assert.False(ServicesSignInHandler.HasFailedSignInBefore());
        RuntimeManager.ResetForTest();
        // After 14 s the callback has not fired and the request is still pending; 2 s more, at 16
        // s, the time-out fires once.
        Steps(140, 0.1f);
        Assert.Equal(1, calls);
        Assert.True(ServicesSignInHandler.IsTryingToSignIn());
        Steps(20, 0.1f);
        Assert.Equal(2, calls);
        Assert.False(ServicesSignInHandler.IsTryingToSignIn());
        // A time-out ends the attempt without counting as a failure.
        Assert.False(ServicesSignInHandler.HasFailedSignInBefore());
    }

    [Fact]
    public void J04_LoadThePlayerProfile()
    {
        // The local file from this device, and a newer copy in the cloud from another one.
        FileHandler.SaveChunkToFile(Save(ProfileWith(150), DateTime.UtcNow.AddHours(-1)));
        // The cloud copy is one hour newer, so its 300 money and 77 scrap must win over the local
        // 150.
        WriteCloud(Save(ProfileWith(300, 77), DateTime.UtcNow));
        SignIn();

        PlayerProfile profile = LoadProfile();

        Assert.Equal(300, profile.GetMoney());
        Assert.Equal(77, profile.GetScrap());
        // The handler returns the same instance it loaded, not a copy.
        Assert.Same(profile, PlayerProfileHandler.GetPlayerProfile());
    }

    [Fact]
    public void OlderCloudCopyDoesNotReplaceTheLocalProfile()
    {
        FileHandler.SaveChunkToFile(Save(ProfileWith(150), DateTime.UtcNow));
        // Here the local copy is the newer by one hour, so it must be kept.
        WriteCloud(Save(ProfileWith(300), DateTime.UtcNow.AddHours(-1)));
        SignIn();

        Assert.Equal(150, LoadProfile().GetMoney());
    }

    [Fact]
    public void CorruptOrWrongVersionSaveGivesAFreshProfile()
    {
        byte[] wrongVersion = FileHandler.GetBytesFromSaveChunk(Save(ProfileWith(900), DateTime.UtcNow, "00004"));
        // Runs twice: once with bytes that do not parse, once with a well-formed save carrying a
        // different version string.
        foreach (byte[] save in new[] { new byte[] { 1, 2, 3, 4 }, wrongVersion })
        {
            // Clears the handlers' state so the second pass loads from scratch.
            ResetGameStatics();
            File.WriteAllBytes(FileHandler.GetGameSaveFilePath(), save);
            SignIn();
            // An empty cloud chunk leaves neither source with usable data.
            WriteCloud(new SaveChunk());

            PlayerProfile profile = LoadProfile();

            // 50 money and no tree slots are what a new profile holds.
            Assert.Equal(50, profile.GetMoney());
            Assert.Empty(profile.GetTreeSlots());
        }
    }

    [Fact]
    public void SavedGameConflictKeepsTheNewerCopy()
    {
        // The cloud holds two copies of the save: the resolver keeps the newer one.
        SignIn();
        WriteCloud(Save(ProfileWith(111), DateTime.UtcNow.AddHours(-2)));
        // Two copies: the base at 111, two hours old, and a conflicting one at 222 saved now; the
        // resolver must pick the 222 copy.
        GameServices.SavedGames.PlaceConflict("Farm_Punks_Save", FileHandler.GetBytesFromSaveChunk(Save(ProfileWith(222), DateTime.UtcNow)));
        Assert.Equal(222, LoadProfile().GetMoney());

        // A copy that does not parse always loses.
        ResetGameStatics();
        SignIn();
        GameServices.SavedGames.PlaceConflict("Farm_Punks_Save", new byte[] { 9, 9 });
        // The 222 expected here is the copy kept by the first half; the two unparseable bytes must
        // not replace it.
        Assert.Equal(222, LoadProfile().GetMoney());
    }

    static void Saves(Action change)
    {
        // Deleting the file first means its existence afterwards proves the change triggered a
        // save; the contents are checked later.
        File.Delete(FileHandler.GetGameSaveFilePath());
        change();
        Assert.True(File.Exists(FileHandler.GetGameSaveFilePath()));
    }

    [Fact]
    public void J05_SaveThePlayerProfileAfterEachChange()
    {
        SignIn();
        LoadProfile();
        FruitDefinition golden = AssetLoader.GetFruitDefinition("Golden Apple");
        Fruit fruit = NewFruit("Golden Apple", 37);

        // A NaN balance is saved as the start money.
        Set(PlayerProfileHandler.GetPlayerProfile(), "m_Money", double.NaN);
        Saves(() => PlayerProfileHandler.GivePlayerProfile_TreeSlot());
        // Saved reads the written local file, which holds 50, the start money, instead of NaN.
        Assert.Equal(50, Saved().GetMoney());
        Saves(() => PlayerProfileHandler.GivePlayerProfile_TreeAtSlot(FruitTree.CreateInstance(AssetLoader.GetTreeDefinition("Basic Apple Tree"), DateTimeUtilities.GetDateTime()), 0));
        Saves(() => PlayerProfileHandler.GivePlayerProfile_Fruit(fruit));
        // These two changes are not wrapped in Saves; they only need to reach disk through the
        // later saves.
        PlayerProfileHandler.GetPlayerProfile_FruitStats().UpdateFruitDiscovery(golden);
        PlayerProfileHandler.GetDogBonusProfile().ActivateDogBonus();
        // 50 plus 100 gives the 150 checked below; scrap from 0 gives 12 and premium from 50 gives
        // 55.
        Saves(() => PlayerProfileHandler.ChangePlayerProfile_Money(100));
        Saves(() => PlayerProfileHandler.ChangePlayerProfile_Scrap(12));
        Saves(() => PlayerProfileHandler.ChangePlayerProfile_Premium(5));
        Saves(() => PlayerProfileHandler.SetPlayerProfile_InGameRewardClaimed(true));
        // Lets the cloud write finish before the cloud file is read back.
        Steps(10);

        // The local file and the cloud copy each give back every value.
        foreach (SaveChunk saved in new[] { FileHandler.LoadChunkFromFile(), FileHandler.GetChunkFromBytes(File.ReadAllBytes(CloudFile)) })
        {
            PlayerProfile profile = ReadBack(saved);
            Assert.Equal(150, profile.GetMoney());
            Assert.Equal(12, profile.GetScrap());
            Assert.Equal(55, profile.GetPremium());
            Assert.True(profile.GetInGameRewardClaimed());
            Assert.Equal("Basic Apple Tree", Assert.Single(profile.GetTreeSlots()).GetDefinition().name);
            Fruit loaded = Assert.Single(profile.GetFruitList());
            Assert.Same(golden, loaded.GetDefinition());
            Assert.Equal(37, loaded.GetValue());
            Assert.True(profile.GetFruitStats().HasDiscoveredFruit(FruitTypes.Apple, "Golden Apple"));
            Assert.True(profile.GetDogBonusProfile().IsDogBonusActive());
        }

        // Saved names (a string array) come back as written: accented text, and the names after one too long
        // for its length byte (that one is cut to 255 bytes).
        SaveChunk names = new SaveChunk();
        names.UpdateData("names", new[] { "Pêche d'été", new string('x', 300), "Kiwi" });
        string[] read = null;
        Assert.True(FileHandler.GetChunkFromBytes(FileHandler.GetBytesFromSaveChunk(names)).GetData("names", ref read));
        // Kiwi reading back intact after the cut entry shows the reader stays in step after
        // truncation.
        Assert.Equal(new[] { "Pêche d'été", new string('x', 255), "Kiwi" }, read);
    }

    [Fact]
    public void NoWritesWhileRestrictedAndOneQueuedCloudRepeat()
    {
        SignIn();
        LoadProfile();
        // While saving is restricted the +5 stays in memory only; it is written after the
        // restriction lifts, which is why later totals include it.
        SavingHandler.RestrictSaving();
        PlayerProfileHandler.ChangePlayerProfile_Money(5);
        Steps(3);
        Assert.False(File.Exists(FileHandler.GetGameSaveFilePath()));
        // An empty cloud file is accepted; only data in it would be a failure.
        Assert.False(File.Exists(CloudFile) && new FileInfo(CloudFile).Length > 0);
        SavingHandler.LiftSavingRestriction();

        // Changes made while the cloud write is under way collapse into one more write.
        string log = Output(() =>
        {
            PlayerProfileHandler.ChangePlayerProfile_Money(1);
            // One frame lets the first cloud write start; the next two changes arrive while it is
            // still in progress.
            Steps(1);
            PlayerProfileHandler.ChangePlayerProfile_Money(1);
            PlayerProfileHandler.ChangePlayerProfile_Money(1);
            Steps(10);
        });

        // Three changes give two writes: the first, then one that carries both queued changes.
        // Splitting around n matches yields n+1 pieces.
        Assert.Equal(2, log.Split("saved game Farm_Punks_Save written").Length - 1);
        // 50 + 5 + 1 + 1 + 1 = 58, in both the cloud and the local copy.
        Assert.Equal(58, ReadBack(FileHandler.GetChunkFromBytes(File.ReadAllBytes(CloudFile))).GetMoney());
        Assert.Equal(58, Saved().GetMoney());

        // A cloud write that fails (signed out meanwhile) leaves the next change free to write.
        PlayerProfileHandler.ChangePlayerProfile_Money(1);
        Steps(1);
        // Signing out while a write is in progress makes that write fail.
        ServicesSignInHandler.SignOut();
        Steps(2);
        SignIn();
        PlayerProfileHandler.ChangePlayerProfile_Money(1);
        Steps(10);
        // 58 + 1 + 1 = 60 shows the failed write did not block the next one.
        Assert.Equal(60, ReadBack(FileHandler.GetChunkFromBytes(File.ReadAllBytes(CloudFile))).GetMoney());
    }

    [Fact]
    public void J06_DeleteTheSave()
    {
        PromptHandler();
        SignIn();
        LoadProfile();
        PlayerProfileHandler.ChangePlayerProfile_Money(500);
        Steps(5);
        Assert.True(File.Exists(CloudFile));
        // DeletePlayerProfile on the developer menu goes through a prompt first.
        DeveloperMenu developerMenu = New<DeveloperMenu>("Developer Menu", New<Canvas>("Canvas"));

        developerMenu.DeletePlayerProfile();
        // The local save still exists because the prompt is waiting for confirmation.
        Assert.True(File.Exists(FileHandler.GetGameSaveFilePath()));
        OpenPrompt().ConfirmButtonPressed();
        Steps(5);

        Assert.False(File.Exists(FileHandler.GetGameSaveFilePath()));
        Assert.False(File.Exists(CloudFile));
        // After deletion a fresh profile with the 50 start money is in use, and the prompt is
        // closed.
        Assert.Equal(50, PlayerProfileHandler.GetPlayerProfile_Money());
        Assert.Null(OpenPrompt());

        // Signed out before the cloud copy opens: the open fails and the local save is still deleted.
        PlayerProfileHandler.ChangePlayerProfile_Money(5);
        Steps(5);
        PlayerProfileHandler.DeletePlayerProfile();
        // Signing out right after the delete call makes the cloud open fail; the local file must
        // still go.
        GameServices.SignOut();
        Steps(5);
        Assert.False(File.Exists(FileHandler.GetGameSaveFilePath()));
    }

    [Fact]
    public void J07_ChangeAndKeepSettings()
    {
        SceneManager.SetInitialScene(SceneHandler.Scenes.MAINMENU);
        LoadProfile();
        AudioManager.InstanceCheck();
        MenuStageSettings stage = Make<MenuStageSettings>();
        OddToggleGroup swipe = Make<OddToggleGroup>();
        Toggle[] swipeToggles = { new GameObject().AddComponent<Toggle>(), new GameObject().AddComponent<Toggle>(), new GameObject().AddComponent<Toggle>() };
        Set(swipe, "toggles", swipeToggles);
        swipe.OnSelectedIndexChanged = new ToggleGroupEvent();
        swipe.gameObject.SetActive(true);
        Toggle music = new GameObject().AddComponent<Toggle>(), sfx = new GameObject().AddComponent<Toggle>();
        Toggle vibrate = new GameObject().AddComponent<Toggle>(), batterySaver = new GameObject().AddComponent<Toggle>();
        GameObject menuOnly = new GameObject("Main Menu Only"), gameplayOnly = new GameObject("Gameplay Only");
        Set(stage, "swipeSensitivityGroup", swipe);
        Set(stage, "musicToggle", music);
        Set(stage, "sfxToggle", sfx);
        Set(stage, "vibrateToggle", vibrate);
        Set(stage, "batterySaverToggle", batterySaver);
        Set(stage, "mainMenuOnly", new[] { menuOnly });
        Set(stage, "gameplaySceneOnly", new[] { gameplayOnly });
        stage.gameObject.SetActive(true);
        // Closed first so that opening it reads the current settings into the toggles.
        stage.CloseMenuStage();

        stage.OpenMenuStage();
        // Defaults: music, sound effects and vibration on, battery saver off, middle swipe
        // sensitivity.
        Assert.True(music.isOn && sfx.isOn && vibrate.isOn && !batterySaver.isOn);
        Assert.Equal(1, swipe.GetActiveToggleIndex());
        Assert.True(menuOnly.activeSelf && !gameplayOnly.activeSelf);

        // Each toggle change must save on its own, as the Saves wrapper checks.
        Saves(() => music.isOn = false);
        Saves(() => vibrate.isOn = false);
        Saves(() => batterySaver.isOn = true);
        Saves(() => swipeToggles[2].isOn = true);
        Assert.Equal(0f, Volume("vca:/Music"));
        // Battery saver on drops the quality level to 0.
        Assert.Equal(0, QualitySettings.GetQualityLevel());

        // A new run reads them back from the save and applies them.
        ResetGameStatics();
        // Quality and music volume are reset to other values so the checks below prove
        // ApplyAllSettings restored them from the save.
        QualitySettings.SetQualityLevel(1, false);
        FMODUnity.RuntimeManager.GetVCA("vca:/Music").setVolume(1f);
        LoadProfile();
        GameSettings.ApplyAllSettings();
        // Toggle index 2 maps to High, with a multiplier of 3.
        Assert.Equal(GameSettings.SwipeSensativity.High, GameSettings.GetSwipeSensativityLevel());
        Assert.Equal(3f, GameSettings.GetSwipeSensativityMultiplier());
        Assert.False(GameSettings.GetMusicStatus());
        Assert.True(GameSettings.GetSFXStatus());
        Assert.False(GameSettings.GetVibrateStatus());
        Assert.True(GameSettings.GetBatterySaverStatus());
        Assert.Equal(0f, Volume("vca:/Music"));
        Assert.Equal(1f, Volume("vca:/Sound Effects"));
        Assert.Equal(0, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void J08_LoadASceneWithTheLoadingScreen()
    {
        LoadProfile();
        LoadingScreen screen = Make<LoadingScreen>("Loading Screen");
        // Keeps the loading screen alive across the scene change.
        screen.gameObject.AddComponent<DontDestroyOnLoad>();
        GameObject root = New<Animator>("Root", screen).gameObject;
        root.SetActive(false);
        LoadingScreenFruitIconSetter iconSetter = New<LoadingScreenFruitIconSetter>("Icon", root.transform);
        Image icon = New<Image>("Image", iconSetter);
        GameObject fallback = New<Transform>("Fallback", iconSetter).gameObject;
        Set(iconSetter, "targetImage", icon);
        Set(iconSetter, "fallBackImage", fallback);
        Set(screen, "root", root);
        screen.gameObject.SetActive(true);
        // With a fruit equipped the icon setter shows the fruit image and hides the fallback.
        PlayerCharacter.EquipNewFruit(new Fruit(AssetLoader.GetFruitDefinition("Red Apple"), string.Empty));
        int completed = 0;
        SceneHandler.completedSceneLoad += () => completed++;

        // The screen's root is shown during this call itself, before any frame runs.
        SceneHandler.LoadScene(SceneHandler.Scenes.GAME);
        Assert.True(root.activeSelf);
        Assert.True(LoadingScreen.IsLoadingScreenShowing());
        Assert.True(icon.enabled);
        Assert.False(fallback.activeSelf);

        // The scene becomes active, but the screen stays until the level has been generated.
        StepUntil(() => SceneManager.GetActiveScene().name == SceneHandler.Scenes.GAME);
        // Two seconds in the new scene without a level generator: the load does not complete and
        // the screen stays.
        Steps(20, 0.1f);
        Assert.Equal(0, completed);
        Assert.True(LoadingScreen.IsLoadingScreenShowing());

        // A level generator in the scene is what lets the load complete.
        new GameObject("Level Generator").AddComponent<LevelGenerator>();
        StepUntil(() => completed == 1);
        Assert.False(LoadingScreen.IsLoadingScreenShowing());
        // The Animator's Loaded flag starts the exit; the root is turned off 2.5 s later.
        Assert.True(screen.GetComponentInChildren<Animator>(true).GetBool("Loaded"));
        Steps(25, 0.1f);
        Assert.False(root.activeSelf);
        Assert.Equal(1, completed);
    }

    [Fact]
    public void MenuSceneLoadIsHeldUntilActivationAndSkipsTheLevelWait()
    {
        SceneManager.SetInitialScene(SceneHandler.Scenes.GAME);
        GameObject oldSceneObject = new GameObject("Old Scene Object");
        int completed = 0;
        SceneHandler.completedSceneLoad += () => completed++;

        // GoToScene waits one real-time second before starting the load.
        new GameObject("Buttons").AddComponent<ButtonFunctions>().GoToScene(SceneHandler.Scenes.MAINMENU);
        Steps(9, 0.1f); // the real-time second before the load starts
        Assert.Equal(SceneHandler.Scenes.GAME, SceneManager.GetActiveScene().name);
        // The old scene's object is still alive until the new scene takes over.
        Assert.False(oldSceneObject == null);

        // The menu scene completes without a level generator, unlike the game scene.
        StepUntil(() => completed == 1);
        Assert.Equal(SceneHandler.Scenes.MAINMENU, SceneManager.GetActiveScene().name);
        Assert.True(oldSceneObject == null);
        Assert.False(SceneHandler.IsGameplayScene());

        // A new request while a load is held back at 0.9 lets that load through, then completes its own.
        SceneHandler.LoadScene(SceneHandler.Scenes.INITIALIZATION);
        // After 1.1 s the first load is held back, so the second request arrives while it waits.
        Steps(11, 0.1f);
        SceneHandler.LoadScene(SceneHandler.Scenes.MAINMENU);
        StepUntil(() => completed == 2);
        // Two completions, ending in the scene of the second request.
        Assert.Equal(SceneHandler.Scenes.MAINMENU, SceneManager.GetActiveScene().name);
    }

    static void Escape()
    {
        // A key-up followed by one frame is what the back-key handling reacts to.
        Input.SetKeyUp(KeyCode.Escape);
        Steps(1);
    }

    [Fact]
    public void J09_NavigateMenusAndTheBackKey()
    {
        SceneManager.SetInitialScene(SceneHandler.Scenes.MAINMENU);
        PromptHandler();
        new GameObject("UI", typeof(UIHandler), typeof(AndroidBackButtonHandler));
        MainMenu mainMenu = MenuWith<MainMenu>(out _, "Home");
        SettingsMenu settings = MenuWith<SettingsMenu>(out MenuStage[] settingsStages, "Settings", "Credits");
        ButtonFunctions buttons = new GameObject("Buttons").AddComponent<ButtonFunctions>();
        Steps(1);
        Assert.True(UIHandler.IsOnlyOpenMenu_MainMenu());

        // Opening a menu over the main menu pauses time.
        buttons.OpenMenu_SettingsMenu();
        Steps(1);
        Assert.Same(settings, UIHandler.CurrentlyOpenMenu());
        Assert.Equal(0f, Time.timeScale);
        settingsStages[0].CloseMenuStage();
        // Moving to the second stage gives the back key a stage to return from.
        settingsStages[1].OpenMenuStage();

        // Back goes to the menu's first stage, then closes the menu and unpauses.
        Escape();
        Assert.True(settingsStages[0].IsOpen() && !settingsStages[1].IsOpen());
        // A second back, through the button functions, closes the menu and restores time scale 1.
        buttons.GoBackAMenu();
        Steps(1);
        Assert.False(settings.IsOpen());
        Assert.True(UIHandler.IsOnlyOpenMenu_MainMenu());
        Assert.Equal(1f, Time.timeScale);

        // On the main menu alone, back asks to quit: back again cancels, confirming quits.
        Escape();
        Assert.NotNull(OpenPrompt());
        Assert.True(TimescaleManager.IsPaused());
        // A second back closes the quit prompt without quitting and unpauses.
        Escape();
        Steps(1);
        Assert.Null(OpenPrompt());
        Assert.False(TimescaleManager.IsPaused());
        Assert.False(EngineLoop.QuitRequested);
        // A third back opens the prompt again, and confirming it requests quit.
        Escape();
        OpenPrompt().ConfirmButtonPressed();
        Assert.True(EngineLoop.QuitRequested);
        // Quitting leaves the main menu open; only the request is recorded.
        Assert.True(mainMenu.IsOpen());
    }

    [Fact]
    public void GameplayPausesOnBackOrFocusLoss()
    {
        SceneManager.SetInitialScene(SceneHandler.Scenes.GAME);
        SettingsMenu settings = MenuWith<SettingsMenu>(out _, "Paused");
        new GameObject("UI", typeof(UIHandler), typeof(AndroidBackButtonHandler), typeof(GameplayPauseController));
        PlayerCharacter player = new GameObject("Player").AddComponent<PlayerCharacter>();
        // Only the player's presence matters here; disabling it keeps its update from running.
        player.enabled = false; // alive; its run is not under test here
        Steps(1);

        Escape();
        Assert.True(settings.IsOpen());
        // The pause follows a frame after the menu opens.
        Steps(1);
        Assert.Equal(0f, Time.timeScale);
        Escape();
        Assert.False(settings.IsOpen());
        EngineLoop.ApplicationFocus(false);
        EngineLoop.ApplicationPause(true);
        // Losing focus and then pausing opens the settings menu just once, as the count of 1
        // shows.
        Assert.True(settings.IsOpen());
        Assert.Equal(1, UIHandler.NumberOfOpenMenus());
        settings.CloseMenu();
        Steps(1);
        Assert.Equal(1f, Time.timeScale);

        // With no player alive, focus loss no longer opens the menu.
        UnityEngine.Object.DestroyImmediate(player.gameObject);
        EngineLoop.ApplicationFocus(false);
        Assert.False(settings.IsOpen());
    }

    [Fact]
    public void J10_ConfirmAnAction()
    {
        PromptHandler();
        new GameObject("Back Key", typeof(AndroidBackButtonHandler));
        int confirmed = 0, cancelled = 0;

        // The parameter array fills PARAM1 and PARAM2 in order; the cost string goes to the
        // confirm cost text.
        TwoStepSystem purchase = TwoStepSystemHandler.OpenTwoStepPrompt_Purchase("Verifications/BuyTree", new[] { "Apple Tree", "2" }, "Verifications/Buy", "100", () => confirmed++, () => cancelled++);
        Localize description = (Localize)Get(purchase, "description");
        Assert.Equal("Verifications/BuyTree", description.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("Apple Tree", description.GetComponent<LocalizationParamsManager>().GetParameterValue("PARAM1"));
        Assert.Equal("2", description.GetComponent<LocalizationParamsManager>().GetParameterValue("PARAM2"));
        Assert.Equal("Verifications/Buy", ((Localize)Get(purchase, "confirmTitle")).GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("100", ((TextMeshProUGUI)Get(purchase, "confirmCostText")).text);
        // A purchase prompt shows the cost text and hides the confirm icon.
        Assert.False(((RectTransform)Get(purchase, "confirmIcon")).gameObject.activeSelf);
        purchase.ConfirmButtonPressed();
        Steps(1);
        // The prompt destroys itself after confirming.
        Assert.True(purchase == null);
        Escape(); // the back key no longer reaches the closed prompt
        Assert.Equal((1, 0), (confirmed, cancelled));

        // A basic prompt is the reverse: icon shown, cost text hidden.
        TwoStepSystem basic = TwoStepSystemHandler.OpenTwoStepPrompt_Basic("Verifications/ExitApp", null, () => confirmed++, () => cancelled++);
        Assert.True(((RectTransform)Get(basic, "confirmIcon")).gameObject.activeSelf);
        Assert.False(((TextMeshProUGUI)Get(basic, "confirmCostText")).gameObject.activeSelf);
        Escape();
        Escape();
        Assert.True(basic == null);
        // Two back presses close the prompt with exactly one cancel, and the earlier confirm count
        // is unchanged.
        Assert.Equal((1, 1), (confirmed, cancelled));
    }
}

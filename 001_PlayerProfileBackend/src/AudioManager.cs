/*
 * Plays all FMOD audio through static methods that forward to one AudioManager instance. The play
 * and setter methods create that instance on demand, with a listener and DontDestroyOnLoad, while
 * stop, muffle and toggle calls do nothing when none exists. One-shot effects are fired and
 * forgotten, looping effects are attached to a transform and tracked by event path in
 * soundsPlaying, and a single music instance lives in musicPlaying. Volume goes through the Music,
 * Sound Effects and UI VCAs. A scene change unmuffles, re-reads the main camera and stops every
 * tracked loop, while music keeps playing.
 */
using FMODUnity;
using FMOD.Studio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

//Welcome to audio manager shenanigans
public class AudioManager : MonoBehaviour {
  

    //Sound Play Type
    public enum SoundPlayType {
        /// <summary>
        /// Fired with RuntimeManager.PlayOneShot and never tracked, so StopSound and the parameter
        /// setters cannot reach it.
        /// </summary>
        OneShot,
        /// <summary>
        /// Created as an instance, attached to a transform and kept in soundsPlaying until stopped.
        /// </summary>
        Loop
    }
    /// <summary>
    /// name holds the FMOD event path for effects but the asset's name for music, which is what
    /// PlayMusic_Local compares.
    /// </summary>
    private class SoundInstance {
        public string name;
        public EventInstance fmodInstance;
        public bool isAttachedToGameObject;
        public GameObject attachedObject;
    }
    /// <summary>
    /// Holds looping effects only; entries may share an event path, and lookups by path act on the
    /// first match.
    /// </summary>
    private List<SoundInstance> soundsPlaying;
    private SoundInstance musicPlaying;
    FMOD.ChannelGroup scrapGroup;
    VCA musicVca;
    VCA soundEffectsVca;
    VCA uiVca;

    /// <summary>
    /// Stops a repeated Muffle or UnMuffle call from starting another fade in the same direction.
    /// </summary>
    bool isMuffled;
    

    /// <summary>
    /// Muffle fades skip a VCA whose toggle is off, so a muted bus stays at 0.
    /// </summary>
    bool isMusicOn = true;
    bool isSoundEffectsOn = true;

	static AudioManager instance;
    private const string defaultGameObjectName = "AudioManager";
    private Camera mainCamera;

    /// <summary>
    /// Muffle fades run between the master and muffle levels over timeToMuffle unscaled seconds.
    /// </summary>
    const float audioMuffleLevel = 0.4f;
    const float audioMasterLevel = 1f;
    const float timeToMuffle = .3f;

    void Awake () {
		// Only the first manager to wake becomes instance; a later one destroys this component and
		// leaves its GameObject.
		if(instance == null)
        {
            instance = this;
        }
		else if (instance != this)
        {
            Destroy(this);
        }

        mainCamera = Camera.main;
        soundsPlaying = new List<SoundInstance>();

        isMuffled = false;

        musicVca = RuntimeManager.GetVCA("vca:/Music");
        soundEffectsVca = RuntimeManager.GetVCA("vca:/Sound Effects");
        uiVca = RuntimeManager.GetVCA("vca:/UI");
    }

    private void Start()
    {
        // Removed again in OnDestroy, so a destroyed manager stops receiving scene changes.
        SceneManager.activeSceneChanged += OnSceneChange;
    }

    public static bool InstanceCheck() {
        //If there's no instance of audio manager
        if (!instance) {
            //Create next game object that can be instantiated by the audio manager and have it not be destroyed between scenes
            GameObject gameObject = new GameObject(defaultGameObjectName);
            // AddComponent runs Awake at once, so the new component already sets instance, loads
            // its VCAs and creates its list here.
            instance = gameObject.AddComponent<AudioManager>();

            //We probably don't need the sound_emitter prefab, other than for the listener
            StudioListener listener = gameObject.AddComponent<StudioListener>();

            DontDestroyOnLoad(gameObject);
        }
		else {
			return true;
        }


        if (instance) {
            return true;
        }
        else {
            Debug.LogError("Failed to Create Audio Manager Instance");
            return false;
        }
    }

    /// <summary>
    /// Keeps this object, its listener and any sound played without a position 10 units in front of
    /// the main camera with the same rotation, and looks the camera up again while it is missing.
    /// </summary>
    private void Update() {
        if (mainCamera == null) {
            mainCamera = Camera.main;
        }
        if (mainCamera != null) {
            this.transform.position = mainCamera.transform.position + mainCamera.transform.forward * 10;
            this.transform.rotation = mainCamera.transform.rotation;
        }
    }

    /// <summary>
    /// Losing focus suspends the FMOD low-level mixer, pausing all output; regaining focus resumes
    /// it.
    /// </summary>
    void OnApplicationFocus(bool focus) {
   
        FMOD.System mySystem;
        RuntimeManager.StudioSystem.getLowLevelSystem(out mySystem);
        
        if (focus == false)
        {
            mySystem.mixerSuspend();
        }
        else{
            mySystem.mixerResume();
        }

    }
    public static void PlayMusic(MusicReference music) {
        if (InstanceCheck()) {
            instance.PlayMusic_Local(music);
        }
    }

    public static void StopMusic()
    {
        if (InstanceCheck()) {
            instance.StopMusic_Local();
        }
    }

    public static void PlaySound(SoundEffect soundEffect) {
        if (InstanceCheck()) {
            instance.PlaySound_Local(soundEffect, null);
        }
    }
    public static void PlaySound(SoundEffect soundEffect, Transform soundPosition) {
        if (InstanceCheck()) {
            instance.PlaySound_Local(soundEffect, soundPosition);
        }
    }

    private void PlaySound_Local(SoundEffect soundEffect, Transform soundPosition) {
        // Without a transform the sound plays at the manager, 10 units ahead of the camera.
        if (soundPosition == null) {
            soundPosition = transform;
        }
        //Idea for playing sounds at a transform position
        //https://qa.fmod.com/t/play-sound-on-gameobjects-transform/13262/3
        if (soundEffect != null) {
            if (soundEffect.GetSoundPlayType() == SoundPlayType.OneShot) {
                // The position is sampled once; the one-shot does not follow the transform.
                RuntimeManager.PlayOneShot(soundEffect.GetEventName(), soundPosition.position);
            }
            else if (soundEffect.GetSoundPlayType() == SoundPlayType.Loop) {
                SoundInstance sound = new SoundInstance();
                sound.name = soundEffect.GetEventName();
                sound.fmodInstance = RuntimeManager.CreateInstance(soundEffect.GetEventName());
               
                sound.fmodInstance.start();

                // Attached after start so the instance's 3D position follows soundPosition until
                // it is detached.
                RuntimeManager.AttachInstanceToGameObject(sound.fmodInstance, soundPosition, null);

                sound.isAttachedToGameObject = true;
                sound.attachedObject = soundPosition.gameObject;

                soundsPlaying.Add(sound);
            }
        }
        else {
            Debug.LogWarning(soundPosition.gameObject.name + " is missing a sound element");
        }
    }

    /// <summary>
    /// Asking for the asset already playing returns without a restart; a different asset fades the
    /// old instance out, releases it and reuses the holder for the new one.
    /// </summary>
    private void PlayMusic_Local(MusicReference music) {
        if (musicPlaying != null) {
            if (musicPlaying.name != music.name) {
                musicPlaying.fmodInstance.stop(STOP_MODE.ALLOWFADEOUT);
                musicPlaying.fmodInstance.release();
            }
            else {
                return;
            }
        }
        else {
            musicPlaying = new SoundInstance();
        }

        musicPlaying.name = music.name;
        musicPlaying.fmodInstance = RuntimeManager.CreateInstance(music.GetEventName());

        musicPlaying.fmodInstance.start();
    }

    private void StopMusic_Local()
    {
        if (musicPlaying != null)
        {
            musicPlaying.fmodInstance.stop(STOP_MODE.ALLOWFADEOUT);
            musicPlaying.fmodInstance.release();
            musicPlaying = null;
        }
    }
    /// <summary>
    /// Stop calls check instance instead of InstanceCheck, so stopping never creates a manager.
    /// </summary>
    public static void StopSound(SoundEffect soundEffect) {
        if (instance != null) {
            instance.StopSound_Local(soundEffect);
        }
    }
    public static void StopSound(SoundEffect soundEffect, Transform targetObject) {
        if (instance != null) {
            instance.StopSound_Local(soundEffect, targetObject);
        }
    }
    /// <summary>
    /// Stops the first tracked loop with this event path, wherever it is attached, without a
    /// fade-out; the break right after Remove keeps the foreach from advancing over the changed
    /// list.
    /// </summary>
    private void StopSound_Local(SoundEffect soundEffect) {
        if (soundEffect == null)
        {
            return;
        }

        foreach (SoundInstance sound in soundsPlaying) {

            if (sound.name == soundEffect.GetEventName())
            {
                if (sound.isAttachedToGameObject) {
                    RuntimeManager.DetachInstanceFromGameObject(sound.fmodInstance);
                }
                sound.fmodInstance.stop(STOP_MODE.IMMEDIATE);
                sound.fmodInstance.release();
                soundsPlaying.Remove(sound);
                break;
            }
        }
    }

    /// <summary>
    /// Matches both the event path and the attached GameObject by instance ID, so other objects
    /// playing the same event keep their loops.
    /// </summary>
    private void StopSound_Local(SoundEffect soundEffect, Transform targetObject) {
        if (soundEffect == null) {
            return;
        }

        foreach (SoundInstance sound in soundsPlaying) {

            if (sound.name == soundEffect.GetEventName()) {
                if (sound.isAttachedToGameObject && sound.attachedObject.GetInstanceID() == targetObject.gameObject.GetInstanceID()) {
                    RuntimeManager.DetachInstanceFromGameObject(sound.fmodInstance);
                    sound.fmodInstance.stop(STOP_MODE.IMMEDIATE);
                    sound.fmodInstance.release();
                    soundsPlaying.Remove(sound);
                    break;
                }
            }
        }
    }
    public static void AddEventEmitter(SoundEffect soundEffect, GameObject objectToAttachEmitterTo) {
        if (InstanceCheck()) {
            instance.AddEventEmitter_Local(soundEffect, objectToAttachEmitterTo);
        }
    }
    private void AddEventEmitter_Local(SoundEffect soundEffect, GameObject objectToAttachEmitterTo) {
        FMOD_StudioEventEmitter emitter = objectToAttachEmitterTo.AddComponent<FMOD_StudioEventEmitter>();
    }

    public static void Set_MusicParameterValue(string musicName, string parameterName, float parameterValue) {
        if (InstanceCheck()) {
            instance.Set_MusicParameterValue_Local(musicName, parameterName, parameterValue);
        }
    }
    /// <summary>
    /// musicName only appears in the error; the value goes to whatever music is current, and
    /// nothing happens when none is playing.
    /// </summary>
    private void Set_MusicParameterValue_Local(string musicName, string parameterName, float parameterValue) {
        FMOD.RESULT result;
        ParameterInstance parameter;

        if (musicPlaying != null) {
            result = musicPlaying.fmodInstance.getParameter(parameterName, out parameter);

            if (result != FMOD.RESULT.OK)
            {
                Debug.LogError(parameterName + " parameter not found on " + musicName + " music instance");
                return;
            }

            parameter.setValue(parameterValue);
        }
    }

    public static void Set_SoundParameterValue(string eventName, string parameterName, float parameterValue)
    {
        if (InstanceCheck())
        {
            instance.Set_SoundParameterValue_Local(eventName, parameterName, parameterValue);
        }
    }

    /// <summary>
    /// Only the first tracked loop with this event path gets the value; a missing parameter logs an
    /// error and returns.
    /// </summary>
    private void Set_SoundParameterValue_Local(string eventName, string parameterName, float parameterValue)
    {
        foreach (SoundInstance sound in soundsPlaying)
        {
            if (sound.name == eventName)
            {
                FMOD.RESULT result;
                ParameterInstance parameter;

                result = sound.fmodInstance.getParameter(parameterName, out parameter);

                if (result != FMOD.RESULT.OK)
                {
                    Debug.LogError(parameterName + " parameter not found on " + eventName + " event instance");
                    return;
                }

                parameter.setValue(parameterValue);
                break;
            }
        }
    }

    
    


    /// <summary>
    /// Draws a value in [0, 1] and succeeds when it is below chance, so 0.25 succeeds about one
    /// call in four, 0 never succeeds and any value above 1 always does.
    /// </summary>
    public static bool CanPlayRandomSound(float chance) {
        float randomValue = Random.Range(0f, 1f);

        if (randomValue < chance) {
            return true;
        }
        return false;
    }

    IEnumerator AudioRelease(EventInstance tempEvent) {
        PLAYBACK_STATE state;

        tempEvent.getPlaybackState(out state);

        yield return new WaitUntil(() => state != PLAYBACK_STATE.PLAYING);
        tempEvent.release();
    }

    public static void StopAllSoundEffects()
    {
        if (instance != null)
        {
            instance.StopAllSoundEffects_Local();
        }
    }
    void StopAllSoundEffects_Local() {
        
        if (soundsPlaying == null || soundsPlaying.Count < 1)
        {
            return;
        }

        // Removing at i shifts the next entry into i, and i-- makes the loop read that index
        // again; with three entries it runs at i = 0 three times and ends with an empty list,
        // while null entries are skipped and stay.
        for (int i = 0; i < soundsPlaying.Count; i++)
        {
            if (soundsPlaying[i] != null)
            {
                // Unlike StopSound, these loops are allowed to fade out.
                soundsPlaying[i].fmodInstance.stop(STOP_MODE.ALLOWFADEOUT);
                soundsPlaying[i].fmodInstance.release();
                soundsPlaying.Remove(soundsPlaying[i]);
                i--;
            }
        }

        
    }

    public static void MuffleSound()
    {
        if (instance != null)
        {
            instance.MuffleSound_Local();
        }
    }
    /// <summary>
    /// The UI VCA is never muffled, and each fade starts from the fixed master or muffle level
    /// rather than from the current volume.
    /// </summary>
    void MuffleSound_Local() {
       

        if (!isMuffled)
        {
            if (isMusicOn) {
                StartCoroutine(LerpToMuffle(musicVca, audioMasterLevel, audioMuffleLevel));
            }
            if (isSoundEffectsOn) {
                StartCoroutine(LerpToMuffle(soundEffectsVca, audioMasterLevel, audioMuffleLevel));
            }
            isMuffled = true;
        }
    }

    public static void UnMuffleSound() {
        if (instance != null) {
            instance.UnMuffleSound_Local();
        }
    }
    void UnMuffleSound_Local() {
        if (isMuffled) {
            if (isMusicOn) {
                StartCoroutine(LerpToMuffle(musicVca, audioMuffleLevel, audioMasterLevel));
            }
            if (isSoundEffectsOn) {
                StartCoroutine(LerpToMuffle(soundEffectsVca, audioMuffleLevel, audioMasterLevel));
            }
            isMuffled = false;
        }
    }

    /// <summary>
    /// Each frame adds unscaledDeltaTime / timeToMuffle, so a fade lasts about 0.3 s even when
    /// Time.timeScale is 0; at 60 fps a step is about 0.056, reaching 1 after 18 frames, and
    /// Mathf.Lerp clamps the overshoot to endLevel.
    /// </summary>
    IEnumerator LerpToMuffle(FMOD.Studio.VCA vcaToSet, float startLevel, float endLevel) {
        float percentage = 0;
        while (percentage < 1f) {
            percentage += (1f / timeToMuffle) * Time.unscaledDeltaTime;
            float volumeToSet = Mathf.Lerp(startLevel, endLevel, percentage);
            vcaToSet.setVolume(volumeToSet);
            yield return null;
        }
    }
    public static void SetMusicOnOff(bool musicOn) {
        if (instance != null) {
            instance.SetMusicOnOff_Local(musicOn);
        }
    }
    /// <summary>
    /// Sets the Music VCA to full or 0; isMusicOn then decides whether later muffle fades touch it.
    /// </summary>
    void SetMusicOnOff_Local(bool musicOn) {
        if (musicOn) {
            musicVca.setVolume(audioMasterLevel);
            isMusicOn = true;
        }
        else if (!musicOn) {
            musicVca.setVolume(0f);
            isMusicOn = false;
        }
    }
    public static void SetSoundEffectsOnoff(bool soundsOn) {
        if (instance != null) {
            instance.SetSoundEffectsOnOff_Local(soundsOn);
        }
    }
    /// <summary>
    /// Sound effects and UI share this toggle, but only the Sound Effects VCA is muffled.
    /// </summary>
    void SetSoundEffectsOnOff_Local(bool soundsOn) {
        if (soundsOn) {
            soundEffectsVca.setVolume(audioMasterLevel);
            uiVca.setVolume(audioMasterLevel);
            isSoundEffectsOn = true;
        }
        else if (!soundsOn) {
            soundEffectsVca.setVolume(0f);
            uiVca.setVolume(0f);
            isSoundEffectsOn = false;
        }
    }

    void OnSceneChange(Scene oldScene, Scene newScene)
    {
        UnMuffleSound();
        mainCamera = Camera.main;
        StopAllSoundEffects_Local();
    }

    /// <summary>
    /// Unsubscribes first so no scene change reaches a destroyed manager, then stops its tracked
    /// loops.
    /// </summary>
    private void OnDestroy() {
        SceneManager.activeSceneChanged -= OnSceneChange;
        StopAllSoundEffects_Local();
    }
}

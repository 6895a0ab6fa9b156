/*
 * Keeps its sound playing on this object while enabled and, each physics step, sends how closely
 * its forward direction matches the camera from MountainCamera.GetCamera() to the AmbienceFocus
 * parameter of the first tracked loop with that event path.
 */
using UnityEngine;
public class AmbientSoundObject : MonoBehaviour
{
    [SerializeField]
    private SoundEffect soundToPlay;//The Bee Sound basically

    Camera mainMenuCam;

    private const string paramName = "AmbienceFocus";

    bool isPlaying = false;

    bool hasBeenDisabled = false;

    void Start()
    {
        mainMenuCam = MountainCamera.GetCamera();
        Play();
    }


    /// <summary>
    /// The first enable comes before Start, which does the first Play, so only re-enables after
    /// OnDisable replay here.
    /// </summary>
    private void OnEnable() {

        if( hasBeenDisabled){
        Play();
        }
    }
    private void FixedUpdate()
    {
        if (mainMenuCam != null)
        {
            // Unit forwards are dotted and clamped, giving 1 when aligned, 0.5 at 60 degrees, and
            // 0 at 90 degrees or beyond.
            float angle = Mathf.Clamp01(Vector3.Dot(this.transform.forward.normalized, mainMenuCam.transform.forward.normalized));
            AudioManager.Set_SoundParameterValue(soundToPlay.GetEventName(), paramName, angle);
        }
    }

    public void Play(){
        if(!isPlaying){
            isPlaying = true;
            AudioManager.PlaySound(soundToPlay, transform);
        }

    }

    public void Stop(){
        if(isPlaying)
        {
            AudioManager.StopSound(soundToPlay, transform);
            isPlaying = false;
        }
    }

    private void OnDisable() {
        hasBeenDisabled = true;
        Stop();
    }
}

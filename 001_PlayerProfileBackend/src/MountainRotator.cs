/*
 * Spins this object about its Y axis by yRotator degrees every frame while the main menu alone is
 * open. A drag sets the spin from horizontal touch movement. On release the last frame's spin is
 * kept and eased to zero. Five seconds without input or braking start a slow idle spin. Pausing or
 * any change in the main menu's open state stops it outright.
 */
using System;
using UnityEngine;
public class MountainRotator : MonoBehaviour
{
    [SerializeField] private float sensitivity = 300f;
    [SerializeField] private float softBrakeLerp = 5f;
    [SerializeField] private float idleSpinSpeed = 0.05f;
    private float yRotator;
    private float previousYRotator;
    private bool doSoftBrake;
    private float timer;
    private float timerLimit = 5f;
    private void Start()
    {
        UIHandler.GetMainMenu()
            .OnMenuOpenStateChange += this.MountainRotator_OnMenuOpenStateChange;
        Quaternion startRotation = Quaternion.identity;
        // Range with int bounds excludes 4, so the start angle is 0, 90, 180 or 270 degrees.
        int quarterTurns = UnityEngine.Random.Range(0, 4);
        startRotation.eulerAngles = new Vector3(0f, 90 * quarterTurns, 0f);
        base.transform.localRotation = startRotation;
    }
    private void MountainRotator_OnMenuOpenStateChange(bool state)
    {
        this.StopRotation();
    }
    private void Update()
    {
        if (!UIHandler.IsOnlyOpenMenu_MainMenu())
        {
            return;
        }
        if (TimescaleManager.IsPaused())
        {
            this.StopRotation();
            return;
        }
        if (this.doSoftBrake)
        {
            // With softBrakeLerp 5 at 60 fps each frame keeps about 92% of the spin, so a spin of
            // 2 drops under the 0.1 cutoff after about 35 frames.
            this.yRotator = Mathf.Lerp(this.yRotator, 0f, this.softBrakeLerp * Time.deltaTime);
            if (Mathf.Abs(this.yRotator) < 0.1f)
            {
                this.yRotator = 0f;
                this.doSoftBrake = false;
            }
        }
        base.transform.Rotate(0f, this.yRotator, 0f);
        if (!this.doSoftBrake)
        {
            // The timer only runs while not braking and is reset by input, release and stop; the
            // idle spin is then applied per frame, not scaled by time.
            if (this.timer > this.timerLimit)
            {
                this.yRotator = this.idleSpinSpeed;
            }
            else
            {
                this.timer += Time.deltaTime;
            }
        }
        this.previousYRotator = this.yRotator;
    }
    public void MoveWithInput()
    {
        Vector2 smoothTouchMovement = InputHandler.GetSmoothTouchMovement();
        smoothTouchMovement.x /= Screen.width;
        smoothTouchMovement.x *= (float)Screen.width / Screen.height;
        // x / width * (width / height) reduces to x / height: a 19.2 px move on a 1920-high screen
        // gives 0.01, times 300 is 3 degrees per frame.
        this.yRotator = smoothTouchMovement.x * this.sensitivity;
        this.doSoftBrake = false;
        this.timer = 0f;
    }
    public void FinishedInput()
    {
        // previousYRotator holds the spin applied in the last Update, so braking starts from that
        // value.
        this.yRotator = this.previousYRotator;
        this.doSoftBrake = true;
        this.timer = 0f;
    }
    public void StopRotation()
    {
        this.previousYRotator = 0f;
        this.yRotator = 0f;
        this.doSoftBrake = false;
        this.timer = 0f;
    }
}

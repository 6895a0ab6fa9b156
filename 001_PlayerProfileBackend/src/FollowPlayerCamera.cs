/*
 * Drives the single follow camera. Each LateUpdate decays shake, steps the jiggle spring and eases
 * the damage vignette. While a player exists, it also eases position and rotation toward a point
 * behind and above the player, toggles speed lines and widens the FOV with speed. Awake stores the
 * camera in the static instance that the static helpers use, so the camera awakened last wins.
 * Shake and jiggle are added only to the transform, not to the smoothed pose in cameraPosition and
 * cameraRotation, so they never feed back into the smoothing.
 */
using UnityEngine;

public class FollowPlayerCamera : MonoBehaviour
{
    static FollowPlayerCamera instance;

    const float SHAKE_AMPLITUDE = 6;
    const float SHAKE_FREQUENCY = 100f;
    const float MAX_SHAKE = 3;
    const float SHAKE_FALLOFF_SPEED = 5;

    [SerializeField]
    float followBehindDistance = 10f;

    [SerializeField]
    float followHorizontalOffsetAmount = 3f;

    [SerializeField]
    float startingHeight = 5f;

    [SerializeField]
    float minimumHeight = 1.5f;

    [SerializeField]
    float positionLerpSpeed = 3;

    [SerializeField]
    float lookLerpSpeed = 5;

    [SerializeField]
    float wallRideLookOffset = 2;
    
    [SerializeField, Range(0,1)]
    float velocityLookInfluence = .5f;

    [SerializeField]
    float extraFOVLimit = 20;

    [SerializeField]
    float FOVLerpSpeed = 2;

    [SerializeField]
    float maxReferenceSpeed = 30;

    [SerializeField]
    float cameraJiggleStrength = 1;

    [SerializeField]
    float jiggleSpringTension = 2;

    [SerializeField]
    float jiggleDamping = 1;

    [SerializeField]
    float maxJiggleHit = 3;

    [SerializeField]
    float minTimeBetweenBigJiggles = 1;

    [SerializeField]
    ParticleSystem speedLines;

    [SerializeField]
    Transform shakeObject;

    float startingFOV;

    Camera targetCamera;

    float playerSpeed;

    float currentHeight;
    float currentShakeAmount = 0;

    Vector3 cameraJiggleOffset;
    Vector3 cameraJiggleVelocity;
    float timeOfLastJiggle;

    Vector3 cameraPosition;
    Quaternion cameraRotation;

    Material damageVignetteMaterial;

    const float minVignette = .5f;
    const float maxVignette = 1.5f;
    const float vignetteLerpSpeed = 2.5f;
    float vignetteValue = 0;

    void Awake()
    {
        instance = this;
        currentHeight = startingHeight;

        cameraPosition = transform.position;
        cameraRotation = transform.rotation;

        targetCamera = GetComponent<Camera>();
        startingFOV = targetCamera.fieldOfView;

        PostProcessExample effect = GetComponent<PostProcessExample>();
        if (effect)
        {
            // This gives the camera its own copy of the post-process material, so setting
            // _VignettePower leaves the shared asset unchanged.
            damageVignetteMaterial = new Material(effect.PostProcessMat);
            effect.PostProcessMat = damageVignetteMaterial;
        }
    }

    void LateUpdate()
    {
        ShakeUpdate();
        JiggleUpdate();
        UpdateDamageVignette();

        if (PlayerCharacter.IsThereAPlayer())
        {
            UpdatePositionAndRotation();
            UpdateMaxSpeedEffects();
            UpdateFOV();
        }
        else
        {
            if (speedLines)
            {
                speedLines.Stop();
            }
        }
    }

    public static void HardSetCameraPosition(Vector3 focusPosition)
    {
        if (instance)
        {
            instance.Local_HardSetCameraPosition(focusPosition);
        }
    }

    public static bool IsThereAFollowCamera()
    {
        return (instance != null);
    }

    /// <summary>
    /// This needs a live instance: unlike the other static helpers it has no null check, and
    /// IsThereAFollowCamera reports whether one exists.
    /// </summary>
    public static Vector3 GetCameraPosition()
    {
        return instance.transform.position;
    }

    void Local_HardSetCameraPosition(Vector3 focusPosition)
    {
        // Places the camera followBehindDistance behind (toward -Z) and startingHeight above the
        // focus. With the defaults 10 and 5, focus (0,0,0) gives (0,5,-10), looking at the focus.
        // Both the transform and the smoothed pose are set, so the next frame eases on from here.
        Vector3 pos = focusPosition -
            Vector3.forward * followBehindDistance +
            Vector3.up * startingHeight;

        Quaternion rot = Quaternion.LookRotation(focusPosition - pos);

        transform.position = pos;
        transform.rotation = rot;

        cameraRotation = rot;
        cameraPosition = pos;
    }

    void UpdatePositionAndRotation()
    {
        Vector3 playerPos = PlayerCharacter.GetPlayerPosition();
        Vector3 velocity = PlayerCharacter.GetPlayerVelocity();
        playerSpeed = velocity.magnitude;
        
        Vector3 offsetFocus = playerPos
            - Vector3.forward * followBehindDistance;

        offsetFocus += Vector3.up * currentHeight;
        float xSpeed = velocity.x / maxReferenceSpeed;
        offsetFocus.x -= Mathf.Sign(velocity.x) * xSpeed * followHorizontalOffsetAmount;

        // A lerp factor of speed times deltaTime closes a fixed fraction per frame:
        // positionLerpSpeed 3 at 60 fps closes about 5% of the gap.
        Vector3 newPosition = Vector3.Lerp(cameraPosition, offsetFocus, positionLerpSpeed * Time.deltaTime);

        Vector3 lookFocus = playerPos;

        if (PlayerCharacter.GetPlayerWallStickStatus().isWallRiding)
        {
            lookFocus += PlayerCharacter.GetPlayerWallStickStatus().wallNormal * wallRideLookOffset;
        }

        Quaternion newRotation = Quaternion.LookRotation(lookFocus - newPosition);
        Quaternion velocityLookRotation = newRotation;

        if (playerSpeed > 0)
        {
            Vector3 normalVelocity = velocity / playerSpeed;

            // Velocity steers the view only when its direction is within 60 degrees of world +Z.
            // Otherwise velocityLookRotation stays equal to the player-facing rotation, and the
            // blend below changes nothing.
            if (Vector3.Dot(normalVelocity, Vector3.forward) > .5f)
            {
                velocityLookRotation = Quaternion.LookRotation(normalVelocity);
            }
        }

        // With velocityLookInfluence 0.5, the result is the halfway rotation between facing the
        // player and facing along the velocity.
        newRotation = Quaternion.Lerp(newRotation, velocityLookRotation, velocityLookInfluence);

        Quaternion finalRotation = Quaternion.Lerp(cameraRotation, newRotation, lookLerpSpeed * Time.deltaTime);

        cameraPosition = newPosition;
        cameraRotation = finalRotation;

        transform.SetPositionAndRotation(AddShakeToPosition(AddJiggleToPosition(newPosition)), AddShakeToRotation(finalRotation));
    }
    
    void UpdateDamageVignette()
    {
        if (damageVignetteMaterial != null)
        {
            CharacterHealthInfo healthInfo = PlayerCharacter.GetCharacterHealthInfo();

            float targetVignette = 0;
            if (PlayerCharacter.IsThereAPlayer() && healthInfo.isDecaying)
            {
                // The vignette appears only while health decays and grows as health falls: full
                // health gives 0.5, half gives 1.0 and empty gives 1.5. Otherwise it eases back to
                // 0.
                targetVignette = Mathf.Lerp(minVignette, maxVignette, 1f - healthInfo.healthPercentage);
            }

            vignetteValue = Mathf.Lerp(vignetteValue, targetVignette, vignetteLerpSpeed * Time.deltaTime);

            damageVignetteMaterial.SetFloat("_VignettePower", vignetteValue);
        }
    }

    void UpdateMaxSpeedEffects()
    {
        if (PlayerCharacter.IsAtSpeedLinesSpeed())
        {
            if (speedLines)
            {
                if (!speedLines.isPlaying)
                {
                    speedLines.Play();
                }
            }
        }
        else
        {
            if (speedLines)
            {
                if (speedLines.isPlaying)
                {
                    speedLines.Stop();
                }
            }
        }
    }

    Vector3 AddShakeToPosition(Vector3 position)
    {
        float shakePhase = Time.time * SHAKE_FREQUENCY;

        float x = Mathf.Sin(shakePhase);
        float y = Mathf.Sin(shakePhase + 10);
        float z = Mathf.Sin(shakePhase + 20);

        Vector3 shakeDirection = new Vector3(Mathf.PerlinNoise(shakePhase, shakePhase) * x, Mathf.PerlinNoise(shakePhase + 2, shakePhase + 2) * y, Mathf.PerlinNoise(shakePhase + 4, shakePhase + 4) * z) * SHAKE_AMPLITUDE;

        // Each axis offset is a fast sine times Perlin noise times SHAKE_AMPLITUDE, scaled by
        // currentShakeAmount, so zero shake leaves the position unchanged.
        return position + (shakeDirection * currentShakeAmount);
    }

    Quaternion AddShakeToRotation(Quaternion rotation)
    {
        float shakePhase = Time.time * SHAKE_FREQUENCY;

        float x = Mathf.Sin(shakePhase);
        float y = Mathf.Sin(shakePhase + 10);
        float z = Mathf.Sin(shakePhase + 20);

        Vector3 shakeDirection = new Vector3(Mathf.PerlinNoise(shakePhase, shakePhase) * x, Mathf.PerlinNoise(shakePhase + 10, shakePhase + 10) *
            y, Mathf.PerlinNoise(shakePhase + 20, shakePhase + 20) * z) * SHAKE_AMPLITUDE;

        return rotation * Quaternion.Euler(shakeDirection * currentShakeAmount);
    }

    Vector3 AddJiggleToPosition(Vector3 position)
    {
        return position + cameraJiggleOffset;
    }

    void JiggleCamera(Vector3 pushDirection)
    {
        // When the multiplier is positive, pushes longer than maxJiggleHit are cut to that length
        // with their direction kept.
        if (pushDirection.magnitude * PlayerCharacter.GetCharacterScreenJiggleMultiplier() > maxJiggleHit * PlayerCharacter.GetCharacterScreenJiggleMultiplier())
        {
            pushDirection = pushDirection.normalized * maxJiggleHit;
        }

        // Jiggles scale with the time since the previous one: with minTimeBetweenBigJiggles 1, a
        // push 0.25 s after the last lands at 25% strength, and one after a second or more lands
        // at full strength.
        float jiggleScalar = Mathf.Clamp01((Time.time - timeOfLastJiggle) / minTimeBetweenBigJiggles);

        cameraJiggleVelocity += pushDirection * jiggleScalar * cameraJiggleStrength * PlayerCharacter.GetCharacterScreenJiggleMultiplier();

        timeOfLastJiggle = Time.time;
    }

    void JiggleUpdate()
    {
        // This is a damped spring toward zero offset: tension pulls the offset back, damping
        // bleeds the stored velocity, and the next line integrates that velocity over deltaTime.
        cameraJiggleVelocity += -cameraJiggleOffset * jiggleSpringTension - cameraJiggleVelocity * jiggleDamping;

        cameraJiggleOffset += cameraJiggleVelocity * Time.deltaTime;
    }

    void UpdateFOV()
    {
        // Extra FOV grows linearly up to maxReferenceSpeed: with a starting FOV of 60, speed 15 of
        // 30 and limit 20, the target is 70.
        float targetFOV = startingFOV + Mathf.Clamp01(playerSpeed / maxReferenceSpeed) * extraFOVLimit;
        targetCamera.fieldOfView = Mathf.Lerp(targetCamera.fieldOfView, targetFOV, Time.deltaTime * FOVLerpSpeed);
    }

    void UpdateHeight()
    {
        float scalar = 1 - Mathf.Clamp01(playerSpeed / maxReferenceSpeed);

        currentHeight = Mathf.Clamp(currentHeight * scalar, minimumHeight, startingHeight);
    }

    void ShakeUpdate()
    {
        // Shake falls by 5 per second and is capped at 3, so a full shake dies out in 0.6 s.
        // Additions from ShakePlayerCamera pile up until this clamp runs at the start of the next
        // LateUpdate.
        currentShakeAmount = Mathf.Clamp(Mathf.MoveTowards(currentShakeAmount, 0, Time.deltaTime * SHAKE_FALLOFF_SPEED), 0, MAX_SHAKE);
    }

    public static void JigglePlayerCamera(Vector3 pushDirection)
    {
        if (instance)
        {
            instance.JiggleCamera(pushDirection);
        }
    }

    public static void ShakePlayerCamera(float intensity)
    {
        if (instance)
        {
            // This adds to the current shake, so hits stack, after scaling by the character's
            // shake multiplier.
            instance.currentShakeAmount += intensity * PlayerCharacter.GetCharacterScreenShakeMultiplier();
        }
    }

    public static void SetMinimumShakeForFrame(float intensity)
    {
        if (instance)
        {
            // This raises the shake to at least the scaled intensity without adding to it, so
            // calling it every frame holds a steady floor instead of growing.
            if (instance.currentShakeAmount < intensity * PlayerCharacter.GetCharacterScreenShakeMultiplier())
            {
                instance.currentShakeAmount = intensity * PlayerCharacter.GetCharacterScreenShakeMultiplier();
            }
        }
    }
    
    public static Camera GetCamera()
    {
        if (instance)
        {
            return instance.targetCamera;
        }

        return null;
    }
}

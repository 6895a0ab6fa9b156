/*
 * Wraps a single spawned RollingMovement as a Character. After Initialize, SpawnCharacter
 * instantiates the definition's prefab and wires its jump, death and damage events straight to the
 * base event helpers. Every query and input method then forwards to that object, and returns a
 * default value or does nothing when no object exists.
 */
using UnityEngine;

public class StandardRollingCharacter : Character
{
    /// <summary>
    /// Set by Initialize; SpawnCharacter and both screen multiplier getters read it.
    /// </summary>
    private StandardRollingCharacterDefinition definition;
    /// <summary>
    /// Null before SpawnCharacter and once the spawned object is destroyed; the guards below rely
    /// on Unity's null comparison for destroyed objects.
    /// </summary>
    private RollingMovement currentCharacter;

    public StandardRollingCharacter()
    {

    }
    public override void Initialize(CharacterDefinition _definition)
    {
        // A null definition passes the cast and is caught by the check below; another
        // CharacterDefinition subclass makes the cast throw.
        definition = (StandardRollingCharacterDefinition) _definition;

        if(!definition)
        {
            Debug.LogError("Invalid Definition");
        }
    }

    public override void SpawnCharacter(Vector3 startPosition)
    {
        if (definition == null)
        {
            Debug.LogError("Not fully initialized!");
        }

        // The spawned object keeps the prefab's own rotation.
        currentCharacter = Object.Instantiate(definition.GetRollingCharacterPrefab(), startPosition, definition.GetRollingCharacterPrefab().transform.rotation);
        currentCharacter.InitializeMovement(definition.GetMovementConfig());
        currentCharacter.OnJumped += PlayerJumped;
        // The death and damage events map one to one onto the base events, because there is only
        // one object to report for.
        CharacterHealth currentCharacterHealth = currentCharacter.GetComponent<CharacterHealth>();
        currentCharacterHealth.OnPlayerDeath += PlayerDied;
        currentCharacterHealth.OnPlayerDamaged += PlayerHurt;
    }

    public override CharacterHealthInfo GetCharacterHealthInfo()
    {
        if(currentCharacter)
        {
            return currentCharacter.GetHealthInfo();
        }

        // Without a character this reports max 1, current 0 and decaying true.
        return new CharacterHealthInfo(1f, 0f, true);
    }

    public override void KillCharacter()
    {
        if(currentCharacter)
        {
            currentCharacter.GetComponent<CharacterHealth>().Kill();
        }
    }

    public override Vector3 GetPlayerVelocity()
    {
        if(currentCharacter)
        {
            return currentCharacter.GetVelocity();
        }
        return Vector3.zero;
    }

    public override GroundStatus GetPlayerGroundStatus()
    {
        if(currentCharacter)
        {
            return currentCharacter.GetGroundStatus();
        }
        return new GroundStatus();
    }

    public override WallStickStatus GetPlayerWallStickStatus()
    {
        if(currentCharacter)
        {
            return currentCharacter.GetWallStickData();
        }
        return new WallStickStatus();
    }

    public override bool IsThereACharacter()
    {
        return currentCharacter != null;
    }

    public override Vector3 GetPlayerPosition()
    {
        if(currentCharacter)
        {
            return currentCharacter.transform.position;
        }
        // Returns Vector3.zero when no character exists.
        return Vector3.zero;
    }

    public override float GetScreenShakeIntensityMultiplier()
    {
        // Unlike the group character, the multiplier is returned unscaled.
        return definition.GetScreenShakeIntensityMultiplier();
    }

    public override float GetScreenJiggleIntesityMultiplier()
    {
        return definition.GetScreenJiggleIntensityMultiplier();
    }

    public override bool IsAtSpeedLinesSpeed()
    {
        if(currentCharacter)
        {
            return currentCharacter.IsAtSpeedLinesSpeed();
        }

        return false;
    }

    public override void ApplyImpluse(Vector3 forceVector)
    {
        if(currentCharacter)
        {
            currentCharacter.ApplyImpluse(forceVector);
        }
    }

    /// <summary>
    /// Input is dropped while no character exists.
    /// </summary>
    public override void PlayerSwipe(Vector2 currentSwipeDelta, float gestureTime)
    {
        if (currentCharacter == null)
        {
            return;
        }

        currentCharacter.PlayerSwipe(currentSwipeDelta, gestureTime);
    }

    public override void PlayerActionRelease()
    {
        if (currentCharacter == null)
        {
            return;
        }

        currentCharacter.PlayerActionRelease();
    }

    public override void PlayerActionHold()
    {
        if (currentCharacter == null)
        {
            return;
        }

        currentCharacter.PlayerActionHold();
    }

    public override void PlayerActionCancel()
    {
        if (currentCharacter == null)
        {
            return;
        }

        currentCharacter.PlayerActionCancel();
    }

    public override CharacterDefinition GetDefinition()
    {
        return definition;
    }
}

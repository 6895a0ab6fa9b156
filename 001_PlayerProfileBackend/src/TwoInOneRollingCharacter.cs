/*
 * Uses a definition's characters one after another as successive lives. Each spawn takes the next
 * prefab and movement config. When a character that is not the last one dies, the next one is
 * spawned where it died. PlayerDied fires only when the last one dies, or when the next spawn is
 * attempted after KillCharacter. Queries and input always go to whichever character is current.
 */
using UnityEngine;

public class TwoInOneRollingCharacter : Character
{
    private TwoInOneRollingCharacterDefinition definition;

    /// <summary>
    /// Index of the next entry to spawn; it is incremented during each spawn, so after the first
    /// spawn it is 1.
    /// </summary>
    private int workingCharacterIndex;

    private RollingMovement currentCharacter;

    /// <summary>
    /// Last known position, refreshed in CharacterUpdate; it is the respawn point if the current
    /// object no longer exists.
    /// </summary>
    private Vector3 cachedPosition;
    /// <summary>
    /// Smoothed toward the current velocity in CharacterUpdate.
    /// </summary>
    private Vector3 cachedVelocity;

    /// <summary>
    /// Set by KillCharacter so that the respawn triggered by the death that follows reports death
    /// instead of spawning.
    /// </summary>
    private bool wasKilled;
    public TwoInOneRollingCharacter()
    {

    }
    public override void Initialize(CharacterDefinition _definition)
    {
        definition = (TwoInOneRollingCharacterDefinition)_definition;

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

        SpawnTwoInOneCharacter(startPosition);
    }

    private void SpawnTwoInOneCharacter(Vector3 startPosition)
    {
        // This is reached through CurrentCharacterDied after KillCharacter, which turns the
        // pending respawn into the final death.
        if(wasKilled)
        {
            PlayerDied();
            return;
        }

        currentCharacter = Object.Instantiate(definition.GetCharacterPrefab(workingCharacterIndex), startPosition, definition.GetCharacterPrefab(workingCharacterIndex).transform.rotation);
        currentCharacter.InitializeMovement(definition.GetCharacterMovementConfig(workingCharacterIndex));
        currentCharacter.OnJumped += PlayerJumped;
        CharacterHealth currentCharacterHealth = currentCharacter.GetComponent<CharacterHealth>();
        // The increment comes before the handler is chosen. With 2 entries, the first spawn makes
        // it 1 (< 2) and gets CurrentCharacterDied; the second makes it 2 and gets PlayerDied.
        workingCharacterIndex++;
        currentCharacterHealth.OnPlayerDamaged += PlayerHurt;
        if (workingCharacterIndex < definition.GetNumberOfCharacters())
        {
            currentCharacterHealth.OnPlayerDeath += CurrentCharacterDied;
        }
        else
        {
            currentCharacterHealth.OnPlayerDeath += PlayerDied;
        }
    }

    /// <summary>
    /// Respawns at the dead character's position while its object still exists, otherwise at the
    /// cached position.
    /// </summary>
    private void CurrentCharacterDied()
    {
        if(currentCharacter)
        {
            // This goes back through SpawnCharacter, which only checks the definition before
            // spawning the next entry.
            SpawnCharacter(currentCharacter.transform.position);
           
        }
        else
        {
            SpawnCharacter(cachedPosition);
        }
    }

    public override void KillCharacter()
    {
        if(currentCharacter)
        {
            wasKilled = true;
            currentCharacter.GetComponent<CharacterHealth>().Kill();
        }
    }

    public override void CharacterUpdate()
    {
        base.CharacterUpdate();
        if (currentCharacter)
        {
            // Moves 3*deltaTime of the way toward the current velocity each frame; at 0.02 s that
            // is 6%.
            cachedVelocity = Vector3.Lerp(cachedVelocity, currentCharacter.GetVelocity(), 3f * Time.deltaTime);
            cachedPosition = currentCharacter.transform.position;
        }
    }

    public override CharacterHealthInfo GetCharacterHealthInfo()
    {
        if(currentCharacter)
        {
            CharacterHealthInfo healthInfo = currentCharacter.GetHealthInfo();
            // Health bars left is count minus index: with 2 entries, 1 while the first is alive
            // and 0 for the last.
            int numberOfHealthBarsLeft = definition.GetNumberOfCharacters() - workingCharacterIndex;
            healthInfo.healthBarIndex = numberOfHealthBarsLeft;
            return healthInfo;
        }
        // Without a character this reports max 1, current 0 and decaying true.
        return new CharacterHealthInfo(1f, 0f, true);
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
        if(currentCharacter != null)
        {
            return currentCharacter.GetGroundStatus();
        }
        return new GroundStatus();
    }

    public override WallStickStatus GetPlayerWallStickStatus()
    {
        if(currentCharacter != null)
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

        return Vector3.zero;
    }

    public override float GetScreenShakeIntensityMultiplier()
    {
        return definition.GetScreenShakeIntensityMultiplier();
    }

    public override float GetScreenJiggleIntesityMultiplier()
    {
        return definition.GetScreenJiggleIntensityMultiplier();
    }

    public override void ApplyImpluse(Vector3 forceVector)
    {
        if(currentCharacter)
        {
            currentCharacter.ApplyImpluse(forceVector);
        }
    }

    public override bool IsAtSpeedLinesSpeed()
    {
        if(currentCharacter)
        {
            return currentCharacter.IsAtSpeedLinesSpeed();
        }

        return false;
    }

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

/*
 * Abstract ScriptableObject base for a player character. Each subclass turns a CharacterDefinition
 * into spawned scene objects, forwards input and status queries to them, and reports death, jumps
 * and damage through the three events here by calling the protected helpers. Callers are expected
 * to call Initialize, then SpawnCharacter, and after that the queries, input methods and
 * CharacterUpdate.
 */
using UnityEngine;

public abstract class Character : ScriptableObject
{
    #region Abstract methods
    public abstract void Initialize(CharacterDefinition _definition);
    public abstract void SpawnCharacter(Vector3 startPosition);
    public abstract CharacterHealthInfo GetCharacterHealthInfo();
    public abstract Vector3 GetPlayerVelocity();
    public abstract void KillCharacter();
    public abstract bool IsThereACharacter();
    public abstract Vector3 GetPlayerPosition();
    public abstract GroundStatus GetPlayerGroundStatus();
    public abstract WallStickStatus GetPlayerWallStickStatus();
    public abstract float GetScreenShakeIntensityMultiplier();
    public abstract float GetScreenJiggleIntesityMultiplier();
    public abstract bool IsAtSpeedLinesSpeed();
    public abstract void PlayerSwipe(Vector2 currentSwipeDelta, float gestureTime);
    public abstract void PlayerActionRelease();
    public abstract void PlayerActionHold();
    public abstract void PlayerActionCancel();
    public abstract void ApplyImpluse(Vector3 forceVector);
    public abstract CharacterDefinition GetDefinition();
    #endregion

    #region Events

    /// <summary>
    /// Raised through PlayerDied; the subclasses raise it only when the character as a whole is
    /// finished, not for every object that dies.
    /// </summary>
    public event PlayerCharacter.PlayerDeathAction OnPlayerDeath;

    public event PlayerCharacter.PlayerJumpAction OnPlayerJump;

    public event PlayerCharacter.PlayerHurtAction OnPlayerHurt;

    #endregion

    #region Virtual methods
    /// <summary>
    /// The default does nothing; the subclasses that override it call this base first.
    /// </summary>
    public virtual void CharacterUpdate()
    {

    }
    #endregion

    #region Protected methods
    protected void PlayerDied()
    {
        // The null check means raising the event with no subscribers does nothing.
        if (OnPlayerDeath != null)
        {
            OnPlayerDeath();
        }
    }

    protected void PlayerHurt(float damageTaken)
    {
        if (OnPlayerHurt != null)
        {
            OnPlayerHurt(damageTaken);
        }
    }

    /// <summary>
    /// The jump percentage is passed through unchanged from the spawned object's OnJumped event.
    /// </summary>
    protected void PlayerJumped(float jumpPercentage)
    {
        if (OnPlayerJump != null)
        {
            OnPlayerJump(jumpPercentage);
        }
    }

    #endregion
}

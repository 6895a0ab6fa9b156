/*
 * Runs a player character that rolls as one body until that body's death event fires, then
 * replaces it with a group of smaller rollers that act as one player. Until the break, every query
 * and input goes to the single roller; after it, input goes to every living clone, and most
 * queries read the one clone at focusedIndex. CharacterUpdate drives a two-state machine for the
 * group. In Rolling, clones are pulled toward a weighted average position and stragglers are
 * culled. In InMount, the clone holding a vehicle leads and the others are parked around it until
 * none holds one.
 */
using UnityEngine;

public class MultiInOneRollingCharacter : Character
{
  public enum MultiCharacterState {Rolling, InMount}

  /// <summary>
  /// Set when the single roller dies; from then on every method switches from the single roller to
  /// the group array.
  /// </summary>
  private bool hasBrokenIntoMulti = false;
  private float charactersCombinedMaxHealth = 1;
  /// <summary>
  /// Set by KillCharacter before any health is killed, so the single roller's death event ends the
  /// game instead of breaking into clones.
  /// </summary>
  private bool wasKilled = false;
  /// <summary>
  /// Cleared once no clone remains, which stops all group updates.
  /// </summary>
  private bool areThereCharactersAlive = true;

  private MultiInOneRollingCharacterDefinition definition;

  // Multi Character State
  private const float GROUP_DISTANCE = 15f;
  private const float ATTRACTION_FORCE = 30f;
  /// <summary>
  /// The focused clone counts this many times in the averaged position. Focused at x=0 plus one
  /// clone at x=3 gives (0*2+3)/3 = 1.
  /// </summary>
  private const int FOCUS_CAMERA_WEIGHT = 2;
  private RollingMovement singleRollingCharacter;
  /// <summary>
  /// Only this clone's jumps, ground, wall and velocity data stand for the player after the break.
  /// </summary>
  private int focusedIndex = 0;
  private RollingMovement[] multiRollingCharacters;
  private Vector3 averagedPosition;
  private float timeEnteredMount = 0;
  /// <summary>
  /// For one second after leaving a mount, non-focused clones copy the focused clone's velocity.
  /// </summary>
  private float timeExitedMount = 0;

  private MultiCharacterState multiCharacterState = MultiCharacterState.Rolling;

  public override void Initialize(CharacterDefinition _definition)
  {
    definition = (MultiInOneRollingCharacterDefinition)_definition;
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

    singleRollingCharacter = Instantiate(definition.GetSingleCharacterPrefab(), startPosition, definition.GetSingleCharacterPrefab().transform.rotation);
    singleRollingCharacter.InitializeMovement(definition.GetSingleCharacterMovementConfig());
    // The single roller's death is what triggers the break into clones.
    singleRollingCharacter.OnJumped += PlayerJumped;

    CharacterHealth health = singleRollingCharacter.GetComponent<CharacterHealth>();
    health.OnPlayerDeath += SingleCharacterDied;
    health.OnPlayerDamaged += CharacterHurt;
  }

  private void SingleCharacterDied()
  {
    hasBrokenIntoMulti = true;
    // Seeding the average here gives GetPlayerPosition a value before the first group update.
    averagedPosition = singleRollingCharacter.transform.position;
    SpawnMultipleCharacters(singleRollingCharacter.transform.position);
  }

  private void SpawnMultipleCharacters(Vector3 startPosition)
  {
    // A forced kill also destroys the single roller and fires its death event; this check keeps
    // that from spawning the group and ends the game instead. The group is left with no rollers,
    // so later queries get the defaults.
    if(this.wasKilled)
    {
      multiRollingCharacters = new RollingMovement[definition.GetNumberOfCharactersOnBreak()];
      PlayerDied();
      return;
    }
    if (definition == null)
    {
      Debug.LogError("Not fully initialized!");
    }

    multiRollingCharacters = new RollingMovement[definition.GetNumberOfCharactersOnBreak()];

    RollingMovement prefabSingleton = definition.GetMultiCharacterPrefab();
    multiRollingCharacters[0] = Instantiate(prefabSingleton, startPosition, prefabSingleton.transform.rotation);
    multiRollingCharacters[0].InitializeMovement(definition.GetMultiCharacterMovementConfig());
    // The group's bar maximum is one clone's maximum times the configured count, e.g. 50 * 4 =
    // 200, whether or not each slot is filled.
    charactersCombinedMaxHealth = multiRollingCharacters[0].GetHealthInfo().maxHealth * definition.GetNumberOfCharactersOnBreak();
    
    focusedIndex = 0;
    // Only the focused clone is subscribed to jumps; SwitchFocus moves this subscription.
    multiRollingCharacters[0].OnJumped += PlayerJumped;
    ListenForCharacterHealthEvents(0);

    if(multiRollingCharacters.Length > 1)
    {
      for(int i = 1; i < multiRollingCharacters.Length; i ++)
      {
        // Clone 0 sits at the centre and the rest share a ring. With 5 clones the step is pi/2, so
        // clones 1 to 4 land at pi/2, pi, 3pi/2 and 2pi, four evenly spaced points on the
        // horizontal plane, scaled by the spawn distance.
        float angleBetweenEach = (Mathf.PI * 2) / (multiRollingCharacters.Length - 1);
        float angle = angleBetweenEach * i;
        Vector3 offsetDirection = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
        multiRollingCharacters[i] = Instantiate(prefabSingleton, startPosition + (offsetDirection * definition.GetDistanceToSpawnApart()), prefabSingleton.transform.rotation);
        multiRollingCharacters[i].InitializeMovement(definition.GetMultiCharacterMovementConfig());
        
        ListenForCharacterHealthEvents(i);

      }
    }
  }

  public override GroundStatus GetPlayerGroundStatus()
  {
    // Before the break this reads the single roller; after it, the focused clone; otherwise a
    // default status.
    if (!hasBrokenIntoMulti && singleRollingCharacter != null)
    {
      return singleRollingCharacter.GetGroundStatus();
    }
    else
    {
      if (multiRollingCharacters[focusedIndex] != null)
      {
        return multiRollingCharacters[focusedIndex].GetGroundStatus();
      }
    }


    return new GroundStatus();
  }

  /// <summary>
  /// Every living clone gets the same force, so the group moves together.
  /// </summary>
  public override void ApplyImpluse(Vector3 forceVector)
  {
    if (!hasBrokenIntoMulti && singleRollingCharacter != null)
    {
      singleRollingCharacter.ApplyImpluse(forceVector);
    }
    else
    {
      if (multiRollingCharacters != null)
      {
        for(int i = 0; i < multiRollingCharacters.Length; i ++)
        {
          if (multiRollingCharacters[i] != null)
          {
            multiRollingCharacters[i].ApplyImpluse(forceVector);
          }
        }
      }
    }
  }

  public override WallStickStatus GetPlayerWallStickStatus()
  {
    if (!hasBrokenIntoMulti && singleRollingCharacter != null)
    {
      return singleRollingCharacter.GetWallStickData();
    }
    else
    {
      if (multiRollingCharacters[focusedIndex] != null)
      {
        return multiRollingCharacters[focusedIndex].GetWallStickData();
      }
    }


    return new WallStickStatus();
  }

  /// <summary>
  /// The lambdas capture this index and clone, so each handler knows which slot raised it. A clone
  /// without CharacterHealth gets no handlers.
  /// </summary>
  private void ListenForCharacterHealthEvents(int characterIndex)
  {
    RollingMovement character = multiRollingCharacters[characterIndex];
    CharacterHealth health = character.GetComponent<CharacterHealth>();

    if(health)
    {
      health.OnPlayerDeath += () => {SingleCharacterDied(characterIndex);};
      health.OnPlayerDamaged += (float value) => {SingleCharacterHurt(character, value);};
    }
  }

  /// <summary>
  /// The index argument is not read; the method rechecks the focused slot and then looks for any
  /// living clone. It calls PlayerDied only when every slot reads null.
  /// </summary>
  private void SingleCharacterDied(int characterIndex)
  {
    bool wasFocusedCharacterAffected = multiRollingCharacters[focusedIndex] == null;
    if(wasFocusedCharacterAffected)
    {
      // Picks the living clone nearest the averaged position as the new focus.
      CheckFocusedPlayer();
    }
    for(int i = 0; i < multiRollingCharacters.Length; i++)
    {
      if(multiRollingCharacters[i] != null)
      {
        return;
      }
    }

    areThereCharactersAlive = false;
    PlayerDied();
  }

  /// <summary>
  /// The flag must be set before Kill is called, because the death handlers fire from inside it.
  /// </summary>
  public override void KillCharacter()
  {    
    wasKilled = true;
    if(!hasBrokenIntoMulti)
    {
      singleRollingCharacter.GetComponent<CharacterHealth>().Kill();
    }
    else
    {      
      for(int i = 0; i < multiRollingCharacters.Length; i++)
      {
        if(multiRollingCharacters[i] != null)
          multiRollingCharacters[i].GetComponent<CharacterHealth>().Kill();
      }
    }
  }

  /// <summary>
  /// Damage to the single roller reaches the base class unfiltered.
  /// </summary>
  private void CharacterHurt(float damageTaken)
  {
    PlayerHurt(damageTaken);
  }


  private void SingleCharacterHurt(RollingMovement player, float damageTaken)
  {
    // Only React to Players Hurt if this is the focused player.
    if(multiRollingCharacters[focusedIndex] != null && multiRollingCharacters[focusedIndex] == player)
    {
      PlayerHurt(damageTaken);
    }
  }

  // Make the character specified by newIndex the focused.
  private void SwitchFocus(int newIndex)
  {
    if(multiRollingCharacters[focusedIndex] != null)
    {
      multiRollingCharacters[focusedIndex].OnJumped -= PlayerJumped;
    }
    focusedIndex = newIndex;
    if(multiRollingCharacters[focusedIndex] != null)
    {
      multiRollingCharacters[focusedIndex].OnJumped += PlayerJumped;
    }
  }

  public override void CharacterUpdate()
  {
    // Base update runs first; group logic only runs after the break.
    base.CharacterUpdate();
    if (hasBrokenIntoMulti)
    {
      MultiCharacterUpdate();
    }
  }

  private void MultiCharacterUpdate()
  {
    if(!areThereCharactersAlive)
    {
      return;
    }
    if(multiCharacterState == MultiCharacterState.Rolling)
    {
      RollingStateUpdate();
    }
    else
    {
      InMountStateUpdate();
    }
  }

  private void StartRolling()
  {
    multiCharacterState = MultiCharacterState.Rolling;
  }

  private void RollingStateUpdate()
  {
    if(multiRollingCharacters == null || multiRollingCharacters.Length < 1)
    {
      return;
    }
    // A focused clone that now reads as null triggers reselection, and the average waits for the
    // next frame.
    if(multiRollingCharacters[focusedIndex] == null)
    {
      SingleCharacterDied(focusedIndex);
      return;
    }

    averagedPosition = multiRollingCharacters[focusedIndex].transform.position * FOCUS_CAMERA_WEIGHT;
    int positionWeights = FOCUS_CAMERA_WEIGHT;

    for(int i = 0; i < multiRollingCharacters.Length; i++)
    {
      // As soon as any clone holds a vehicle, the group switches to InMount and the loop stops.
      // The average is then divided by whatever weights were gathered so far.
      if(multiRollingCharacters[i] != null && multiRollingCharacters[i].HasVehicleReference())
      {
        StartInMount();
        break;
      }
      if(multiRollingCharacters[i] != null && i != focusedIndex)
      {
        float distance = (multiRollingCharacters[i].transform.position - multiRollingCharacters[focusedIndex].transform.position).magnitude;
        bool recoveringFromMount = (Time.time - timeExitedMount) < 1;
        bool isInViewport = GameObjectUtilities.IsObjectInViewport(multiRollingCharacters[i].gameObject, FollowPlayerCamera.GetCamera());
        if(recoveringFromMount)
        {
          multiRollingCharacters[i].HardSetVelocity(multiRollingCharacters[focusedIndex].GetVelocity());
        }
        // Clones within range feed the average; clones out of range are not averaged and are
        // destroyed only when the camera can't see them.
        if(distance > GROUP_DISTANCE)
        {
          if(!isInViewport)
          {
            // Only kill the character once it is off screen
            Destroy(multiRollingCharacters[i].gameObject);
            SingleCharacterDied(i);
          }
        }
        else
        {
          averagedPosition += multiRollingCharacters[i].transform.position;
          positionWeights ++;
        }
      }
    }

    // Weighted mean, for example (focused*2 + each in-range clone) / (2 + count).
    averagedPosition /= positionWeights;
    ApplyCharacterMagnatism();
  }

  /// <summary>
  /// If several clones hold a vehicle, the last one in the array ends up focused. Clones without
  /// one stop simulating and are marked mounted.
  /// </summary>
  private void StartInMount()
  {
    for(int i = 0; i < multiRollingCharacters.Length; i++)
    {
      if(multiRollingCharacters[i] != null)
      {
        if(multiRollingCharacters[i].HasVehicleReference())
        {
          // Any character holding on to a vehicle handles their own physics controller
          SwitchFocus(i);
        }
        else
        {
          multiRollingCharacters[i].DisablePhysics();
          multiRollingCharacters[i].SetMountedStatus(true);
        }
      }
    }
    timeEnteredMount = Time.time;
    multiCharacterState = MultiCharacterState.InMount;
  }

  /// <summary>
  /// The pull speed grows by 40 per second since mounting and is capped at 35, which it reaches
  /// after 0.875 s. At 60 fps and the cap, each frame closes about 35/60, or 58%, of the remaining
  /// gap.
  /// </summary>
  private void InMountStateUpdate()
  {
    bool vehicleCharacterPresent = false;
    float maxGrowthSpeed = 35;
    float lerpSpeed = Mathf.Clamp((Time.time - timeEnteredMount) * 40, 0, maxGrowthSpeed);

    for(int i = 0; i < multiRollingCharacters.Length; i++)
    {
      if(multiRollingCharacters[i] != null)
      {
        if(multiRollingCharacters[i].HasVehicleReference())
        {
          // Any character holding on to a vehicle handles their own physics controller
          vehicleCharacterPresent = true;
          // The camera position follows the clone holding the vehicle while mounted.
          averagedPosition = multiRollingCharacters[i].transform.position;
        }
        else
        {
          // There should not be a situation where a character is mounted is != null, but is the focusedPlayer. 
          // It is either the case that all rolling chars are in a mount, or no rolling chars are in a mount.
          if(multiRollingCharacters[focusedIndex] != null)
          {
            // Here the step divides by the full count, so each of n clones gets its own slot on a
            // 0.5-unit ring around the focused clone.
            float angleBetweenEach = (Mathf.PI * 2) / (multiRollingCharacters.Length);
            float angle = angleBetweenEach * i;
            Vector3 offsetDirection = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * 0.5f;

            multiRollingCharacters[i].transform.position = 
              Vector3.Lerp(multiRollingCharacters[i].transform.position,
                          multiRollingCharacters[focusedIndex].transform.position + offsetDirection,
                          Time.deltaTime * lerpSpeed);
          }
          
        }
      }
    }

    // With no vehicle holder left, clones are unmarked, get physics back and copy the focused
    // velocity. The exit time starts the one-second recovery before the group returns to Rolling.
    if(!vehicleCharacterPresent)
    {
      // No Characters are in a mount... 
      for(int i = 0; i < multiRollingCharacters.Length; i++)
      {
        if(multiRollingCharacters[i] != null)
        {
          multiRollingCharacters[i].SetMountedStatus(false);
          if(!multiRollingCharacters[i].HasVehicleReference())
          {
            multiRollingCharacters[i].EnablePhysics();
            if(multiRollingCharacters[focusedIndex] != null)
            {
              multiRollingCharacters[i].HardSetVelocity(multiRollingCharacters[focusedIndex].GetVelocity());
            }
          }
        }
      }
      timeExitedMount = Time.time;
      StartRolling();
    }
  }

  /// <summary>
  /// The force points at the average and scales with the squared distance: at 2 units it is
  /// 4*30*dt, and at 4 units 16*30*dt, so far clones are pulled much harder.
  /// </summary>
  private void ApplyCharacterMagnatism()
  {
    for(int i = 0; i < multiRollingCharacters.Length; i ++)
    {
      if(multiRollingCharacters[i])
      {
        Vector3 displacement = averagedPosition - multiRollingCharacters[i].transform.position;
        multiRollingCharacters[i].ApplyGradualForce(displacement.normalized * displacement.sqrMagnitude * ATTRACTION_FORCE * Time.deltaTime);
      }
    }
  }

  /// <summary>
  /// Squared distances are compared to avoid square roots. A clone farther than 1000 units (squared
  /// 1,000,000) from the average is never chosen, and if none qualifies the focus stays put.
  /// </summary>
  private void CheckFocusedPlayer()
  {
    int bestIndex = focusedIndex;
    float minSquareDistance = 1000000;
    for(int i = 0; i < multiRollingCharacters.Length; i ++)
    {
      if(multiRollingCharacters[i])
      {
        Vector3 displacement = averagedPosition - multiRollingCharacters[i].transform.position;
        if(displacement.sqrMagnitude < minSquareDistance)
        {
          bestIndex = i;
          minSquareDistance = displacement.sqrMagnitude;
        }
      }
    }

    SwitchFocus(bestIndex);
  }

  public override CharacterHealthInfo GetCharacterHealthInfo()
  {
    if(!hasBrokenIntoMulti)
    {
      // The single roller's info is returned with its bar index set to 1.
      if(singleRollingCharacter != null)
      {
        CharacterHealthInfo healthInfo = singleRollingCharacter.GetHealthInfo();
        healthInfo.healthBarIndex = 1;
        return healthInfo;
      }
    }
    else
    {
      // The group reports living clones' current health summed against the fixed combined maximum.
      // With 4 clones of 50, two alive at 50 and 30, it shows 80/200. The decay flag comes from
      // the focused clone only.
      float combinedCharactersHealth = 0;
      bool isFocusedCharacterDecaying = false;

      if(multiRollingCharacters != null && multiRollingCharacters.Length > 0)
      {
        for(int i = 0; i < multiRollingCharacters.Length; i ++)
        {
          if(multiRollingCharacters[i] != null)
          {
            CharacterHealthInfo healthInfo = multiRollingCharacters[i].GetHealthInfo();
            combinedCharactersHealth += healthInfo.currentHealth;
            if(i == focusedIndex)
            {
              isFocusedCharacterDecaying = healthInfo.isDecaying;
            }
          }
        }
      }

      return new CharacterHealthInfo(charactersCombinedMaxHealth,
                                    combinedCharactersHealth,
                                    isFocusedCharacterDecaying,
                                    0);
    }

    return new CharacterHealthInfo();
  }

  public override Vector3 GetPlayerVelocity()
  {
    if (!hasBrokenIntoMulti && singleRollingCharacter != null)
    {
      return singleRollingCharacter.GetVelocity();
    }
    else
    {      
      if (multiRollingCharacters[focusedIndex])
      {
        return multiRollingCharacters[focusedIndex].GetVelocity();
      }
    }

    return Vector3.zero;
  }

  public override float GetScreenShakeIntensityMultiplier()
  {
    if(!hasBrokenIntoMulti)
    {
      return definition.GetScreenShakeIntensityMultiplier();
    }
    else
    {
      // Shake is split across living clones: a multiplier of 2 with 4 clones gives 0.5 each. It
      // falls back to 1 when none remain.
      int activeCharacterCount = 0;
      for(int i = 0; i < multiRollingCharacters.Length; i ++)
      {
        if(multiRollingCharacters[i] != null)
        {
          activeCharacterCount ++;
        }
      }
      if(activeCharacterCount > 0)
      {
        return definition.GetScreenShakeIntensityMultiplier() / (float)activeCharacterCount;
      }
      else
      {
        return 1;
      }
    }
    
  }

  public override float GetScreenJiggleIntesityMultiplier()
  {
    return definition.GetScreenJiggleIntensityMultiplier();
  }

  /// <summary>
  /// After the break, true while any slot still holds a clone.
  /// </summary>
  public override bool IsThereACharacter()
  {
    if (!hasBrokenIntoMulti)
    {
      return singleRollingCharacter != null;
    }
    else
    {
      if (multiRollingCharacters != null && multiRollingCharacters.Length > 0)
      {
        for(int i = 0; i < multiRollingCharacters.Length; i++)
        {
          if(multiRollingCharacters[i] != null)
          {
            return true;
          }
        }
        return false;
      }
    }

    return false;
  }

  public override Vector3 GetPlayerPosition()
  {
    if (!hasBrokenIntoMulti && singleRollingCharacter != null)
    {
      return singleRollingCharacter.transform.position;
    }
    else
    {
      // After the break this is the average kept by the rolling update, or the vehicle holder's
      // position while mounted.
      return averagedPosition;
    }
  }

  public override bool IsAtSpeedLinesSpeed()
  {
    if (!hasBrokenIntoMulti && singleRollingCharacter != null)
    {
      return singleRollingCharacter.IsAtSpeedLinesSpeed();
    }
    else
    {
      if (multiRollingCharacters != null && multiRollingCharacters[focusedIndex])
      {
        return multiRollingCharacters[focusedIndex].IsAtSpeedLinesSpeed();
      }
    }
    return false;
  }

  /// <summary>
  /// Swipe and the action inputs below all follow the same pattern: the single roller before the
  /// break, every living clone after it.
  /// </summary>
  public override void PlayerSwipe(Vector2 currentSwipeDelta, float gestureTime)
  {
    if(!hasBrokenIntoMulti)
    {
      if(singleRollingCharacter != null)
      {
        singleRollingCharacter.PlayerSwipe(currentSwipeDelta, gestureTime);
      }
    }
    else
    {
      for(int i = 0; i < multiRollingCharacters.Length; i++)
      {
        if(multiRollingCharacters[i])
        {
          multiRollingCharacters[i].PlayerSwipe(currentSwipeDelta, gestureTime);
        }
      }
    }
  }

  public override void PlayerActionRelease()
  {
    if(!hasBrokenIntoMulti)
    {
      if(singleRollingCharacter != null)
      {
        singleRollingCharacter.PlayerActionRelease();
      }
    }
    else
    {
      for(int i = 0; i < multiRollingCharacters.Length; i++)
      {
        if(multiRollingCharacters[i])
        {
          multiRollingCharacters[i].PlayerActionRelease();
        }
      }
    }
  }

  public override void PlayerActionHold()
  {
    if(!hasBrokenIntoMulti)
    {
      if(singleRollingCharacter != null)
      {
        singleRollingCharacter.PlayerActionHold();
      }
    }
    else
    {
      for(int i = 0; i < multiRollingCharacters.Length; i++)
      {
        if(multiRollingCharacters[i])
        {
          multiRollingCharacters[i].PlayerActionHold();
        }
      }
    }
  }

  public override void PlayerActionCancel()
  {
    if(!hasBrokenIntoMulti)
    {
      if(singleRollingCharacter != null)
      {
        singleRollingCharacter.PlayerActionCancel();
      }
    }
    else
    {
      for(int i = 0; i < multiRollingCharacters.Length; i++)
      {
        if(multiRollingCharacters[i])
        {
          multiRollingCharacters[i].PlayerActionCancel();
        }
      }
    }
  }

  public override CharacterDefinition GetDefinition()
  {
    return definition;
  }
}

/*
 * Drives a group of RollingMovement objects as one Character. SpawnCharacter places the first one
 * at the start point and the rest in a ring around it. One focused member supplies velocity,
 * ground and wall status and hurt events, and its OnJumped is the one subscribed. Every frame
 * CharacterUpdate runs a two-state machine. While Rolling it builds a weighted average position
 * for the camera, removes far off-screen members and pulls the group together. While InMount,
 * which starts once any member holds a vehicle reference, the others freeze and gather around the
 * rider. The death event fires only when every slot is empty.
 */
using System;
using UnityEngine;

//Controls multiple characters as one.
public class MultiRollingCharacter : Character
{
    /// <summary>
    /// Set by Initialize; SpawnCharacter and every definition-based getter read it.
    /// </summary>
    private MultiRollingCharacterDefinition definition;

    #region Group Feel
    /// <summary>
    /// Empty until SpawnCharacter runs. Slots compare equal to null once their object is destroyed,
    /// so almost every loop skips null slots.
    /// </summary>
    private RollingMovement[] characters;

    /// <summary>
    /// Index of the member that supplies velocity, ground and wall status and hurt events, and
    /// whose OnJumped is subscribed.
    /// </summary>
    private int focusedIndex;

    /// <summary>
    /// Camera target returned by GetPlayerPosition. While Rolling it is a weighted average; while
    /// InMount it tracks the member holding the vehicle reference.
    /// </summary>
    private Vector3 averagedPosition;

    /// <summary>
    /// Compared squared (225) against each non-focused member's distance from the focused one.
    /// </summary>
    private const float GROUP_DISTANCE = 15f;
    /// <summary>
    /// Scales the pull toward averagedPosition in ApplyCharacterMagnatism.
    /// </summary>
    private const float ATTRACTION_FORCE = 30f;

    public enum CharacterState {Rolling, InMount}
    /// <summary>
    /// timeEnteredMount sets how fast followers gather while mounted. timeExitedMount starts a
    /// one-second window after leaving the mount in which followers copy the focused member's
    /// velocity.
    /// </summary>
    private float timeEnteredMount;
    private float timeExitedMount;

    
    /// <summary>
    /// The focused position counts twice in the average. For example, focused at (0,0,0) and one
    /// follower in range at (3,0,0) gives (0*2+3)/3 = (1,0,0).
    /// </summary>
    const int FOCUS_CAMERA_WEIGHT = 2;
    #endregion

    #region character overrides

    /// <summary>
    /// Set at spawn to the first member's max health times the member count; for example, 100 and 3
    /// gives 300.
    /// </summary>
    private float charactersCombinedMaxHealth = 1f;
    /// <summary>
    /// Cleared once the last member dies, after which CharacterUpdate stops doing anything.
    /// </summary>
    private bool areThereCharactersAlive = true;

    private CharacterState currentState;
    public MultiRollingCharacter()
    {

    }

    public override void Initialize(CharacterDefinition _definition)
    {
        // A null definition passes the cast and is caught by the check below; a definition of
        // another subclass makes the cast throw InvalidCastException.
        definition = (MultiRollingCharacterDefinition)_definition;

        if (!definition)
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

        // The array size comes from the definition. If the count is larger than the number of
        // prefabs, GetRollingCharacterPrefab wraps the index so prefabs repeat.
        characters = new RollingMovement[definition.GetNumberOfCharacters()];

        RollingMovement prefab = definition.GetRollingCharacterPrefab(0);
        characters[0] = UnityEngine.Object.Instantiate(prefab, startPosition, prefab.transform.rotation);
        characters[0].InitializeMovement(definition.GetMovementConfig());
        // Uses the first member's max health for every slot.
        charactersCombinedMaxHealth = characters[0].GetHealthInfo().maxHealth * definition.GetNumberOfCharacters();
        focusedIndex = 0;

        // Only the focused member's jump event is subscribed; SwitchFocus moves this subscription
        // when focus changes.
        characters[0].OnJumped += PlayerJumped;
        ListenForCharacterHealthEvents(0);

        if (characters.Length > 1)
        {
            for (int i = 1; i < characters.Length; ++i)
            {
                prefab = definition.GetRollingCharacterPrefab(i);
                // The n-1 followers are spread evenly over a full circle. With 3 members the
                // angles are π and 2π, so the followers land at start ∓ z times the spawn
                // distance. With a single member this loop never runs.
                float angle = ((Mathf.PI * 2) / (characters.Length - 1)) * i;
                Vector3 direction = new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle));
                characters[i] = UnityEngine.Object.Instantiate(prefab, startPosition + (direction * definition.GetDistanceToSpawnApart()), prefab.transform.rotation);
                characters[i].InitializeMovement(definition.GetMovementConfig());
                ListenForCharacterHealthEvents(i);
            }
        }
    }

    public override GroundStatus GetPlayerGroundStatus()
    {
        // If the focused slot is empty, a default GroundStatus is returned.
        if(characters[focusedIndex] != null)
        {
            return characters[focusedIndex].GetGroundStatus();
        }

        return new GroundStatus();
    }

    public override WallStickStatus GetPlayerWallStickStatus()
    {
        if(characters[focusedIndex] != null)
        {
            return characters[focusedIndex].GetWallStickData();
        }

        return new WallStickStatus();
    }

    /// <summary>
    /// The lambdas capture this index and object, so each event reports which member it came from.
    /// A member without a CharacterHealth gets no death or hurt handling.
    /// </summary>
    private void ListenForCharacterHealthEvents(int characterIndex)
    {
        RollingMovement character = characters[characterIndex];

        CharacterHealth health = character.GetComponent<CharacterHealth>();

        if(health)
        {
            health.OnPlayerDeath += () => SingleCharacterDied(characterIndex);
            health.OnPlayerDamaged += (value) => SingleCharacterHurt(character, value);
        }    
    }
    
    /// <summary>
    /// If the focused slot is now empty, focus moves to the live member nearest the last
    /// averagedPosition. PlayerDied is raised only when no slot holds a member. This is reached
    /// both from a member's death event and from RollingStateUpdate.
    /// </summary>
    private void SingleCharacterDied(int characterIndex)
    {
        bool shouldSwitchToAnotherCharacter = characters[focusedIndex] == null;

        if(shouldSwitchToAnotherCharacter)
        {
            CheckFocusedPlayer();
        }

        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i] != null)
            {
                return;
            }
        }

        areThereCharactersAlive = false;
        PlayerDied();
    }

    /// <summary>
    /// Kills every remaining member through its CharacterHealth; each one's death event then routes
    /// into SingleCharacterDied.
    /// </summary>
    public override void KillCharacter()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i] != null)
            {
                characters[i].GetComponent<CharacterHealth>().Kill();
            }
        }
    }

    /// <summary>
    /// The old focus is unsubscribed before the index changes, so a member's jumps are never
    /// forwarded twice or after it loses focus.
    /// </summary>
    private void SwitchFocus(int newIndex)
    {
        if(characters[focusedIndex] != null)
        {
            characters[focusedIndex].OnJumped -= PlayerJumped;
        }

        focusedIndex = newIndex;
        if(characters[focusedIndex] != null)
        {
            characters[focusedIndex].OnJumped += PlayerJumped;
        }
    }

    public override void CharacterUpdate()
    {
        base.CharacterUpdate();
        if (!areThereCharactersAlive)
        {
            return;
        }

        // CurrentState starts as Rolling because that is the enum's default value.
        if (currentState == CharacterState.Rolling)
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
        currentState = CharacterState.Rolling;
    }
    /// <summary>
    /// Builds the weighted camera average from the focused member and in-range followers, handles
    /// mount entry and off-screen culling, then applies the group pull.
    /// </summary>
    private void RollingStateUpdate()
    {
        // When the focused member is gone, focus is reselected and this frame skips averaging.
        if (characters[focusedIndex] == null)
        {
            SingleCharacterDied(focusedIndex);
            return;
        }

        // The average restarts every frame from the focused position times its weight.
        averagedPosition = characters[focusedIndex].transform.position * FOCUS_CAMERA_WEIGHT;
        int resultantCameraPositionWeight = FOCUS_CAMERA_WEIGHT;

        for (int i = 0; i < characters.Length; i++)
        {
            // The first member found with a vehicle reference switches the group into mount mode.
            // The loop stops there, but the average and pull below still run on what was gathered
            // so far.
            if (characters[i] != null && characters[i].HasVehicleReference())
            {
                StartInMount();
                break;
            }

            if (characters[i] != null && i != focusedIndex)
            {
                Vector3 distance = (characters[i].transform.position - characters[focusedIndex].transform.position);

                bool isCharacterVisible = GameObjectUtilities.IsObjectInViewport(characters[i].gameObject, FollowPlayerCamera.GetCamera());

                // During the first second after leaving a mount, followers copy the focused
                // velocity every frame so the group moves off together.
                if(Time.time - timeExitedMount < 1f)
                {
                    characters[i].HardSetVelocity(characters[focusedIndex].GetVelocity());
                }

                // A follower farther than GROUP_DISTANCE is left out of the average, and it is
                // destroyed only if it is also outside the camera viewport.
                if (distance.sqrMagnitude > GROUP_DISTANCE * GROUP_DISTANCE)
                {
                    if (!isCharacterVisible)
                    {
                        Destroy(characters[i].gameObject);
                        SingleCharacterDied(i);
                    }
                    continue;
                }

                averagedPosition += characters[i].transform.position;
                resultantCameraPositionWeight++;
            }
        }

        // Divides by 2 for the focus plus 1 for each follower that was included.
        averagedPosition /= resultantCameraPositionWeight;
        ApplyCharacterMagnatism();
    }

    /// <summary>
    /// Every live member is marked mounted. A member with a vehicle reference becomes the focus; if
    /// several have one, the last in array order keeps focus. The others lose physics and velocity.
    /// </summary>
    private void StartInMount()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if(characters[i] != null)
            {
                characters[i].SetMountedStatus(true);

                if(!characters[i].HasVehicleReference())
                {
                    characters[i].DisablePhysics();
                    characters[i].ZeroOutVelocity();
                }
                else
                {
                    SwitchFocus(i);    
                }
            }
        }

        timeEnteredMount = Time.time;
        currentState = CharacterState.InMount;
    }

    private void InMountStateUpdate()
    {
        bool checkIfShouldContinueInMountState = false;
        // Gathering speed ramps linearly from 0 to 40 over the first second in the mount; for
        // example, 0.25 s in gives 10.
        float moveSpeed = Mathf.Clamp((Time.time - timeEnteredMount) * 40f, 0f, 40f);

        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i] != null)
            {
                if(characters[i].HasVehicleReference())
                {
                    averagedPosition = characters[i].transform.position;
                    checkIfShouldContinueInMountState = true;
                }
                else
                {
                    if(characters[focusedIndex] != null)
                    {
                        // Here the angle step is 2π/n over all members, unlike the n-1 used at
                        // spawn. Each follower aims for a spot 0.5 units from the focused member.
                        float angle = ((Mathf.PI * 2) / characters.Length) * i;
                        Vector3 offset = new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)) * 0.5f;
                        Vector3 newOffsetedTargetPosition = characters[focusedIndex].transform.position + offset - characters[i].transform.position;
                        // The target is cut to half the distance, so it sits midway between the
                        // follower and its spot. The Lerp factor deltaTime*moveSpeed clamps at 1;
                        // at 40 and 0.02 s it is 0.8.
                        float mag = Vector3.Magnitude(newOffsetedTargetPosition) * 0.5f;
                        newOffsetedTargetPosition =  mag * Vector3.Normalize(newOffsetedTargetPosition) + characters[i].transform.position;
                        characters[i].transform.position = Vector3.Lerp(characters[i].transform.position, newOffsetedTargetPosition, Time.deltaTime * moveSpeed);
                        Debug.DrawLine(characters[i].transform.position, characters[focusedIndex].transform.position + offset, Color.green);
                    }

                }
            }
        }

        // Once no member holds a vehicle reference, every member is unmounted, followers get
        // physics back and take the focused velocity, and the exit time is recorded before
        // returning to Rolling.
        if (!checkIfShouldContinueInMountState)
        {
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i] != null)
                {
                    characters[i].SetMountedStatus(false);

                    if (!characters[i].HasVehicleReference())
                    {
                        characters[i].EnablePhysics();

                        if (characters[focusedIndex] != null)
                        {
                            characters[i].HardSetVelocity(characters[focusedIndex].GetVelocity());
                        }
                    }
                }
            }
            timeExitedMount = Time.time;
            StartRolling();
        }
    }

    /// <summary>
    /// Pushes each live member, the focused one included, toward averagedPosition with a force of
    /// direction times squared distance. For example, 2 units away gives 4*30*deltaTime.
    /// </summary>
    private void ApplyCharacterMagnatism()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i])
            {
                Vector3 dir = averagedPosition - characters[i].transform.position;
                characters[i].ApplyGradualForce(dir.normalized * dir.sqrMagnitude * ATTRACTION_FORCE * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Picks the live member nearest the last averagedPosition, within a squared distance of
    /// 1000000 (1000 units). If none qualifies, the current index is kept.
    /// </summary>
    private void CheckFocusedPlayer()
    {
        int index = focusedIndex;
        float closestSquareDistance = 1000000f;
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i])
            {
                Vector3 dir = averagedPosition - characters[i].transform.position;
                if (dir.sqrMagnitude < closestSquareDistance)
                {
                    index = i;
                    closestSquareDistance = dir.sqrMagnitude;
                }
            }
        }
        SwitchFocus(index);
    }

    /// <summary>
    /// Damage is forwarded only when it belongs to the current focus; followers' damage is not
    /// reported.
    /// </summary>
    private void SingleCharacterHurt(RollingMovement player, float damageTaken)
    {
        if(characters[focusedIndex] != null && characters[focusedIndex] == player)
        {
            PlayerHurt(damageTaken);
        }
    }

    /// <summary>
    /// Adds up the current health of live members against the combined max from spawn, and takes
    /// the decaying flag from the focused member. For example, max 100 each with survivors at 40
    /// and 70 gives (300, 110, ...).
    /// </summary>
    public override CharacterHealthInfo GetCharacterHealthInfo()
    {
        float combinedHealth = 0f;
        bool isFocusedCharacterDecaying = false;

        for (int i = 0; i < characters.Length; i++)
        {
            if(characters[i] != null)
            {
                CharacterHealthInfo health = characters[i].GetHealthInfo();

                combinedHealth += health.currentHealth;

                if(i == focusedIndex)
                {
                    isFocusedCharacterDecaying = health.isDecaying;
                }
            }
        }

        return new CharacterHealthInfo(charactersCombinedMaxHealth, combinedHealth, isFocusedCharacterDecaying);
    }

    public override Vector3 GetPlayerVelocity()
    {
        if(characters[focusedIndex])
        {
            return characters[focusedIndex].GetVelocity();
        }
        return Vector3.zero;
    }

    public override void ApplyImpluse(Vector3 forceVector)
    {
        // This null check lets an impulse arrive before SpawnCharacter without effect.
        if(characters != null)
        {
            for (int i = 0; i < characters.Length; i++)
            {
                if (characters[i] != null)
                {
                    characters[i].ApplyImpluse(forceVector);
                }
            }
        }
    }

    /// <summary>
    /// The definition's shake multiplier is divided by the live member count; for example, 1.5 with
    /// 3 alive gives 0.5. With none alive it returns 1.
    /// </summary>
    public override float GetScreenShakeIntensityMultiplier()
    {
        int numberOfCharacters = 0;
        for (int i = 0; i < characters.Length; i++)
        {
            if(characters[i] != null)
            {
                numberOfCharacters++;
            }
        }

        if(numberOfCharacters > 0)
        {
            return definition.GetScreenShakeIntensityMultiplier() / numberOfCharacters;
        }
        return 1f;
    }

    public override float GetScreenJiggleIntesityMultiplier()
    {
        return definition.GetScreenJiggleIntensityMultiplier();
    }

    public override bool IsThereACharacter()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i] != null)
            {
                return true;
            }
        }

        return false;
    }

    public override Vector3 GetPlayerPosition()
    {
        // A zero average means nothing has been computed yet, so a full rolling update runs here.
        // That update also applies the pull and may cull members or enter the mount.
        if(averagedPosition == Vector3.zero)
        {
            RollingStateUpdate();
        }

        return averagedPosition;
    }

    public override bool IsAtSpeedLinesSpeed()
    {
        if(characters[focusedIndex])
        {
            return characters[focusedIndex].IsAtSpeedLinesSpeed();
        }

        return false;
    }

    /// <summary>
    /// Every live member gets the same input, so the group moves as one.
    /// </summary>
    public override void PlayerSwipe(Vector2 currentSwipeDelta, float gestureTime)
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i])
            {
                characters[i].PlayerSwipe(currentSwipeDelta, gestureTime);
            }
        }
    }

    public override void PlayerActionRelease()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i])
            {
                characters[i].PlayerActionRelease();
            }
        }
    }

    public override void PlayerActionHold()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i])
            {
                characters[i].PlayerActionHold();
            }
        }
    }

    public override void PlayerActionCancel()
    {
        for (int i = 0; i < characters.Length; i++)
        {
            if (characters[i])
            {
                characters[i].PlayerActionCancel();
            }
        }
    }

    public override CharacterDefinition GetDefinition()
    {
        return definition;
    }
    #endregion
}

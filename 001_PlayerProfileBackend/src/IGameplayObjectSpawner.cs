/*
 * Contract exposing one parameterless call that spawns a gameplay object.
 */
using UnityEngine;

public interface IGameplayObjectSpawner
{
    void SpawnObject();
}

/*
 * Lets other code show or hide the mountain through a static reference to the last instance to
 * wake; with no instance the call does nothing.
 */
using UnityEngine;
public class MountainVisuals : MonoBehaviour
{
    private static MountainVisuals instance;
    [SerializeField] private GameObject mountainRoot;
    private void Awake()
    {
        MountainVisuals.instance = this;
    }
    public static void SetMountainVisualsActive(bool value)
    {
        if (MountainVisuals.instance)
        {
            MountainVisuals.instance.mountainRoot.SetActive(value);
        }
    }
}

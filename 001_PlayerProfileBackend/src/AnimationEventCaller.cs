/*
 * Relays an animation event to a UnityEvent configured in the Inspector.
 */
using UnityEngine;

public class AnimationEventCaller : MonoBehaviour
{
    [SerializeField]
    private UnityEngine.Events.UnityEvent animationTrigger;

    public void TriggerEvent()
    {
        animationTrigger.Invoke();
    }
}

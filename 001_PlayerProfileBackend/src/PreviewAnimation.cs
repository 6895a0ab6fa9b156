using UnityEngine;

/// <summary>
/// Plays a looping clip on one Animator layer at start and an interaction clip on another when
/// triggered.
/// </summary>
public class PreviewAnimation : MonoBehaviour {
    Animator anim;

    /// <summary>
    /// The layer to play the clipName in.
    /// </summary>
    public int loopClipLayer;
    public string loopClipName = "A_General_Bounce";

    /// <summary>
    /// The clip to play when the player interacts with the preview
    /// </summary>
    public string interactClipName ="A_Interact_PunchScale";
    public int interactClipLayer = 2;

    private void Awake() {
        anim = GetComponent<Animator>();
        // Requires an Animator on this same object; clip names must match state names in it.
        anim.Play(this.loopClipName, this.loopClipLayer);
    }

    /// <summary>
    /// Play an animation, this script should be fired using unity events.
    /// </summary>
    public void TriggerInteract() {
        anim.Play(this.interactClipName, this.interactClipLayer);
    }
}

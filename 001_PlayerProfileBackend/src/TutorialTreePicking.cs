/*
 * Locks orchard swiping for the tree-picking tutorial and unlocks it when a fruit is picked, which
 * completes the tutorial.
 */
using UnityEngine;

public class TutorialTreePicking : Tutorial
{
    void OnEnable()
    {
        // The fruit-picked subscription is tied to enable, not to Begin.
        OrchardMenu.OnFruitPicked += TutorialComplete;
    }

    void OnDisable()
    {
        OrchardMenu.OnFruitPicked -= TutorialComplete;
    }

    public override void Begin()
    {
        base.Begin();

        OrchardMenu.SetSwipingEnabled(false);
    }

    public override void TutorialComplete()
    {
        base.TutorialComplete();

        OrchardMenu.SetSwipingEnabled(true);
    }
}

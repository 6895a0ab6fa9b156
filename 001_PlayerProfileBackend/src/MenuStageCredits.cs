/*
 * A credits menu stage that unlocks the watch-credits achievement each time it opens, before
 * showing the stage.
 */
using UnityEngine;

public class MenuStageCredits : MenuStage
{
    public override void OpenMenuStage()
    {
        //Achievement: Unlock the achievement:
        AchievementHandler.UnlockAchievement(AchievementTypes.WatchCredits);
        
        base.OpenMenuStage();
    }

    public override void CloseMenuStage()
    {
        base.CloseMenuStage();
    }
}

/*
 * Enters the garage visuals before the base stage opens and exits them before it closes.
 */
using UnityEngine;

public class MenuStageGarage : MenuStage
{
    public override void OpenMenuStage()
    {
        GarageVisuals.EnterGarageMenu();
        
        base.OpenMenuStage();
    }

    public override void CloseMenuStage()
    {
        GarageVisuals.ExitGarageMenu();
        
        base.CloseMenuStage();
    }
}

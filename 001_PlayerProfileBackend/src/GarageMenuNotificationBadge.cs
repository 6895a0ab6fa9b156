/*
 * Shows a badge for one configured mount type when any available mount of that type is locked and
 * costs no more than the player's scrap. Scrap is read and the check runs only in OnEnable, so the
 * badge shows the state at the moment the object was last enabled.
 */
using UnityEngine;

public class GarageMenuNotificationBadge : MonoBehaviour {

    [SerializeField]
    private GameObject root;
    private double cachedScrap = 0;

    [SerializeField]
    private MountTypes mountType;

    private void OnEnable(){
        cachedScrap = PlayerProfileHandler.GetPlayerProfile_Scrap();
        UpdateUI();
    }

    private void UpdateUI(){

        bool show = false;

        MountUnlockProfile mountProfile = PlayerProfileHandler.GetMountUnlockProfile();

        // A mount type other than Car or Glider matches no case, so show stays false and the badge
        // is hidden.
        switch(mountType){
            case MountTypes.Car:
                {
                    MountInfo[] carMounts = mountProfile.GetAvailableMounts(MountTypes.Car);

                    foreach (MountInfo mountInfo in carMounts)
                    {
                        // With 500 scrap, a locked mount costing 500 shows the badge and one
                        // costing 501 does not. Unlocked mounts never count.
                        if (!mountProfile.IsMountUnlocked(mountInfo.Id, MountTypes.Car) && cachedScrap >= mountInfo.cost)
                        {
                            show = true;
                            break;
                        }
                    }
                }
                break;
            case MountTypes.Glider:
                {
                    MountInfo[] gliderMounts = mountProfile.GetAvailableMounts(MountTypes.Glider);

                    foreach (MountInfo mountInfo in gliderMounts)
                    {
                        if (!mountProfile.IsMountUnlocked(mountInfo.Id, MountTypes.Glider) && cachedScrap >= mountInfo.cost)
                        {
                            show = true;
                            break;
                        }
                    }
                }
                break;
        }

        

        root.SetActive(show);

    }

}

/*
 * Shows a badge when at least one available car or glider mount is still locked and costs no more
 * than the player's scrap. Scrap is polled every frame, and the check runs again only when the
 * scrap total changes.
 */
using UnityEngine;

public class GarageIconNotificationBadge : MonoBehaviour{
    [SerializeField]
    private GameObject root;

    private double cachedScrap = 0;

    private void Start(){
        cachedScrap = PlayerProfileHandler.GetPlayerProfile_Scrap();
        UpdateUI();
    }

    private void Update(){

        if (PlayerProfileHandler.GetPlayerProfile_Scrap() != cachedScrap)
        {
            cachedScrap = PlayerProfileHandler.GetPlayerProfile_Scrap();
            UpdateUI();
        }

    }

    private void UpdateUI(){

        bool show = false;

        MountUnlockProfile mountProfile = PlayerProfileHandler.GetMountUnlockProfile();
        MountInfo[] carMounts = mountProfile.GetAvailableMounts(MountTypes.Car);
        MountInfo[] gliderMounts = mountProfile.GetAvailableMounts(MountTypes.Glider);

        foreach(MountInfo mountInfo in carMounts){
            // Stops at the first affordable locked car. Gliders are checked only if no car
            // qualified.
            if(!mountProfile.IsMountUnlocked(mountInfo.Id, MountTypes.Car) && cachedScrap >= mountInfo.cost){
                show = true;
                break;
            }
        }

        if(!show){
            foreach(MountInfo mountInfo in gliderMounts){
                if(!mountProfile.IsMountUnlocked(mountInfo.Id, MountTypes.Glider) && cachedScrap >= mountInfo.cost){
                    show = true;
                    break;
                }
            }
        }

        root.SetActive(show);

    }
}

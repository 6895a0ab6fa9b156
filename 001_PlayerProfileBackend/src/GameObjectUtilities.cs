using UnityEngine;

/// <summary> Malleable stuff for doing things on Game Objects. </summary>
public static class GameObjectUtilities
{
    #region FIELDS

    private static LayerMask playerMask = (LayerMask)0;

    #endregion

    #region STATIC_METHODS

	/// <summary> Gets the mask for the player layer. </summary>
	public static LayerMask GetPlayerMask()
    {
        // Zero means "not looked up yet". If there is no layer named "Player", GetMask returns 0
        // and the lookup repeats on every call.
        if (playerMask == (LayerMask)0)
        {
            playerMask = LayerMask.GetMask("Player");
        }
        return playerMask;
    }

    /// <summary> Returns true if the target gameobject is in the window. </summary>
    public static bool IsObjectInViewport(GameObject target, Camera view)
    {
        Vector3 viewportPoint = view.WorldToViewportPoint(target.transform.position);
        // The bounds are strict, so objects exactly on the edge count as outside. Depth is not
        // checked, so a point behind the camera can still pass.
        if (viewportPoint.x < 1 && viewportPoint.x > 0 && viewportPoint.y < 1 && viewportPoint.y > 0)
        {
            return true;
        }
        return false;
    }

    #endregion
}

using UnityEngine;

public static class PhysicsUtilities 
{
    #region FIELDS

    private static LayerMask groundCheckMask = (LayerMask)0;

    #endregion

    #region STATIC_METHODS

	/// <summary> Gets the layer mask for checking collisions with the ground </summary>
	public static LayerMask GetGroundCheckMask()
    {
        // Zero means "not looked up yet". If neither layer exists, the lookup repeats on every
        // call.
        if(groundCheckMask == (LayerMask)0)
        {
            groundCheckMask = LayerMask.GetMask("Ground", "Wall");
        }

        return groundCheckMask;
    }

	/// <summary> Checks if the object is on the ground. </summary>
	public static GroundStatus CheckGroundedAtPosition(Vector3 position, float checkDistance)
    {
        GroundStatus holder = new GroundStatus();

        RaycastHit hit;

        // Casts straight down from the position, up to checkDistance, against the Ground and Wall
        // layers only.
        if (Physics.Raycast(position, Vector3.down, out hit, checkDistance, GetGroundCheckMask()))
        {
            holder.grounded = true;
            holder.groundNormal = hit.normal;
            holder.groundHitPoint = hit.point;
        }
        else
        {
            holder.grounded = false;
            // When nothing is hit, the result is a flat upward normal with a zero hit point.
            // Callers should check grounded before using the hit point.
            holder.groundNormal = Vector3.up;
            holder.groundHitPoint = Vector3.zero;
        }

        return holder;
    }
	#endregion
}

// Stand-in for the iTween tweening library (iTween): punches end where they began, so nothing is animated and the scale is left as it was.
using UnityEngine;

public static class iTween
{
    // Test reader: the object last punched.
    public static GameObject LastPunched { get; private set; }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        LastPunched = target;
    }

    public static void Stop(GameObject target)
    {
    }
}

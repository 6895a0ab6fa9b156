// Stand-in for the iTween tweening library (iTween): nothing is animated; a punch leaves the scale as it was.
using UnityEngine;

public static class iTween
{
    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
    }

    public static void Stop(GameObject target)
    {
    }
}

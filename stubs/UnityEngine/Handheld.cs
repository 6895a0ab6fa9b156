// Stand-in for Unity's Handheld (engine host, not rebuilt): the device buzz is logged, no hardware is touched.
namespace UnityEngine
{
    public static class Handheld
    {
        public static void Vibrate() => Debug.Log("Handheld.Vibrate");
    }
}

// Stand-in for Unity's UnityEngine.Networking (engine host, not rebuilt): the scripts only import the namespace; no request is ever made.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}

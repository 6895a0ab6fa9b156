// Stand-in for the IronSource ads SDK (IronSource): the integration check only logs.
using UnityEngine;

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    public void validateIntegration()
    {
        Debug.Log("IronSource: integration check (stand-in, no ad networks)");
    }
}

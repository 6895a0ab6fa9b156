// Stand-in for the IronSource ads SDK (IronSource): the integration check only logs.
using UnityEngine;

public class IronSource
{
    private static readonly IronSource agent = new IronSource();

    public static IronSource Agent => agent;

    public void validateIntegration()
    {
        Debug.Log("IronSource: integration check (stand-in, no ad networks)");
    }
}

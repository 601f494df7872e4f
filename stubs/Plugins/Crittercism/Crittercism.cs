// Stand-in for the Crittercism (Apteligent) crash-report plug-in: breadcrumbs are recorded in memory (Crittercism.Breadcrumbs) and
// written to the log, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class Crittercism
{
    /// <summary>Breadcrumbs the game left, oldest first; cleared when the engine host resets the world.</summary>
    public static readonly List<string> Breadcrumbs = new List<string>();

    static Crittercism()
    {
        EngineHost.OnReset += Breadcrumbs.Clear;
    }

    public static void LeaveBreadcrumb(string breadcrumb)
    {
        Breadcrumbs.Add(breadcrumb);
        Debug.Log("[Crittercism] breadcrumb: " + breadcrumb);
    }
}

// The engine's part of a start (Unity itself is not rebuilt): makes the object that the named scene holds,
// then steps frames until the run quits or the time limit (seconds of frames at 60 per second) passes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

static class Program
{
    // Scenes are not shipped; each start names the assembly and component that its scene's object holds.
    static readonly Dictionary<string, string[]> startObjects = new Dictionary<string, string[]>
    {
        { "InitializationScene", new[] { "PlayerProfileBackend", "GameInitializer" } },
        { "OddExcelExample", new[] { "OddExcel", "OddExcelExample" } },
    };

    static int Main(string[] args)
    {
        string start = args.Length > 0 ? args[0] : "InitializationScene";
        float seconds = args.Length > 1 ? float.Parse(args[1]) : 10f;
        if (!startObjects.TryGetValue(start, out string[] component))
        {
            Console.Error.WriteLine("Unknown start '" + start + "'. Known: " + string.Join(", ", startObjects.Keys));
            return 2;
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(start);
        new GameObject(component[1]).AddComponent(Assembly.Load(component[0]).GetType(component[1], true));
        for (int frame = 0; frame < seconds * 60 && !EngineLoop.QuitRequested; frame++)
            EngineLoop.Step(1f / 60f);
        EngineLoop.ApplicationQuit();
        return 0;
    }
}

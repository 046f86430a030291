// Does the Unity player's part: sets the engine stand-in up, creates the first scene's objects that are in the build,
// runs frames until Application.Quit or the number of seconds given on the command line, and prints the log.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        var seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        var game = FindGameFolder();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "Start-PersistentData");
        Application.streamingAssetsPath = Path.Combine(game, "StreamingAssets");
        RemoteSettings.settingsFile = Path.Combine(game, "Resources", "RemoteSettings.json");

        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();

        EngineHost.RunSeconds(seconds);
        Debug.Log(EngineHost.QuitRequested ? "The game quit after " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s."
            : "Ran " + Time.frameCount + " frames (" + seconds + " s).");
        return 0;
    }

    private static string FindGameFolder()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "002_HutongGames")))
                return Path.Combine(dir.FullName, "002_HutongGames");
        throw new DirectoryNotFoundException("002_HutongGames not found above " + AppContext.BaseDirectory);
    }
}

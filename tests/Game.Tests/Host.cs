using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>The test's part of the Unity player: the game's folder, a new scene, the remote settings, the camera and the touch on the screen,
/// and the analytics events sent.</summary>
internal static class Host
{
    /// <summary>The game's folder (002_HutongGames), found above the test's.</summary>
    internal static readonly string Game = FindGame();

    private static string FindGame()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "002_HutongGames"))) dir = dir.Parent;
        return Path.Combine(dir.FullName, "002_HutongGames");
    }

    /// <summary>A new scene: the engine reset, no Messenger listeners, the game's Resources.</summary>
    internal static void Reset()
    {
        EngineHost.Reset();
        Messenger.Cleanup();
        Resources.root = Path.Combine(Game, "Resources");
    }

    /// <summary>Writes the remote settings file (its keys and values) and fetches it, as the service does on an update.</summary>
    internal static void Remote(string json)
    {
        RemoteSettings.settingsFile = Path.Combine(Application.persistentDataPath, "remote.json");
        File.WriteAllText(RemoteSettings.settingsFile, "{" + json + "}");
        RemoteSettings.ForceUpdate();
    }

    /// <summary>The main camera: orthographic, 5 units high each side of the middle of the screen.</summary>
    internal static Camera MainCamera()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    /// <summary>The main camera and the touch relay that the game's buttons hear taps through.</summary>
    internal static void Touchscreen()
    {
        MainCamera();
        InputMT.Run();
    }

    /// <summary>The screen point over world (x, y) for the main camera.</summary>
    internal static Vector3 At(float x, float y = 0) { return new Vector3(Screen.width / 2f + x * Screen.height / 10f, Screen.height / 2f + y * Screen.height / 10f, 0); }

    internal static Vector3 At(Transform t) { return At(t.position.x, t.position.y); }

    /// <summary>The mouse pressed at a screen point for some frames, released, and the frames after it.</summary>
    internal static void Tap(Vector3 at, int held = 1, int after = 2)
    {
        Input.SetMouse(at, true);
        EngineHost.RunFrames(held);
        Input.SetMouse(at, false);
        EngineHost.RunFrames(after);
    }

    internal static bool Sent(string name) { return Analytics.events.Any(e => e.name == name); }

    internal static IEnumerable<IReadOnlyDictionary<string, object>> Events(string name) { return Analytics.events.Where(e => e.name == name).Select(e => e.parameters); }
}

// Does the Unity player's part: sets the engine stand-in up, registers the first scene (its objects built in code, as the
// engine would load them), loads it, runs frames until Application.Quit or the number of seconds given on the command
// line, and prints the log.
using System;
using System.Globalization;
using System.IO;
using RENNOVIA.Services.Analytics;
using RENNOVIA.Services.Android;
using RENNOVIA.Services.DynamicLinks;
using RENNOVIA.Services.Monetisation;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        // The optional first argument is the run time in seconds, read with the invariant culture
        // so "2.5" parses the same in every locale; without it the run lasts 10 s, and text that
        // is not a number throws before anything is set up.
        var seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
        // Every path set below hangs off this folder, so it is found first; FindGameFolder throws
        // when no ancestor folder holds it.
        var game = FindGameFolder();
        // Persistent data goes to a fixed folder under the system temp path, the same folder for
        // every run.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "Start-PersistentData");
        Application.streamingAssetsPath = Path.Combine(game, "StreamingAssets");
        Resources.root = Path.Combine(game, "Resources");
        RemoteSettings.settingsFile = Path.Combine(game, "Resources", "RemoteSettings.json");
        UnityPurchasing.pricesFile = Path.Combine(game, "Resources", "StorePrices.json");

        // The scene is registered by name with its builder before it is loaded; passing true here
        // means the licence check object is created.
        SceneManager.Register("StartScreen", () => BuildStartScreen(true));
        SceneManager.LoadScene("StartScreen");

        EngineHost.RunSeconds(seconds);
        // QuitRequested tells which way the run ended: a quit at 4.5 s, for example, logs "The
        // game quit after 4.50 s.", and otherwise the frame count and the requested seconds are
        // logged.
        Debug.Log(EngineHost.QuitRequested ? "The game quit after " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s."
            : "Ran " + Time.frameCount + " frames (" + seconds + " s).");
        // The exit code is 0 whichever way the run ended.
        return 0;
    }

    /// <summary>The first scene: the camera, the boot objects, the logo and the FSM that the logo starts. Only tests leave
    /// the licence check out, to begin behind it.</summary>
    public static void BuildStartScreen(bool licenceCheck)
    {
        // The MainCamera tag makes this the camera that Camera.main returns, and z = -10 puts it
        // in front of objects at z = 0, looking along +z.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        // Each boot component gets its own GameObject, named after the component.
        new GameObject("MessengerHelper").AddComponent<MessengerHelper>();
        new GameObject("AppState").AddComponent<AppState>();
        new GameObject("RennoviaSomeAnalytics").AddComponent<RennoviaSomeAnalytics>();
        new GameObject("AN_GetRemoteSettings").AddComponent<AN_GetRemoteSettings>();
        var gameLoads = new GameObject("AN_GameLoadAnalytics");
        gameLoads.AddComponent<RM_DontDestroyOnLoad>();
        gameLoads.AddComponent<AN_GameLoadAnalytics>().NonIncludedScenesCaps = new[] { "STARTSCREEN", "MENU" };
        new GameObject("RN_InitAds").AddComponent<RN_InitAds>();
        new GameObject("IAPController").AddComponent<IAPController>();
        new GameObject("GFVController").AddComponent<GFVController>();
        new GameObject("AppsIdentifiersContoller").AddComponent<AppsIdentifiersContoller>();
        new GameObject("AppsCountriesController").AddComponent<AppsCountriesController>();
        // This object is created only when the platform reports Android.
        if (Application.platform == RuntimePlatform.Android)
            new GameObject("AndroidInstallReferrerService").AddComponent<AndroidInstallReferrerService>();
        // With licenceCheck false, ES_InitNBO is never created, and the scene starts without it.
        if (licenceCheck)
            new GameObject("ES_InitNBO").AddComponent<ES_InitNBO>();

        // The logo stays inactive while its parts are added and is activated at the end, so that
        // in Unity its components' Awake and OnEnable run only once the object is complete.
        var logo = new GameObject("WowLogo");
        logo.SetActive(false);
        var art = new GameObject("Art");
        art.AddComponent<MeshRenderer>();
        // Passing worldPositionStays as false keeps the child at local zero under the logo.
        art.transform.SetParent(logo.transform, false);
        var animator = logo.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController();
        animator.runtimeAnimatorController.AddState("Idle", 0f, true);
        animator.runtimeAnimatorController.AddState("Show", 3f);
        animator.runtimeAnimatorController.AddState("End", 1f, true);
        // Idle moves to Show on the Start trigger; Show moves to End either with no condition or
        // on Stop.
        animator.runtimeAnimatorController.AddTransition("Idle", "Show", "Start");
        animator.runtimeAnimatorController.AddTransition("Show", "End");
        animator.runtimeAnimatorController.AddTransition("Show", "End", "Stop");
        // 44100 * 3 samples at 44100 Hz on one channel make a clip 3 seconds long.
        logo.AddComponent<AudioSource>().clip = AudioClip.Create("WowLogo", 44100 * 3, 1, 44100, false);
        logo.AddComponent<BoxCollider>();
        logo.AddComponent<FFWowLogo>();
        logo.SetActive(true);

        // Logo is added first, so it becomes the FSM's start state; the global transition goes to
        // Menu from any state when FunnyFoods/Start fires.
        var flow = new GameObject("GameFlow").AddComponent<PlayMakerFSM>();
        flow.Fsm.AddState("Logo");
        flow.Fsm.AddState("Menu");
        flow.Fsm.AddGlobalTransition("FunnyFoods/Start", "Menu");
    }

    private static string FindGameFolder()
    {
        // The loop walks from the program's folder up through each parent until Parent is null at
        // the root, so the nearest ancestor that holds 002_HutongGames is returned.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (Directory.Exists(Path.Combine(dir.FullName, "002_HutongGames")))
                return Path.Combine(dir.FullName, "002_HutongGames");
        // Reached only when no folder, up to the root, holds it.
        throw new DirectoryNotFoundException("002_HutongGames not found above " + AppContext.BaseDirectory);
    }
}

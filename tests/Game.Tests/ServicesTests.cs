using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using RENNOVIA.FileStorage;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

/// <summary>The maker's services (issue 4): storage downloads, cross promotion, country, purchases, licence, bug reports, review, localisation.</summary>
public class ServicesTests : IDisposable
{
    private static readonly string game = FindGame();
    private readonly List<IDisposable> servers = new List<IDisposable>();

    public ServicesTests()
    {
        EngineHost.Reset();
        Messenger.Cleanup();
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Resources.root = Path.Combine(game, "Resources");
        Remote("{}");
    }

    public void Dispose()
    {
        EngineHost.Reset();
        foreach (var s in servers) s.Dispose();
    }

    private static string FindGame()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(dir.FullName, "002_HutongGames"))) dir = dir.Parent;
        return Path.Combine(dir.FullName, "002_HutongGames");
    }

    /// <summary>Writes the remote settings file and fetches it, as the service does on an update.</summary>
    private static void Remote(string json)
    {
        RemoteSettings.settingsFile = Path.Combine(Application.persistentDataPath, "remote.json");
        File.WriteAllText(RemoteSettings.settingsFile, json);
        RemoteSettings.ForceUpdate();
    }

    /// <summary>Starts the storage server on a folder (the shipped data by default) and points both storages at it.</summary>
    private StorageServer Storage(string folder = null)
    {
        var server = StorageServer.Start(folder ?? StorageServer.DataFolder, 0);
        servers.Add(server);
        StorageServices.StorageServicesSettings.instance.azureBlobEndpoint = server.BaseUrl;
        StorageServices.StorageServicesSettings.instance.ovhEndpoint = server.BaseUrl;
        return server;
    }

    /// <summary>Loads the game afresh, as a new launch: its static state (AudioLoader, CountryAnalyzer...) lives as long as the app.</summary>
    private sealed class Launch : AssemblyLoadContext
    {
        protected override Assembly Load(AssemblyName name)
        {
            var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    /// <summary>Runs the calling test again in a new launch of the game and returns true; false in that launch.</summary>
    private bool NewLaunch([CallerMemberName] string test = null)
    {
        if (AssemblyLoadContext.GetLoadContext(GetType().Assembly) != AssemblyLoadContext.Default) return false;
        var type = new Launch().LoadFromAssemblyPath(GetType().Assembly.Location).GetType(GetType().FullName);
        IDisposable tests = null;
        try
        {
            tests = (IDisposable)Activator.CreateInstance(type);
            type.GetMethod(test).Invoke(tests, null);
        }
        catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        finally { tests?.Dispose(); }
        return true;
    }

    private static bool Sent(string name) { return Analytics.events.Any(e => e.name == name); }

    [Fact]
    public void LicenceCheckRefusesAndTheGameQuits()
    {
        new GameObject("ES_InitNBO").AddComponent<ES_InitNBO>();
        EngineHost.RunFrames(5);
        Assert.True(EngineHost.QuitRequested);
        var error = Analytics.events.Single(e => e.name == "rennovia_all_lvl_error");
        Assert.Equal("NOT_LICENSED", error.parameters["value"]);
    }

    [Fact]
    public void SoundBundleOfTheLanguageDownloadsWithTheNewerVersionFile()
    {
        if (NewLaunch()) return;
        Storage();
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
        var sounds = FsmVariables.GlobalVariables.Add(new FsmObject("Total/AssetBandleSound"));
        var fsm = new GameObject("Sounds").AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Load", new Total_LoadSoundBandle());
        EngineHost.RunFrame();
        Remote("{\"rennovia_goo_al_configVersion\": 2}");
        Assert.True(EngineHost.RunUntil(() => sounds.Value != null && AudioLoader.isUpdated, 10));

        var bundle = (AssetBundle)sounds.Value;
        Assert.Equal("apple", bundle.LoadAsset<AudioClip>("apple").name);
        Assert.True(AudioLoader.isUpdated);
        Assert.Contains("\"VersionOfFile\": 2", MgLocalPrefs.instance["_AL_VERSION"]);
        Assert.True(Sent("rennovia_goo_al_start") && Sent("rennovia_goo_al_finish"));
    }
}

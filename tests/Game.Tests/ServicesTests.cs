/*
 * Tests the game's services against local pieces: a storage server for downloads, a
 * remote-settings file, a simulated store and the host's list of analytics events. Each test gets
 * a reset engine, a new temporary persistent data folder, the shipped store prices and empty
 * remote settings, and Dispose stops every server listed in servers. Tests that call NewLaunch
 * first rerun their own body in a fresh load of the game's assemblies through Launch.Again, so
 * static state such as loaders and cached purchases starts anew. The outer run then returns at
 * once, while the inner run goes on. Helpers such as Store, PromoteApps and PlacedIcon build the
 * shared scene setups that the tests then extend.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Assets.Scripts.V.V.V;
using Beldero.ToolKit.AdMob;
using com.beldero.installreferrer;
using com.beldero.services.infoshare;
using com.mage.messagesevice;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using HutongGames.PlayMaker.Actions._GAMES_SCTIPTS.V.V.V;
using RENNOVIA.FileStorage;
using RENNOVIA.Services.Android;
using RENNOVIA.Services.CrossPromotion;
using RENNOVIA.Services.DynamicLinks;
using RENNOVIA.Services.Monetisation;
using RENNOVIA.Services.ReviewRequest;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

/// <summary>The maker's services: storage downloads, cross promotion, country, purchases, licence, bug reports, review, localisation.</summary>
public class ServicesTests : IDisposable
{
    /// <summary>
    /// Every server a test starts is kept here so Dispose can stop it.
    /// </summary>
    private readonly List<IDisposable> servers = new List<IDisposable>();

    public ServicesTests()
    {
        Reset();
        // A new temporary folder per test keeps files written under persistentDataPath from
        // carrying over between tests.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        UnityPurchasing.pricesFile = Path.Combine(Game, "Resources", "StorePrices.json");
        // Empty settings are written as "{}" and fetched, so no remote key is set until a test
        // sets one.
        Remote("");
    }

    public void Dispose()
    {
        EngineHost.Reset();
        // The engine is reset first; then each server is disposed in the order it was started.
        foreach (var s in servers) s.Dispose();
    }

    /// <summary>Starts the storage server on a folder (the shipped data by default) and points both storages at it.</summary>
    private StorageServer Storage(string folder = null, int port = 0)
    {
        // Port 0 is used unless a test needs to bring a server back at an earlier address.
        var server = StorageServer.Start(folder ?? StorageServer.DataFolder, port);
        servers.Add(server);
        // Both storage endpoints point at the one server, so downloads reach it through either
        // setting.
        StorageServices.StorageServicesSettings.instance.azureBlobEndpoint = server.BaseUrl;
        StorageServices.StorageServicesSettings.instance.ovhEndpoint = server.BaseUrl;
        return server;
    }

    /// <summary>
    /// CallerMemberName fills in the calling test's name, which Launch.Again uses to find and
    /// invoke the same method in the fresh load.
    /// </summary>
    private bool NewLaunch([CallerMemberName] string test = null) { return Launch.Again(this, test); }

    /// <summary>A new folder holding only the given files (path, text): storage blobs or resources.</summary>
    private static string Blobs(params string[] pathsAndTexts)
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        // The arguments are read in pairs of relative path and text, so an odd count runs past the
        // end.
        for (var i = 0; i < pathsAndTexts.Length; i += 2)
        {
            var file = Path.Combine(folder, pathsAndTexts[i]);
            // Nested folders such as app-files/release/... are created before the file is written.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, pathsAndTexts[i + 1]);
        }
        return folder;
    }

    /// <summary>Taps an object (else the middle of the screen) for two frames and lets the button's wobble end (a second).</summary>
    private static void Tap(Transform on = null) { Host.Tap(on == null ? At(0) : At(on), 2, 60); }

    [Fact]
    public void SoundBundleOfTheLanguageDownloadsWithTheNewerVersionFile()
    {
        // In the outer run this reruns the test in a fresh launch and returns, so the lines below
        // only run inside that launch.
        if (NewLaunch()) return;
        // The app's version in its settings has two parts: 1.0 is release 1.0.0 of the version file.
        Resources.root = GameTests.ResourcesWith();
        var settings = Path.Combine(Resources.root, "Settings", "AppSettings_android_google.asset.json");
        File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"1.0.0.0\"", "\"1.0\""));
        Storage();
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
        // This global object variable is the one the load-sound state fills with the downloaded
        // bundle.
        var sounds = FsmVariables.GlobalVariables.GetFsmObject("Total/AssetBandleSound");
        var fsm = new GameObject("Sounds").AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Load", new Total_LoadSoundBandle());
        // The state gets one frame to start before the remote version arrives.
        EngineHost.RunFrame();
        // A config version of 2 is taken as newer than the stored one, which starts the download.
        Remote("\"rennovia_goo_al_configVersion\": 2");
        Assert.True(EngineHost.RunUntil(() => sounds.Value != null && AudioLoader.isUpdated, 10));

        var bundle = (AssetBundle)sounds.Value;
        Assert.Equal("apple", bundle.LoadAsset<AudioClip>("apple").name);
        // The version file's content is stored under _AL_VERSION once the download completes.
        Assert.Contains("\"VersionOfFile\": 2", MgLocalPrefs.instance["_AL_VERSION"]);
        Assert.True(Sent("rennovia_goo_al_start") && Sent("rennovia_goo_al_finish"));
    }

    [Fact]
    public void MissingSoundBundleFailsAtOnceWithoutRetriesAndIsRequestedAgainOnceThere()
    {
        if (NewLaunch()) return;
        // The storage holds only an empty version file, so the bundle's request gets a not-found
        // answer.
        var server = Storage(Blobs("app-files/release/game/google/audio/versioncontrol.json", "{}"));
        var progress = AudioLoader.GetAssetBundle("en", 120, 5f);
        DownloadingProgress done = null;
        // The handler records the progress object it is given, so the test can check that
        // completion was reported with the same object.
        progress.OnComplited += p => done = p;
        EngineHost.RunFrames(5);

        Assert.Same(progress, done);
        Assert.Null(progress.result);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, progress.responseCode);
        // One attempt only: a not-found answer ends the download at once instead of retrying.
        Assert.Equal(1, progress.AttemptsPast);
        Assert.Equal(System.Net.HttpStatusCode.NotFound, Events("rennovia_goo_al_failed").Single()["last_response_code"]);

        // The server comes back with the bundle at the same address.
        server.Dispose();
        // The new server takes the old one's port, so the base URL the loader already has is valid
        // again, and the default data includes the bundle.
        Storage(null, new Uri(server.BaseUrl).Port);
        // A new request after the failure must start again rather than return the failed result.
        var again = AudioLoader.GetAssetBundle("en", 120, 5f);
        Assert.True(EngineHost.RunUntil(() => again.isDone, 5));
        Assert.Equal("apple", again.result.LoadAsset<AudioClip>("apple").name);
    }

    /// <summary>Starts cross promotion as the menu does (PE_RunnCrossPromo) in the start's first scene, until the promoted app's icon is ready.</summary>
    private static CrossManager PromoteApps(string remote, Action whileLoading = null)
    {
        GameTests.Boot();
        var fsm = new GameObject("Menu").AddComponent<PlayMakerFSM>();
        // The menu state runs as soon as a frame runs; the remote settings written next give the
        // promotion its config versions and a country of DE.
        fsm.Fsm.AddState("Promo", new PE_RunnCrossPromo());
        // The country comes from the remote settings: without the bundled ad/country_config, CountryAnalyzer.userCountry is UN.
        Remote("\"rennovia_goo_cp_configVersion\": 2, \"rennovia_all_ac_configVersion\": 2, \"rennovia_all_ai_configVersion\": 2, " +
            "\"rennovia_all_ad_userCountry\": \"DE\"" + remote);
        // The caller's hook runs after the settings arrive and before the wait, so it can
        // interfere with the loading; a caller's remote text must start with a comma.
        whileLoading?.Invoke();
        // The null-conditional with == true keeps the wait going while no original icon exists
        // yet.
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<PromoIconOriginal>()?.isReady == true, 10));
        return CrossManager.instance;
    }

    private static IEnumerable<string> BundleStages(string bundle)
    {
        // Events without a bundle key are skipped through GetValueOrDefault, and each stage is
        // listed with its attempt number, such as "request 1".
        return Events("rennovia_goo_cp_loadingBundles").Where(e => Equals(e.GetValueOrDefault("bundle"), bundle)).Select(e => e["stage"] + " " + e["attempt"]);
    }

    [Fact]
    public void CrossPromotionLoadsItsConfigAndTheIconOfThePromotedApp()
    {
        if (NewLaunch()) return;
        Storage();
        var manager = PromoteApps("");
        // The shipped data has one promoted app's icon for the current language.
        Assert.Equal(1, manager.CountIconsForCurrentLanguage());

        var icon = manager.GetIconCopyByIndex(0);
        // The copy needs a frame before it is active in the hierarchy.
        EngineHost.RunFrame();
        Assert.Equal("sampleapp", icon.appTag);
        Assert.True(icon.gameObject.activeInHierarchy);
        Assert.NotNull(icon.GetComponentInChildren<OpenUIViewPromo>());
        // The icon bundle takes a single request that succeeds on its first attempt.
        Assert.Equal(new[] { "request 1", "success 1" }, BundleStages("sampleapp-ico-1-1-en"));
    }

    [Fact]
    public void CrossPromotionTakesRemoteSettingsThatNameAKeyTwice()
    {
        if (NewLaunch()) return;
        Storage();
        // A remote animation value that names intro twice must not stop the icon from loading.
        Assert.Equal(1, PromoteApps(", \"rennovia_goo_cp_iconAnimation\": \"intro=0, intro=1\"").CountIconsForCurrentLanguage());
    }

    [Fact]
    public void PromoBundleWithoutAnswerIsRequestedAgainAfterTheRemoteDelay()
    {
        if (NewLaunch()) return;
        var server = Storage();
        string closed;
        // The server is disposed as soon as it starts, so its address exists but refuses
        // connections.
        using (var gone = StorageServer.Start(StorageServer.DataFolder, 0)) closed = gone.BaseUrl;
        PromoteApps(", \"rennovia_goo_cp_bundleRequestDelay\": 2", () =>
        {
            // After three frames only the ovh endpoint moves to the closed address; the first
            // bundle event marks the failed request, and the endpoint then points back at the live
            // server.
            EngineHost.RunFrames(3);
            StorageServices.StorageServicesSettings.instance.ovhEndpoint = closed;
            Assert.True(EngineHost.RunUntil(() => BundleStages("sampleapp-ico-1-1-en").Any(), 5));
            StorageServices.StorageServicesSettings.instance.ovhEndpoint = server.BaseUrl;
        });
        Assert.Equal(new[] { "request 1", "failure 1", "success 2" }, BundleStages("sampleapp-ico-1-1-en"));
        // The second attempt waits the remote delay of 2, so the icon is ready only after time has
        // passed 3 and before 5.
        Assert.InRange(Time.time, 3f, 5f);
    }

    [Fact]
    public void PromotedAppLinkOpensItsStorePageOrTheInstalledAppAndTheReturnIsCountedAndAnnounced()
    {
        if (NewLaunch()) return;
        Storage();
        Touchscreen();
        var links = new GameObject("DynamicLinks");
        links.AddComponent<AppsIdentifiersContoller>();
        links.AddComponent<AppsCountriesController>();
        // The remote versions of 2 make the two controllers download the app-identifier and
        // country configs.
        Remote("\"rennovia_all_ac_configVersion\": 2, \"rennovia_all_ai_configVersion\": 2");
        var button = new GameObject("AppLink");
        button.AddComponent<BoxCollider>();
        var link = button.AddComponent<OpenAppLinkButton>();
        link.appKey = "sampleapp";
        link.referalsSource = CyreDorReferalsSource.Cross;
        // This object is expected to show when the link opens the store page and to hide when the
        // installed app opens.
        link.storeAppLink = new GameObject("Store");
        EngineHost.RunFrames(3);
        var returns = 0;
        AppsIdentifiersContoller.instance.ReturnFromStore += (sender, e) => returns++;
        string Back()
        {
            // Pausing and unpausing stands for leaving the game and coming back, which should fire
            // the return event and an analytics action.
            EngineHost.Pause(true);
            EngineHost.Pause(false);
            return (string)Events("rennovia_goo_cp_appLinkButton").Last()["action"];
        }

        Tap();
        // The store URL carries the referral source Cross, medium APP and the campaign,
        // percent-encoded inside the referrer parameter.
        Assert.Equal("market://details?id=com.example.sampleapp&referrer=utm_source%3DCross%26utm_medium%3DAPP%26utm_campaign%3Dgame", Application.openedUrls.Last());
        Assert.True(link.storeAppLink.activeSelf);
        Assert.Equal("comeBackStore", Back());
        // Availability comes from the downloaded country config: CN is excluded and DE is allowed.
        Assert.False(AppsCountriesController.instance.IsAvailableInCountry("sampleapp", CyreDorCountryCode.CN));
        Assert.True(AppsCountriesController.instance.IsAvailableInCountry("sampleapp", CyreDorCountryCode.DE));

        // Once the app counts as installed, the same tap opens the app instead of the store.
        Device.installedApps.Add("com.example.sampleapp");
        Tap();
        Assert.Equal("com.example.sampleapp", Device.openedApps.Last());
        Assert.False(link.storeAppLink.activeSelf);
        Assert.Equal("comeBackApp", Back());
        // Each return, from the store and from the app, is counted once.
        Assert.Equal(2, returns);
    }

    /// <summary>The store side started at boot, a lock button over paid content with its linked lock, and the answers the store view hears;
    /// a tap on the lock opens the store view, which asks for the products.</summary>
    private static List<string> Store(out IAPUILockButton button, out GameObject linked)
    {
        Touchscreen();
        // Purchases are switched on in the app settings before the controller starts.
        AppSettings.instance.iap.enabled = true;
        new GameObject("IAPController").AddComponent<IAPController>();
        var lockObject = new GameObject("Lock");
        lockObject.AddComponent<BoxCollider>();
        button = lockObject.AddComponent<IAPUILockButton>();
        button.productName = "level1";
        // With the parental gate off, a tap on the lock goes straight to the store view.
        button.widgetSettings.parentalGate = false;
        linked = new GameObject("LinkedLock");
        linked.AddComponent<IAPUILinkedLock>().productId = "level1";
        var answers = new List<string>();
        // Each answer is logged as one string, so the tests can compare the order of product,
        // action and unlock messages.
        Messenger.AddListener<bool>("mg_iapReqProductComplete", ok => answers.Add("products " + ok));
        Messenger.AddListener<IAPAction, string, bool, string>("mg_iapActionComplete", (a, p, ok, e) => answers.Add(a + " " + p + " " + ok + " " + e));
        Messenger.AddListener<string, GameObject>("mg_iapUnlockProductComplete", (p, b) => answers.Add("unlocked " + p + " by " + b.name));
        // Two frames let the controller and the lock start before the tap.
        EngineHost.RunFrames(2);
        // The centre of the screen is over the lock's collider at the origin.
        Tap();
        return answers;
    }

    [Fact]
    public void UnpaidPurchaseFailsAndTheProductStaysLocked()
    {
        // This test runs without a fresh launch, and the paid flag of the simulated store is only
        // set inside fresh launches, so the purchase here is expected to fail.
        var answers = Store(out var button, out var linked);
        var view = GameObject.Find("InAppUIViewControl").transform;
        // The view's own purchase button is expected to buy alllevels, not the lock's level1, as
        // the answers below show.
        Tap(view.Find("purchase"));
        Assert.EndsWith("PurchasingUnavailable", view.Find("TextIAPMessage").GetComponent<TMPro.TextMeshPro>().text);
        Tap(view.Find("restore"));

        // The restore action answers with an empty product name and no error text.
        Assert.Equal(new[] { "products True", "Purchase alllevels False PurchasingUnavailable", "Restore  True " }, answers);
        // The restore closes the view, so it compares equal to null.
        Assert.True(view == null);
        Assert.False(InAppProducts.instance.GetUnlock("level1"));
        Assert.True(button.gameObject.activeSelf);
        Assert.True(linked != null);
    }

    [Fact]
    public void PaidPurchaseUnlocksTheProductAndItsLocksForGood()
    {
        if (NewLaunch()) return;
        // The paid flag is set in this launch only, so the simulated store completes purchases.
        StandardPurchasingModule.testPaid = true;
        var answers = Store(out var button, out var linked);
        // The purchase is broadcast directly, without using the view's buttons.
        Messenger.Broadcast<IAPAction, string>("mg_iapAction", IAPAction.Purchase, "level1");
        EngineHost.RunFrames(3);

        // The unlock message, which names the lock object, comes before the purchase's completion
        // message.
        Assert.Equal(new[] { "products True", "unlocked level1 by Lock", "Purchase level1 True " }, answers);
        Assert.True(InAppProducts.instance.GetUnlock("level1"));
        Assert.False(InAppProducts.instance.GetUnlock("level2"));
        Assert.False(button.gameObject.activeSelf);
        // The lock hides at once and both locks are destroyed within half a second.
        EngineHost.RunSeconds(0.5f);
        Assert.True(button == null && linked == null);

        // After an engine reset, level1 must still be unlocked, so the unlock is kept outside the
        // scene.
        EngineHost.Reset();
        Assert.True(InAppProducts.instance.GetUnlock("level1"));
    }

    [Fact]
    public void LockButtonOpensTheFullVersionViewWhilePurchasesAreOff()
    {
        Touchscreen();
        new GameObject("GFVController").AddComponent<GFVController>();
        var closed = 0;
        Messenger.AddListener("mg_gfvAfterCloseUIView", () => closed++);
        var button = new GameObject("Lock");
        button.AddComponent<BoxCollider>();
        var lockButton = button.AddComponent<IAPUILockButton>();
        lockButton.productName = "level1";
        lockButton.widgetSettings.parentalGate = false;
        // The full-version view is expected to open inside this container.
        lockButton.parentInAppUIView = new GameObject("UIContainer");
        EngineHost.RunFrame();

        Tap();
        // A second tap while the view is open must not open another view.
        Tap();
        Assert.Single(lockButton.parentInAppUIView.transform.Cast<Transform>(), t => t.name == "getFullVersionUIView");
        Assert.True(AppState.instance.isShowUIView);

        Tap(GameObject.Find("UIContainer/getFullVersionUIView/close").transform);
        Assert.Equal(0, lockButton.parentInAppUIView.transform.childCount);
        Assert.False(AppState.instance.isShowUIView);
        // Closing the view empties the container, clears the shown-view flag and sends the
        // after-close message once.
        Assert.Equal(1, closed);
    }

    [Fact]
    public void RateUsPopupOpensTheStoreReviewAndIsNotShownOnceRated()
    {
        Touchscreen();
        // Zero for rw_pg and a maximum of two showings let the rating popup open on the first
        // request.
        Remote("\"rennovia_goo_rw_pg\": 0, \"rennovia_goo_rw_maxShows\": 2");
        new GameObject("UIContainer");
        var fsm = new GameObject("Menu").AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Rate", new PE_CallSistemRateThisApp());
        // Two frames let the state ask for a rating and the popup appear in UIContainer.
        EngineHost.RunFrames(2);
        Assert.NotNull(Object.FindObjectOfType<RateUsOpenUrlButton>());

        Tap();
        Assert.Equal("market://details?id=com.example.game", Application.openedUrls.Last());
        Assert.Null(Object.FindObjectOfType<RateUsOpenUrlButton>());
        Assert.Equal("True", PlayerPrefs.GetString("Total/RENNOVIA/AppRated"));
        Assert.Equal(ReviewRequestController.RequestResult.IsRated, ReviewRequestController.instance.RequestReview());
        // The first event has no result and is listed by its action, "open"; the next ones are
        // listed by their result.
        Assert.Equal(new object[] { "open", "Showed", "IsRated" }, Events("rennovia_goo_rw_request").Select(e => e.GetValueOrDefault("result") ?? e["action"]));
    }

    [Fact]
    public void BugReportSendsTheIssueWithItsScreenshotAndLogsToJira()
    {
        if (NewLaunch()) return;
        // A local issue-tracker server takes the report, and servers stops it at the end.
        var jira = Jira.JiraServer.Start(null, 0);
        servers.Add(jira);
        // The project's only version has id 100, which the issue is expected to name.
        jira.AddProject("{\"key\": \"GAME\", \"name\": \"Game\", \"versions\": [{\"id\": \"100\", \"name\": \"1.0\", \"released\": false}]}");
        Debug.isDebugBuild = true; // in this launch only: RN_InitAds brings the reporter up two seconds after the start
        new GameObject("RN_InitAds").AddComponent<RN_InitAds>();
        // Waiting 2.1 seconds lets the reporter come up after its two-second delay.
        EngineHost.RunSeconds(2.1f);
        var form = Object.FindObjectOfType<EJFFController>();
        // The form's REST address is pointed at the local server before any request is made.
        form.jiraBaseRestURL = jira.RestUrl;
        // Buttons are pressed by invoking their click events directly, with no touch input.
        void Press(string button) { form.transform.Find("Canvas/" + button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke(); }

        // A small screen size keeps the screenshot attachment small.
        Screen.SetResolution(64, 48, true);
        Press("Report");
        Assert.True(EngineHost.RunUntil(() => form.loginForm.activeSelf, 5));
        Press("Login/Enter");
        Assert.True(EngineHost.RunUntil(() => form.feedbackForm.activeSelf, 5));
        // This log line must appear in the Unity log attachment, the second one.
        Debug.Log("the apple does not fall");
        form.titleInput.text = "Apple stuck";
        form.descriptionInput.text = "It stays on the plate.";
        Press("Feedback/Send");
        // The wait ends once the screenshot and both logs are attached, three files in all.
        Assert.True(EngineHost.RunUntil(() => jira.Attachments.Count == 3, 5));

        var issue = jira.Issues.Single();
        Assert.Equal("Apple stuck", (string)issue.Fields["summary"]);
        Assert.Equal("tester", (string)issue.Fields["reporter"]["name"]);
        Assert.Equal("100", (string)issue.Fields["versions"][0]["id"]);
        Assert.Equal(new[] { "screenshot.png", "UnityLog.txt", "RSLog.txt" }, jira.Attachments.Select(a => a.FileName));
        Assert.Contains("the apple does not fall", System.Text.Encoding.UTF8.GetString(jira.Attachments[1].Content));
    }

    [Fact]
    public void LabelShowsTheTextOfTheTermTheStateSets()
    {
        var label = new GameObject("Label");
        var text = label.AddComponent<TMPro.TextMeshPro>();
        text.text = "?";
        label.AddComponent<I2.Loc.Localize>();
        var fsm = new GameObject("Store").AddComponent<PlayMakerFSM>();
        // The state sets the label's term; after one frame the label shows that term's text in
        // place of "?".
        fsm.Fsm.AddState("Wait", new SetLocalizeTerm { Text = label, Term = "rennovia/IAP_WAITING" });
        EngineHost.RunFrame();
        Assert.Equal("Please wait...", text.text);
    }

    [Fact]
    public void CountryIsFoundWithTheDownloadedCountryRules()
    {
        if (NewLaunch()) return;
        var zone = Environment.GetEnvironmentVariable("TZ");
        try
        {
            // With TZ set to UTC and the cached zone data cleared, the local offset is 0 and
            // matches no -03:00 rule.
            Environment.SetEnvironmentVariable("TZ", "UTC");
            TimeZoneInfo.ClearCachedData();
            Application.systemLanguage = SystemLanguage.Portuguese;
            // The bundled rules, version 1, would tie Portuguese, -03:00 and BRL to BR.
            var resources = Blobs("ad/country_config.json", "{\"version\": 1, \"countries\": [" +
                "{\"code\": \"BR\", \"systemLanguage\": [\"Portuguese\"], \"utcOffset\": [\"-03:00:00\"], \"currencyName\": [\"BRL\"]}]}");
            // The other shipped json files are copied next to the country rules, but none of them
            // overwrites a file already there.
            foreach (var file in Directory.GetFiles(Resources.root, "*.json", SearchOption.AllDirectories))
            {
                var copy = Path.Combine(resources, Path.GetRelativePath(Resources.root, file));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                if (!File.Exists(copy)) File.Copy(file, copy);
            }
            Resources.root = resources;
            Storage();
            // Remote version 2 makes the game download the newer country rules from storage.
            Remote("\"rennovia_all_ad_configCountryVersion\": 2");
            UnityPurchasing.pricesFile = null; // no store currency: the language and the time zone decide

            // RN_InitAds asks for the country two seconds after the start.
            GameTests.Boot();
            EngineHost.RunSeconds(2.5f);

            // The stored rules are the downloaded version 2, and with them the conclusion is PT
            // rather than the bundled BR.
            Assert.Contains("\"version\": 2", MgLocalPrefs.instance["userCountryJson"]);
            Assert.Equal("PT", Events("rennovia_goo_ad_userCountry").Single()["conclusion"]);
        }
        finally
        {
            // TZ is restored and the cache is cleared again, so later tests read the real zone.
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void AnUnreadableStoredCountryConfigIsReplacedByTheDownload()
    {
        if (NewLaunch()) return;
        // The stored json is cut off, so it cannot be read, and the download must replace it.
        MgLocalPrefs.instance.SetValue("userCountryJson", "{\"version\": 1, \"countries\": [");
        Storage();
        Remote("\"rennovia_all_ad_configCountryVersion\": 2");
        GameTests.Boot();
        EngineHost.RunSeconds(2.5f);

        Assert.Contains("\"version\": 2", MgLocalPrefs.instance["userCountryJson"]);
    }

    [Fact]
    public void ConfigsDownloadOnlyForANewerOrOtherValidVersion()
    {
        if (NewLaunch()) return;
        Storage();
        EngineHost.RunFrame();
        // The audio loader starts before any remote value is set.
        AudioLoader.Init();
        Remote("\"rennovia_goo_al_configVersion\": 1, \"rennovia_goo_cp_configVersion\": 0");
        new GameObject("CrossPromo").AddComponent<CrossPromoStateController>();
        // The promo config version goes 0, 2, 2, 1 in turn: 0 is refused as a wrong value, 2 is
        // requested and applied, the repeated 2 is the same value, and 1 is requested but fails as
        // a version mismatch.
        foreach (var version in new[] { 2, 2, 1 })
        {
            Remote("\"rennovia_goo_al_configVersion\": 1, \"rennovia_goo_cp_configVersion\": " + version);
            EngineHost.RunFrames(3);
        }

        // An audio config version of 1 leaves the loader marked updated without storing a version
        // file under _AL_VERSION.
        Assert.True(AudioLoader.isUpdated);
        Assert.False(MgLocalPrefs.instance.HasKey("_AL_VERSION"));
        // The rsRequest stages are left out; each remaining stage is paired with its reason, or
        // with its version when no reason is given.
        var stages = Events("rennovia_goo_cp_loadingConfig").Where(e => e.ContainsKey("stage") && (string)e["stage"] != "rsRequest")
            .Select(e => e["stage"] + " " + (e.GetValueOrDefault("rsNoUpdateReason") ?? e.GetValueOrDefault("configFailureReason") ?? e["version"]));
        Assert.Equal(new[] { "rsNoUpdate wrongValue", "configRequest 2", "configUpdate 2", "rsNoUpdate sameValue", "configRequest 1", "configFailure versionMismatch" }, stages);
    }

    [Fact]
    public void RateUsPopupIsShownAtMostTheRemoteNumberOfTimes()
    {
        Remote("\"rennovia_goo_rw_maxShows\": 2");
        Touchscreen();
        new GameObject("UIContainer");
        // Three requests against a maximum of two: the third is refused as too many calls.
        var results = Enumerable.Range(0, 3).Select(i => ReviewRequestController.instance.RequestReview()).ToList();

        Assert.Equal(new[] { ReviewRequestController.RequestResult.Showed, ReviewRequestController.RequestResult.Showed, ReviewRequestController.RequestResult.ToManyCalls }, results);
        // Each shown popup stays in UIContainer, so two are counted there.
        Assert.Equal(2, GameObject.Find("UIContainer").transform.childCount);
        Assert.False(ReviewRequestController.instance.IsRated);
        Assert.Equal("False", PlayerPrefs.GetString("Total/RENNOVIA/AppRated"));
    }

    [Fact]
    public void PriceLabelShowsTheStorePriceAndTheOldPriceByTheRemoteFactor()
    {
        // The old price is the store price times 2, so $2.50 becomes 5$.
        Remote("\"ANDROID_IAP_OLD_PRICE_MODE\": \"MUL 2\"");
        new GameObject("IAPController").AddComponent<IAPController>();
        EngineHost.RunFrames(2);
        var buy = new GameObject("Buy").AddComponent<IAPUICommandButton>();
        buy.productName = "level1";
        var label = new GameObject("Price");
        var price = label.AddComponent<TMPro.TextMeshPro>();
        var controller = label.AddComponent<DK_FF3_PriceController>();
        controller.IAP_GO = buy.gameObject;
        // The currency label and the old price start inactive, and the controller must switch both
        // on.
        controller.labelObjects = new[] { new GameObject("Currency") };
        controller.labelObjects[0].SetActive(false);
        controller.OldPrice = new GameObject("OldPrice");
        var oldPrice = controller.OldPrice.AddComponent<TMPro.TextMeshPro>();
        controller.OldPrice.SetActive(false);
        EngineHost.RunFrame();

        Assert.Equal("$2.50", price.text);
        Assert.Equal("5$", oldPrice.text);
        Assert.True(controller.labelObjects[0].activeSelf && controller.OldPrice.activeSelf);
    }

    [Fact]
    public void OnAPhoneWithCommaDecimalsTheOldPriceFactorKeepsItsPoint()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The German culture writes decimals with a comma, while the remote factor 1.5 keeps its
        // point.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            Remote("\"ANDROID_IAP_OLD_PRICE_MODE\": \"MUL 1.5\"");
            new GameObject("IAPController").AddComponent<IAPController>();
            EngineHost.RunFrames(2);
            var buy = new GameObject("Buy").AddComponent<IAPUICommandButton>();
            buy.productName = "level1";
            var controller = new GameObject("Price").AddComponent<DK_FF3_PriceController>();
            controller.gameObject.AddComponent<TMPro.TextMeshPro>();
            controller.IAP_GO = buy.gameObject;
            controller.labelObjects = new GameObject[0];
            controller.OldPrice = new GameObject("OldPrice");
            var oldPrice = controller.OldPrice.AddComponent<TMPro.TextMeshPro>();
            EngineHost.RunFrame();

            // 2.50 times 1.5 is 3.75, shown in the current culture as 3,75$.
            Assert.Equal("3,75$", oldPrice.text);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void StoreCurrencyUsedByOneCountryDecidesTheCountry()
    {
        if (NewLaunch()) return;
        // German as the system language would point elsewhere, but the store's USD currency is
        // used by one country only, so the country is US.
        Application.systemLanguage = SystemLanguage.German;
        new GameObject("IAPController").AddComponent<IAPController>();
        EngineHost.RunFrames(2);

        Assert.Equal(CyreDorCountryCode.US, CountryAnalyzer.userCountry);
        Assert.Equal("USD", Events("rennovia_goo_ad_userCountry").Single()["userCurrency"]);
    }

    [Fact]
    public void InstallReferrerLinkIsParsedAndSentToAnalyticsUnlessOrganic()
    {
        InstallReferrerService.ReferrerLink = "utm_source=cross&utm_medium=APP&utm_campaign=sampleapp";
        // The click and install times are seconds from the Unix epoch: 90000 is one day (86400)
        // and one hour (3600), so 1970-01-02 01:00 UTC.
        InstallReferrerService.ReferrerClickTime = 86400;
        InstallReferrerService.ReferrerInstallTime = 90000;
        GameTests.Boot();
        // Six seconds let the referrer query run and its result be stored and sent.
        EngineHost.RunSeconds(6);

        var info = AndroidInstallReferrerService.instance.ReferrerInfo.Value;
        Assert.Equal(("cross", "APP", "sampleapp"), (info.Source, info.Medium, info.Campaign));
        Assert.Equal(new DateTime(1970, 1, 2, 1, 0, 0, DateTimeKind.Utc), info.InstallTime);
        Assert.Equal("sampleapp", Events("rennovia_goo_air_referrer").Single()["utm_campaign"]);
        Assert.Contains("sampleapp", PlayerPrefs.GetString("AndroidInstallReferrerData"));

        // An organic install's link holds no information: nothing is kept or sent, and the empty entry stops later queries.
        Reset();
        InstallReferrerService.ReferrerLink = "utm_source=google-play&utm_medium=organic";
        GameTests.Boot();
        EngineHost.RunSeconds(6);
        Assert.Null(AndroidInstallReferrerService.instance.ReferrerInfo);
        Assert.False(Sent("rennovia_goo_air_referrer"));
        Assert.Equal("", PlayerPrefs.GetString("AndroidInstallReferrerData", null));

        // Play answers done without a fail reason but with no link: the same empty entry is kept.
        Reset();
        InstallReferrerService.ReferrerLink = "";
        GameTests.Boot();
        // The link is cleared to null after Boot, so the empty entry stored must come from the
        // empty answer given at boot.
        InstallReferrerService.ReferrerLink = null;
        EngineHost.RunSeconds(6);
        Assert.Null(AndroidInstallReferrerService.instance.ReferrerInfo);
        Assert.Equal("", PlayerPrefs.GetString("AndroidInstallReferrerData", null));
    }

    [Fact]
    public void PurchasesAreSharedBetweenTheMakersAppsOnTheDevice()
    {
        if (NewLaunch()) return;
        // Another app's purchase is already in the shared list, written as "app:product".
        Controller.shared["IAPBOUGHT"] = new List<string> { "sampleapp:com.example.sampleapp.full" };
        StandardPurchasingModule.testPaid = true;
        new GameObject("IAPController").AddComponent<IAPController>();
        EngineHost.RunFrames(2);
        Messenger.Broadcast<IAPAction, string>("mg_iapAction", IAPAction.Purchase, "level1");
        EngineHost.RunFrames(3);

        // The game's purchase of level1 is added after the existing entry, so both apps' purchases
        // are listed.
        Assert.Equal(new[] { "sampleapp:com.example.sampleapp.full", "game:com.example.game.level1" }, IAPProxyController.GetSharedInfo());
    }

    [Fact]
    public void MessagesOfTheMakersOtherAppsAreShownAndTheGreetingIsSent()
    {
        messenger.messages.Add("FF1_HELLO");
        messenger.iapShares.Add("ff1:full");
        var form = new GameObject("AppCommunication");
        var line = new GameObject("Text");
        line.transform.SetParent(form.transform, false);
        var text = line.AddComponent<UnityEngine.UI.Text>();
        form.AddComponent<AN_TestAppCommunication>();
        EngineHost.RunFrame();

        // Each message and share is followed by a space, and the two lines are joined by a line
        // break.
        Assert.Equal("FF1_HELLO \nff1:full ", text.text);
        Assert.Equal(new[] { "FF2_ANDOID_HELLO" }, messenger.sent);
    }

    [Fact]
    public void MonetisationCategoryIsSentOnceTheStoreHasStarted()
    {
        if (NewLaunch()) return;
        // DE is in the rich countries, so after the store starts the user's category is expected
        // to be possiblyPaying.
        Remote("\"rennovia_all_ad_userCountry\": \"DE\", \"rennovia_all_ad_configMonetisation\": {\"timeX\": 0, \"timeW1\": 0, \"timeW2\": 60, " +
            "\"countriesConditionallyPoor\": [], \"countriesConditionallyRich\": [], \"countriesRich\": [\"DE\"]}");
        GameTests.Boot();
        EngineHost.RunSeconds(2.5f);

        Assert.Equal("possiblyPaying", Events("rennovia_goo_ad_userCategory").Single()["category"]);
        var last = 0;
        // The category is also kept as its enum's int value under userLastCategory.
        MgLocalPrefs.instance.GetInt("userLastCategory", ref last);
        Assert.Equal((int)MonetisationService.UserType.possiblyPaying, last);
    }

    [Fact]
    public void ShopFsmTimesTheFirstPurchaseCountsTheProductsBoughtAndTurnsMultiTouchOff()
    {
        if (NewLaunch()) return;
        UnityEngine.Purchasing.StandardPurchasingModule.testPaid = true;
        // The first day is stored as year_month_day_hour_minute_ with a trailing underscore, 27
        // hours before now.
        var first = DateTime.Now.AddHours(-27);
        PlayerPrefs.SetString("FirstDay", first.Year + "_" + first.Month + "_" + first.Day + "_" + first.Hour + "_" + first.Minute + "_");
        Store(out _, out _);
        var fsm = new GameObject("Shop").AddComponent<PlayMakerFSM>();
        var bought = new FsmInt();
        var group = new FsmString();
        // Multi-touch is turned off in the first state, and the bought event moves on to the
        // counting state.
        fsm.Fsm.AddState("Play", new RZ_FirstPurchase(), new TD_MultiTouchEnabled { multiTouchEnabled = false }).AddTransition("bought", "Bought");
        fsm.Fsm.AddState("Bought", new MG_GetCountBoughtProducts { boughtProducts = bought }, new RZ_FirstPurchaseConvertor { GroupLongName = group })
            .AddTransition("FINISHED", "Done");
        fsm.Fsm.AddState("Done");
        // 3.5 seconds let the store and the FSM start before the purchases.
        EngineHost.RunSeconds(3.5f);
        Assert.False(Input.multiTouchEnabled);
        // Two products are bought, so the count of bought products is expected to be 2.
        foreach (var product in new[] { "noads", "alllevels" })
        {
            Messenger.Broadcast<IAPAction, string>("mg_iapAction", IAPAction.Purchase, product);
            EngineHost.RunFrames(3);
        }
        fsm.SendEvent("bought");

        Assert.Equal("Done", fsm.Fsm.ActiveStateName);
        Assert.Equal(3, PlayerPrefs.GetInt("TimeToFirstPurchase"));
        Assert.Equal(2, bought.Value);
        Assert.Equal("2-3 days", group.Value);
    }

    [Fact]
    public void AForcedReviewOpensTheStorePageAndTheNextLaunchDoesNotAskAgain()
    {
        Touchscreen();
        var review = new GameObject("Review");
        review.AddComponent<BoxCollider>();
        // With the parental gate off, the tap opens the store page at once.
        review.AddComponent<ReviewButton>().widgetSettings.parentalGate = false;
        EngineHost.RunFrame();
        Tap();
        Assert.Equal("market://details?id=com.example.game", Application.openedUrls.Last());

        // Releasing the rating controller and running a frame stands for the next launch.
        ReviewRequestController.Release();
        EngineHost.RunFrame();
        new GameObject("Menu").AddComponent<PlayMakerFSM>().Fsm.AddState("Rate", new PE_CallSistemRateThisApp());
        EngineHost.RunFrames(2);
        // The tap's request is listed as Showed; in the next launch the request finds the app
        // rated and does not ask again.
        Assert.Equal(new object[] { "Showed", "IsRated" }, Events("rennovia_goo_rw_request").Select(e => e["result"]));
    }

    [Fact]
    public void BundledRemoteKeysGiveThePrefsAndTheGlobalsTheServerValueOrTheDefaultAndTheRemoteRateUsSwitchHolds()
    {
        // The bundled remote keys are read from the game's StreamingAssets.
        Application.streamingAssetsPath = Path.Combine(Game, "StreamingAssets");
        Remote("\"app_goo_cp_EnablePlayableCross\": 1, \"enableCustomRateUs\": 0");
        new GameObject("RSFill").AddComponent<RSFill>().addToGlobals = true;
        new GameObject("AN_GetRemoteSettings").AddComponent<AN_GetRemoteSettings>();
        var fsm = new GameObject("Menu").AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Rate", new ShowSystemRateThisApp { showCustomRate = FsmEvent.GetFsmEvent("custom") }).AddTransition("custom", "Custom").AddTransition("FINISHED", "System");
        fsm.Fsm.AddState("Custom");
        fsm.Fsm.AddState("System");
        EngineHost.RunFrames(2);

        var globals = FsmVariables.GlobalVariables;
        // cp_EnablePlayableCross takes the server's value of 1, while ad_adssphrase, which the
        // server does not set, keeps its default of "1".
        Assert.Equal((1, "1", 1), (PlayerPrefs.GetInt("cp_EnablePlayableCross"), PlayerPrefs.GetString("ad_adssphrase"), PlayerPrefs.GetInt("RemoteSettingsLoaded")));
        Assert.Equal((1, "1"), (globals.FindFsmInt("RemoteSettings/cp_EnablePlayableCross").Value, globals.FindFsmString("RemoteSettings/ad_adssphrase").Value));
        // The remote rating switch is 0, so the state finishes to System rather than firing the
        // custom event.
        Assert.Equal("System", fsm.Fsm.ActiveStateName);
    }

    [Fact]
    public void StoreViewWithoutNetworkShowsTheConnectionFailureThenClearsItAsItCloses()
    {
        // With no network, the store view shows the connection message, and reachability is
        // restored in finally.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            var view = new GameObject("IAPUIView");
            var text = new GameObject("TextIAPMessage").AddComponent<TMPro.TextMeshPro>();
            text.transform.SetParent(view.transform);
            view.AddComponent<IAPUIViewController>();
            EngineHost.RunFrame();
            Assert.Equal("Could not connect to Google Play. Check your internet connection and try again.", text.text);

            // The message is cleared about three seconds later.
            EngineHost.RunSeconds(3.1f);
            Assert.Equal("", text.text);
        }
        finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    [Fact]
    public void MalayChosenOnItsButtonIsTheTextLanguageAndTheLocalizationLanguage()
    {
        var button = new GameObject("msMY");
        new GameObject("Text").transform.SetParent(button.transform, false);
        button.transform.GetChild(0).gameObject.AddComponent<TMPro.TextMeshPro>();
        var fsm = button.AddComponent<PlayMakerFSM>();
        var text = fsm.FsmVariables.Add(new FsmString("text"));
        var voice = fsm.FsmVariables.Add(new FsmString("voice"));
        // The language wanted is the button's own name, msMY.
        fsm.Fsm.AddState("Choose", new RM_SetAppLang { activeLang = text, activeLangForSound = voice, needLang = button.name }).AddTransition("FINISHED", "Apply");
        fsm.Fsm.AddState("Apply", new RM_GetActiveAppParams { activeLang = text, activeLangForSound = voice });
        EngineHost.RunFrame();

        Assert.Equal(new[] { "msMY", "msMY" }, new[] { text.Value, voice.Value });
        Assert.Equal(CyreDorUILang.msMY, AppState.instance.currentLang);
        // The app language msMY is set as localization code ms-MY.
        Assert.Equal("ms-MY", I2.Loc.LocalizationManager.CurrentLanguageCode);
    }

    /// <summary>The promoted app's icon that the menu (PE_LoadCrossPromo) places in its slots by the remote "crossActivePlace".</summary>
    private PromoIconCopy PlacedIcon(string remote)
    {
        Storage();
        // The menu comes after the ads' boot (the premium check reads the country the toolkit was given).
        new GameObject("RN_InitAds").AddComponent<RN_InitAds>();
        EngineHost.RunSeconds(2.1f);
        // The place string 1234 is stored in the prefs and is also sent as a remote key below.
        PlayerPrefs.SetString("crossActivePlace", "1234");
        PlayMakerFSM Menu()
        {
            // Two slots only, so a place digit of 1 or 2 picks one of them.
            var places = new FsmArray("places") { Values = new object[] { new GameObject("Slot1"), new GameObject("Slot2") } };
            var fsm = new GameObject("Promo").AddComponent<PlayMakerFSM>();
            fsm.Fsm.AddState("Place", new PE_LoadCrossPromo { crossPlace = places }).AddTransition("FINISHED", "Placed");
            fsm.Fsm.AddState("Placed");
            EngineHost.RunFrame();
            return fsm;
        }
        // Before the promotion there are no icons, so the state finishes without placing one.
        Assert.Equal("Placed", Menu().Fsm.ActiveStateName); // no icons yet

        PromoteApps(remote + ", \"crossActivePlace\": \"1234\"");
        Menu();
        // Two more frames let the placed icon start.
        EngineHost.RunFrames(2);
        return Object.FindObjectOfType<PromoIconCopy>();
    }

    [Fact]
    public void PromoIconTakesTheSlotOfTheFirstDigitAndPlaysItsIntro()
    {
        if (NewLaunch()) return;
        // An icon animation not tied to the icon's visibility plays from its Start.
        var icon = PlacedIcon(", \"rennovia_goo_cp_iconAnimation\": \"tieToVisibility=false\"");
        Assert.Equal("Slot1", icon.transform.parent.name);
        // The icon takes the slot's depth of 0.
        Assert.Equal(0f, icon.GetComponentInChildren<Renderer>().bounds.center.z, 3); // the slot's depth
        Assert.True(icon.animationController.isPlaying);
        Assert.True(icon.GetComponentInChildren<Animation>().IsPlaying("intro"));
    }

    [Fact]
    public void PromoIconTiedToItsVisibilityPlaysItsIntroOnceShown()
    {
        if (NewLaunch()) return;
        // The shipped settings: a static icon, its animation tied to its visibility by the absent remote switch.
        Assert.True(PlacedIcon("").GetComponentInChildren<Animation>().IsPlaying("intro"));
    }

    [Fact]
    public void PromoIconOpensItsBannerThatPlaysItsIntroThenItsScenarioLinksToTheStoreAndClosesAndTheIconsGoOnALanguageChange()
    {
        if (NewLaunch()) return;
        Storage();
        PromoteApps(", \"crossActivePlace\": \"11\"");
        // The banner is ready, and the ads' boot (2 s after the start) has given the premium check its settings.
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<PromoBannerOriginal>()?.isReady == true && Time.time > 2.1f, 10));
        var slot = new GameObject("Slot");
        slot.transform.position = new Vector3(-3, 0, 0);
        var menu = new GameObject("Promo").AddComponent<PlayMakerFSM>();
        // The platform check must fire its android event for the icon to be placed.
        menu.Fsm.AddState("Platform", new HutongGames.PlayMaker.Actions.PE_ComparePlatform { isAndroid = FsmEvent.GetFsmEvent("android") }).AddTransition("android", "Place");
        menu.Fsm.AddState("Place", new PE_LoadCrossPromo { crossPlace = new FsmArray("places") { Values = new object[] { slot } }, resetToParent = true });
        menu.Fsm.AddState("Remove", new PE_DestroyCrossPromoIcon());
        // The language event leads from any state to the state that removes the icon.
        menu.Fsm.AddGlobalTransition("language", "Remove");
        EngineHost.RunFrame();
        var icon = slot.GetComponentInChildren<PromoIconCopy>();

        Tap(icon.transform);
        var banner = Object.FindObjectOfType<PromoBannerCopy>().transform;
        var art = banner.Find("CTRL/BANNER_CTRL").GetComponent<Animation>();
        Assert.True(art.IsPlaying("intro"));
        // The banner's intro is followed by its wave within two seconds.
        Assert.True(EngineHost.RunUntil(() => art.IsPlaying("wave"), 2));
        // The store button is laid out under the banner's art: a tap off its centre hits it.
        var store = banner.Find("CTRL/button_open_app_link").position;
        // The tap lands one unit right of the store button's centre.
        Host.Tap(At(store.x + 1, store.y), 2, 60);
        Assert.StartsWith("market://details?id=com.example.sampleapp&referrer=utm_source%3DCross", Application.openedUrls.Last());
        Tap(banner.Find("CTRL/close_comp"));
        Assert.True(banner == null);
        Assert.False(AppState.instance.isShowUIView);

        menu.SendEvent("language");
        EngineHost.RunFrame();
        // After the language event the icon is destroyed and compares equal to null.
        Assert.True(icon == null);
    }

    [Fact]
    public void AutoPurchaseBuysAsTheStoreViewAllowsAndTheShopFsmItWakesShowsTheInAppPromoBannerOnce()
    {
        if (NewLaunch()) return;
        Storage();
        StandardPurchasingModule.testPaid = true;
        PromoteApps("");
        var auto = new GameObject("AutoPurchase");
        // The component stays inactive until its product is set, so it starts with alllevels.
        auto.SetActive(false);
        auto.AddComponent<IAPUIAutoPurchase>().productId = "alllevels";
        auto.SetActive(true);
        var shop = new GameObject("Shop");
        shop.AddComponent<IAPPurchaseSuccess>();
        var fsm = shop.AddComponent<PlayMakerFSM>();
        // The shop FSM starts disabled; the purchase-success component is expected to wake it.
        fsm.enabled = false;
        var shown = new FsmBool();
        fsm.Fsm.AddState("Offer", new ShowCrossForm { BanerIsView = shown }).AddTransition("FINISHED", "Done");
        fsm.Fsm.AddState("Done");

        // Opening the store view for alllevels lets the auto purchase buy it, and no view is left
        // behind.
        Messenger.Broadcast<string, GameObject>("mg_iapCreateUIView", "alllevels", null);
        EngineHost.RunSeconds(1);
        Assert.True(InAppProducts.instance.GetUnlock("alllevels"));
        Assert.Null(GameObject.Find("InAppUIViewControl"));
        Assert.True(shown.Value);
        var banner = Object.FindObjectOfType<PromoBannerRennoviaEvents>().transform;
        Tap(banner.Find("CTRL/close_comp"));
        Assert.True(banner == null);
        Assert.Equal("Done", fsm.Fsm.ActiveStateName);
        // Once shown and closed, the in-app promo banner is not offered again.
        Assert.Null(CrossManager.instance.GetInappBannerCopy());
    }

    [Fact]
    public void APurchaseWhileTheInAppPromoBannerLoadsLeavesTheBannerToTheNextOffer()
    {
        if (NewLaunch()) return;
        Storage();
        StandardPurchasingModule.testPaid = true;
        var shown = new FsmBool();
        // Bought as the banner loader starts (a second after the promotion), so the shop's offer comes before the banner is in.
        PromoteApps("", () =>
        {
            // The purchase is made as soon as the banner loader exists, before the banner is
            // ready.
            Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<CrossInAppBannerLoader>() != null, 2));
            var shop = new GameObject("Shop");
            shop.AddComponent<IAPPurchaseSuccess>();
            var fsm = shop.AddComponent<PlayMakerFSM>();
            fsm.enabled = false;
            fsm.Fsm.AddState("Offer", new ShowCrossForm { BanerIsView = shown });
            Messenger.Broadcast<IAPAction, string>("mg_iapAction", IAPAction.Purchase, "alllevels");
            EngineHost.RunFrame();
        });
        // The offer came before the banner was in, so it showed nothing and the banner stays for
        // the next offer.
        Assert.False(shown.Value);
        Assert.NotNull(CrossManager.instance.GetInappBannerCopy());
    }

    /// <summary>A scene object's serialized field, as the scene sets it.</summary>
    private static void Set(object component, string field, object value)
    {
        // The field is looked up as a private instance field; an unknown name gives null and
        // SetValue then throws.
        component.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
    }

    /// <summary>A plate (VV_Plate) with its label, under a parent.</summary>
    private static TMPro.TextMeshPro Plate(Transform parent, string text)
    {
        var plate = new GameObject("Plate");
        plate.transform.SetParent(parent, false);
        var label = plate.AddComponent<TMPro.TextMeshPro>();
        label.text = text;
        // The plate component is given its label through its private PlateText field.
        Set(plate.AddComponent<VV_Plate>(), "PlateText", label);
        return label;
    }

    [Fact]
    public void RewardedLevelWaitsForTheVideoShowsItAndTheRewardFormShowsTheLevelsIconAndName()
    {
        AdToolkitTests.Boot(AdToolkitTests.Enabled);
        new GameObject("FFAdvController").AddComponent<FFAdvController>();
        var level = new GameObject("Level3");
        Plate(level.transform, "Soup");
        // Level 3 is the rewarded game, and its plate says Soup.
        FsmVariables.GlobalVariables.GetFsmInt("Total/RewardedGame").Value = 3;
        FsmVariables.GlobalVariables.GetFsmGameObject("Total/GameForReward").Value = level;
        var fsm = new GameObject("Reward").AddComponent<PlayMakerFSM>();
        fsm.Fsm.AddState("Wait", new CheckIfRewardEnable { loadedEvent = FsmEvent.GetFsmEvent("loaded") }).AddTransition("loaded", "Show");
        fsm.Fsm.AddState("Show", new Total_ShowReward { NoVideoEvent = FsmEvent.GetFsmEvent("none") }).AddTransition("FINISHED", "Watch");
        fsm.Fsm.AddState("Watch").AddTransition("Total/ClosedVideo", "Form");
        fsm.Fsm.AddState("Form");
        EngineHost.RunFrame();
        Assert.Equal("Wait", fsm.Fsm.ActiveStateName);
        Assert.True(EngineHost.RunUntil(() => fsm.Fsm.ActiveStateName == "Form", 3));
        // The rewarded-games string gets a '1' at index 3 for level 3.
        Assert.Equal('1', PlayerPrefs.GetString("Total/RewardedGames")[3]);

        // The reward form that the Form state shows: the level's icon goes under its first child, the level's name onto its plate.
        var form = new GameObject("RewardForm") { layer = 5 };
        form.SetActive(false);
        var holder = new GameObject("Icon").transform;
        holder.SetParent(form.transform, false);
        var name = Plate(form.transform, "");
        Set(form.AddComponent<RN_SetRewardFormIco>(), "_Plate", name.GetComponent<VV_Plate>());
        form.SetActive(true);
        EngineHost.RunFrame();
        var icon = holder.Find("Level3(Clone)");
        Assert.Equal("Soup", name.text);
        // The icon is a copy of the level object, and the copy's own plate is hidden.
        Assert.False(icon.Find("Plate").gameObject.activeSelf);
        Assert.Equal(5, icon.gameObject.layer);
    }

    [Fact]
    public void AFailedVideoLoadIsKeptAsAnErrorFlagTheLevelIsGivenWithoutVideoAndTheNextStartIsTold()
    {
        // With test mode off, the video load is expected to fail.
        AdToolkitTests.Boot(AdToolkitTests.Enabled + ", \"rennovia_goo_ad_testMode\": false");
        new GameObject("FFAdvController").AddComponent<FFAdvController>();
        PlayMakerFSM Map()
        {
            var map = new GameObject("Map").AddComponent<PlayMakerFSM>();
            map.Fsm.AddState("Wait").AddTransition("Total/NoRewardVideo", "NoVideo");
            map.Fsm.AddState("NoVideo");
            return map;
        }
        var map = Map();
        // Ten frames let the failure reach the map FSM and the error flag be stored as 1.
        EngineHost.RunFrames(10);
        Assert.Equal("NoVideo", map.Fsm.ActiveStateName);
        Assert.Equal(1, PlayerPrefs.GetInt("Total/RewardError"));

        FsmVariables.GlobalVariables.GetFsmInt("Total/RewardedGame").Value = 3;
        var level = new GameObject("Reward").AddComponent<PlayMakerFSM>();
        level.Fsm.AddState("Show", new Total_ShowReward { NoVideoEvent = FsmEvent.GetFsmEvent("none") }).AddTransition("none", "Free");
        level.Fsm.AddState("Free", new AN_SimulateRewardedADS());
        EngineHost.RunFrame();
        // The level is given without a video: 17 places with a 1 at index 3.
        Assert.Equal("00010000000000000", PlayerPrefs.GetString("Total/RewardedGames"));

        // The next start: the flag tells the new scene's FSMs at once.
        map = Map();
        // In the next start the stored flag sends the no-video event to the new map at once.
        new GameObject("RN_CheckRewardIsLoaded").AddComponent<RN_CheckRewardIsLoaded>();
        EngineHost.RunFrame();
        Assert.Equal("NoVideo", map.Fsm.ActiveStateName);
    }

    [Fact]
    public void RemoteKeysListedInTheStateGoIntoPlayerPrefsByTheirType()
    {
        Remote("\"discount\": \"30%\", \"countGames\": 2, \"showRate\": true, \"time\": 1.5");
        RemoteToPrefsModel Key(string remote, string prefs, KeyType type) { return new RemoteToPrefsModel { RemoteKey = remote, PlayerPrefsKey = prefs, Type = type }; }
        var fsm = new GameObject("Settings").AddComponent<PlayMakerFSM>();
        // The None type is skipped, so the None key is never written.
        fsm.Fsm.AddState("Copy", new VV_GetRemoteToPlayerPrefs { RemoteToPrefs = new[] {
            Key("discount", "Discount", KeyType.String), Key("countGames", "CountGames", KeyType.Int), Key("showRate", "ShowRate", KeyType.Bool),
            Key("time", "Time", KeyType.Float), Key("discount", "None", KeyType.None) } }).AddTransition("FINISHED", "Done");
        fsm.Fsm.AddState("Done");
        EngineHost.RunFrame();

        // A bool is stored as the string "True", while int and float keep their types.
        Assert.Equal(("30%", 2, "True", 1.5f), (PlayerPrefs.GetString("Discount"), PlayerPrefs.GetInt("CountGames"), PlayerPrefs.GetString("ShowRate"), PlayerPrefs.GetFloat("Time")));
        Assert.False(PlayerPrefs.HasKey("None"));
        Assert.Equal("Done", fsm.Fsm.ActiveStateName);
    }

    [Fact]
    public void InterstitialShowsOnTheWayIntoALevelWhoseFlagIsOnAndOnLeavingAFinishedGame()
    {
        if (NewLaunch()) return;
        var ads = AdToolkitTests.Boot(AdToolkitTests.Enabled + ", \"rennovia_all_ad_userCountry\": \"DE\", \"rennovia_goo_ad_showInterMapToGame\": true, " +
            "\"rennovia_goo_ad_interstitialGames\": \"01\", \"rennovia_goo_ad_minigameExitInterstitialEnabled\": \"True\", " +
            "\"rennovia_goo_ad_interruptedMinigameExitInterstitialEnabled\": \"False\"");
        var shows = 0;
        ads.OnInterstitialAdOpened += (s, e) => shows++;
        int Leave(string scene, int level, string to, bool fanfaresDone)
        {
            SceneManager.Register(scene, null);
            SceneManager.LoadScene(scene);
            EngineHost.RunFrames(10);
            PlayerPrefs.SetInt("Total/GameSiblingIndex", level);
            new GameObject("Flow").AddComponent<PlayMakerFSM>().Fsm.AddState("Go", new RN_ShowInterAds { loadScene = to, fanfaresDone = fanfaresDone });
            EngineHost.RunFrames(10);
            return shows;
        }

        // interstitialGames "01" switches level 0 off and level 1 on, and leaving a finished game
        // for MAP shows one too, so the counts go 0, 1, 2.
        Assert.Equal(new[] { 0, 1, 2 }, new[] { Leave("StartScreen", 0, "Game0", false), Leave("StartScreen", 1, "Game1", false), Leave("Game1", 1, "MAP", true) });
    }

    [Fact]
    public void InInAppModeThePurchaseOfferShowsOnTheStartScreenOnceTheRemoteNumberOfGamesOrMinutesIsPlayed()
    {
        if (NewLaunch()) return;
        // Mode 2 waits for two games played before the offer on the start screen.
        AdToolkitTests.Boot(AdToolkitTests.Enabled + ", \"rennovia_all_ad_userCountry\": \"DE\", \"rennovia_goo_ad_listOfCountriesToInApp\": \"DE\", " +
            "\"showIAPFromMode\": 2, \"playingGameCountShowIAPBanner\": 2");
        new GameObject("AN_GetRemoteSettings").AddComponent<AN_GetRemoteSettings>();
        EngineHost.RunFrame();
        string Offer(string scene)
        {
            var fsm = new GameObject(scene).AddComponent<PlayMakerFSM>();
            fsm.Fsm.AddState("Check", new IAPBannerShowController { Scene = scene, playingTime = 60, enotherGUIOnScene = false, showBunner = FsmEvent.GetFsmEvent("show"),
                dontShowBunner = FsmEvent.GetFsmEvent("play") }).AddTransition("show", "Offer").AddTransition("play", "Play");
            fsm.Fsm.AddState("Offer");
            fsm.Fsm.AddState("Play");
            EngineHost.RunFrame();
            return fsm.Fsm.ActiveStateName;
        }

        // The offer shows on the third start screen only, after two games, and not again on the
        // next one.
        Assert.Equal(new[] { "Play", "Play", "Play", "Offer", "Play" }, new[] { "StartScreen", "Game1", "Game2", "StartScreen", "StartScreen" }.Select(Offer));

        // Mode 1: each game adds its 60 s of play; the offer waits for 0.1 min.
        PlayerPrefs.SetInt("showIAPFromMode", 1);
        PlayerPrefs.SetFloat("playingTime", 0.1f);
        Assert.Equal(new[] { "Play", "Offer" }, new[] { "Game1", "StartScreen" }.Select(Offer));
    }

    [Fact]
    public void BuyingTheFullVersionTurnsItOnAndTurnsOffTheAdsOfInAppMode()
    {
        if (NewLaunch()) return;
        const string remote = AdToolkitTests.Enabled + ", \"rennovia_all_ad_userCountry\": \"DE\", \"rennovia_goo_ad_interstitialGames\": \"01\"";
        AdToolkitTests.Boot(remote);
        new GameObject("IAPController").AddComponent<IAPController>();
        bool DisableAdsShown() { return new GameObject("DisableAds").AddComponent<VV_ShowDisableAdsButton>().gameObject.activeSelf; }
        // Outside in-app mode ads are shown, so the button to disable them is shown too.
        Assert.True(DisableAdsShown()); // ads are shown outside in-app mode: their disabling is offered
        Remote(remote + ", \"rennovia_goo_ad_listOfCountriesToInApp\": \"DE\"");
        // Adding DE to the in-app countries switches the game to in-app mode, and the button is
        // hidden.
        Assert.False(DisableAdsShown());
        var full = new FsmBool();
        string Shop()
        {
            var fsm = new GameObject("Shop").AddComponent<PlayMakerFSM>();
            fsm.Fsm.AddState("Full", new AN_CahckFullVersion { activeAppType = full }).AddTransition("FINISHED", "InApp");
            fsm.Fsm.AddState("InApp", new IsInAppBuy { hasBoughtInApp = FsmEvent.GetFsmEvent("bought"), hasNotBoughtInApp = FsmEvent.GetFsmEvent("free") })
                .AddTransition("bought", "Bought");
            // The global free transition applies from any state, so a buyer's FSM must never
            // receive it.
            fsm.Fsm.AddGlobalTransition("free", "Free"); // from any state: a buyer must not hear it
            foreach (var state in new[] { "Bought", "Free" })
            {
                fsm.Fsm.AddState(state, new CheckAdsEnableForIap { OnAdsEnable = FsmEvent.GetFsmEvent("ads"), OnAdsDisable = FsmEvent.GetFsmEvent("noAds") })
                    .AddTransition("ads", state + ", ads").AddTransition("noAds", state + ", no ads");
                fsm.Fsm.AddState(state + ", ads");
                fsm.Fsm.AddState(state + ", no ads");
            }
            EngineHost.RunFrame();
            return fsm.Fsm.ActiveStateName + (full.Value ? ", full" : "");
        }
        Assert.Equal("Free, ads", Shop());

        StandardPurchasingModule.testPaid = true;
        Messenger.Broadcast<IAPAction, string>("mg_iapAction", IAPAction.Purchase, "alllevels");
        EngineHost.RunFrames(3);
        // After the purchase the FSM reaches Bought with no ads, and the full version is on.
        Assert.Equal("Bought, no ads, full", Shop());
    }

    [Fact]
    public void PremiumBoughtWhileTheGameIsAwayWithTheNboSwitchOnRestartsTheFlowOnItsReturnWithNoInterstitialAndNoPromoIcon()
    {
        if (NewLaunch()) return;
        Storage();
        PromoteApps(", " + AdToolkitTests.Enabled + ", \"rennovia_goo_nbo_enabled\": true, \"rennovia_goo_ad_showInterMapToGame\": true, " +
            "\"rennovia_goo_ad_interstitialGames\": \"1\", \"crossActivePlace\": \"11\"");
        // The ads' boot (2 s after the start) configures the toolkit, which then loads an interstitial.
        Assert.True(EngineHost.RunUntil(() => Time.time > 2.1f && AdvController.instance.InterstitialAdIsLoaded(), 5));
        var slot = new GameObject("Slot");
        var flow = new GameObject("Flow").AddComponent<PlayMakerFSM>();
        flow.Fsm.AddState("Play");
        flow.Fsm.AddState("Menu", new PE_LoadCrossPromo { crossPlace = new FsmArray("places") { Values = new object[] { slot } } }, new RN_ShowInterAds { loadScene = "Game0" });
        // The restart event leads to Menu from any state.
        flow.Fsm.AddGlobalTransition("Total/NBORestart", "Menu");
        EngineHost.RunFrame();

        // Bought in the store while the game is away; the licence check refuses meanwhile, so no frame runs after the return.
        new GameObject("ES_InitNBO").AddComponent<ES_InitNBO>();
        StandardPurchasingModule.testPaid = true;
        Messenger.Broadcast<IAPAction, string>("mg_iapAction", IAPAction.Purchase, "premium");
        // The purchase and the pause come before the frame; on unpausing, the flow is expected to
        // be in Menu.
        EngineHost.Pause(true);
        EngineHost.RunFrame();
        EngineHost.Pause(false);
        Assert.Equal("Menu", flow.Fsm.ActiveStateName);
        // No promo icon is placed, and the interstitial stays loaded, meaning it was not shown.
        Assert.Equal(0, slot.transform.childCount);
        Assert.True(AdvController.instance.InterstitialAdIsLoaded()); // not shown
    }
}

/*
 * Xunit tests that drive the game's components inside a simulated engine host and check what they
 * leave behind: PlayerPrefs, recorded analytics events, PlayMaker FSM states, opened URLs and
 * apps, and the scene graph. The constructor resets the shared host before each test and fixes the
 * language and remote settings. Helpers build fixtures: Boot loads the start screen, ResourcesWith
 * makes a temporary Resources folder, Flow makes an FSM that records global events, Fingers and
 * SwipeDown feed touches, and Button and Level place widgets. A test that depends on
 * once-per-process state calls Launch.Again first and returns when it is true.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Ads.Other;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using RENNOVIA.Services.Analytics;
using RENNOVIA.Services.Monetisation;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using Xunit;
using ZalteRex.Services.Push;
using static Host;

/// <summary>
/// Every test builds its own objects on top of the state the constructor leaves. Time only advances
/// through EngineHost calls, so an assertion made right after a tap sees the frame of that tap and
/// nothing later.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The camera made in the constructor. Sounds played by name become children of it, which is
    /// where the sound test looks for its "Audio:pop" source.
    /// </summary>
    private readonly Camera camera;

    public GameTests()
    {
        // Reset runs before the assignments below, so whatever it clears cannot undo them.
        Reset();
        // With no settings file, remote values come only from a test's own Remote call, or from
        // settingsFile set to the shipped JSON as the reward-badge test does.
        RemoteSettings.settingsFile = null;
        // English is the baseline: the texture test expects title_en at first, and SwipeDown is
        // the English gate. Language tests override this before they boot.
        Application.systemLanguage = SystemLanguage.English;
        // Tests that load another scene build a main camera inside the scene builder, so this one
        // serves only scenes built directly in the test.
        camera = MainCamera();
    }

    /// <summary>Launches the start's first scene, built by the start itself, behind the licence check (it is left out).</summary>
    internal static void Boot()
    {
        // Registration maps the scene name to a builder that runs when the scene loads, so
        // LoadScene builds the start screen from code.
        SceneManager.Register("StartScreen", () => Program.BuildStartScreen(false));
        SceneManager.LoadScene("StartScreen");
        // Three frames give the start screen's objects time to wake and run their first updates
        // before the test goes on.
        EngineHost.RunFrames(3);
    }

    /// <summary>A copy of the game's Resources with empty files added (a texture or clip each), for the jobs that load art by name.</summary>
    internal static string ResourcesWith(params string[] files)
    {
        // A new temporary folder per call, so tests that swap Resources.root never see each
        // other's files. The folder is left in place afterwards.
        var root = Directory.CreateTempSubdirectory().FullName;
        var game = Path.Combine(Game, "Resources");
        // The game's files come first as paths relative to its Resources folder, then the extra
        // names, so both lists become paths under the same root.
        foreach (var f in Directory.GetFiles(game, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(game, f)).Concat(files))
        {
            // Nested names such as "UI/Textures/title_en.png" need their folders created before a
            // file can be written there.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, f)));
            // Files the game has are copied with their content. Extra names become zero-byte
            // files, which is enough for a load by name: the texture test only checks the loaded
            // texture's name.
            if (File.Exists(Path.Combine(game, f))) File.Copy(Path.Combine(game, f), Path.Combine(root, f));
            else File.WriteAllBytes(Path.Combine(root, f), new byte[0]);
        }
        // The caller assigns this to Resources.root; loads by name then read from the copy.
        return root;
    }

    /// <summary>An FSM waiting in "Wait" that moves to a state named like each global event it is given.</summary>
    private static PlayMakerFSM Flow(params string[] events)
    {
        // A bare PlayMaker FSM on its own object. Its first state, "Wait", is where tests find it
        // before any event has arrived.
        var flow = new GameObject("Flow").AddComponent<PlayMakerFSM>();
        flow.Fsm.AddState("Wait");
        foreach (var e in events)
        {
            flow.Fsm.AddState(e);
            // A global transition named after the event leads to a state with the same name, so
            // after a broadcast ActiveStateName equals the event string that tests compare
            // against.
            flow.Fsm.AddGlobalTransition(e, e);
        }
        return flow;
    }

    /// <summary>Fingers on the screen for a frame (none: all lifted).</summary>
    private static void Fingers(params Vector3[] at)
    {
        // fingerId is the argument's index, so the first point is finger 0, the finger the touch
        // effect follows. With no points the array is empty, and the next frame sees every finger
        // lifted.
        Input.SetTouches(at.Select((p, i) => new Touch { fingerId = i, position = p }).ToArray());
        // One frame so that the input components read the touches set just before.
        EngineHost.RunFrame();
    }

    /// <summary>
    /// A widget on its own object, named after its type, at world x and y 0. The BoxCollider is
    /// what taps hit. The parent is set before the position, so x is a world position whatever the
    /// parent is.
    /// </summary>
    private static T Button<T>(float x, Transform parent = null) where T : ButtonWidget
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, 0, 0);
        go.AddComponent<BoxCollider>();
        return go.AddComponent<T>();
    }

    /// <summary>An OpenUIView button for the info view, 3 units left of the middle, tapped: the gate (if any) is up after its wobble.</summary>
    private static void TapOpenUIView(bool parentalGate)
    {
        // At x = -3 it stays apart from the buttons other tests place at 3 and from the gate's own
        // controls.
        var open = Button<OpenUIView>(-3);
        open.modeUIView = CyreDorUIViewMode.InfoView;
        open.widgetSettings.parentalGate = parentalGate;
        Tap(At(-3));
        // 0.4 s covers the press wobble: the press test shows a widget acting between 0.25 and
        // 0.35 s after release, so after this the view or the gate is up.
        EngineHost.RunSeconds(0.4f);
    }

    [Fact]
    public void BootCopiesTheRemoteSettingsIntoPlayerPrefsWithDefaultsForAbsentKeys()
    {
        // Settings given: discount, loop count, gate flag, back-button count 0, playing time 1.5.
        // No value for the cross-promotion time is given, which tests the default.
        Remote("\"discount\": \"30%\", \"loopCountStartSystem\": 2, \"enableRTAParentalGate\": 1, \"bannerBackBtcClickToShow\": 0, \"playingTimeShowIAPBanner\": 1.5");
        // Adding the component is enough; one frame later it has written every key below.
        new GameObject("AN_GetRemoteSettings").AddComponent<AN_GetRemoteSettings>();
        EngineHost.RunFrame();
        // The discount string is copied as it is, percent sign included.
        Assert.Equal("30%", PlayerPrefs.GetString("FunnyFoods/Discount"));
        Assert.Equal(2, PlayerPrefs.GetInt("FunnyFoods/RTA_FIRST_VIEV"));
        Assert.Equal(1, PlayerPrefs.GetInt("FunnyFoods/RTA_PARENTAL_GATE_ENABLE"));
        Assert.Equal(1.5f, PlayerPrefs.GetFloat("playingTime"));
        // Absent from the settings, this key gets the component's default, 3.
        Assert.Equal(3, PlayerPrefs.GetInt("FunnyFoods/IAP_Cross_time"));
        Assert.Equal(0, PlayerPrefs.GetInt("FunnyFoods/IAP_Cross_btnBackCnt"));
    }

    [Fact]
    public void LicenceCheckWithTheAndroidKeyRefusesAndTheGameQuitsWithAnAnalyticsEvent()
    {
        // The licence check component alone. The Android key it runs with is refused within three
        // frames.
        new GameObject("ES_InitNBO").AddComponent<ES_InitNBO>();
        EngineHost.RunFrames(3);
        Assert.True(EngineHost.QuitRequested);
        // Single also proves the error event is sent exactly once; its "value" is the refusal
        // code.
        Assert.Equal("NOT_LICENSED", Events("rennovia_all_lvl_error").Single()["value"]);
    }

    [Fact]
    public void LanguageChangeIsAnnouncedAndTexturesFollowIt()
    {
        // Three empty textures: English, Russian and the "uni" one used for languages without
        // their own art.
        Resources.root = ResourcesWith("UI/Textures/title_en.png", "UI/Textures/title_ru.png", "UI/Textures/title_uni.png");
        var title = new GameObject("title");
        var renderer = title.AddComponent<MeshRenderer>();
        renderer.material = new Material(Shader.Find("Unlit/Texture"));
        title.AddComponent<TextureLangSwitcher>();
        // The switcher sets the texture as soon as it is added, for the current English language.
        Assert.Equal("title_en", renderer.material.mainTexture.name);

        var previous = new List<CyreDorUILang>();
        // Each change raises AppLanguageChanged with the language it replaces, collected here in
        // order.
        AppState.instance.AppLanguageChanged += e => previous.Add(e.PreviousLanguage);
        // Setting the string also sets the enum currentLang, checked on the next line.
        AppState.instance.currentLangStr = "ru";
        Assert.Equal(CyreDorUILang.ru, AppState.instance.currentLang);
        Assert.Equal("title_ru", renderer.material.mainTexture.name);
        // There is no title_de, so German falls back to title_uni. The event still fires with ru
        // as the previous language, giving the list en, ru.
        AppState.instance.currentLangStr = "de";
        Assert.Equal("title_uni", renderer.material.mainTexture.name);
        Assert.Equal(new[] { CyreDorUILang.en, CyreDorUILang.ru }, previous);
    }

    [Fact]
    public void WowLogoStartsTheGameWhenItsAnimationEndsAndATapEndsItEarly()
    {
        // The logo shows once per process: a boot test before this one may have shown it.
        if (Launch.Again(this, nameof(WowLogoStartsTheGameWhenItsAnimationEndsAndATapEndsItEarly))) return;
        // The flow moves to "FunnyFoods/Start" when the logo broadcasts that event; until then it
        // sits in "Wait".
        var flow = Flow("FunnyFoods/Start");
        var logo = new GameObject("WowLogo");
        // The logo stays inactive until all its components exist, so they all wake together when
        // it is activated.
        logo.SetActive(false);
        var art = new GameObject("Art").AddComponent<MeshRenderer>();
        art.transform.SetParent(logo.transform, false);
        // Idle loops until the Start trigger. Show lasts 3 s and leaves for End either on its own
        // or on the Stop trigger; End is 1 s and loops.
        var animation = new RuntimeAnimatorController();
        animation.AddState("Idle", 0f, true);
        animation.AddState("Show", 3f);
        animation.AddState("End", 1f, true);
        animation.AddTransition("Idle", "Show", "Start");
        animation.AddTransition("Show", "End");
        animation.AddTransition("Show", "End", "Stop");
        logo.AddComponent<Animator>().runtimeAnimatorController = animation;
        var sound = logo.AddComponent<AudioSource>();
        // 44100 × 3 samples of mono at 44100 Hz makes a 3 s clip.
        sound.clip = AudioClip.Create("WowLogo", 44100 * 3, 1, 44100, false);
        logo.AddComponent<BoxCollider>();
        logo.AddComponent<FFWowLogo>();
        logo.SetActive(true);

        // At 0.5 s the art is still hidden; by 1.5 s it is shown and the clip plays.
        EngineHost.RunSeconds(0.5f);
        Assert.False(art.enabled);
        EngineHost.RunSeconds(1f);
        Assert.True(art.enabled);
        Assert.True(sound.isPlaying);
        // The tap stops the sound in the same frame.
        Tap(At(0));
        Assert.False(sound.isPlaying);
        // Half a second after the tap the flow is still waiting; by 1.2 s it has moved, so the
        // start event comes between these two points, not at the tap itself.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("Wait", flow.Fsm.ActiveStateName);
        EngineHost.RunSeconds(0.7f);
        Assert.Equal("FunnyFoods/Start", flow.Fsm.ActiveStateName);
    }

    [Fact]
    public void RewardedVideoMarksTheGameRewardedAndTellsTheFsms()
    {
        // Ads are booted with the enabled settings; the returned object can show a rewarded video
        // on demand.
        var ads = AdToolkitTests.Boot(AdToolkitTests.Enabled);
        // The rewarded game index 3 decides which character of the saved string and which time key
        // are set.
        FsmVariables.GlobalVariables.GetFsmInt("Total/RewardedGame").Value = 3;
        new GameObject("FFAdvController").AddComponent<FFAdvController>();
        var flow = new GameObject("Flow").AddComponent<PlayMakerFSM>();
        flow.Fsm.AddState("Wait");
        flow.Fsm.AddState("Rewarded").AddTransition("Total/ClosedVideo", "Closed");
        flow.Fsm.AddState("Closed");
        flow.Fsm.AddGlobalTransition("Total/RewardedVideo", "Rewarded");
        EngineHost.RunFrames(10);
        ads.ShowRewardVideo();
        EngineHost.RunFrames(10);
        // Seventeen characters with index 3, counted from 0, set to 1; a time is stored under the
        // same index.
        Assert.Equal("00010000000000000", PlayerPrefs.GetString("Total/RewardedGames"));
        Assert.True(PlayerPrefs.HasKey("Total/RewardedTime3"));
        // The flow reaches "Closed" only if the rewarded event arrives and the closed-video event
        // follows it, in that order.
        Assert.Equal("Closed", flow.Fsm.ActiveStateName);
    }

    [Fact]
    public void OpenUIViewPutsItsViewInTheContainerOnceAndTheViewsCloseButtonRemovesIt()
    {
        // Views are placed under the object found by the name UIContainer; the test then looks for
        // them there.
        var container = new GameObject("UIContainer");
        TapOpenUIView(false);
        // The "(Clone)" suffix shows the view is instantiated from a prefab.
        var view = container.transform.Find("infoUIView(Clone)");
        Assert.NotNull(view);
        Assert.Equal(CyreDorUIViewMode.InfoView, AppState.instance.uiViewMode);
        // A second tap while the view is open adds nothing: the container still holds one child.
        Tap(At(-3));
        EngineHost.RunSeconds(0.4f);
        Assert.Equal(1, container.transform.childCount);

        // The tap goes to the world position of the view's "close" child.
        Tap(At(view.Find("close")));
        EngineHost.RunSeconds(0.4f);
        // Unity's == compares equal to null once an object is destroyed, which is how removals are
        // checked throughout.
        Assert.True(view == null);
        Assert.Equal(CyreDorUIViewMode.None, AppState.instance.uiViewMode);
    }

    [Fact]
    public void BehindTheParentalGateTheViewOpensAfterATwoFingerSwipeDown()
    {
        var container = new GameObject("UIContainer");
        TapOpenUIView(true);
        // The gate is up and the view is not created yet.
        Assert.True(AppState.instance.isShowParentalGate);
        Assert.Equal(0, container.transform.childCount);
        // One frame for the gate to finish appearing before the swipe.
        EngineHost.RunFrame();
        // The two-finger swipe passes the gate: it closes, and only then is the view created.
        SwipeDown();
        Assert.False(AppState.instance.isShowParentalGate);
        Assert.Null(GameObject.Find("ParentalGateUIView(Clone)"));
        Assert.Equal(1, container.transform.childCount);
    }

    [Fact]
    public void ATapOnTheParentalGateRejectsItAndTheViewStaysClosed()
    {
        var container = new GameObject("UIContainer");
        var cancelled = CyreDorUIViewMode.None;
        // The cancel message carries the mode of the view that was refused.
        Messenger.AddListener<CyreDorUIViewMode>("CyreDorUIViewEvent.CancelCreateUIView", m => cancelled = m);
        TapOpenUIView(true);
        EngineHost.RunFrame();
        // One finger pressed at (500, 500) and lifted, a tap on the gate instead of a swipe.
        Fingers(new Vector3(500, 500));
        Fingers();
        EngineHost.RunFrame();
        Assert.Equal(CyreDorUIViewMode.InfoView, cancelled);
        Assert.Equal(CyreDorUIViewMode.None, AppState.instance.uiViewMode);
        Assert.Null(GameObject.Find("ParentalGateUIView(Clone)"));
        Assert.Equal(0, container.transform.childCount);
    }

    [Fact]
    public void ActiveUIViewBehindARejectedGateWithNobodyListeningLeavesItsViewHiddenAndItsModeClear()
    {
        var view = new GameObject("settingsUIView");
        view.SetActive(false);
        // The gate setting is left as the widget's default, and the gate appears, as the next
        // assertion shows.
        var show = Button<ActiveUIView>(-3);
        show.modeUIView = CyreDorUIViewMode.InfoView;
        show.UIView = view;
        Tap(At(-3));
        EngineHost.RunSeconds(0.4f);
        // No listener for the cancel message is registered, so the path checked is the one where
        // nobody answers the refusal.
        Assert.True(AppState.instance.isShowParentalGate);
        EngineHost.RunFrame();
        Fingers(new Vector3(500, 500));
        Fingers();
        EngineHost.RunFrame();
        Assert.Null(GameObject.Find("ParentalGateUIView(Clone)"));
        // The view was never activated.
        Assert.False(view.activeSelf);
        Assert.Equal(CyreDorUIViewMode.None, AppState.instance.uiViewMode);
    }

    [Fact]
    public void ButtonsIgnoreAFingerOnAnotherButtonWhileATapIsInProgress()
    {
        // The multi-touch input is started; this test and the press test rely on it.
        InputMT.Run();
        var a = new GameObject("A");
        var b = new GameObject("B");
        Button<CloseUIView>(-3, a.transform);
        Button<CloseUIView>(3, b.transform);
        // Both buttons are touched in the same frame. Finger 0, on button A, wins, and B ignores
        // its finger.
        Fingers(At(-3), At(3));
        Fingers();
        EngineHost.RunSeconds(0.4f);
        // CloseUIView removes its parent, so A is gone while B remains.
        Assert.True(a == null);
        Assert.False(b == null);
        // Once the first tap is over, B reacts to a tap of its own.
        Tap(At(3));
        EngineHost.RunSeconds(0.4f);
        Assert.True(b == null);
    }

    [Fact]
    public void StoreRestoreAndACloseWithoutTryingToBuyAreCountedInAnalytics()
    {
        new GameObject("IAPController").AddComponent<IAPController>();
        // This instance is destroyed at once. The single "restore" expected below shows it leaves
        // nothing listening behind.
        Object.Destroy(new GameObject("CheckMessengerEventsIAP").AddComponent<CheckMessengerEventsIAP>().gameObject);
        EngineHost.RunFrames(3);
        new GameObject("CheckMessengerEventsIAP").AddComponent<CheckMessengerEventsIAP>();
        EngineHost.RunFrames(3);
        // Restore, then a close with no purchase tried; the close after IAP/TryBuy is set adds no
        // event, so the list ends at touchClose.
        Messenger.Broadcast("mg_iapAction", IAPAction.Restore, string.Empty);
        EngineHost.RunFrames(3);
        Messenger.Broadcast("mg_iapUICommand", IAPAction.Close, string.Empty);
        PlayerPrefs.SetInt("IAP/TryBuy", 1);
        Messenger.Broadcast("mg_iapUICommand", IAPAction.Close, string.Empty);
        Assert.Equal(new object[] { "restore", "touchClose" }, Events("app_goo_ia_clicks").Select(e => e["action"]));
    }

    [Fact]
    public void SoundsAreFoundByNameInResourcesAndTheStateWaitsForTheirEnd()
    {
        // Only pop.wav is added; "nothing" exists nowhere.
        Resources.root = ResourcesWith("Sounds/pop.wav");
        var pm = new GameObject("Sounds").AddComponent<PlayMakerFSM>();
        // RM_PlaySoundByName holds the state until the clip ends, then FINISHED leads on.
        // PlayClipByName does not find its clip and sends its noClipEvent "none" instead.
        pm.Fsm.AddState("Play", new RM_PlaySoundByName { clipName = "pop", waitForEnd = true }).AddTransition("FINISHED", "Missing");
        pm.Fsm.AddState("Missing", new PlayClipByName { clipName = "nothing", noClipEvent = FsmEvent.GetFsmEvent("none") }).AddTransition("none", "Done");
        pm.Fsm.AddState("Done");
        EngineHost.RunSeconds(0.5f);
        // Half a second in, the clip is still playing and the state has not moved on.
        Assert.Equal("Play", pm.Fsm.ActiveStateName);
        // The sound plays from a source named "Audio:pop" under the main camera.
        Assert.True(camera.transform.Find("Audio:pop").GetComponent<AudioSource>().isPlaying);
        EngineHost.RunSeconds(0.7f);
        // By 1.2 s the clip has ended and the missing clip has led to "Done".
        Assert.Equal("Done", pm.Fsm.ActiveStateName);
    }

    [Fact]
    public void EscapeClosesTheParentalGateFirstThenTheViewWhoseCloseButtonHooksIt()
    {
        var container = new GameObject("UIContainer");
        TapOpenUIView(false);
        var passed = false;
        // A gate is opened directly over the view that is already open; passed records a success
        // that must not come.
        AppState.instance.parentalGateSvc.CreateUIView(p => passed = true);
        EngineHost.RunFrame();
        // Escape is held for one frame, then released. On pass 0 the gate goes and the view stays
        // (1 − 0 = 1 child); on pass 1 the view goes (1 − 1 = 0).
        for (var i = 0; i < 2; i++)
        {
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.RunFrame();
            Input.SetKey(KeyCode.Escape, false);
            EngineHost.RunSeconds(0.4f);
            Assert.Null(GameObject.Find("ParentalGateUIView(Clone)"));
            Assert.Equal(1 - i, container.transform.childCount);
        }
        // Closing the gate with Escape does not count as passing it.
        Assert.False(passed);
        Assert.Equal(CyreDorUIViewMode.None, AppState.instance.uiViewMode);
    }

    [Fact]
    public void ATapClosesAViewInASceneLoadedAfterTheFirst()
    {
        Boot();
        // The menu scene builds its own main camera and a close button at x = 3 inside an
        // "infoUIView" object.
        SceneManager.Register("Menu", () =>
        {
            MainCamera();
            Button<CloseUIView>(3, new GameObject("infoUIView").transform);
        });
        SceneManager.LoadScene("Menu");
        // Two frames for the load to finish and the new button to start listening.
        EngineHost.RunFrames(2);
        Tap(At(3));
        EngineHost.RunSeconds(0.4f);
        Assert.Null(GameObject.Find("infoUIView"));
    }

    [Fact]
    public void MinigameLoadsAndPlayingTimeAreCountedAcrossScenes()
    {
        Boot();
        // A null builder makes an empty scene, enough for the scene-load counters.
        SceneManager.Register("Game1", null);
        SceneManager.Register("Menu", null);
        SceneManager.LoadScene("Game1");
        // Twelve seconds in Game1 before the menu loads.
        EngineHost.RunSeconds(12);
        SceneManager.LoadScene("Menu");
        EngineHost.RunFrames(2);

        // One minigame load in all and one for Game1; the current minigame is stored as the
        // upper-cased scene name.
        Assert.Equal(1, PlayerPrefs.GetInt("GameLoadCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("GAME1_LoadCount"));
        Assert.Equal("MENU", PlayerPrefs.GetString("CurMiniGame"));
        // The range allows for frame steps beyond the 12 s played.
        Assert.InRange(PlayerPrefs.GetFloat("TotalPlayingTime"), 12f, 12.2f);
    }

    [Fact]
    public void InOtherLanguagesTheGateAsksASumOverTheBackdropOfTheSettingsAndTheRightAnswerPassesIt()
    {
        // German picks the "_uni" variant of the gate, which asks a sum instead of a swipe.
        AppState.instance.currentLangStr = "de";
        var passed = false;
        AppState.instance.parentalGateSvc.CreateUIView(p => passed = true);
        EngineHost.RunFrame();
        var gate = GameObject.Find("ParentalGateUIView_uni(Clone)").transform;
        // The backdrop is black at alpha 0.67.
        Assert.Equal(new Color(0, 0, 0, 0.67f), gate.Find("back").GetComponent<MeshRenderer>().material.color);
        // The question reads like "7-3=?": digits, a sign and digits, followed by "=?".
        var sum = System.Text.RegularExpressions.Regex.Match(gate.Find("questionBanner").GetComponent<TMPro.TextMeshPro>().text, @"^(\d+)([+-])(\d+)=\?$");
        // For "7-3=?" this gives 7 + (−1) × 3 = 4; for a plus sign the factor is +1.
        var answer = int.Parse(sum.Groups[1].Value) + (sum.Groups[2].Value == "+" ? 1 : -1) * int.Parse(sum.Groups[3].Value);
        // Single requires exactly one button whose label equals the answer; tapping it passes the
        // gate.
        Tap(At(gate.Find("buttons").Cast<Transform>().Single(b => b.Find("label").GetComponent<TMPro.TextMeshPro>().text == answer.ToString())));
        Assert.True(passed);
        // The gate object is destroyed once passed.
        Assert.True(gate == null);
    }

    [Fact]
    public void TouchEffectFollowsTheFirstFingerAndGoesHalfASecondAfterItLifts()
    {
        // The effect works through a camera on the TouchCamera object; its clones are placed under
        // that object.
        var effects = new GameObject("TouchCamera");
        effects.AddComponent<Camera>();
        var sparkle = new GameObject("Sparkle");
        // The sparkle is a template. It stays inactive and only its clone is used.
        sparkle.SetActive(false);
        effects.AddComponent<TouchEffect>().effectTouch = sparkle;
        // Fingers at −2 and 1: the clone follows finger 0, at −2, not the second one.
        Fingers(At(-2), At(1));
        var touch = effects.transform.Find("Sparkle(Clone)");
        Assert.Equal(-2f, touch.position.x, 3);
        // With one finger left it moves to x = 3.
        Fingers(At(3));
        Assert.Equal(3f, touch.position.x, 3);
        // After the lift the clone is still there at 0.4 s and gone by 0.6 s.
        Fingers();
        EngineHost.RunSeconds(0.4f);
        Assert.False(touch == null);
        EngineHost.RunSeconds(0.2f);
        Assert.True(touch == null);
    }

    /// <summary>A level button as the map scene holds it: lock and reward icons, the animation it plays.</summary>
    private static VV_Level Level(string name)
    {
        var go = new GameObject(name);
        // Inactive while its fields are set, so VV_Level wakes with them already filled.
        go.SetActive(false);
        var level = go.AddComponent<VV_Level>();
        var animation = go.AddComponent<Animation>();
        // A 1 s clip; the map animation test counts on this length.
        animation.clip = new AnimationClip { length = 1 };
        foreach (var part in new[] { "Lock", "Reward" })
        {
            var icon = new GameObject(part);
            icon.transform.SetParent(go.transform, false);
            // Lock, Reward and Animation are non-public instance fields of VV_Level, filled by
            // reflection.
            typeof(VV_Level).GetField(part, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(level, icon);
        }
        typeof(VV_Level).GetField("Animation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(level, animation);
        go.SetActive(true);
        return level;
    }

    [Fact]
    public void AWatchedLevelIsFreeForTheRemoteMinutesThenOffersItsRewardAgain()
    {
        if (Launch.Again(this, nameof(AWatchedLevelIsFreeForTheRemoteMinutesThenOffersItsRewardAgain))) return;
        // Remote settings: reward games "111", 120 free minutes, country DE. The callback passed
        // to Boot writes the matching prefs.
        AdToolkitTests.Boot(AdToolkitTests.Enabled + ", \"rennovia_goo_ad_rewardGames\": \"111\", \"rennovia_goo_ad_countMinutesOfFreeContent\": 120, " +
            "\"rennovia_all_ad_userCountry\": \"DE\"", () =>
        {
            PlayerPrefs.SetString("Total/RewardedGames", "111");
            // Rewards taken 125, 30 and 125 minutes ago: for levels 0 and 2 this is past the 120
            // free minutes, for level 1 it is inside them.
            foreach (var (i, minutes) in new[] { (0, 125), (1, 30), (2, 125) })
                PlayerPrefs.SetString("Total/RewardedTime" + i, System.DateTime.Now.AddMinutes(-minutes).ToString());
        });
        // Levels 0 (free time over) and 1 (still free) on the map, button 2's reward icon, the icons of the map's button 0.
        var map = new GameObject("Levels");
        // The checker stays inactive until its Levels list is filled.
        map.SetActive(false);
        var levels = map.AddComponent<VV_RewardOrLockChecker>().Levels;
        levels.AddRange(new[] { Level("L0"), Level("L1") });
        map.SetActive(true);
        var button = new GameObject("L2");
        var reward = new GameObject("reward");
        reward.SetActive(false);
        reward.transform.SetParent(button.transform, false);
        // This FSM action checks the reward icon of the "L2" button with index 2.
        new GameObject("Check").AddComponent<PlayMakerFSM>().Fsm.AddState("Check", new RZ_CheckRewardIco { game = button, index = 2 });
        var icons = new GameObject("Map").AddComponent<AN_InAppAdsModeCheck>();
        new GameObject("Button0").transform.SetParent(icons.transform, false);
        EngineHost.RunFrame();

        // Level 0, whose free time is over, shows its reward icon again; level 1 does not.
        Assert.Equal(new[] { true, false }, levels.Select(l => l.transform.Find("Reward").gameObject.activeSelf));
        // Level 1 is still free, so its lock is hidden too.
        Assert.False(levels[1].transform.Find("Lock").gameObject.activeSelf);
        Assert.True(reward.activeSelf);
        // The expired time of level 0 is removed from the prefs.
        Assert.False(PlayerPrefs.HasKey("Total/RewardedTime0"));
    }

    [Fact]
    public void TheMapKeepsStartingTheAnimationsOfItsTwoLevels()
    {
        if (Launch.Again(this, nameof(TheMapKeepsStartingTheAnimationsOfItsTwoLevels))) return;
        var map = new GameObject("Levels");
        map.SetActive(false);
        // The same two-level map as the reward test, this time without remote settings.
        var levels = map.AddComponent<VV_RewardOrLockChecker>().Levels;
        levels.AddRange(new[] { Level("L0"), Level("L1") });
        map.SetActive(true);
        map.AddComponent<VV_StartRandomAnimation>();

        // Each level plays its 1 s clip once on its own; the map starts one every 0.5 s, so its third start, at 1 s, plays one again.
        Assert.True(System.Threading.Tasks.Task.Run(() => EngineHost.RunSeconds(1.2f)).Wait(10000));
        Assert.Contains(levels, l => l.IsPlaying);
    }

    [Fact]
    public void OnTheShippedRemoteSettingsEachLevelButtonChecksItsRewardBadge()
    {
        if (Launch.Again(this, nameof(OnTheShippedRemoteSettingsEachLevelButtonChecksItsRewardBadge))) return;
        // The shipped RemoteSettings.json from the game's Resources, instead of values written by
        // the test.
        RemoteSettings.settingsFile = Path.Combine(Game, "Resources", "RemoteSettings.json");
        new GameObject("RN_InitAds").AddComponent<RN_InitAds>();
        // 2.1 s for the ad setup to finish before the check runs.
        EngineHost.RunSeconds(2.1f);
        var fsm = new GameObject("Check").AddComponent<PlayMakerFSM>();
        // Level 16 reaches "Checked" only when its check finishes with FINISHED.
        fsm.Fsm.AddState("Check", new RZ_CheckRewardIco { game = new GameObject("L16"), index = 16 }).AddTransition("FINISHED", "Checked");
        fsm.Fsm.AddState("Checked");
        EngineHost.RunFrame();
        Assert.Equal("Checked", fsm.Fsm.ActiveStateName);
    }

    [Fact]
    public void InfoButtonFadesTheScreenOutOpensTheInfoViewFadesBackInAndOpensItAgainOnceClosed()
    {
        var container = new GameObject("UIContainer");
        var info = Button<InfoButton>(-3);
        // Default settings and no gate, so a tap goes straight to the fade.
        info.infoSettings = new InfoButton.InfoButtonSettings();
        info.widgetSettings.parentalGate = false;
        EngineHost.RunFrame();
        Tap(At(-3));
        // RunUntil runs for at most 2 s and returns true as soon as the view exists.
        Assert.True(EngineHost.RunUntil(() => container.transform.Find("InfoUIViewControl") != null, 2));
        // The fader is a GUITexture created on its own object under that name.
        var fader = GameObject.Find("_fvtAuto_MgScreenFader").GetComponent<GUITexture>();
        Assert.True(fader.enabled);
        // During the fade the mode holds both flags, InfoView | FadingView.
        Assert.Equal(CyreDorUIViewMode.InfoView | CyreDorUIViewMode.FadingView, AppState.instance.uiViewMode);
        // By 0.6 s the fade back has ended: the fader is off and only InfoView remains.
        EngineHost.RunSeconds(0.6f);
        Assert.False(fader.enabled);
        Assert.Equal(CyreDorUIViewMode.InfoView, AppState.instance.uiViewMode);

        var view = container.transform.Find("InfoUIViewControl");
        Tap(At(view.Find("close")));
        EngineHost.RunSeconds(0.4f);
        Assert.True(view == null);
        Assert.Equal(CyreDorUIViewMode.None, AppState.instance.uiViewMode);
        // After the close the same button opens the view again.
        Tap(At(-3));
        Assert.True(EngineHost.RunUntil(() => container.transform.Find("InfoUIViewControl") != null, 2));
    }

    [Fact]
    public void ExitFormCountsItsOpeningAndItsExitAnswerQuitsTheGame()
    {
        // The exit form prefab is loaded from Resources and instantiated directly.
        var form = Object.Instantiate(Resources.Load<GameObject>("UI/ExitFormUIView")).transform;
        EngineHost.RunFrame();
        // While the form is open, the mode is DummyView.
        Assert.Equal(CyreDorUIViewMode.DummyView, AppState.instance.uiViewMode);
        Tap(At(form.Find("exit")));
        Assert.True(EngineHost.QuitRequested);
        // Only events whose names end in "butExit" are kept: "open" on creation, "exit" on the
        // answer.
        Assert.Equal(new object[] { "open", "exit" }, Analytics.events.Where(e => e.name.EndsWith("butExit")).Select(e => e.parameters["action"]));
    }

    [Fact]
    public void LaunchCountAndMinutesSinceTheFirstLaunchGoWithTheCountryPlayTimeDecidesThePlayersCategoryAndEachPauseAddsTheSession()
    {
        if (Launch.Again(this, nameof(LaunchCountAndMinutesSinceTheFirstLaunchGoWithTheCountryPlayTimeDecidesThePlayersCategoryAndEachPauseAddsTheSession))) return;
        var prefs = MgLocalPrefs.instance;
        // Four launches before this one; the time of the first launch is 90 minutes back, in
        // minutes from Ticks / TicksToMinutes; 50 minutes played so far.
        prefs.SetInt("CurrentGameLaunchCount", 4);
        prefs.SetInt("TimeFristLaunchInMinutes", (int)(System.DateTime.Now.Ticks / RennoviaSomeAnalytics.TicksToMinutes) - 90);
        prefs.SetInt("TotalGameTimeInMinutes", 50);
        // Save(true) writes the values before the boot reads them.
        prefs.Save(true);
        // Inputs for the category: 50 minutes played, thresholds timeW1 30 and timeW2 60, DE in
        // countriesRich; with these the category is possiblyPaying.
        Remote("\"rennovia_all_ad_userCountry\": \"DE\", \"rennovia_all_ad_configMonetisation\": {\"timeX\": 0, \"timeW1\": 30, \"timeW2\": 60, " +
            "\"countriesConditionallyPoor\": [], \"countriesConditionallyRich\": [], \"countriesRich\": [\"DE\"]}");
        Boot();
        EngineHost.RunSeconds(2.5f);

        var country = Events("rennovia_goo_ad_userCountry").Single();
        // This launch is counted as the fifth, both in the event and in the saved prefs.
        Assert.Equal(5, country["gameLaunchNumber"]);
        // 90 or 91: a minute boundary can pass during the test.
        Assert.InRange((int)country["minutesAfterFirstLaunch"], 90, 91);
        Assert.Equal("possiblyPaying", Events("rennovia_goo_ad_userCategory").Single()["category"]);
        Assert.Equal("5", MgLocalPrefs.instance["CurrentGameLaunchCount"]);
        // The graphics API event is sent once per start.
        Assert.Single(Events("exp_rennovia_goo_ot_graphicsAPI"));

        // The session is timed on the device clock: started 15.5 minutes ago, its whole minutes join the total as the game
        // goes to the background, and the return starts a new session.
        typeof(RennoviaSomeAnalytics).GetField("_timeSessionsStart", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, System.DateTime.Now.AddMinutes(-15.5).Ticks);
        EngineHost.Pause(true);
        // Only whole minutes count: 50 + 15 = 65, stored as the string "65".
        Assert.Equal("65", MgLocalPrefs.instance["TotalGameTimeInMinutes"]);
        EngineHost.Pause(false);
        // After the return the total in memory also reads 65.
        Assert.Equal(65, RennoviaSomeAnalytics.TotalInGameTime);
    }

    [Fact]
    public void AnalyticsActionsSendTheirEventsWithTheirValues()
    {
        // This FsmString receives the composed event name from AN_CustomAnalEvent.
        var key = new FsmString("key");
        new GameObject("Menu").AddComponent<PlayMakerFSM>().Fsm.AddState("Send",
            new UAnalCustomEvent { eventName = "Play_Fish_Game" },
            new UAnalUniversalCustomEvent { eventName = "Menu", parametr = UAnalParameters.action, parametrValue = "open" },
            new AN_CustomAnalEvent { Topic = "menu", EventName = "play", Key = key, EventParam2 = new FsmString[] { "game" }, EventValue2 = new FsmString[] { "fish" } },
            new RZ_SendAnalyticsEvent { eventName = "start", parametr = "game", parametrValue = "fish", checkFirstLaunch = true });
        EngineHost.RunFrame();

        // Topic "menu" and name "play" become "app_goo_menu_play".
        Assert.Equal("app_goo_menu_play", key.Value);
        // Each event is written as its name and parameters, with sendTime left out because it
        // changes. "Play_Fish_Game" is split at its first underscore into "Play" and
        // gameName=Fish_Game; the universal event gets "Android_" before its name; the custom
        // event adds appVersion; with checkFirstLaunch on, the last name gets "1_" in front.
        Assert.Equal(new[] { "Play gameName=Fish_Game", "Android_Menu action=open", "app_goo_menu_play appVersion=1.0 game=fish", "1_start game=fish" },
            Analytics.events.Select(e => string.Join(" ", new[] { e.name }.Concat(e.parameters.Where(p => p.Key != "sendTime").Select(p => p.Key + "=" + p.Value)))));
    }

    [Fact]
    public void TheGameStartsInTheDeviceLanguageAndThePickersChoiceIsTheLanguageOfTheNextStart()
    {
        // Russian is the device language, so the first start is in Russian.
        Application.systemLanguage = SystemLanguage.Russian;
        Boot();
        // The language picker of the menu: a button per language, each with its label.
        var picker = new GameObject("Languages");
        // Inactive until all language buttons exist, so Total_SetLanguage finds them when it
        // wakes.
        picker.SetActive(false);
        foreach (var code in new[] { "de", "ru", "zh", "zh_tw" })
        {
            var button = new GameObject(code);
            button.transform.SetParent(picker.transform, false);
            button.AddComponent<RectTransform>();
            button.AddComponent<BoxCollider>();
            new GameObject("Text").AddComponent<TMPro.TextMeshPro>().transform.SetParent(button.transform, false);
        }
        var languages = picker.AddComponent<Total_SetLanguage>();
        picker.SetActive(true);
        var slogan = new GameObject("Slogan");
        // Slogan children in the order RU, DE; Slogans() reports their visibility in that order.
        foreach (var code in new[] { "RU", "DE" }) new GameObject("slogan_" + code).transform.SetParent(slogan.transform, false);
        var sloganSwitcher = slogan.AddComponent<PE_SetSloganLang>();
        // The switcher looks for a child named "slogan_" plus the language code, upper-cased
        // because ToUpper is set.
        sloganSwitcher.strNameUniversal = "slogan_";
        sloganSwitcher.ToUpper = true;
        var lang = new FsmString("lang");
        var native = new FsmBool("native");
        var menu = new GameObject("Menu").AddComponent<PlayMakerFSM>();
        // PE_GetLang gives the code, CheckSystemLanguage tells whether it is in the list uk, ru,
        // and RZ_CheckSpecificLanguage sends "specific" for this language.
        menu.Fsm.AddState("Lang", new PE_GetLang { stringVariable = lang }, new CheckSystemLanguage { languages = new FsmString[] { "uk", "ru" }, storeValue = native },
            new RZ_CheckSpecificLanguage { specificLanguage = FsmEvent.GetFsmEvent("specific") }).AddTransition("specific", "Specific");
        menu.Fsm.AddState("Specific");
        EngineHost.RunFrame();
        (Color, bool) Button(string code)
        {
            var button = picker.transform.Find(code);
            return (button.Find("Text").GetComponent<TMPro.TextMeshPro>().color, button.GetComponent<BoxCollider>().enabled);
        }
        bool[] Slogans() { return slogan.transform.Cast<Transform>().Select(t => t.gameObject.activeSelf).ToArray(); }
        // For Russian: "RU", true, and the move to "Specific".
        Assert.Equal(("RU", true, "Specific"), (lang.Value, native.Value, menu.Fsm.ActiveStateName));
        Assert.Equal(new[] { true, false }, Slogans());
        Assert.Equal("ru", I2.Loc.LocalizationManager.CurrentLanguageCode);
        // The current language's button is yellow with its collider off, so it cannot be picked
        // again.
        Assert.Equal((Color.yellow, false), Button("ru"));

        // Picking German sets German as current: its button turns yellow and disabled, Russian's
        // turns white and enabled again.
        languages.SetLang(picker.transform.Find("de").gameObject);
        Assert.Equal((Color.white, true), Button("ru"));
        Assert.Equal((Color.yellow, false), Button("de"));
        Assert.Equal("de", I2.Loc.LocalizationManager.CurrentLanguageCode);
        // Both global language strings follow the pick.
        Assert.Equal(("de", "de"), (FsmVariables.GlobalVariables.FindFsmString("FF2/AppLangForTextOnly").Value, FsmVariables.GlobalVariables.FindFsmString("FunnyFoods/AppLang").Value));
        // The slogan changes on the next frame, not at the pick itself.
        EngineHost.RunFrame();
        Assert.Equal(new[] { false, true }, Slogans());

        // AppState is released and booted again: the new start is in German, not in the device's
        // Russian.
        AppState.Release();
        EngineHost.RunFrame();
        Boot();
        Assert.Equal(CyreDorUILang.de, AppState.instance.currentLang);
    }

    [Fact]
    public void APressedButtonGrowsThenWobblesWithAClickAndActsWhenTheWobbleEndsButNotWhenTheFingerSlidesOff()
    {
        InputMT.Run();
        var view = new GameObject("infoUIView");
        var button = Button<CloseUIView>(3, view.transform).transform;
        EngineHost.RunFrame();
        // Mouse held on the button at 3: the button grows to 1.01.
        Input.SetMouse(At(3), true);
        EngineHost.RunFrame();
        Assert.Equal(new Vector3(1.01f, 1.01f, 1), button.localScale);
        // Sliding off while held takes the scale back to 1.
        Input.SetMouse(At(-3), true);
        EngineHost.RunFrame();
        Assert.Equal(Vector3.one, button.localScale);
        // Releasing off the button does nothing, even after 0.5 s.
        Input.SetMouse(At(-3), false);
        EngineHost.RunSeconds(0.5f);
        Assert.False(view == null);

        Input.SetMouse(At(3), true);
        EngineHost.RunFrame();
        Input.SetMouse(At(3), false);
        EngineHost.RunFrame();
        // A press and release on the button plays the "SingleClick" clip on the "_auto_AudioClick"
        // object.
        var click = GameObject.Find("_auto_AudioClick").GetComponent<AudioSource>();
        Assert.True(click.isPlaying && click.clip.name == "SingleClick");
        // The wobble stretches the button: x above 1 while y is below 1.
        Assert.True(button.localScale.x > 1 && button.localScale.y < 1);
        // The view is still there at 0.25 s and gone by 0.35 s, so the action comes when the
        // wobble ends.
        EngineHost.RunSeconds(0.25f);
        Assert.False(view == null);
        EngineHost.RunSeconds(0.1f);
        Assert.True(view == null);
    }

    /// <summary>A two-finger swipe down: the parental gate in English.</summary>
    private static void SwipeDown()
    {
        // Fingers at x 900 and 1000 move from y 800 to 400 in steps of 50, nine frames of two
        // fingers.
        for (var y = 800; y >= 400; y -= 50) Fingers(new Vector3(900, y), new Vector3(1000, y));
        // Lifting the fingers and one more frame finish the gesture.
        Fingers();
        EngineHost.RunFrame();
    }

    [Fact]
    public void FullVersionButtonOpensTheFullVersionsStorePageAndOnceInstalledTheGameSwitchesToItAtStartIfTheRemoteFlagSaysSo()
    {
        Boot();
        var container = new GameObject("UIContainer");
        // A broadcast with the container as target builds the full-version view inside it.
        Messenger.Broadcast<GameObject, GameObject>("mg_gfvCreateUIView", container, null);
        var view = container.transform.Find("getFullVersionUIView");
        Tap(At(view.Find("getFullVersion")));
        EngineHost.RunSeconds(0.4f);
        // The store link is behind the gate; the swipe passes it, the page opens and the view
        // closes.
        SwipeDown();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("market://details?id=com.example.game", Application.openedUrls.Last());
        Assert.True(view == null);

        // From here the full version counts as installed on the device.
        Device.installedApps.Add("com.example.game");
        // Flag false, then true: only with true does the controller switch to the installed app
        // and quit.
        for (var flag = 0; flag < 2; flag++)
        {
            Remote("\"rennovia_goo_fvs_enable\": " + (flag == 1 ? "true" : "false"));
            // The old controller is released and a frame passes, so each pass starts a fresh
            // controller that reads the new flag.
            FVTSwitchAppController.Release();
            EngineHost.RunFrame();
            new GameObject("FVTSwitchAppController").AddComponent<FVTSwitchAppController>();
            EngineHost.RunFrames(10);
            Assert.Equal(flag == 1, EngineHost.QuitRequested);
        }
        // Only the true pass opens the full version, once, with one analytics event.
        Assert.Equal(new[] { "com.example.game" }, Device.openedApps);
        Assert.Single(Events("rennovia_all_fvs_open"));
    }

    [Fact]
    public void TheFullVersionInstalledWhileTheGameIsAwayTakesOverOnItsReturn()
    {
        Remote("\"rennovia_goo_fvs_enable\": true");
        new GameObject("FVTSwitchAppController").AddComponent<FVTSwitchAppController>();
        EngineHost.RunFrames(10);
        // The app goes to the background, the full version is installed, and it comes back.
        EngineHost.Pause(true);
        Device.installedApps.Add("com.example.game");
        EngineHost.Pause(false);
        EngineHost.RunFrames(10);
        // On the return the controller sees the installed app and opens it.
        Assert.Equal(new[] { "com.example.game" }, Device.openedApps);
    }

    [Fact]
    public void LinkButtonsOpenTheirPagesTheSupportMailAndAnInstalledApp()
    {
        if (Launch.Again(this, nameof(LinkButtonsOpenTheirPagesTheSupportMailAndAnInstalledApp))) return;
        // Port 0 lets the storage server take any free port; both storage endpoints point at it.
        using var storage = StorageServer.Start(StorageServer.DataFolder, 0);
        StorageServices.StorageServicesSettings.instance.ovhEndpoint = StorageServices.StorageServicesSettings.instance.azureBlobEndpoint = storage.BaseUrl;
        // Config version 2 for both remote configs, read by the boot below.
        Remote("\"rennovia_all_ac_configVersion\": 2, \"rennovia_all_ai_configVersion\": 2");
        Boot();
        // The link buttons are built without the gate, so a tap acts directly.
        T Link<T>(float x) where T : ButtonWidget
        {
            var link = Button<T>(x);
            link.widgetSettings.parentalGate = false;
            return link;
        }
        Link<UriOpenButton>(-6).defaultUri = "https://kids.example/privacy";
        Link<SupportButton>(-4);
        Link<DevPageButton>(-2);
        Link<UrlHomeButton>(2);
        // This app button keeps its default gate setting; its tap below opens the app directly.
        var app = Button<OpenAppLinkButtonPlayable>(4);
        app.appKey = "sampleapp";
        app.localAppLink = new GameObject("Open");
        // The app named by appKey is installed.
        Device.installedApps.Add("com.example.sampleapp");
        EngineHost.RunFrames(3);
        // The taps happen in this order, so the last four opened URLs come in the same order: ^4
        // is the privacy page, ^3 the mail, the last two the developer page and the home page.
        foreach (var x in new[] { -6f, -4, -2, 2 })
        {
            Tap(At(x));
            EngineHost.RunSeconds(0.4f);
        }
        Assert.Equal("https://kids.example/privacy", Application.openedUrls[^4]);
        // The support mail is a mailto link with a subject and a body; the body holds the game's
        // bundle id, escaped.
        Assert.StartsWith("mailto:support@appstudio.example?subject=Support%20for%3A%20Game&body=", Application.openedUrls[^3]);
        Assert.Contains("BUNDLE%3A%20com.example.game", Application.openedUrls[^3]);
        Assert.Equal(new[] { "https://play.google.com/store/apps/dev?id=DEVELOPER_ID", "http://kidsstudio.example" }, Application.openedUrls.TakeLast(2));
        // The developer page button reports its creation, the touch and the open.
        Assert.Equal(new object[] { "create", "touch", "open" }, Events("DevPageButton").Select(e => e["action"]));

        // Because the app is installed, its "Open" object is active.
        Assert.True(app.localAppLink.activeSelf);
        Tap(At(4));
        EngineHost.RunSeconds(0.4f);
        // The tap opens the installed app instead of a store page.
        Assert.Equal(new[] { "com.example.sampleapp" }, Device.openedApps);
    }

    [Fact]
    public void PushScreenShowsItsBannerAndItsButtonOpensThePromotedAppsStorePageThenTheFirstScene()
    {
        Boot();
        SceneManager.Register("Push", () =>
        {
            // The push scene builds a camera that fits its size to the screen, a banner that takes
            // the push texture, and an open button with a large collider.
            MainCamera().gameObject.AddComponent<MagePushAdaptiveSize>();
            var banner = new GameObject("Banner");
            banner.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
            banner.AddComponent<MagePushGetTexure>();
            var open = new GameObject("Open");
            open.AddComponent<BoxCollider>().size = new Vector3(200, 100, 1);
            open.AddComponent<MagePushOpenButton>();
        });
        // The push service keeps the message's app and banner, then shows the push scene.
        PushNotificationState.bundleID = "com.example.sampleapp";
        PushNotificationState.paidBundleID = "com.example.sampleapp.full";
        PushNotificationState.banner = new Texture2D(4, 2) { name = "push" };
        SceneManager.LoadScene("Push");
        EngineHost.RunFrames(2);
        // The expected orthographic size works out to about 412.5, checked to three decimals.
        Assert.Equal(1.333333f * 550 / (16f / 9), Camera.main.orthographicSize, 3);
        Assert.Equal("push", GameObject.Find("Banner").GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);

        // The open button covers the middle, so a tap at 0 hits it; the gate follows.
        Tap(At(0));
        EngineHost.RunSeconds(0.4f);
        SwipeDown();
        EngineHost.RunFrames(2);
        // The promoted app's store page opens with a referrer.
        Assert.Equal("market://details?id=com.example.sampleapp&referrer=utm_source%3DPush%26utm_medium%3DAPP%26utm_campaign%3Dgame", Application.openedUrls.Last());
        // After the store page the game goes back to StartScreen and clears the promoted app's id.
        Assert.Equal("StartScreen", SceneManager.GetActiveScene().name);
        Assert.Equal("", PushNotificationState.bundleID);
    }

    [Fact]
    public void DebugConsoleOpensOnATapElsewhereAndBackAndShowsTheLog()
    {
        var console = new GameObject("DebugGUI").AddComponent<DebugGUI>();
        // The warning is logged before the console opens, so it is in the list.
        Debug.LogWarning("the apple does not fall");
        // Taps at 0, 3 and 0 open the main window.
        foreach (var x in new[] { 0f, 3, 0 }) Tap(At(x));
        Assert.True(console.wndMain.is_visible);
        foreach (var button in new[] { "Logs", "the apple does not fall", "Pause" })
        {
            // clickedButton stands for an immediate-mode GUI button press in the next frame: the
            // logs window, then the log line, then pause.
            GUI.clickedButton = button;
            EngineHost.RunFrame();
        }
        Assert.True(console.wndLogs.is_visible);
        // Clicking the log line shows its text in the infobox, in the warning colour.
        Assert.StartsWith("the apple does not fall", console.wndInfobox.content);
        Assert.Equal(DebugGUI.Log.color_warning, (Color32)console.wndInfobox.color);
        // Pause sets the time scale to 0.
        Assert.Equal(0f, Time.timeScale);
    }
}

using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using Xunit;

public class ActionsTests
{
    public ActionsTests()
    {
        EngineHost.Reset();
    }

    [Fact]
    public void FsmLoopsWithTheCounterActionThenMovesByTime()
    {
        var pm = new GameObject("Hand").AddComponent<PlayMakerFSM>();
        var index = pm.FsmVariables.Add(new FsmInt("index"));
        pm.Fsm.AddState("Count", new RZ_FOR { To = 3, Index = index, loop = FsmEvent.GetFsmEvent("loop"), exit = FsmEvent.GetFsmEvent("exit"), ResetIndexOnExit = false })
            .AddTransition("loop", "Again").AddTransition("exit", "Move");
        pm.Fsm.AddState("Again", new RM_WaitFrames { frames = 1 }).AddTransition("FINISHED", "Count");
        pm.Fsm.AddState("Move", new MoveToPositionByTime { gameObject = new FsmOwnerDefault(), Xpos = 5f, time = 1f, FinishEv = FsmEvent.GetFsmEvent("done") })
            .AddTransition("done", "Done");
        pm.Fsm.AddState("Done");

        EngineHost.RunSeconds(0.5f);
        Assert.Equal("Move", pm.Fsm.ActiveStateName);
        Assert.Equal(2, index.Value);
        Assert.InRange(pm.transform.position.x, 0.1f, 4.9f);

        EngineHost.RunSeconds(1f);
        Assert.Equal("Done", pm.Fsm.ActiveStateName);
        Assert.Equal(5f, pm.transform.position.x);
    }

    [Fact]
    public void TapOnAColliderReachesTheGamesTouchReceiver()
    {
        Resources.root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(Resources.root, "Sounds"));
        File.WriteAllBytes(Path.Combine(Resources.root, "Sounds", "pop.wav"), new byte[0]);
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);

        var cracker = new GameObject("Cracker");
        cracker.AddComponent<BoxCollider>();
        var exploser = cracker.AddComponent<RZ_FirecrackerExploser>();
        exploser.soundName = "pop";
        exploser.volume = 1f;
        var speed = cracker.AddComponent<PlayMakerFSM>().FsmVariables.Add(new FsmFloat("yspd"));
        InputMT.Run();
        EngineHost.RunFrame();

        Input.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), true);
        EngineHost.RunFrames(2);
        Assert.Equal(400f, speed.Value);
        Assert.Null(cracker.GetComponent<Collider>());
        var sound = camera.transform.Find("Audio:pop");
        Assert.NotNull(sound);
        Assert.True(sound.GetComponent<AudioSource>().isPlaying);

        EngineHost.RunSeconds(1.2f);
        Assert.True(sound == null);
    }

    private static Camera MainCamera()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        return camera;
    }

    private static Animation Animated(string name, string clip, float length)
    {
        var animation = new GameObject(name).AddComponent<Animation>();
        animation.AddClip(new AnimationClip { name = clip, length = length }, clip);
        return animation;
    }

    private static FsmOwnerDefault Target(Component c) { return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = c.gameObject }; }

    [Fact]
    public void SoundActionsWaitForTheirSoundAndStartItOnce()
    {
        Resources.root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(Resources.root, "Sounds"));
        foreach (var sound in new[] { "pop", "wave", "high_bark" }) File.WriteAllBytes(Path.Combine(Resources.root, "Sounds", sound + ".wav"), new byte[0]);
        var camera = MainCamera();
        var dog = Animated("Dog", "wave", 0.5f);
        var pups = new[] { Animated("Pup1", "bark", 0.5f), Animated("Pup2", "bark", 0.5f) };
        var pm = dog.gameObject.AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Clip", new PlayAudioClip { clipName = "pop", finishEvent = FsmEvent.GetFsmEvent("played") }).AddTransition("played", "Wave");
        pm.Fsm.AddState("Wave", new PlayWithSound { animationName = "wave", waitForEndAnim = true, finishEvent = FsmEvent.GetFsmEvent("end") }).AddTransition("end", "Bark");
        pm.Fsm.AddState("Bark", pups.Select(p => new RZ_PlayWithSound { gameObject = Target(p), animName = "bark", highLowMedium = "high_" }).ToArray())
            .AddTransition("FINISHED", "Bundle");
        pm.Fsm.AddState("Bundle", new Total_GetSoundFromBandle { soundName = "apple" }).AddTransition("FINISHED", "Done");
        pm.Fsm.AddState("Done");
        var voice = new GameObject("Voice");
        var source = voice.AddComponent<AudioSource>();
        source.clip = AN_SoundLoader.GetAudioclip("pop");
        source.Play();
        voice.AddComponent<PlayMakerFSM>().Fsm.AddState("Wait", new IsAudioPlaying());

        // pop plays 1 s, the dog waves 0.5 s; the pups bark one sound; without a sound bundle the state goes on.
        EngineHost.RunSeconds(0.9f);
        Assert.Equal("Clip", pm.Fsm.ActiveStateName);
        Assert.True(voice != null);
        EngineHost.RunSeconds(0.3f);
        Assert.Equal("Wave", pm.Fsm.ActiveStateName);
        Assert.True(voice == null);
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("Done", pm.Fsm.ActiveStateName);
        Assert.False(dog.isPlaying);
        Assert.Single(camera.transform.Cast<Transform>(), t => t.name == "Audio:high_bark");
    }

    [Fact]
    public void FlowActionsWaitForTheAnimationTheNextHalfBeatAndTheMiddleOfEachThrow()
    {
        MainCamera();
        var train = new GameObject("Train");
        new GameObject("Mystery") { tag = "MisteryPos" }.transform.SetParent(train.transform);
        var ball = Animated("Ball", "wave", 0.2f);
        ball.transform.SetParent(train.transform);
        ball.Play("wave");
        var pm = ball.gameObject.AddComponent<PlayMakerFSM>();
        var after = pm.FsmVariables.Add(new FsmString("after"));
        var rest = pm.FsmVariables.Add(new FsmString("rest"));
        var secondary = pm.FsmVariables.Add(new FsmBool("secondary"));
        pm.Fsm.AddState("Read", new RZ_GetSubstringBeforeAfterSeporator { inputStr = "apple::red", seporator = "::", outputStr = after },
            new RM_GetSubstringBeforeAfterSeporator { inputStr = "pear::green", seporator = "::", outputStr = rest },
            new RM_Train_CheckIfSecondary { isSecondery = secondary }).AddTransition("FINISHED", "Wait");
        pm.Fsm.AddState("Wait", new RZ_AnimationIsPlayingWithName { AnimName = "wave", everyFrame = true, isNotPlaying = FsmEvent.GetFsmEvent("stopped") })
            .AddTransition("stopped", "Beat");
        pm.Fsm.AddState("Beat", new TaktChecker { startTime = 0.1f, taktLength = 1f }).AddTransition("FINISHED", "Throw");
        pm.Fsm.AddState("Throw", new RZ_MoveByCurve { TargetPosition = new Vector3(2, 0, -5), Gravity = 10f, Height = 1f, FinishEvent = FsmEvent.GetFsmEvent("landed") })
            .AddTransition("landed", "Landed");
        pm.Fsm.AddState("Landed");
        pm.Fsm.AddGlobalTransition("throw", "Throw");

        // The ball's train has a mystery place beside it; its wave ends at 0.2 s, the half beats fall at 0.1, 0.6...
        Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Beat", 0.3f));
        Assert.Equal(new[] { "red", "green" }, new[] { after.Value, rest.Value });
        Assert.True(secondary.Value);
        Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Throw", 1f));
        Assert.InRange(Time.timeSinceLevelLoad, 0.6f, 0.64f);

        // A throw of 0.89 s: at 0.7 s the ball is past the middle and on the target's depth, the second time too.
        for (var i = 0; i < 2; i++)
        {
            ball.transform.position = Vector3.zero;
            pm.Fsm.Event("throw");
            EngineHost.RunSeconds(0.7f);
            Assert.Equal(-5f, ball.transform.position.z);
            Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Landed", 0.3f));
        }
    }

    /// <summary>A food prefab as Prefabs/FOOD1 holds it: the root with its 2D collider, the model, and the mesh part with its gender tagger.</summary>
    private static void FoodPrefab(string name)
    {
        var root = new GameObject(name);
        root.AddComponent<PolygonCollider2D>();
        var model = new GameObject(name + "_MODEL");
        model.transform.SetParent(root.transform, false);
        var mesh = new GameObject("MESH");
        mesh.transform.SetParent(model.transform, false);
        mesh.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        mesh.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        mesh.AddComponent<SexTagger>();
        Resources.RegisterPrefab("Prefabs/FOOD1/" + name, root);
    }

    /// <summary>An object with its first child and that child's first child (the last named as given).</summary>
    private static GameObject ThreeLevels(string name, string last, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        var child = new GameObject("BODY");
        child.transform.SetParent(go.transform, false);
        new GameObject(last).transform.SetParent(child.transform, false);
        return go;
    }

    // The food alphabet and prefabs are built here: the game's own are not in the repository yet.
    [Fact]
    public void FoodIsLoadedByTheAlphabetLessTheExceptionsAndDrawnFromAllTheHolders()
    {
        Resources.root = AdToolkitTests.GameResources();
        Application.streamingAssetsPath = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "all_FoodAlphabet.json"), "{\"Letters\": [" +
            "{\"LetterName\": \"A\", \"FoodName\": \"APPLE\"}, {\"LetterName\": \"P\", \"FoodName\": \"PEAR\"}]}");
        FoodPrefab("APPLE");
        FoodPrefab("PEAR");
        var plate = new GameObject("Plate");
        var names = new GameObject("Names");
        foreach (var food in new[] { "APPLE", "PEAR" }) ThreeLevels(food, "GOLOVA", names.transform).transform.GetChild(0).GetChild(0).gameObject.AddComponent<SexTagger>();
        var table = new GameObject("Table");
        var pm = new GameObject("Level").AddComponent<PlayMakerFSM>();
        var exceptions = pm.FsmVariables.Add(new FsmArray("exceptions") { Values = new object[] { "APPLE" } });
        pm.Fsm.AddState("Alphabet", new DK_LoadFoodByLang { GameLang = "", loadFoodCount = 1, NoRandom = true, foodParentGO = Target(plate.transform),
            FsmEtalon = ThreeLevels("Etalon", "HEAD"), NameExceptions = exceptions }).AddTransition("FINISHED", "Draw");
        pm.Fsm.AddState("Draw", new RZ_FoodsLoad { NamesParent = Target(names.transform), NamesCount = 1, GameObjectsParent = Target(table.transform) })
            .AddTransition("FINISHED", "Loaded");
        pm.Fsm.AddState("Loaded");
        pm.Fsm.AddGlobalTransition("again", "Alphabet");

        UnityEngine.Random.InitState(2); // the draw of one of two holders falls on the second
        EngineHost.RunFrame();
        Assert.Equal("Loaded", pm.Fsm.ActiveStateName);
        Assert.Equal("PEAR", plate.transform.GetChild(0).name);
        Assert.Equal("PEAR", table.transform.GetChild(0).name);

        // A later round without exceptions: the apple comes back.
        exceptions.Values = new object[0];
        pm.Fsm.Event("again");
        Assert.Equal(new[] { "PEAR", "APPLE" }, plate.transform.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void HelpHandShowsItsHintWithACopyOfAChildlessTweenedFood()
    {
        PlayerPrefs.SetInt("FF1/HelpHand", 1);
        Resources.RegisterPrefab("Prefabs/HAND/PS_Wave", new GameObject("PS_Wave"));
        var level = new GameObject("Level");
        var food = new GameObject("CANDY");
        food.transform.SetParent(level.transform);
        food.AddComponent<iTween>();
        var hand = new GameObject("Hand");
        hand.transform.SetParent(level.transform);
        hand.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        var pm = hand.AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Hint", new DK_HelpHandControl { OriginalGO = food, ForceHand = true, OnlyTap = true, WaitForAnimEnd = false, AppearingTime = 0.2f,
            DisappearingTime = 0.2f, MoveFinishedAction = FsmEvent.GetFsmEvent("shown") }).AddTransition("shown", "Shown");
        pm.Fsm.AddState("Shown");

        // While the hand shows: the copy of the food, in its holder beside the hand.
        EngineHost.RunSeconds(0.4f);
        Assert.Contains(level.GetComponentsInChildren<Transform>(true), t => t.name == "CANDY" && t.parent.parent == level.transform);
        Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Shown", 2));
    }
}

/*
 * Runs the game's PlayMaker actions and scripts on the engine host one scenario at a time: each
 * test builds GameObjects, components and FSM states in code, advances the host by frames, by
 * seconds or until a condition holds, then checks state names, variables, transforms, materials,
 * particles and the Audio objects under the camera. xUnit makes a new instance for each test, so
 * the constructor's Reset clears the host before every scenario. Private helpers build the shared
 * shapes: three-level hierarchies, particle systems from serialized fields, animated objects,
 * owner targets and a fanfare flow.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FunnyFoods;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Host;

public class ActionsTests
{
    public ActionsTests()
    {
        Reset();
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

        // The counter's loop passes through Again, which waits one frame a round, so it is over
        // well before 0.5 s; the index must stay at 2 because ResetIndexOnExit is false, and the
        // object must be partway through its 1 s move to x = 5, at neither end.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("Move", pm.Fsm.ActiveStateName);
        Assert.Equal(2, index.Value);
        Assert.InRange(pm.transform.position.x, 0.1f, 4.9f);

        // One more second covers the rest of the 1 s move: the object ends exactly on x = 5 and
        // the done event has taken the FSM to Done.
        EngineHost.RunSeconds(1f);
        Assert.Equal("Done", pm.Fsm.ActiveStateName);
        Assert.Equal(5f, pm.transform.position.x);
    }

    [Fact]
    public void TapOnAColliderReachesTheGamesTouchReceiver()
    {
        // A fresh temporary folder as the Resources root, with an empty Sounds/pop.wav, gives the
        // exploser's sound name a file to load and keeps files of other tests out.
        Resources.root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(Resources.root, "Sounds"));
        File.WriteAllBytes(Path.Combine(Resources.root, "Sounds", "pop.wav"), new byte[0]);
        var camera = MainCamera();

        var cracker = new GameObject("Cracker");
        cracker.AddComponent<BoxCollider>();
        var exploser = cracker.AddComponent<RZ_FirecrackerExploser>();
        exploser.soundName = "pop";
        exploser.volume = 1f;
        var speed = cracker.AddComponent<PlayMakerFSM>().FsmVariables.Add(new FsmFloat("yspd"));
        InputMT.Run();
        EngineHost.RunFrame();

        Input.SetMouse(At(0), true);
        EngineHost.RunFrames(2);
        // Two frames after the press the exploser must have written 400 into the yspd variable of
        // the FSM on its object, removed the collider and started an Audio:pop object under the
        // camera.
        Assert.Equal(400f, speed.Value);
        Assert.Null(cracker.GetComponent<Collider>());
        var sound = camera.transform.Find("Audio:pop");
        Assert.NotNull(sound);
        Assert.True(sound.GetComponent<AudioSource>().isPlaying);

        EngineHost.RunSeconds(1.2f);
        // pop lasts 1 s here, so after 1.2 s its Audio object is destroyed; the check uses ==
        // because a destroyed Unity object equals null only through Unity's overloaded operator,
        // not for Assert.Null.
        Assert.True(sound == null);
    }

    /// <summary>An object with a child and a grandchild, as the food prefabs and their template are built.</summary>
    private static GameObject ThreeLevels(string name, string child = "Art", string last = "Mesh", Transform parent = null)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the root; worldPositionStays false keeps each level
        // at the local origin of the one above.
        go.transform.SetParent(parent, false);
        var middle = new GameObject(child);
        middle.transform.SetParent(go.transform, false);
        new GameObject(last).transform.SetParent(middle.transform, false);
        return go;
    }

    [Fact]
    public void FoodOfTheGameLanguageIsLoadedUnderItsParentWithItsLetterColliderAndClips()
    {
        // The food data is read from StreamingAssets under the host's Game folder.
        Application.streamingAssetsPath = Path.Combine(Game, "StreamingAssets");
        // The food's collider sits off its pivot; the template doubles its size.
        Resources.Load<GameObject>("Prefabs/FOOD1/WATERMELON").GetComponent<PolygonCollider2D>().offset = new Vector2(0.5f, 0.25f);
        var etalon = ThreeLevels("Etalon");
        etalon.transform.localScale = Vector3.one * 2;
        etalon.AddComponent<Animation>();
        var foods = new GameObject("Foods").AddComponent<PlayMakerFSM>();
        foods.Fsm.AddState("Load", new DK_LoadFoodByLang { GameLang = "ru", loadFoodCount = 1, foodParentGO = new FsmOwnerDefault(), FsmEtalon = etalon, NoRandom = true,
            loadCollider = DK_LoadFoodByLang.colliders.SphereCollider, Animations = new FsmArray { Values = new object[] { new AnimationClip { name = "jump", length = 0.5f } } } });

        // The Load state runs in the first frame; the one food it loads without random choice is
        // WATERMELON, and since foodParentGO defaults to the FSM's owner it lands under Foods,
        // where Find looks for it.
        EngineHost.RunFrame();
        var watermelon = foods.transform.Find("WATERMELON");
        var letter = watermelon.GetComponent<FoodLangManager>();
        Assert.Equal("А", letter.OriginalLetter);
        Assert.Equal("A", letter.TranslitLetter);
        // The sphere spans the food's collider, 1 unit wide, and sits where it does.
        Assert.Equal(0.5f, watermelon.GetComponent<SphereCollider>().radius);
        Assert.Equal(new Vector3(0.5f, 0.25f, -30), watermelon.GetComponent<SphereCollider>().center);
        // The extra clip plays by its name.
        Assert.True(watermelon.GetComponent<Animation>().Play("jump"));
    }

    [Fact]
    public void OutlineSetOnTheMaterialIsReadBackAsItsColour()
    {
        var food = new GameObject("Food");
        var renderer = food.AddComponent<MeshRenderer>();
        renderer.material = new Material(Shader.Find("Outlined/Diffuse")) { color = Color.white };
        var pm = food.AddComponent<PlayMakerFSM>();
        FsmFloat red = pm.FsmVariables.Add(new FsmFloat("red")), green = pm.FsmVariables.Add(new FsmFloat("green")), size = pm.FsmVariables.Add(new FsmFloat("size"));
        pm.Fsm.AddState("Outline", new ChangeShader { mat = renderer.material, OutlineColor = new Color(1f, 0.5f, 0f, 1f), OutlineSize = 0.2f }).AddTransition("FINISHED", "Read");
        pm.Fsm.AddState("Read", new GetOutlineShaderParameters { objs = new FsmGameObject[] { food }, OutlineR = red, OutlineG = green, OutlineSize = size });

        // Two frames take the FSM through Outline into Read; the reader must give back the red 1
        // and green 0.5 of the outline colour (1, 0.5, 0, 1) and the size 0.2 from the renderer's
        // material.
        EngineHost.RunFrames(2);
        Assert.Equal("Read", pm.Fsm.ActiveStateName);
        Assert.Equal(new[] { 1f, 0.5f, 0.2f }, new[] { red.Value, green.Value, size.Value });
    }

    /// <summary>A particle system as its prefab sets it (the serialized fields of its modules).</summary>
    private static ParticleSystem Particles(GameObject go, string modules)
    {
        var system = go.AddComponent<ParticleSystem>();
        // FromJsonOverwrite changes only the fields named in the JSON, so every other module
        // setting keeps the component's default.
        JsonUtility.FromJsonOverwrite(modules, system);
        return system;
    }

    [Fact]
    public void HelpHandFadesInWaitsForItsTapEffectToDieThenFadesOut()
    {
        var hand = new GameObject("HelpHand");
        hand.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent")) { color = Color.white };
        var effect = new GameObject("PS_Tap");
        effect.SetActive(false);
        // Not looping, it emits for 0.3 s and each particle lives 0.2 s, so once switched on the
        // effect stays alive about 0.5 s.
        Particles(effect, "{\"_loop\":false,\"_duration\":0.3,\"_startLifetime\":0.2}");
        var pm = hand.AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Help", new RZ_HelpHandControl { handControl = new FsmOwnerDefault(), OriginalGO = new GameObject("Food"), EffectGO = effect,
            appearanceTime = 0.1f, onlyTap = true, scaleTo = Vector3.one }).AddTransition("FINISHED", "Done");
        pm.Fsm.AddState("Done");

        // The hand fades in over appearanceTime 0.1 s, so by 0.2 s it is fully opaque and the tap
        // effect has been switched on.
        EngineHost.RunSeconds(0.2f);
        Assert.True(effect.activeSelf);
        Assert.Equal(1f, hand.GetComponent<Renderer>().material.color.a);
        // Within the next 0.6 s the effect's half second runs out and it is switched off again;
        // the hand then fades out, ending at alpha 0 with the action finished into Done.
        EngineHost.RunSeconds(0.6f);
        Assert.False(effect.activeSelf);
        Assert.Equal("Done", pm.Fsm.ActiveStateName);
        Assert.Equal(0f, hand.GetComponent<Renderer>().material.color.a);
    }

    [Fact]
    public void WaterFromTheValveWashesTheDirtOffTheDishItReaches()
    {
        // The hit count is kept in this object's name, starting at "0", which is why the test
        // later parses counter.name.
        var counter = new GameObject("0") { tag = "counter" };
        var valve = new GameObject("Valve").AddComponent<AudioSource>();
        var washing = new GameObject("Washing").AddComponent<AudioSource>();
        var water = new GameObject("Water");
        // Euler(90, 0, 0) turns the emitter's forward axis straight down, toward the dish placed 5
        // units below.
        water.transform.rotation = Quaternion.Euler(90, 0, 0);
        var stream = Particles(water, "{\"_startSpeed\":5,\"_emissionRate\":30,\"_startLifetime\":2,\"_collision\":true}");
        var washer = water.AddComponent<AddKaplya>();
        washer.ventil = valve.gameObject;
        washer.MoetGO = washing.gameObject;
        washer.counter = counter;
        var splash = new GameObject("Splash");
        splash.SetActive(false);
        splash.transform.SetParent(water.transform);
        water.AddComponent<Brizgi>();
        var dish = ThreeLevels("Dish");
        dish.transform.position = new Vector3(0, -5, 0);
        dish.AddComponent<BoxCollider>();
        var dirt = new GameObject("Dirt").AddComponent<MeshRenderer>();
        dirt.transform.SetParent(dish.transform.Find("Art/Mesh"));
        dirt.material = new Material(Shader.Find("Unlit/Transparent")) { color = Color.white };
        EngineHost.RunSeconds(0.1f);
        // Dirka is added after 0.1 s of emission and one more frame runs, so held counts the
        // particles already falling before the dish can be hit; the stream must keep growing after
        // that.
        dish.AddComponent<Dirka>().PS = water;
        EngineHost.RunFrame();
        var held = stream.particleCount;

        // At start speed 5 the first particles need about 0.9 s to fall the 4.5 units to the top
        // of the dish's unit box, so the first hit, seen as the name leaving "0", must come within
        // 1.5 s, with the splash shown and the valve's AudioSource disabled.
        Assert.True(EngineHost.RunUntil(() => counter.name != "0", 1.5f));
        Assert.True(stream.particleCount > held);
        Assert.True(splash.activeSelf);
        Assert.False(valve.enabled);
        EngineHost.RunSeconds(0.5f);
        var hits = int.Parse(counter.name);
        Assert.InRange(hits, 2, 30);
        // Each hit takes 1/130 of the dirt's alpha: for example 13 hits leave 1 − 13/130 = 0.9,
        // compared to three decimals, and the hits after the extra 0.5 s must number between 2 and
        // 30.
        Assert.Equal(1f - hits / 130f, dirt.material.color.a, 3);
    }

    [Fact]
    public void FanfaresOfTheSceneGoOnItsLoadAndAControllerOfAnUnloadedSceneHearsNoLaterLoad()
    {
        // The Game scene builds a Fanfares object with the controller and one Star child; Menu
        // builds only an object named Menu.
        SceneManager.Register("Game", () => new GameObject("Star").transform.SetParent(new GameObject("Fanfares").AddComponent<Total_fanfares_controller>().transform));
        SceneManager.Register("Menu", () => new GameObject("Menu"));
        var errors = new List<string>();
        // Only logs of type Exception are kept; the handler is removed in finally so that a
        // failing assertion does not leave it attached for later tests.
        Application.LogCallback log = (message, stack, type) => { if (type == LogType.Exception) errors.Add(message); };
        Application.logMessageReceived += log;
        try
        {
            SceneManager.LoadScene("Game");
            EngineHost.RunFrame();
            var fanfares = GameObject.Find("Fanfares").transform;
            // After one frame the Star built with the scene must be gone from under the
            // controller.
            Assert.Equal(0, fanfares.childCount);
            new GameObject("Balloon").transform.SetParent(fanfares);
            SceneManager.LoadScene("Menu");
            // Loading Menu unloads Game with its controller; the two frames run on a task with a
            // 10 s wait so that frames that never return fail the test instead of blocking it, and
            // no exception may be logged meanwhile.
            Assert.True(Task.Run(() => EngineHost.RunFrames(2)).Wait(10000));
            Assert.Empty(errors);
            Assert.NotNull(GameObject.Find("Menu"));
        }
        finally { Application.logMessageReceived -= log; }
    }

    [Fact]
    public void FoodIsTaggedWithItsGenderInTheGameLanguageAndTheFsmStoresIt()
    {
        // With the game language German, the banana is tagged SHE and the egg's result is IT;
        // useOwnerName puts the egg's result into its name, which is what the test reads.
        AppState.instance.currentLangStr = "de";
        var banana = new GameObject("Banana");
        banana.AddComponent<SexTagger>().thisGameElement = GameElements.Banana;
        var egg = new GameObject("Egg").AddComponent<SexTagger>();
        egg.thisGameElement = GameElements.Egg;
        egg.useOwnerName = true;
        var pm = banana.AddComponent<PlayMakerFSM>();
        var gender = pm.FsmVariables.Add(new FsmString("gender"));
        // goWithSex is the owner, Banana, so the analyzer stores its SHE tag into the gender
        // variable.
        pm.Fsm.AddState("Gender", new RZ_SpecificTagAnalyzer { goWithSex = new FsmOwnerDefault(), storeTag = gender });

        EngineHost.RunFrame();
        Assert.Equal("SHE", banana.tag);
        Assert.Equal("IT", egg.name);
        Assert.Equal("SHE", gender.Value);
    }

    [Fact]
    public void BuyFormComesFromItsPrefabFileAndItsCloseButtonClosesTheCopy()
    {
        Touchscreen();
        var shop = new GameObject("Shop").AddComponent<PlayMakerFSM>();
        var form = shop.FsmVariables.Add(new FsmGameObject("form"));
        shop.Fsm.AddState("Open", new RM_LoadBuyFormFromPrefab { parentObj = new FsmOwnerDefault(), newName = "", newPos = new FsmVector3 { UseVariable = true }, storeBuyForm = form });
        EngineHost.RunFrame();

        // The copy hangs under the FSM's own object and its AudioSource is playing on arrival.
        Assert.Same(shop.transform, form.Value.transform.parent);
        Assert.True(form.Value.GetComponent<AudioSource>().isPlaying);
        // Exactly one CloseUIView exists, the copy's, and its UIView must point at the copy rather
        // than the prefab.
        var close = Assert.Single(Object.FindObjectsOfType<CloseUIView>());
        Assert.Same(form.Value, close.UIView);
        Assert.Equal(CyreDorUIViewMode.BuyFullVersionView, close.UIViewMode);

        Tap(At(0), 1, 30);
        // The tap on the close button destroys the copy, checked with == as for any destroyed
        // object.
        Assert.True(form.Value == null);
        // The prefab is untouched: Instantiate redirects references inside the copied hierarchy
        // only in the copy, so the prefab's own Close still points at the prefab.
        var prefab = Resources.Load<GameObject>("Prefabs/BUY_FORM");
        Assert.Same(prefab, prefab.transform.Find("Close").GetComponent<CloseUIView>().UIView);
    }

    [Fact]
    public void TheCakeColourOneFsmSetsInItsGlobalIsWhatAnotherFsmReads()
    {
        var level = new GameObject("Level").AddComponent<PlayMakerFSM>();
        level.Fsm.AddState("Set", new MotherDay_LEVEL_CONTROL { TortMaterial = MotherDay_LEVEL_CONTROL.CakeMaterial.CHOCOLATE, IngrAlgoritm = 1 });
        var cake = new GameObject("Cake").AddComponent<PlayMakerFSM>();
        cake.Fsm.AddState("Wait").AddTransition("FINISHED", "Choose");
        var pairs = new[] { "VANILLA", "CHOCOLATE" }.Select(c => new FsmStringEventPair { StringVar = c, EventVar = FsmEvent.GetFsmEvent(c) }).ToArray();
        // mainString names the global variable instead of holding a colour, so Choose reads what
        // the level FSM writes into that global.
        cake.Fsm.AddState("Choose", new RM_ChooseRightString { mainString = new FsmString("Velverel_motherDay_TortColor"), pairs = pairs })
            .AddTransition("VANILLA", "Vanilla").AddTransition("CHOCOLATE", "Chocolate").AddTransition("FINISHED", "Plain");
        cake.Fsm.AddState("Vanilla");
        cake.Fsm.AddState("Chocolate");
        cake.Fsm.AddState("Plain");
        cake.Fsm.AddGlobalTransition("again", "Choose");
        // Before any frame runs the global holds VANILLA, so reaching Chocolate can only come from
        // the level's Set state having written CHOCOLATE.
        Assert.Equal("VANILLA", FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value);

        // Wait finishes at once into Choose; three frames give both FSMs time to run before the
        // check.
        EngineHost.RunFrames(3);
        Assert.Equal("Chocolate", cake.Fsm.ActiveStateName);

        // A colour that no pair names still ends the choice.
        FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value = "STRAWBERRY";
        // The global transition again re-enters Choose from Chocolate; STRAWBERRY matches no pair,
        // so the action ends with FINISHED, which leads to Plain.
        cake.SendEvent("again");
        EngineHost.RunFrame();
        Assert.Equal("Plain", cake.Fsm.ActiveStateName);
    }

    [Fact]
    public void HelpHandShowsItsWaveOnTheTapThenFadesAndTakesItAway()
    {
        PlayerPrefs.SetInt("FF1/HelpHand", 1);
        var hand = new GameObject("Hand");
        hand.transform.SetParent(new GameObject("HelpHand").transform);
        hand.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Transparent")) { color = Color.white };
        var help = new DK_HelpHandControl();
        // Reset fills the action's default field values first; the four fields set after it
        // override only what this scenario needs.
        help.Reset();
        help.OnlyTap = true;
        help.ForceHand = true;
        help.AppearingTime = 0.1f;
        help.DisappearingTime = 0.1f;
        hand.AddComponent<PlayMakerFSM>().Fsm.AddState("Help", help);

        // Appearing takes 0.1 s, so at 0.2 s the hand is opaque and the PS_Wave child shown for
        // the tap is alive.
        EngineHost.RunSeconds(0.2f);
        var wave = hand.transform.Find("PS_Wave");
        Assert.True(wave.GetComponent<ParticleSystem>().IsAlive(true));
        Assert.Equal(1f, hand.GetComponent<Renderer>().material.color.a);
        // Within the next 0.5 s the hand disappears over its 0.1 s to alpha 0 and the wave object
        // is destroyed.
        EngineHost.RunSeconds(0.5f);
        Assert.True(wave == null);
        Assert.Equal(0f, hand.GetComponent<Renderer>().material.color.a);
    }

    /// <summary>An FSM whose "Play" state flies the fanfare bundle's star as the fanfare gives, then waits in "Wait" for the fanfares'
    /// end event and goes to "Done".</summary>
    private static PlayMakerFSM Fanfares(Total_fanfares_Data.Fanfare fanfare)
    {
        Application.streamingAssetsPath = Path.Combine(Game, "StreamingAssets");
        // The fanfare's one asset is named star, so its copies appear as star(Clone) under the
        // FSM's object, the container the owner default gives.
        fanfare.assets = new[] { new Total_fanfares_Data.NameAndAssetBundle { name = "star" } };
        var options = ScriptableObject.CreateInstance<Total_fanfares_Data>();
        options.fanfareList.Add(fanfare);
        var flow = new GameObject("Fanfares").AddComponent<PlayMakerFSM>();
        flow.Fsm.AddState("Play", new Total_fanfares_controller_PM { fanfaresOptions = options, goHasFanContScript = new FsmOwnerDefault(), createFanContScript = true,
            waitEnd = true, randomFanfares = false, conteinerForFanfares = new FsmOwnerDefault(), goFsmFinishEvent = new FsmEventTarget(),
            finishEvent = FsmEvent.GetFsmEvent("Total/FanfaresDone") }).AddTransition("FINISHED", "Wait");
        flow.Fsm.AddState("Wait").AddTransition("Total/FanfaresDone", "Done");
        flow.Fsm.AddState("Done");
        return flow;
    }

    [Fact]
    public void FanfaresFlyOutOfTheFanfareBundleWithItsWinSoundAndTheFsmHearsWhenTheyAreGone()
    {
        var camera = MainCamera();
        var flow = Fanfares(new Total_fanfares_Data.Fanfare { countFanfares = 3, time = 0.1f, timeMove = 0.3f, timeMoveRC = 0f, distanse = 1f });

        // At 0.15 s the first star is the FSM object's first child and the win sound plays under
        // the camera; three stars that each move for 0.3 s must all be gone within 3 s, with the
        // finish event having brought the flow to Done.
        EngineHost.RunSeconds(0.15f);
        Assert.Equal("star(Clone)", flow.transform.GetChild(0).name);
        Assert.True(camera.transform.Find("Audio:win").GetComponent<AudioSource>().isPlaying);
        Assert.True(EngineHost.RunUntil(() => flow.Fsm.ActiveStateName == "Done", 3f));
        Assert.Equal(0, flow.transform.childCount);
    }

    private static Animation Animated(string name, string clip, float length)
    {
        var animation = new GameObject(name).AddComponent<Animation>();
        // The clip is stored under its own name, so Play(clip) and animation[clip] find it.
        animation.AddClip(new AnimationClip { name = clip, length = length }, clip);
        return animation;
    }

    /// <summary>
    /// Aims an action at the component's GameObject instead of the FSM's owner, which an
    /// FsmOwnerDefault with its default option would use.
    /// </summary>
    private static FsmOwnerDefault Target(Component c) { return new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = c.gameObject }; }

    [Fact]
    public void SoundActionsWaitForTheirSoundAndStartItOnce()
    {
        // Empty files under a fresh Sounds folder give pop, wave and high_bark something to load;
        // apple gets no file.
        Resources.root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(Resources.root, "Sounds"));
        foreach (var sound in new[] { "pop", "wave", "high_bark" }) File.WriteAllBytes(Path.Combine(Resources.root, "Sounds", sound + ".wav"), new byte[0]);
        var camera = MainCamera();
        var dog = Animated("Dog", "wave", 0.5f);
        var pups = new[] { Animated("Pup1", "bark", 0.5f), Animated("Pup2", "bark", 0.5f) };
        var pm = dog.gameObject.AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Clip", new PlayAudioClip { clipName = "pop", finishEvent = FsmEvent.GetFsmEvent("played") }).AddTransition("played", "Wave");
        pm.Fsm.AddState("Wave", new PlayWithSound { animationName = "wave", waitForEndAnim = true, finishEvent = FsmEvent.GetFsmEvent("end") }).AddTransition("end", "Bark");
        // Both pups' actions ask for the prefix high_ plus the clip name, bark, in the same state;
        // the last check allows only one Audio:high_bark under the camera.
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
        // By 1.2 s pop's 1 s is over: Clip's played event has moved the FSM to Wave, and the Voice
        // object, whose FSM waited on its source, is destroyed.
        EngineHost.RunSeconds(0.3f);
        Assert.Equal("Wave", pm.Fsm.ActiveStateName);
        Assert.True(voice == null);
        // Another 0.5 s takes the half-second wave to its end; Bark and the bundle lookup then
        // finish, so the FSM reaches Done with the dog no longer playing.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("Done", pm.Fsm.ActiveStateName);
        Assert.False(dog.isPlaying);
        Assert.Single(camera.transform.Cast<Transform>(), t => t.name == "Audio:high_bark");
    }

    [Fact]
    public void ASoundStartedAgainTakesItsNewVolumeAndGoesWithItsLoopingState()
    {
        Resources.root = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(Resources.root, "Sounds"));
        foreach (var sound in new[] { "jump", "ding" }) File.WriteAllBytes(Path.Combine(Resources.root, "Sounds", sound + ".wav"), new byte[0]);
        var camera = MainCamera();
        var frog = Animated("Frog", "jump", 2f);
        var pm = frog.gameObject.AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Jump", new RZ_PlayWithSound { gameObject = Target(frog), animName = "jump" }).AddTransition("FINISHED", "Ding");
        pm.Fsm.AddState("Ding", new RZ_PlayWithSound { gameObject = Target(Animated("Bell", "ding", 2f)), animName = "ding" }).AddTransition("FINISHED", "Again");
        pm.Fsm.AddState("Again", new RZ_PlayWithSound { gameObject = Target(frog), animName = "jump", audioVolume = 0.5f, LoopMode = true }).AddTransition("stop", "Stop");
        pm.Fsm.AddState("Stop");
        // Finds the Audio:<clip> object under the camera and its AudioSource, or null when there
        // is none.
        AudioSource Sound(string clip) => camera.transform.Find("Audio:" + clip)?.GetComponent<AudioSource>();

        // Jump and Ding finish at once, so one frame reaches Again: the frog's jump sound started
        // there must carry the new volume 0.5, while ding keeps the default 1.
        EngineHost.RunFrame();
        Assert.Equal((0.5f, 1f), (Sound("jump").volume, Sound("ding").volume));
        // The stop event leaves the looping state, and its jump sound must go with it, while ding,
        // started without LoopMode, stays.
        pm.SendEvent("stop");
        EngineHost.RunFrame();
        Assert.Null(Sound("jump"));
        Assert.NotNull(Sound("ding"));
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
        // Each substring action keeps the part after the "::" separator: red from apple::red and
        // green from pear::green.
        pm.Fsm.AddState("Read", new RZ_GetSubstringBeforeAfterSeporator { inputStr = "apple::red", seporator = "::", outputStr = after },
            new RM_GetSubstringBeforeAfterSeporator { inputStr = "pear::green", seporator = "::", outputStr = rest },
            new RM_Train_CheckIfSecondary { isSecondery = secondary }).AddTransition("FINISHED", "Wait");
        // everyFrame repeats the check until the wave stops, then isNotPlaying moves the FSM to
        // Beat.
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
        // The first half beat after the wave ends at 0.2 s falls at 0.6 s; the 0.04 s window
        // allows for the frame on which Throw is entered.
        Assert.InRange(Time.timeSinceLevelLoad, 0.6f, 0.64f);

        // A throw of 0.89 s: at 0.7 s the ball is past the middle and on the target's depth, the second time too.
        for (var i = 0; i < 2; i++)
        {
            // Each round puts the ball back at the origin and the global throw event restarts
            // Throw, so the second round repeats the first from the same start.
            ball.transform.position = Vector3.zero;
            pm.Fsm.Event("throw");
            // The 0.89 s is twice the time to rise Height under Gravity: 2·√(2·1/10) ≈ 2·0.447;
            // 0.7 s plus up to 0.3 s more covers it.
            EngineHost.RunSeconds(0.7f);
            Assert.Equal(-5f, ball.transform.position.z);
            Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Landed", 0.3f));
        }
    }

    [Fact]
    public void FoodIsLoadedByTheAlphabetLessTheExceptionsAndDrawnFromAllTheHolders()
    {
        Application.streamingAssetsPath = Path.Combine(Game, "StreamingAssets");
        var plate = new GameObject("Plate");
        var names = new GameObject("Names");
        foreach (var food in new[] { "BANANA", "APPLE_YELLOW" }) ThreeLevels(food, "BODY", "GOLOVA", names.transform).transform.GetChild(0).GetChild(0).gameObject.AddComponent<SexTagger>();
        var table = new GameObject("Table");
        var pm = new GameObject("Level").AddComponent<PlayMakerFSM>();
        // The exceptions sit in an FsmArray variable that the action holds, so replacing its
        // Values later changes what the next round leaves out.
        var exceptions = pm.FsmVariables.Add(new FsmArray("exceptions") { Values = new object[] { "BANANA" } });
        pm.Fsm.AddState("Alphabet", new DK_LoadFoodByLang { GameLang = "", loadFoodCount = 1, NoRandom = true, foodParentGO = Target(plate.transform),
            FsmEtalon = ThreeLevels("Etalon", "BODY", "HEAD"), NameExceptions = exceptions }).AddTransition("FINISHED", "Draw");
        pm.Fsm.AddState("Draw", new RZ_FoodsLoad { NamesParent = Target(names.transform), NamesCount = 1, GameObjectsParent = Target(table.transform) })
            .AddTransition("FINISHED", "Loaded");
        pm.Fsm.AddState("Loaded");
        pm.Fsm.AddGlobalTransition("again", "Alphabet");

        // The shared alphabet starts with the banana, then the yellow apple.
        UnityEngine.Random.InitState(2); // the draw of one of two holders falls on the second
        EngineHost.RunFrame();
        // One frame runs both states: the alphabet without BANANA puts APPLE_YELLOW on the plate,
        // and the seeded draw of one holder puts its copy on the table.
        Assert.Equal("Loaded", pm.Fsm.ActiveStateName);
        Assert.Equal("APPLE_YELLOW", plate.transform.GetChild(0).name);
        Assert.Equal("APPLE_YELLOW", table.transform.GetChild(0).name);

        // A later round without exceptions: the banana comes back.
        exceptions.Values = new object[0];
        // No frame is run: Fsm.Event enters Alphabet at once, and BANANA, now allowed and first in
        // the alphabet, is added after the APPLE_YELLOW already on the plate.
        pm.Fsm.Event("again");
        Assert.Equal(new[] { "APPLE_YELLOW", "BANANA" }, plate.transform.Cast<Transform>().Select(t => t.name));
    }

    [Fact]
    public void FoodsOfOneColourAreAllDrawnOnceNoOtherColourIsLeft()
    {
        Application.streamingAssetsPath = Path.Combine(Game, "StreamingAssets");
        var names = new GameObject("Names");
        foreach (var food in new[] { "BANANA", "APPLE_YELLOW" })
        {
            var holder = ThreeLevels(food, "BODY", "GOLOVA", names.transform);
            holder.tag = "Yellow";
            holder.transform.GetChild(0).GetChild(0).gameObject.AddComponent<SexTagger>();
        }
        var table = new GameObject("Table");
        var pm = new GameObject("Level").AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Draw", new RZ_FoodsLoad { NamesParent = Target(names.transform), NamesCount = 2, GameObjectsParent = Target(table.transform), noRepeatColor = true })
            .AddTransition("FINISHED", "Loaded");
        pm.Fsm.AddState("Loaded");

        // Both holders are Yellow, so with noRepeatColor the second draw has no other colour to
        // turn to; the frame runs on a task with a 10 s wait so that a draw that never returns
        // fails the test instead of hanging it.
        Assert.True(Task.Run(() => EngineHost.RunFrame()).Wait(10000));
        Assert.Equal("Loaded", pm.Fsm.ActiveStateName);
        // The draw order is random, so the names are sorted before comparing.
        Assert.Equal(new[] { "APPLE_YELLOW", "BANANA" }, table.transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
    }

    [Fact]
    public void HelpHandShowsItsHintWithACopyOfAChildlessTweenedFood()
    {
        PlayerPrefs.SetInt("FF1/HelpHand", 1);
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
        // Counting inactive objects too, a CANDY must sit in a holder whose parent is Level; the
        // original hangs from Level directly, so only the copy can match.
        Assert.Contains(level.GetComponentsInChildren<Transform>(true), t => t.name == "CANDY" && t.parent.parent == level.transform);
        Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Shown", 2));
    }
    [Fact]
    public void ThrownObjectArcsToItsTargetThenCirclesMovesAtItsSpeedAndDriftsAsABubble()
    {
        MainCamera();
        var pm = new GameObject("Ball").AddComponent<PlayMakerFSM>();
        // flight receives the throw's duration through storeTime, checked against the formula
        // below.
        var flight = pm.FsmVariables.Add(new FsmFloat("flight"));
        var self = new FsmOwnerDefault();
        pm.Fsm.AddState("Throw", new RZ_MoveByCurve { gameObject = self, TargetPosition = new Vector3(6, 0, -1), Gravity = 40f, Height = 2f, storeTime = flight, FinishEvent = FsmEvent.GetFsmEvent("landed") })
            .AddTransition("landed", "Back");
        pm.Fsm.AddState("Back", new BOX_DetalMoveByCurveNewVer { gameObject = self, TargetPosition = Vector3.zero, arcHeight = 1f, Gravity = 40f, FinishEvent = FsmEvent.GetFsmEvent("landed") })
            .AddTransition("landed", "Circle");
        pm.Fsm.AddState("Circle", new Minies_MoveToWithCircle { owner = self, target = new Vector3(4, 0, 0), time = 0.5f, radius = 1f, numOfHalfs = 1 }).AddTransition("FINISHED", "Up");
        pm.Fsm.AddState("Up", new MoveToPosBySpeed { gameObject = self, Ypos = 3f, speed = 6f, FinishEv = FsmEvent.GetFsmEvent("there") }).AddTransition("there", "Left");
        pm.Fsm.AddState("Left", new RZ_MoveToBySpeed { obj = self, destinationPosition = new Vector3(0, 3, 0), speed = 8f, finishEvent = FsmEvent.GetFsmEvent("there") })
            .AddTransition("there", "Bubble");
        pm.Fsm.AddState("Bubble", new Bubbles_FlyingBubble { owner = self, xspd = 0f, yspd = 2f, xa = 0.5f, xt = 0.1f, ya = 0f, yt = 1f });
        (float top, float seconds) Run(string state)
        {
            // Runs at least one frame and goes on while the FSM stays in the given state, up to
            // 120 frames; it returns the highest y seen and frames × Time.deltaTime, a count that
            // includes the frame on which the state was left.
            var (top, frames) = (float.MinValue, 0);
            for (; frames < 120 && (frames == 0 || pm.Fsm.ActiveStateName == state); frames++)
            {
                EngineHost.RunFrame();
                top = Mathf.Max(top, pm.transform.position.y);
            }
            return (top, frames * Time.deltaTime);
        }

        var throwing = Run("Throw");
        // The flight time is twice the time to rise Height under Gravity: 2·√(2·2/40) = 2·√0.1 ≈
        // 0.632 s, compared to three decimals; the arc's top is Height, 2.
        Assert.Equal(2f * Mathf.Sqrt(2f * 2f / 40f), flight.Value, 3);
        Assert.Equal(2f, throwing.top, 1);
        Assert.Equal(new Vector3(6, 0, -1), pm.transform.position);
        // Back arcs to the origin with arcHeight 1, so its top is 1; Circle's one half circle of
        // radius 1 toward (4, 0, 0) also peaks at 1.
        Assert.Equal(1f, Run("Back").top, 1);
        Assert.Equal(Vector3.zero, pm.transform.position);
        Assert.Equal(1f, Run("Circle").top, 1);
        Assert.Equal(new Vector3(4, 0, 0), pm.transform.position);
        // Up climbs 3 units at speed 6 and Left crosses the 4 units from x = 4 to 0 at speed 8:
        // both take 0.5 s, checked to one decimal.
        Assert.Equal(0.5f, Run("Up").seconds, 1);
        Assert.Equal(new Vector3(4, 3, 0), pm.transform.position);
        Assert.Equal(0.5f, Run("Left").seconds, 1);
        Assert.Equal(new Vector3(0, 3, 0), pm.transform.position);
        // In half a second the bubble rises at yspd 2 from y = 3 to 4, while x, swaying with xa
        // 0.5, must stay within half a unit of 0.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(4f, pm.transform.position.y, 3);
        Assert.InRange(pm.transform.position.x, -0.5f, 0.5f);
    }

    [Fact]
    public void ChildrenAreLookedUpAndPickedAtRandomWithoutRepeats()
    {
        var shelf = new GameObject("Shelf");
        var fruits = Enumerable.Range(0, 5).Select(i => ThreeLevels("Fruit" + i)).ToArray();
        for (var i = 0; i < 5; i++)
        {
            fruits[i].transform.SetParent(shelf.transform);
            // The fruits stand 2 apart on x, from 0 to 8; the hand at x 6.4 is nearest Fruit3 at
            // 6.
            fruits[i].transform.position = new Vector3(2 * i, 0, 0);
        }
        var hand = new GameObject("Hand");
        hand.transform.position = new Vector3(6.4f, 1, 0);
        var pm = shelf.AddComponent<PlayMakerFSM>();
        FsmInt count = pm.FsmVariables.Add(new FsmInt("count")), lastIndex = pm.FsmVariables.Add(new FsmInt("lastIndex")), randomIndex = pm.FsmVariables.Add(new FsmInt("randomIndex"));
        // found holds, in order, the last child, the child reached by two indexes, the wrapped
        // index, the nearest, a random child, the no-repeat pick and the pick that differs from
        // the previous one.
        var found = new[] { "last", "art", "wrapped", "nearest", "random", "pick", "recent" }.Select(n => pm.FsmVariables.Add(new FsmGameObject(n))).ToArray();
        var three = Enumerable.Range(0, 3).Select(i => new FsmGameObject()).ToArray();
        var colour = new FsmMaterial();
        var self = new FsmOwnerDefault();
        // Indexes beyond the five children wrap around: 7 gives Fruit2 and then its child 0, Art;
        // 6 gives Fruit1.
        pm.Fsm.AddState("Look", new GetChildCount { gameObject = self, storeResult = count }, new GetLastChild { gameObject = self, lastChildIndex = lastIndex, store = found[0] },
            new GetChildNumNum { gameObject = self, childIndexes = new FsmInt[] { 7, 0 }, store = found[1] }, new RZ_GetChildNum { gameObject = self, childIndex = 6, store = found[2] },
            new CaltavelGetNearestChild { gameObject = Target(hand.transform), ParentGO = shelf, StoreGO = found[3] },
            new GetRandomChildAndIndex { gameObject = self, storeResult = found[4], storeResultIndex = randomIndex }, new RM_WaitFrames { frames = 1 }).AddTransition("FINISHED", "Pick");
        // An FSM starts and updates in its first frame: Look waits that frame out so that each frame after it picks once.
        pm.Fsm.AddState("Pick", new RZ_GetRandomChild { gameObject = self, noRepeat = true, storeResult = found[5] }, new RandomWithLastRandom { gameObject = self, storeResult = found[6], g = 5 },
            new RM_SelectSomeRandomObjects { gameObjects = fruits.Select(f => (FsmGameObject)f).ToArray(), storeGameObjects = three },
            new RZ_GetRandomMaterial { materials = new[] { "Red", "Green", "Blue", "Yellow", "Pink" }.Select(n => new FsmMaterial { Value = new Material(Shader.Find("Unlit/Color")) { name = n } }).ToArray(),
                resultMaterial = colour, noRepeat = true },
            new RM_SelectRandomEvent { events = new[] { FsmEvent.GetFsmEvent("never"), FsmEvent.GetFsmEvent("again") }, weights = new FsmFloat[] { 0f, 1f } })
            .AddTransition("again", "Wait").AddTransition("never", "Never");
        pm.Fsm.AddState("Wait", new RM_WaitFrames { frames = 1 }).AddTransition("FINISHED", "Count");
        // Count loops back to Pick until its counter is used up, then goes to Done; Pick's event
        // weights 0 and 1 leave again as its only choice, so the state Never is not entered.
        pm.Fsm.AddState("Count", new RZ_FOR { To = 5, Index = new FsmInt(), loop = FsmEvent.GetFsmEvent("loop"), exit = FsmEvent.GetFsmEvent("exit") })
            .AddTransition("loop", "Pick").AddTransition("exit", "Done");
        pm.Fsm.AddState("Never");
        pm.Fsm.AddState("Done");

        var picks = new List<(GameObject pick, GameObject recent, string colour)>();
        for (var i = 0; i < 5; i++)
        {
            EngineHost.RunFrame();
            picks.Add((found[5].Value, found[6].Value, colour.Value.name));
            // Intersect yields distinct elements, so a count of 3 means the three selected objects
            // are all different fruits.
            Assert.Equal(3, three.Select(o => o.Value).Intersect(fruits).Count());
        }
        // A sixth frame lets Count's loop end in Done.
        EngineHost.RunFrame();
        Assert.Equal("Done", pm.Fsm.ActiveStateName);
        Assert.Equal((5, 4), (count.Value, lastIndex.Value));
        Assert.Equal(new[] { fruits[4], fruits[2].transform.GetChild(0).gameObject, fruits[1], fruits[3], fruits[randomIndex.Value] }, found.Take(5).Select(f => f.Value));
        // Five no-repeat picks from five children must cover every fruit once; sorting both sides
        // by name removes the random order.
        Assert.Equal(fruits.OrderBy(f => f.name), picks.Select(p => p.pick).OrderBy(f => f.name));
        // Five colours drawn without repeats from five materials must all differ.
        Assert.Equal(5, picks.Select(p => p.colour).Distinct().Count());
        // Zip pairs each pick with the next, so no two consecutive recent picks may be the same
        // object.
        Assert.All(picks.Zip(picks.Skip(1)), p => Assert.NotSame(p.First.recent, p.Second.recent));
    }

    [Fact]
    public void ALoneChildIsPickedOnEveryEntryAndTwoIconsInViewInTurn()
    {
        MainCamera();
        var shelf = new GameObject("Shelf");
        var fruit = ThreeLevels("Fruit", parent: shelf.transform);
        var menu = new GameObject("Menu");
        foreach (var name in new[] { "L0", "L1", "Back", "Next" }) ThreeLevels(name, "MASK", "Icon", menu.transform);
        FsmGameObject child = new FsmGameObject(), recent = new FsmGameObject(), icon = new FsmGameObject();
        shelf.AddComponent<PlayMakerFSM>().Fsm.AddState("Pick", new RZ_GetRandomChild { gameObject = new FsmOwnerDefault(), noRepeat = true, storeResult = child },
            new RandomWithLastRandom { gameObject = new FsmOwnerDefault(), storeResult = recent, g = 5 }, new RM_WaitFrames { frames = 1 }).AddTransition("FINISHED", "Pick");
        menu.AddComponent<PlayMakerFSM>().Fsm.AddState("Animate", new RZ_START_GetRandomAnim { gameObject = icon, name = new FsmString() }, new RM_WaitFrames { frames = 1 })
            .AddTransition("FINISHED", "Animate");

        // A pick each frame: the lone fruit each time, the two icons in view (the menu's last two children are not icons) in turn.
        var icons = new List<GameObject>();
        // Eight frames on a task with a 10 s wait: with one child, or two icons, the draws have
        // little to choose from, and one that never returns fails the test instead of hanging it.
        Assert.True(Task.Run(() => { for (var i = 0; i < 8; i++) { EngineHost.RunFrame(); icons.Add(icon.Value); } }).Wait(10000));
        Assert.Equal((fruit, fruit), (child.Value, recent.Value));
        // With two icons in view, no repeat between neighbours means the icon alternates each
        // frame.
        Assert.All(icons.Zip(icons.Skip(1)), p => Assert.NotSame(p.First, p.Second));
    }

    [Fact]
    public void CameraIsZoomedMeasuredAndTheCornerButtonsAndLorriesFitTheScreensAspect()
    {
        MainCamera();
        GameObject Button(string name)
        {
            var button = new GameObject(name);
            // Each button's collider is 2 wide and 1 high, so its half extents, 1 and 0.5, set how
            // far from the corner its centre lies.
            button.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
            return button;
        }
        GameObject back = Button("Back"), sound = Button("Sound"), home = Button("Home"), next = Button("Next");
        var pm = back.AddComponent<PlayMakerFSM>();
        FsmFloat halfWidth = new FsmFloat(), halfHeight = new FsmFloat(), aspect = new FsmFloat();
        FsmVector3 lorry = new FsmVector3(), lorryStart = new FsmVector3();
        var aspectName = new FsmString();
        pm.Fsm.AddState("Zoom", new RM_GetSetMainCameraParam { Get = false, OrthographicSize = 6f }).AddTransition("FINISHED", "Measure");
        pm.Fsm.AddState("Measure", new GetMainCameraParam { XSize = halfWidth, YSize = halfHeight, aspect = aspect, Pos = new FsmVector3() },
            new RM_CheckAspect { _16on9 = FsmEvent.GetFsmEvent("wide"), _4on3 = FsmEvent.GetFsmEvent("narrow"), saveAspectName = aspectName })
            .AddTransition("wide", "Layout").AddTransition("narrow", "Narrow");
        pm.Fsm.AddState("Layout", new RM_PositionGUIElements { leftTop = new FsmOwnerDefault(), rightTop = Target(sound.transform), leftBottom = Target(home.transform), rightBottom = Target(next.transform),
                leftTopIndent = 0.5f, rightTopIndent = 0.5f, leftBottomIndent = 0.5f, rightBottomIndent = 0.5f, everyFrame = true },
            new LorrysPos { Level = 1, IndexX = 0, IndexY = 0, LorryPos = lorry, StartLorryPos = lorryStart });
        pm.Fsm.AddState("Narrow");
        // Compares by distance within 0.001 and prints both vectors on failure.
        void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual);

        EngineHost.RunFrame();
        // Orthographic size 6 gives a half height of 6, and a 16:9 screen a half width w = 6·16/9
        // ≈ 10.67; with the 0.5 indent each button's centre lies 1 + 0.5 = 1.5 from the side and
        // 0.5 + 0.5 = 1 from the top or bottom, at y = ±5.
        var w = 6f * 16 / 9;
        Assert.Equal("Layout", pm.Fsm.ActiveStateName);
        Assert.Equal("16on9", aspectName.Value);
        Assert.Equal((w, 6f, 16f / 9), (halfWidth.Value, halfHeight.Value, aspect.Value));
        Near(new Vector3(-w + 1.5f, 5), back.transform.position);
        Near(new Vector3(w - 1.5f, 5), sound.transform.position);
        Near(new Vector3(-w + 1.5f, -5), home.transform.position);
        Near(new Vector3(w - 1.5f, -5), next.transform.position);
        Near(new Vector3(-0.2f * w, -2, -400), lorry.Value);
        Near(new Vector3(w + 6, -2, -400), lorryStart.Value);

        // On a 2:1 screen the top buttons come in to 80% of the half-width; the bottom ones stay in the corners.
        Screen.SetResolution(2160, 1080, true);
        // 2160/1080 gives aspect 2 and a half width of 12, of which 80% is 9.6; Layout has
        // everyFrame set, so one frame after the change the buttons have moved.
        EngineHost.RunFrame();
        Near(new Vector3(-9.6f + 1.5f, 5), back.transform.position);
        Near(new Vector3(9.6f - 1.5f, 5), sound.transform.position);
        Near(new Vector3(-12 + 1.5f, -5), home.transform.position);
        Near(new Vector3(12 - 1.5f, -5), next.transform.position);
    }

    [Fact]
    public void AHeadWithHairOnAScaledParentIsMeasuredInTheHeadMeshsUnits()
    {
        // Head and hair are 2x2 with the hair 1 above the head, on a parent scaled 2: together 3 of the head's units high, ratio 1.5.
        var character = new GameObject("Character");
        character.transform.localScale = new Vector3(2, 2, 2);
        var head = GraphicsTests.Quad("Head", 2, 2, character.transform);
        var hairControl = new GameObject("HAIR_CONTROL");
        // worldPositionStays false keeps HAIR_CONTROL at the parent's origin with local scale 1,
        // so the hair's offset of 1 is in the scaled parent's space, the same units as the head.
        hairControl.transform.SetParent(character.transform, false);
        GraphicsTests.Quad("Hair", 2, 2, hairControl.transform).transform.localPosition = new Vector3(0, 1, 0);
        var delta = new FsmFloat();
        var pm = head.AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Measure", new AN_COO_GetTExtureAspect { owner = new FsmOwnerDefault(), aspect = 2f, headDeltaSize = delta, reverse = false, isHead = true,
            height = FsmEvent.GetFsmEvent("height"), width = FsmEvent.GetFsmEvent("width") }).AddTransition("height", "Tall").AddTransition("width", "Wide");
        pm.Fsm.AddState("Tall");
        pm.Fsm.AddState("Wide");

        EngineHost.RunFrame();
        Assert.Equal(("Wide", 0.5f), (pm.Fsm.ActiveStateName, delta.Value));
    }

    [Fact]
    public void FoodLoadedByNameIsCopiedUnderTheTableThenThinnedAndCleared()
    {
        var table = new GameObject("Table").AddComponent<PlayMakerFSM>();
        FsmGameObject pear = new FsmGameObject(), copy = new FsmGameObject(), asset = new FsmGameObject(), loaded = new FsmGameObject();
        table.Fsm.AddState("Load", new RZ_LoadPrefabByName { prefabName = "Prefabs/FOOD1/PEAR", assetName = "food1", isInstantiate = true, storeResult = pear },
            new RZ_LoadPrefabByName { prefabName = "Prefabs/FOOD1/PEAR", assetName = "food1", storeResult = loaded },
            new CreateObjectFromPrefab { prefabName = "FOOD1/PEAR", storeGameObject = asset }).AddTransition("FINISHED", "Copy");
        table.Fsm.AddState("Copy", new RZ_CreateObject { gameObject = pear, newObjectCount = 3, parentObject = new FsmOwnerDefault(), resetLocalPosition = true,
            getSourceObjectName = true, tag = "Little", storeObject = copy }, new RM_WaitFrames { frames = 1 }).AddTransition("FINISHED", "Thin");
        table.Fsm.AddState("Thin", new RM_DestroyRandomChildren { obj = new FsmOwnerDefault(), count = 2 }).AddTransition("FINISHED", "Kept");
        table.Fsm.AddState("Kept").AddTransition("clear", "Clear");
        table.Fsm.AddState("Clear", new DestroyAllChildrenGO { gameObject = new FsmOwnerDefault() }, new RZ_FastDestroyObject { gameObject = pear, detachChildren = true });

        EngineHost.RunFrame();
        // Both loads without instantiation give the very prefab Resources returns:
        // CreateObjectFromPrefab from FOOD1/PEAR and the second RZ_LoadPrefabByName.
        Assert.Same(Resources.Load<GameObject>("Prefabs/FOOD1/PEAR"), asset.Value);
        Assert.Same(asset.Value, loaded.Value);
        // The instantiated copy keeps the prefab's name, without (Clone).
        Assert.Equal("PEAR", pear.Value.name);
        Assert.NotSame(asset.Value, pear.Value);
        var copies = table.transform.Cast<Transform>().ToArray();
        Assert.Equal(3, copies.Length);
        Assert.Same(copies[2].gameObject, copy.Value);
        // Each copy takes the source's name, the tag Little and a zeroed local position;
        // storeObject holds the last one made.
        Assert.All(copies, c => Assert.Equal(("PEAR", "Little", Vector3.zero), (c.name, c.tag, c.localPosition)));
        // Copy waits a frame, then Thin destroys two children chosen at random; five frames let
        // the destruction take effect, leaving one copy.
        EngineHost.RunFrames(5);
        Assert.Equal("Kept", table.Fsm.ActiveStateName);
        Assert.Single(table.transform.Cast<Transform>());

        table.SendEvent("clear");
        EngineHost.RunFrame();
        Assert.Equal(0, table.transform.childCount);
        // Clear empties the table and destroys the loaded pear; detachChildren moves its children
        // out first, so its Model is still found in the scene while PEAR is gone.
        Assert.True(pear.Value == null);
        Assert.Null(GameObject.Find("PEAR"));
        Assert.NotNull(GameObject.Find("Model"));
    }

    [Fact]
    public void SwipeAlongTheCutLineSlicesTheQuadIntoPiecesWithTheirSilhouettes()
    {
        MainCamera();
        var pizza = GraphicsTests.Quad("Pizza", 4, 4);
        var cut = pizza.GetComponent<Renderer>().sharedMaterial;
        cut.SetFloat("_Angle", 0);
        cut.SetVector("_PosScale", new Vector4(0, 1, 0, 0));
        var template = ScriptableObject.CreateInstance<FsmTemplate>();
        // The template's FSM carries a GameObject variable siluet; each piece made from the
        // template object stores its silhouette there.
        template.fsm.Variables.Add(new FsmGameObject("siluet"));
        var piece = new GameObject("PieceTemplate").AddComponent<PlayMakerFSM>();
        piece.SetFsmTemplate(template);
        var pm = pizza.AddComponent<PlayMakerFSM>();
        FsmVector2 point1 = new FsmVector2(), point2 = new FsmVector2();
        var p1 = new FsmVector3();
        Caltavel_MeshSliser_VerifyInOutPoints Swipe(float inX, float inY, float outX, float outY) => new Caltavel_MeshSliser_VerifyInOutPoints { owner = new FsmOwnerDefault(),
            point1 = point1, point2 = point2, inX = inX, inY = inY, outX = outX, outY = outY, maxNormalizzedDistance = 0.2f, goodResult = FsmEvent.GetFsmEvent("good"), badResult = FsmEvent.GetFsmEvent("bad") };
        pm.Fsm.AddState("Line", new Caltavel_MeshSliser_GetShaderProp { owner = new FsmOwnerDefault(), point1 = point1, point2 = point2, p1 = p1 }).AddTransition("FINISHED", "Swipe");
        pm.Fsm.AddState("Swipe", Swipe(0.5f, 0.1f, 0.5f, 0.9f)).AddTransition("bad", "Again").AddTransition("good", "Lost");
        // Against the line at normalized y 0.75 the vertical swipe from 0.1 to 0.9 is expected
        // bad; the horizontal one at 0.6 lies 0.15 from it, within maxNormalizzedDistance 0.2, and
        // is good, leading to Slice.
        pm.Fsm.AddState("Again", Swipe(0.3f, 0.6f, 0.7f, 0.6f)).AddTransition("bad", "Lost").AddTransition("good", "Slice");
        pm.Fsm.AddState("Slice", new Caltavel_MeshSliser { fromGameObject = new FsmOwnerDefault(), GOWithFSMTemplate = piece.gameObject, center = new Vector2(0.5f, 0.5f), points = new FsmVector2[0],
            NameStartForGO = "Piece", varName = "siluet", NewPosKoef = 1f, NewPosKoefSiluet = 0f, completedVersion = 2 });
        pm.Fsm.AddState("Lost");

        EngineHost.RunFrame();
        Assert.Equal((new Vector2(0, 0.75f), new Vector2(1, 0.75f)), (point1.Value, point2.Value));
        // The cut line runs across at normalized height 0.75; on the 4×4 quad from −2 to 2 that is
        // y = −2 + 0.75·4 = 1, so its left end is (−2, 1, 0).
        Assert.Equal(new Vector3(-2, 1, 0), p1.Value);
        Assert.Equal("Slice", pm.Fsm.ActiveStateName);
        // After slicing, the whole quad's renderer is off and four pieces, Piece1 to Piece4, sit
        // under PieceParent.
        Assert.False(pizza.GetComponent<Renderer>().enabled);
        var pieces = pizza.transform.Find("PieceParent").Cast<Transform>().ToArray();
        Assert.Equal(new[] { "Piece1", "Piece2", "Piece3", "Piece4" }, pieces.Select(p => p.name));
        foreach (var p in pieces)
        {
            var mesh = p.GetComponent<MeshFilter>().sharedMesh;
            var (v, t) = (mesh.vertices, mesh.triangles);
            // Each triangle's area is half the length of its edges' cross product; the mesh is
            // flat, so the z component alone gives it. Each piece must cover 4, a quarter of the
            // 4×4 quad.
            Assert.Equal(4f, Enumerable.Range(0, t.Length / 3).Sum(i => Mathf.Abs(Vector3.Cross(v[t[3 * i + 1]] - v[t[3 * i]], v[t[3 * i + 2]] - v[t[3 * i]]).z) / 2));
            // The 2D collider's outline must be the mesh vertices cut down to x and y, in the same
            // order.
            Assert.Equal(v.Select(x => (Vector2)x), p.GetComponent<PolygonCollider2D>().points);
            var silhouette = p.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmGameObject("siluet").Value;
            Assert.Equal(p.name + "_siluette", silhouette.name);
            Assert.Same(pizza.transform.Find("PieceSiluette_Parent"), silhouette.transform.parent);
            // The silhouette reuses the piece's mesh object rather than a copy of it.
            Assert.Same(mesh, silhouette.GetComponent<MeshFilter>().sharedMesh);
        }
    }

    [Fact]
    public void AFanfareTappedInFlightBurstsWithItsSoundAndTheFsmHearsWhenItIsGone()
    {
        var camera = MainCamera();
        var flow = Fanfares(new Total_fanfares_Data.Fanfare { countFanfares = 1, time = 0.1f, timeMove = 5f, timeMoveRC = 0f,
            directionMove = Total_fanfares_Data.TypeMove.centerDownForUp });
        EngineHost.RunSeconds(0.1f);
        var star = flow.transform.GetChild(0);

        // Pressed where the star rises from the bottom middle: it bursts with its own sound and goes long before its 5 s flight would end.
        Input.SetMouse(new Vector3(Screen.width / 2f, Screen.height * 0.02f, 0), true);
        EngineHost.RunFrame();
        // The burst plays the star's own sound, Audio:star under the camera; the flow must then
        // reach Done within 1.5 s with the star destroyed.
        Assert.True(camera.transform.Find("Audio:star").GetComponent<AudioSource>().isPlaying);
        Assert.True(EngineHost.RunUntil(() => flow.Fsm.ActiveStateName == "Done", 1.5f));
        Assert.True(star == null);
    }

    [Fact]
    public void FoodIsMadeClearFadedInToItsColourThenDimmedUnderAnotherShaderAndItsPrefabKeepsItsLook()
    {
        var prefab = Resources.Load<GameObject>("Prefabs/FOOD1/LEMON");
        var food = Object.Instantiate(prefab);
        var mesh = food.transform.Find("Model/Mesh").GetComponent<Renderer>();
        var pm = food.AddComponent<PlayMakerFSM>();
        var alpha = pm.FsmVariables.Add(new FsmFloat("alpha") { Value = 1f });
        var colour = pm.FsmVariables.Add(new FsmColor("colour"));
        var self = new FsmOwnerDefault();
        // Clear's two actions run in order: alpha 0 is set on the food and then read from the mesh
        // renderer below it, so the setting must reach that child.
        pm.Fsm.AddState("Clear", new RZ_SetAlpha { owner = self, alpha = 0f }, new RZ_GetAlpha { owner = Target(mesh), alpha = alpha }).AddTransition("FINISHED", "Show");
        pm.Fsm.AddState("Show", new SetColor { GO = self, isRecursive = true, FromSelfColor = true, ToColor = new Color(1f, 0.9f, 0f, 1f), time = 0.5f,
            finishEvent = FsmEvent.GetFsmEvent("shown") }).AddTransition("shown", "Dim");
        pm.Fsm.AddState("Dim", new RM_SetShaderAndColor { owner = self, shaderName = "BelderoUber/RGBA/TC/Color: Silhouette Alpha", R = 0.2f, G = 0.2f, B = 0.2f, A = 1f },
            new RM_SetAlpha { owner = self, alpha = 0.5f }, new RZ_GetColor { gameObject = Target(mesh), color = colour });

        EngineHost.RunFrame();
        Assert.Equal(0f, alpha.Value);
        EngineHost.RunSeconds(0.3f);
        Assert.Equal("Show", pm.Fsm.ActiveStateName);
        // Show fades alpha from 0 toward 1 over 0.5 s; about 0.3 s in, after the frame spent in
        // Clear, it must lie between 0.3 and 0.8.
        Assert.InRange(mesh.material.color.a, 0.3f, 0.8f);
        Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Dim", 0.4f));
        // Dim's actions run in order: the shader colour (0.2, 0.2, 0.2, 1) is set first and alpha
        // 0.5 after it, so the colour read back is (0.2, 0.2, 0.2, 0.5).
        Assert.Equal(new Color(0.2f, 0.2f, 0.2f, 0.5f), colour.Value);
        Assert.Equal("BelderoUber/RGB+A/TC/Color: Silhouette Alpha", mesh.material.shader.name);
        // The lemons still in the box share the prefab's material: it keeps its shader and no colour was set on it.
        var shared = prefab.transform.Find("Model/Mesh").GetComponent<Renderer>().sharedMaterial;
        Assert.Equal(("BelderoUber/RGBA/TC/Blend: Alpha", false), (shared.shader.name, shared.HasProperty("_Color")));
    }

    [Fact]
    public void PlayingAnimationIsSeenThenRewoundAnotherPosedBackwardsAndTheAnimatorLeavesRootMotion()
    {
        var dog = Animated("Dog", "wave", 1f);
        dog.AddClip(new AnimationClip { name = "bark", length = 2f }, "bark");
        var animator = dog.gameObject.AddComponent<Animator>();
        animator.applyRootMotion = true;
        dog.Play("wave");
        var pm = dog.gameObject.AddComponent<PlayMakerFSM>();
        FsmBool playing = pm.FsmVariables.Add(new FsmBool("playing")), after = pm.FsmVariables.Add(new FsmBool("after"));
        var self = new FsmOwnerDefault();
        pm.Fsm.AddState("Wait", new RM_WaitFrames { frames = 30 }).AddTransition("FINISHED", "Check");
        pm.Fsm.AddState("Check", new RM_IsAnimationPlaying { animObj = self, isPlaying = playing },
            new RZ_IsAnimationPlaying { animObj = self, isTrue = FsmEvent.GetFsmEvent("on"), isFalse = FsmEvent.GetFsmEvent("off") })
            .AddTransition("on", "Reset").AddTransition("off", "Still");
        pm.Fsm.AddState("Reset", new RZ_ResetPlayingAnimation { gameObject = new[] { self } }, new RN_ChangeAnimatorPar { go = self },
            new AnimationIsPlaing { gameObject = self, isPlaying = after }).AddTransition("FINISHED", "Pose");
        pm.Fsm.AddState("Pose", new Caltavel_SetAnimTime { owner = self, animName = "bark", animTime = 0.25f, normallize = true, revertTime = true });
        pm.Fsm.AddState("Still");

        // The 30-frame wait ends within the 0.6 s, before the 1 s wave is over, so Check sees it
        // playing and goes on to Reset.
        EngineHost.RunSeconds(0.6f);
        Assert.Equal("Pose", pm.Fsm.ActiveStateName);
        Assert.Equal((true, false), (playing.Value, after.Value));
        Assert.False(dog.isPlaying);
        // Reset rewinds the playing wave to 0 and stops it, so after reads false, and the
        // animator's root motion is turned off.
        Assert.Equal(0f, dog["wave"].time);
        // Pose sets bark at normalized time 0.25 counted backwards: 1 − 0.25 = 0.75 of its 2 s,
        // which is 1.5 s.
        Assert.Equal(1.5f, dog["bark"].time);
        Assert.False(animator.applyRootMotion);
    }

    [Fact]
    public void SoundIsAwaitedTheWaterIsHeardAndMutedByNameAndAScoldingVoiceCutsThePraise()
    {
        var camera = MainCamera();
        // The language's sound bundle as its download leaves it.
        FsmVariables.GlobalVariables.GetFsmObject("Total/AssetBandleSound").Value =
            AssetBundle.LoadFromFile(Path.Combine(StorageServer.DataFolder, "app-files/release/game/google/audio/en_1"));
        // The valve turns with its water sound on the audio controller (the game's actions start their animations there without one).
        var valve = Animated("Valve", "turn", 1f);
        var water = Beldero.Utils.Anim.PlayWithSound(valve.gameObject, "turn", 1f, true, WrapMode.Loop, 1f, AN_SoundLoader.GetAudioclip("VODA_MOET"), true).sound;
        var pm = new GameObject("Level").AddComponent<PlayMakerFSM>();
        AN_IsAudioPlaying Hear() => new AN_IsAudioPlaying { SoundName = "VODA_MOET", hasSound = FsmEvent.GetFsmEvent("heard"), hasNoSound = FsmEvent.GetFsmEvent("silent") };
        pm.Fsm.AddState("Open", new RM_PlaySoundByName { clipName = "open", waitForEnd = true }).AddTransition("FINISHED", "Hear");
        pm.Fsm.AddState("Hear", Hear()).AddTransition("heard", "Mute").AddTransition("silent", "Lost");
        pm.Fsm.AddState("Mute", new PE_MuteSoundByName { SoundName = new FsmString[] { "VODA_MOET" } }, new RM_WaitFrames { frames = 1 }).AddTransition("FINISHED", "Again");
        pm.Fsm.AddState("Again", Hear()).AddTransition("heard", "Lost").AddTransition("silent", "Praise");
        pm.Fsm.AddState("Praise", new RZ_GoodBadSound { GoodOrBadValue = GoodOrBad.good, Language = "en" }, new RM_WaitFrames { frames = 10 }).AddTransition("FINISHED", "Scold");
        pm.Fsm.AddState("Scold", new RZ_GoodBadSound { GoodOrBadValue = GoodOrBad.bad, Language = "en", finishEvent = FsmEvent.GetFsmEvent("said") }).AddTransition("said", "Done");
        pm.Fsm.AddState("Lost");
        pm.Fsm.AddState("Done");
        Transform Voice(string prefix) => camera.transform.Cast<Transform>().SingleOrDefault(t => t.name.StartsWith("Audio:" + prefix));

        // The open sound plays 1 s; the voices 1 s each.
        EngineHost.RunSeconds(0.5f);
        Assert.Equal("Open", pm.Fsm.ActiveStateName);
        // Once open ends near 1 s, Hear finds the water playing, Mute silences it by name and
        // Again, a frame later, finds it silent, so Praise is reached by 1.1 s with the water's
        // source destroyed.
        Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Praise", 0.6f));
        Assert.True(water == null);
        var praise = Voice("R_");
        Assert.True(praise.GetComponent<AudioSource>().isPlaying);
        // Praise waits 10 frames before Scold; one frame later the scolding voice W_ has cut the
        // praise R_, whose object is gone.
        Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Scold", 0.3f));
        EngineHost.RunFrame();
        Assert.True(praise == null);
        Assert.True(Voice("W_").GetComponent<AudioSource>().isPlaying);
        // At 0.8 s into the 1 s scolding voice the FSM still waits in Scold; its said event comes
        // when the voice ends, within 0.4 s more.
        EngineHost.RunSeconds(0.8f);
        Assert.Equal("Scold", pm.Fsm.ActiveStateName);
        Assert.True(EngineHost.RunUntil(() => pm.Fsm.ActiveStateName == "Done", 0.4f));
    }

    [Fact]
    public void FlowWaitsItsRandomTimeCallsThePupsAfterADelayThenComparesThemAndSetsItsValues()
    {
        var level = new GameObject("Level").AddComponent<PlayMakerFSM>();
        var pups = Enumerable.Range(0, 2).Select(i => new GameObject("Pup").AddComponent<PlayMakerFSM>()).ToArray();
        foreach (var pup in pups)
        {
            pup.Fsm.AddState("Sit").AddTransition("come", "Come");
            pup.Fsm.AddState("Come");
        }
        FsmBool same = level.FsmVariables.Add(new FsmBool("same")), flipped = level.FsmVariables.Add(new FsmBool("flipped"));
        var word = level.FsmVariables.Add(new FsmString("word"));
        level.Fsm.AddState("Wait", new RM_RandomWait { fromTime = 0.5f, toTime = 1f, finishEvent = FsmEvent.GetFsmEvent("waited") }).AddTransition("waited", "Call");
        level.Fsm.AddState("Call", new SendEventToManyGOs { eventTarget = pups.Select(p => new FsmEventTarget { target = FsmEventTarget.EventTarget.GameObject, gameObject = Target(p) }).ToArray(),
            sendEvent = FsmEvent.GetFsmEvent("come"), delay = 0.5f }).AddTransition("FINISHED", "Compare");
        level.Fsm.AddState("Compare", new RM_GameObjectCompareName { object1 = Target(pups[0]), object2 = Target(pups[1]), storeResult = same,
            ifTrue = FsmEvent.GetFsmEvent("same"), ifFalse = FsmEvent.GetFsmEvent("different") }).AddTransition("same", "Same").AddTransition("different", "Different");
        level.Fsm.AddState("Same", new BoolFlipCustom { boolVariable = same, storeResult = flipped }, new RM_SetStringValue { stringVariable = word, stringValue = "sit" });
        level.Fsm.AddState("Different");

        // RandomWait picks between 0.5 and 1 s, so at 0.45 s it is still waiting and by 1.05 s it
        // must have finished into Call.
        EngineHost.RunSeconds(0.45f);
        Assert.Equal("Wait", level.Fsm.ActiveStateName);
        Assert.True(EngineHost.RunUntil(() => level.Fsm.ActiveStateName == "Call", 0.6f));
        // Call sends come after its 0.5 s delay and finishes after that: at 0.45 s the pups still
        // sit, and within 0.1 s more the FSM has compared them and reached Same.
        EngineHost.RunSeconds(0.45f);
        Assert.All(pups, p => Assert.Equal("Sit", p.Fsm.ActiveStateName));
        Assert.True(EngineHost.RunUntil(() => level.Fsm.ActiveStateName == "Same", 0.1f));
        Assert.All(pups, p => Assert.Equal("Come", p.Fsm.ActiveStateName));
        // Both pups are named Pup, so the names compare equal: same is true, its flip false, and
        // Same writes sit into word.
        Assert.Equal((true, false, "sit"), (same.Value, flipped.Value, word.Value));
    }

    [Fact]
    public void ALanguageMatchSendsItsEventAloneAndTheRewardPollerEndsWithItsState()
    {
        AdToolkitTests.Boot(AdToolkitTests.Enabled);
        Application.systemLanguage = SystemLanguage.English;
        var pm = new GameObject("Menu").AddComponent<PlayMakerFSM>();
        pm.Fsm.AddState("Lang", new CheckSystemLanguage { languages = new FsmString[] { "en" }, trueEvent = FsmEvent.GetFsmEvent("yes"), falseEvent = FsmEvent.GetFsmEvent("no") })
            .AddTransition("yes", "Poll");
        pm.Fsm.AddState("Poll", new CheckIfRewardEnable { loadedEvent = FsmEvent.GetFsmEvent("loaded") }).AddTransition("away", "Away");
        pm.Fsm.AddState("Away");
        pm.Fsm.AddState("Wrong");
        // Both the language check's false event and the poller's loaded event lead to Wrong from
        // any state, so either one sent when it should not be ends the FSM in Wrong.
        pm.Fsm.AddGlobalTransition("no", "Wrong");
        pm.Fsm.AddGlobalTransition("loaded", "Wrong");

        // The reward ad loads a few frames after the boot: the state is left before it.
        EngineHost.RunFrame();
        Assert.Equal("Poll", pm.Fsm.ActiveStateName);
        pm.SendEvent("away");
        // Two seconds are well past the reward's load; staying in Away shows the poller sent
        // nothing after its state was left.
        EngineHost.RunSeconds(2);
        Assert.Equal("Away", pm.Fsm.ActiveStateName);
    }

    [Fact]
    public void PointerIsReadIntoTheFsmAndALockedScreenKeepsTapsFromTheGameUntilUnlocked()
    {
        var camera = MainCamera();
        var shield = camera.gameObject.AddComponent<BoxCollider>();
        shield.center = new Vector3(0, 0, 1);
        shield.size = new Vector3(40, 20, 0.1f);
        shield.enabled = false;
        var cracker = new GameObject("Cracker");
        cracker.AddComponent<BoxCollider>();
        cracker.AddComponent<RZ_FirecrackerExploser>().soundName = "open";
        var pm = new GameObject("Level").AddComponent<PlayMakerFSM>();
        FsmFloat x = pm.FsmVariables.Add(new FsmFloat("x")), y = pm.FsmVariables.Add(new FsmFloat("y"));
        var held = pm.FsmVariables.Add(new FsmBool("held"));
        pm.Fsm.AddState("Play", new AN_POS_MOUSE_MT { storeResultX = x, storeResultY = y, normalize = true }, new GetMouseButtonWithOnEnter { button = MouseButton.Left, storeResult = held })
            .AddTransition("lock", "Locked");
        pm.Fsm.AddState("Locked", new RZ_LOCK_SCREEN { Status = RZ_LOCK_SCREEN.StatusEnum.Lock }).AddTransition("unlock", "Unlocked");
        pm.Fsm.AddState("Unlocked", new RZ_LOCK_SCREEN { Status = RZ_LOCK_SCREEN.StatusEnum.Unlock });
        // A quarter across and three quarters up the screen, so the normalized pointer reads
        // (0.25, 0.75).
        var corner = new Vector3(Screen.width * 0.25f, Screen.height * 0.75f, 0);

        Input.SetMouse(corner, true);
        EngineHost.RunFrame();
        Assert.Equal((0.25f, 0.75f, true), (x.Value, y.Value, held.Value));
        Input.SetMouse(corner, false);
        EngineHost.RunFrame();
        // Releasing the button must clear held a frame later.
        Assert.False(held.Value);

        // A toy picked up while the finger is already down is dropped at its own size.
        var toy = new GameObject("Toy").AddComponent<PlayMakerFSM>();
        toy.Fsm.AddState("Idle").AddTransition("grab", "Drag");
        toy.Fsm.AddState("Drag", new RM_FollowMouse { movementGO = new FsmOwnerDefault(), scaleMultiplier = 1.25f, onMouseUp = FsmEvent.GetFsmEvent("drop") })
            .AddTransition("drop", "Idle");
        Input.SetMouse(corner, true);
        EngineHost.RunFrame();
        // The grab comes a frame after the press, so the drag starts with the finger already down;
        // releasing it must bring the toy back to Idle at scale 1, not 1.25 times that.
        toy.SendEvent("grab");
        EngineHost.RunFrame();
        Input.SetMouse(corner, false);
        EngineHost.RunFrame();
        Assert.Equal(("Idle", Vector3.one), (toy.Fsm.ActiveStateName, toy.transform.localScale));

        pm.SendEvent("lock");
        // While locked, FreezeFF is set and the tap does not reach the cracker, whose collider
        // stays.
        Tap(At(0), 2, 1);
        Assert.True(FsmVariables.GlobalVariables.GetFsmBool("FunnyFoods/FreezeFF").Value);
        Assert.NotNull(cracker.GetComponent<Collider>());
        pm.SendEvent("unlock");
        // Unlocking clears FreezeFF, and the next tap explodes the cracker, removing its collider.
        Tap(At(0), 2, 1);
        Assert.False(FsmVariables.GlobalVariables.GetFsmBool("FunnyFoods/FreezeFF").Value);
        Assert.Null(cracker.GetComponent<Collider>());
    }
}

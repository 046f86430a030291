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

    [Fact]
    public void BuyFormComesFromItsPrefabFileAndItsCloseButtonClosesTheCopy()
    {
        Resources.root = Path.Combine(AdToolkitTests.GameResources(), "..", "..", "tests", "Game.Tests", "Resources");
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 0, -10);
        InputMT.Run();
        var shop = new GameObject("Shop").AddComponent<PlayMakerFSM>();
        var form = shop.FsmVariables.Add(new FsmGameObject("form"));
        shop.Fsm.AddState("Open", new RM_LoadBuyFormFromPrefab { parentObj = new FsmOwnerDefault(), newName = "", newPos = new FsmVector3 { UseVariable = true }, storeBuyForm = form });
        EngineHost.RunFrame();

        Assert.Same(shop.transform, form.Value.transform.parent);
        Assert.True(form.Value.GetComponent<AudioSource>().isPlaying);
        var close = Assert.Single(Object.FindObjectsOfType<CloseUIView>());
        Assert.Same(form.Value, close.UIView);
        Assert.Equal(CyreDorUIViewMode.BuyFullVersionView, close.UIViewMode);

        Input.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), true);
        EngineHost.RunFrame();
        Input.SetMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0), false);
        EngineHost.RunSeconds(0.5f);
        Assert.True(form.Value == null);
        var prefab = Resources.Load<GameObject>("Prefabs/BUY_FORM");
        Assert.Same(prefab, prefab.transform.Find("Close").GetComponent<CloseUIView>().UIView);
    }

    [Fact]
    public void TheCakeColourOneFsmSetsInItsGlobalIsWhatAnotherFsmReads()
    {
        Resources.root = Path.Combine(AdToolkitTests.GameResources(), "..", "..", "tests", "Game.Tests", "Resources");
        var level = new GameObject("Level").AddComponent<PlayMakerFSM>();
        level.Fsm.AddState("Set", new MotherDay_LEVEL_CONTROL { TortMaterial = MotherDay_LEVEL_CONTROL.CakeMaterial.CHOCOLATE, IngrAlgoritm = 1 });
        var cake = new GameObject("Cake").AddComponent<PlayMakerFSM>();
        cake.Fsm.AddState("Wait").AddTransition("FINISHED", "Choose");
        var pairs = new[] { "VANILLA", "CHOCOLATE" }.Select(c => new FsmStringEventPair { StringVar = c, EventVar = FsmEvent.GetFsmEvent(c) }).ToArray();
        cake.Fsm.AddState("Choose", new RM_ChooseRightString { mainString = new FsmString("Velverel_motherDay_TortColor"), pairs = pairs })
            .AddTransition("VANILLA", "Vanilla").AddTransition("CHOCOLATE", "Chocolate");
        cake.Fsm.AddState("Vanilla");
        cake.Fsm.AddState("Chocolate");
        Assert.Equal("VANILLA", FsmVariables.GlobalVariables.GetFsmString("Velverel_motherDay_TortColor").Value);

        EngineHost.RunFrames(3);
        Assert.Equal("Chocolate", cake.Fsm.ActiveStateName);
    }
}

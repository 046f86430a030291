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
}

/*
 * Turns a scene name into a game identifier string in gameName. The scene name is taken from
 * targetSceneName when that is non-empty, otherwise from the active scene. For some scenes the
 * result also depends on a global level or mode variable. The action never calls Finish.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class RZ_GameNameConverter : FsmStateAction
    {
        public override void OnEnter()
        {
            // A non-empty targetSceneName overrides the active scene, so one scene can be reported
            // as another.
            if (targetSceneName.Value.Length > 0)
                sceneName = targetSceneName.Value;
            else
                sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
            
            // MainScene returns early. Level 2 of the global conveyor level gives SORTING_1, and
            // any other value gives SORTING_2.
            if (sceneName == "MainScene")
            {
                if (FsmVariables.GlobalVariables.GetFsmInt("Velverel_Konveer_LEVEL").Value == 2)
                    gameName.Value = "SORTING_1";
                else
                    gameName.Value = "SORTING_2";
                return;
            }
            // Any scene name not listed here leaves gameName unchanged.
            if (sceneName == "BankiScene")
                gameName.Value = "FIND_AND_TAP";
            else if (sceneName == "BlastScene")
                gameName.Value = "PUZZLES";
            else if (sceneName == "Boats")
                gameName.Value = "SIZES";
            else if (sceneName == "CutScene")
                gameName.Value = "PARTS_AND_WHOLES";
            else if (sceneName == "easterDayScene")
                gameName.Value = "FUNNY_EGGS";
            else if (sceneName == "halloweenScene")
                gameName.Value = "HALLOWEEN";
            else if (sceneName == "motherDayScene")
                gameName.Value = "CAKE_FOR_MOMMY";
            else if (sceneName == "ParochkiScene")
            {
                // ParochkiScene and PryatkiScene both split on the shared global GameLEVEL: 1
                // gives the first variant, and any other value gives the second.
                if (FsmVariables.GlobalVariables.GetFsmInt("FunnyFoods/GameLEVEL").Value == 1)
                    gameName.Value = "MATCHING_1";
                else
                    gameName.Value = "MATCHING_2";
            }
            else if (sceneName == "Pomyvka" || sceneName == "PomyvkaKontur")
            {
                if (FsmVariables.GlobalVariables.GetFsmBool("Velverel_Pomivka_OutlineGame").Value)
                {
                    // For the outline game "Pomyvka" is written back into targetSceneName. Later
                    // entries then resolve through that override rather than the active scene
                    // name.
                    targetSceneName.Value = "Pomyvka";
                    gameName.Value = "OUTLINES";
                }
                else
                    gameName.Value = "SILHOUETTES";
            }
            else if (sceneName == "PryatkiScene")
            {
                if (FsmVariables.GlobalVariables.GetFsmInt("FunnyFoods/GameLEVEL").Value == 1)
                    gameName.Value = "COLORS_1";
                else
                    gameName.Value = "COLORS_2";
            }
            else if (sceneName == "shopScene")
                gameName.Value = "FUNNY_STORE";
            else if (sceneName == "TrainScene")
                gameName.Value = "PATTERNS";
            else if (sceneName == "Testo Scene")
                gameName.Value = "SHAPES";
            else if (sceneName == "Testo SceneSize")
                gameName.Value = "SHAPES_AND_SIZES";
            else if (sceneName == "xmasScene")
                gameName.Value = "X-MAS";
        }
        
        public FsmString targetSceneName;
        public FsmString gameName;
        private string sceneName;
    }
}

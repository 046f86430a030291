/*
 * Classifies each scene load as a minigame start, a reload of the same minigame, or an exit to a
 * hub scene listed in NonIncludedScenesCaps, and sends an analytics event for reloads and exits.
 * The current minigame name is kept in PlayerPrefs under prefsName, so OnSceneLoaded compares
 * every new scene with the previous one. A coroutine adds seconds to time, which is reset on each
 * event, while reloadTime sums the attempts until an exit. Per-game start counts live in a static
 * dictionary mirrored to PlayerPrefs, and SendAnalytics reads them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.SceneManagement;
using System;

/// <summary>
/// Отправляет аннативную аналитику для игр, которые не используют ассет CONTROL
/// </summary>
public class AN_GameLoadAnalytics : MonoBehaviour
{
    /// <summary>
    /// Compared against upper-cased scene names, so entries must be written in capitals to match.
    /// </summary>
    public string[] NonIncludedScenesCaps;
    public string[] GameNameForAddAnal;

    /// <summary>
    /// Built once in Start and shared by every instance through the static field.
    /// </summary>
    static string eventName;
    const string gameLoadCountPrefsName = "GameLoadCount";
    //Количество загрузок игр
    [SerializeField]
    static Dictionary<string, int> countOfGameLoad;
    // очередь игр для узнавания количества игр за прошедшее время в игре
    Stack gameLoadedStack;
    Stack gameEndedStack;

    /// <summary>
    /// Cleared in Start, so the first hub load after launch finds it empty and sends nothing.
    /// </summary>
    static string prefsName = "CurMiniGame"; //сохраняет имя текущей игры и позаброшенной игры

    float time;
    float reloadTime;
    Coroutine timer;


    void Start()
    {
        // The same key is used for both reload and back events; only the escape_button value tells
        // them apart.
        eventName = AnalyticsKey.Create(new AppAnalyticsKey("gp", "passing").SetStore());
        PlayerPrefs.SetString(prefsName, string.Empty);
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.activeSceneChanged += ChangedActiveScene;
        SceneManager.sceneUnloaded += SceneManager_sceneUnloaded;

        // The dictionary is static and outlives this component, so a second instance keeps the
        // counts gathered so far.
        if (countOfGameLoad == null)
        {
            countOfGameLoad = new Dictionary<string, int>();
        }

        gameLoadedStack = new Stack();
        gameEndedStack = new Stack();
        timer = StartCoroutine(Timer());
        // Counts an app launch only when this component starts within the first 30 seconds of real
        // time, so later instances do not add to GameLoadCount.
        if (Time.realtimeSinceStartup < 30f)
        {
            PlayerPrefs.SetInt(gameLoadCountPrefsName, PlayerPrefs.GetInt(gameLoadCountPrefsName, 0) + 1);
        }
    }

    private void SceneManager_sceneUnloaded(Scene arg0)
    {
        // Adds the seconds spent in the scene that is being unloaded to a running total, which
        // CheckMessengerEventsIAP reports in minutes.
        PlayerPrefs.SetFloat("TotalPlayingTime", PlayerPrefs.GetFloat("TotalPlayingTime") + Time.timeSinceLevelLoad);
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        string tempSceneName = scene.name.ToUpper();
        MinigameEvent eventType;

        // Loading the same scene as the stored one is a reload; a hub reloading itself is left to
        // the hub test below.
        if (PlayerPrefs.GetString(prefsName).Equals(tempSceneName) && !NonIncludedScenesCaps.Contains(tempSceneName))
        {
            eventType = MinigameEvent.MinigameReload;
        }
        else
        {
            if (NonIncludedScenesCaps.Contains(tempSceneName))
            {
                string lastGame = PlayerPrefs.GetString(prefsName);
                // A hub following another hub, or a hub when no game was stored yet, is not an
                // exit from a minigame, so no event is sent.
                if (NonIncludedScenesCaps.Contains(lastGame) || string.IsNullOrEmpty(lastGame))
                {
                    return;
                }
                else
                {
                    eventType = MinigameEvent.MinigameExit;
                }
            }
            else
            {
                eventType = MinigameEvent.MinigameStart;
                PlayerPrefs.SetInt("MiniGameNumber", PlayerPrefs.GetInt("MiniGameNumber", 0) + 1);
            }
        }

        switch (eventType)
        {
            case MinigameEvent.MinigameStart:
                {
                    PlayerPrefs.SetString(prefsName, tempSceneName);
                    time = 0;
                    gameLoadedStack.Push(tempSceneName);
                    if (!countOfGameLoad.ContainsKey(tempSceneName))
                    {
                        // On the first start of a game in this session the persisted count is the
                        // seed: a stored 4 becomes 4 here, then 5 below, and 5 is saved.
                        countOfGameLoad.Add(tempSceneName, PlayerPrefs.GetInt(tempSceneName + "_LoadCount", 0));
                    }
                    countOfGameLoad[tempSceneName]++;
                    PlayerPrefs.SetInt(tempSceneName + "_LoadCount", countOfGameLoad[tempSceneName]);
                    break;
                }

            case MinigameEvent.MinigameReload:
                {
                    // Adds this attempt's seconds to the total before time is cleared;
                    // SendAnalytics reads time, so the reset must come after the send.
                    reloadTime += time;
                    var num = PlayerPrefs.GetInt("Fa");

                    SendAnalytics(tempSceneName, "reload");
                    time = 0;
                    break;
                }

            case MinigameEvent.MinigameExit:
                {
                    reloadTime += time;
                    // The scene that was just loaded is the hub, so the report uses the stored
                    // minigame name instead.
                    tempSceneName = PlayerPrefs.GetString(prefsName);
                    SendAnalytics(tempSceneName, "back");
                    time = 0;
                    reloadTime = 0;
                    // The ended flag is read and cleared here, so each finished game is pushed
                    // onto gameEndedStack at most once per flag raise.
                    if (PlayerPrefs.GetInt(gameIsEnded) == 1)
                    {
                        gameEndedStack.Push(tempSceneName);
                        PlayerPrefs.SetInt(gameIsEnded, 0);
                    }
                    // Storing the hub name means a later hub load sees a hub as the last game and
                    // returns without an event.
                    PlayerPrefs.SetString(prefsName, scene.name.ToUpper());
                    break;
                }
        }
    }

    /// <summary>
    /// Builds one event from the shared counters. MinigameName must already be a key of
    /// countOfGameLoad, which only the start case adds, or the start lookup throws.
    /// </summary>
    void SendAnalytics(string MinigameName, string escapeType)
    {
        Dictionary<string, object> anal = new Dictionary<string, object>()
                                                {
                                                    {"appVersion", MgCommonUtils.appVersion},
                                                    {"minigame", MinigameName },
                                                    {"start",  countOfGameLoad[MinigameName]},
                                                    {"game_number", gameLoadedStack.Count},
                                                    {"minigame_time", TimeInGame(time)},
                                                    {"escape_button", escapeType},
                                                    {"tryEscapeBack", PlayerPrefs.GetInt("Total/TapCountBack")},
                                                    {"tryEscapeReload", PlayerPrefs.GetInt("Total/TapCountReload")},
                                                    {"in_game_time", reloadTime}
                                                };
        // Short stays under 10 seconds are reported as in_and_out whatever the fanfare status is,
        // and the status is left untouched.
        if (time < 10f)
        {
            anal.Add("escape_stage", "in_and_out");
        }
        else
        {
            // Any status other than the four listed, including the empty string written below,
            // adds no escape_stage entry.
            switch (PlayerPrefs.GetString("FanfaresStatus", "Wait"))
            {
                case "Wait":
                    anal.Add("escape_stage", "started");
                    break;

                case "Start":
                    anal.Add("escape_stage", "all_done");
                    break;

                case "Finish":
                    anal.Add("escape_stage", "after_fanfare");
                    break;

                case "AutoReload":
                    anal.Add("escape_stage", "autorestart");
                    break;
            }

            PlayerPrefs.SetString("FanfaresStatus", string.Empty);
        }


        GlobalSingletonBehaviour<AnalyticsService>.instance.TrackEvent(eventName, anal);
        var sb = new StringBuilder();
        sb.AppendLine();
        sb.AppendLine("!!!!! EVENT " + eventName);

        foreach (var item in anal)
        {
            sb.AppendLine("     * " + item.Key + " = " + item.Value);
        }

        sb.Append("FINISHED");
        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// Maps seconds to a bucket label whose lower bound is inclusive: 45.2 gives "30&lt;&lt;50",
    /// exactly 50 gives "50&lt;&lt;80", and 300 or more gives "300&gt;&gt;".
    /// </summary>
    String TimeInGame(double time)
    {
        string s;
        if (time < 10)
        {
            s = "0<<10";
        }
        else if (time < 20)
        {
            s = "10<<20";
        }
        else if (time < 30)
        {
            s = "20<<30";
        }
        else if (time < 50)
        {
            s = "30<<50";
        }
        else if (time < 80)
        {
            s = "50<<80";
        }
        else if (time < 100)
        {
            s = "80<<100";
        }
        else if (time < 150)
        {
            s = "100<<150";
        }
        else if (time < 200)
        {
            s = "150<<200";
        }
        else if (time < 300)
        {
            s = "200<<300";
        }
        else
        {
            s = "300>>";
        }

        return s;
    }

    void ChangedActiveScene(Scene current, Scene next)
    {
        string currentName = current.name;
        // When the previous active scene no longer exists its name comes back null, and only the
        // logged text changes.
        if (currentName == null)
        {
            // Scene1 has been removed
            currentName = "Replaced";
        }
        float time = Time.timeSinceLevelLoad;
        Debug.Log("Scenes: " + currentName + ", " + next.name);
    }

    /// <summary>
    /// Runs for the life of the component and adds each frame's delta once per frame, so time is
    /// seconds since the last reset.
    /// </summary>
    IEnumerator Timer()
    {
        while (true)
        {
            time += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Start runs only once, so re-enabling the component restarts neither the timer nor the
    /// sceneLoaded subscription.
    /// </summary>
    void OnDisable()
    {
        if (timer != null)
        {
            StopCoroutine(timer);
        }

        // Only sceneLoaded is unsubscribed; the other two handlers stay attached until destroy.
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnDestroy()
    {
        SceneManager.activeSceneChanged -= ChangedActiveScene;
        SceneManager.sceneUnloaded -= SceneManager_sceneUnloaded;
    }

    public enum MinigameEvent
    {
        MinigameStart, MinigameReload, MinigameExit
    }

    /// <summary>
    /// Name of the PlayerPrefs flag read in the exit case; a value of 1 marks the stored game as
    /// ended.
    /// </summary>
    public static string gameIsEnded = "GameIsEnded";
}

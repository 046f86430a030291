/*
 * Drives an in-game bug report form against a Jira project and survives scene loads. Start fills
 * the reporter dropdown from jiraUsers. Login records the chosen index, which also picks the
 * matching entry in jiraPasswords, then a coroutine fetches issue types and project versions
 * before showing the feedback form. SendForm checks the title and description, looks up the Bug
 * issue type and hands off to SendIssueForm, whose coroutine posts the issue with an optional log,
 * screenshot and version. reporterIndex is shared state: every send reuses it, and IDoScreen uses
 * its sign to decide which form to reopen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnrealByte.EasyJira;

public class EJFFController : MonoBehaviour
{
    //CORE COMPONENTS
    JiraConnect jiraConnect = null;

    [Header("Jira connection settings")]
    public string jiraBaseRestURL;
    public string jiraProjectKey;
    /// <summary>
    /// Paired by index with jiraPasswords and shown in order in the reporter dropdown, so one
    /// dropdown value selects both a user and their password.
    /// </summary>
    public List<string> jiraUsers       = null;
    public List<string> jiraPasswords   = null;

    [Header("UI settings")]
    public Canvas mainCanvas        = null;
    public GameObject busyUI        = null;
    public GameObject fillUI        = null;
    public GameObject loginForm     = null;
    public GameObject feedbackForm  = null;

    //BUG FEEDBACK FORM COMPONENTS
    [Header("UI Objects")]
    public InputField titleInput            = null;
    public InputField descriptionInput      = null;
    public Toggle     screenshotToggle      = null;
    public Toggle     unityLogToggle        = null;
    public Toggle     remotesLogToggle      = null;
    public Dropdown   versionsDropdown      = null;
    public Dropdown   reportersDropdown     = null;

    EJUnityLog unityLog                     = null;
    EJRemotesLog rsLog                      = null;
    EJProjData projData                     = null;
    /// <summary>
    /// Stays -1 until Login runs; IDoScreen treats a negative value as not logged in.
    /// </summary>
    int reporterIndex;

    void Awake()
    {
        unityLog = new EJUnityLog();
        rsLog    = new EJRemotesLog();
        projData = new EJProjData();

        // Hides every panel before any form is shown.
        Reset();

        // The object is kept across scenes, so each load rebinds the canvas to that scene's main
        // camera.
        SceneManager.sceneLoaded += HandleSceneManagerOnSceneLoaded;
        DontDestroyOnLoad(gameObject);
    }

    public void Start()
    {
        reporterIndex = -1;

        reportersDropdown.ClearOptions();
        reportersDropdown.AddOptions(jiraUsers);
        reportersDropdown.RefreshShownValue();
    }

    public void Login()
    {
        // Dropdown order matches jiraUsers, so its value is the index into both credential lists.
        reporterIndex = reportersDropdown.value;
        StartCoroutine(LoginCoroutine());
    }

    IEnumerator LoginCoroutine()
    {
        //Handle UI
        {
            loginForm.SetActive(false);
            busyUI.SetActive(true);
        }

        //Initialize connection settings (using indexes provided by the caller ui)
        JiraSettings settings = ScriptableObject.CreateInstance("JiraSettings") as JiraSettings;
        settings.Init(jiraBaseRestURL, jiraUsers[reporterIndex], jiraPasswords[reporterIndex], jiraProjectKey);

        //Download available issue types
        jiraConnect = new JiraConnect();
        // The same jiraConnect instance is kept, and SendForm later reads its jIssueTypes.
        yield return jiraConnect.APIDownloadProjectIssueTypesIG(settings, jiraProjectKey, false);

        yield return projData.LoadDataCoroutine(jiraConnect, settings, jiraProjectKey);

        //Setup feedback form UIs
        List<string> optionsList = new List<string>();
        // Options follow projData.Versions order, so the selected dropdown value later indexes
        // that list directly to get the version ID.
        for (int i = 0; i < projData.Versions.Count; i++)
        {
            optionsList.Add(projData.Versions[i].Name);
        }
        versionsDropdown.ClearOptions();
        versionsDropdown.AddOptions(optionsList);
        versionsDropdown.RefreshShownValue();

        //Handle UI
        {
            busyUI.SetActive(false);
            feedbackForm.SetActive(true);
        }
    }

    //CORE FUNCTIONS
    public void SendForm()
    {
        // Only exactly empty text fails; whitespace-only input passes.
        if (titleInput.text.Equals(string.Empty))
        {
            fillUI.GetComponentInChildren<TextMeshProUGUI>().text = "Please complete the title";
            // Shows the warning for two seconds, then hides it.
            StartCoroutine(ActivateGO(fillUI, 2.0f));
        }
        else if (descriptionInput.text.Equals(string.Empty))
        {
            fillUI.GetComponentInChildren<TextMeshProUGUI>().text = "Please complete the description";
            StartCoroutine(ActivateGO(fillUI, 2.0f));
        }
        else
        {
            //Forces to have the 'Issue Type' available in your current project > Bug chosen.
            int jIssueTypeBugID = 0;
            string jIssueTypeBugName = "Bug";
            for (int i = 0; i < jiraConnect.jIssueTypes.Count; i++)
            {
                if (jiraConnect.jIssueTypes[i].name == jIssueTypeBugName)
                {
                    jIssueTypeBugID = jiraConnect.jIssueTypes[i].id;

                    break;
                }
            }

            // Not awaited, so the inputs below are cleared while the post coroutine runs; the
            // JIssue already holds the strings.
            SendIssueForm(titleInput.text, descriptionInput.text, jIssueTypeBugID);

            //Reset UI inputs
            {
                titleInput.text = string.Empty;
                descriptionInput.text = string.Empty;
                // All toggles return to on, so the screenshot and both logs are attached by
                // default on the next report.
                screenshotToggle.isOn = true;
                unityLogToggle.isOn = true;
                remotesLogToggle.isOn = true;
            }
        }
    }

    public Coroutine SendIssueForm(string title, string description, int issueType)
    {
        string base64 = string.Empty;
        base64 = JiraConnect.GenerateBasicAuth(jiraUsers[reporterIndex], jiraPasswords[reporterIndex]);

        {
            JIssue jIssue = new JIssue(title, description);

            jIssue.issuetype = new JIssueType(issueType);

            return StartCoroutine(SendIssuePost(base64, jIssue));
        }
    }

    public IEnumerator SendIssuePost(string encodedAuth, JIssue jIssue)
    {
        Debug.Log("[EasyJira] SendIssueForm");

        //Handle UI
        {
            feedbackForm.SetActive(false);
            busyUI.SetActive(true);
        }

        //Initialize connection settings (using indexes provided by the caller ui)
        JiraSettings settings = ScriptableObject.CreateInstance("JiraSettings") as JiraSettings;
        settings.Init(jiraBaseRestURL, jiraUsers[reporterIndex], jiraPasswords[reporterIndex], jiraProjectKey);

        // Each log is null when its toggle is off. The version is the ID at the dropdown's index,
        // or null when the project has no versions.
        yield return jiraConnect.SendBugCoroutine(settings,
                                                jIssue,
                                                unityLogToggle.isOn ? unityLog.ToString() : null,
                                                screenshotToggle.isOn,
                                                projData.Versions.Count > 0 ? projData.Versions[versionsDropdown.value].ID : null,
                                                remotesLogToggle.isOn ? rsLog.ToString() : null);

        // Keeps the busy panel up for one extra second after the send finishes.
        yield return new WaitForSeconds(1);

        //Handle UI
        {
            busyUI.SetActive(false);
        }
    }

    /*
     * OTHER
     */
    public IEnumerator ActivateGO(GameObject gameObject, float timeInSeconds, bool setActive = true)
    {
        // Sets the object to setActive, waits, then flips it back; passing false hides it only for
        // the duration.
        gameObject.SetActive(setActive);
        yield return new WaitForSeconds(timeInSeconds);
        gameObject.SetActive(!setActive);
    }

    public void DoScreen()
    {
        StartCoroutine(IDoScreen());
    }

    IEnumerator IDoScreen()
    {
        string path = "/screenshot.png";

        // In case it exists from previous captures
        File.Delete(Application.persistentDataPath + path);

        // ReadPixels needs the finished frame, so the capture waits for the end of the frame.
        yield return new WaitForEndOfFrame();

        // Captures the whole screen at its current size, starting from the origin.
        Texture2D screen_image = new Texture2D(Screen.width, Screen.height);
        screen_image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screen_image.Apply();

        byte[] image_bytes = screen_image.EncodeToPNG();
        Destroy(screen_image);

        File.WriteAllBytes(Application.persistentDataPath + path, image_bytes);

        // A negative index means no login has happened yet, so the login form returns; otherwise
        // the feedback form does.
        if (reporterIndex < 0)
        {
            loginForm.SetActive(true);
        }
        else
        {
            feedbackForm.SetActive(true);
        }
    }

    /// <summary>
    /// Reset core UI elements and flags
    /// </summary>
    public void Reset()
    {
        //Reset UIs
        busyUI.SetActive(false);
        fillUI.SetActive(false);
        feedbackForm.SetActive(false);
        loginForm.SetActive(false);
    }

    void HandleSceneManagerOnSceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        //Auto re-assign camera
        Camera cam = Camera.main;
        // Keeps x and y and places the object 2 units ahead of the camera on z; for example, a
        // camera at z -10 puts it at -8.
        transform.position = new Vector3(transform.position.x,
                                            transform.position.y,
                                            (cam.transform.position.z + 2.0f));
        mainCanvas.worldCamera = cam;
    }
}

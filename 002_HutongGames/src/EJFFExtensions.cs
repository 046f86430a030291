/*
 * Creates an issue on a remote server over HTTP and then attaches optional files to it, as a Unity
 * coroutine that the caller drives with StartCoroutine. The issue object is serialized with
 * JsonUtility, extra fields are spliced into that text, and the result is posted with basic
 * authentication. Only a successful create response yields the key that each attachment URL is
 * built from. The screenshot and the two logs are uploaded in turn, and a failed upload is logged
 * without stopping the later ones.
 */
using System.Collections;

using System.IO;

using System.Text;

using UnityEngine;

using UnityEngine.Networking;



using LitJson;

using UnrealByte.MiniJSON;





public static class EJFFExtensions

{

    /// <summary>
    /// Steps run in order because every attachment needs the key from the create response; if
    /// creation fails, the request is disposed and nothing is attached. unityLog and remotesLog are
    /// skipped only when null, so an empty string still uploads an empty file.
    /// </summary>
    public static IEnumerator SendBugCoroutine ( this UnrealByte.EasyJira.JiraConnect jira, UnrealByte.EasyJira.JiraSettings settings, UnrealByte.EasyJira.JIssue issue, string unityLog, bool takeScreenshot, string versionID, string remotesLog)

    {

        string encodedCredentials = UnrealByte.EasyJira.JiraConnect.GenerateBasicAuth(settings.jiraUser, settings.jiraPassword);

        string jiraIssueURL = settings.getJiraIssueURL();

        issue.project = new UnrealByte.EasyJira.JProject(settings.jiraProjectKey);

        string issueString = JsonUtility.ToJson(issue).ToString();

        // JsonUtility output ends in the closing brace, so dropping one character reopens the
        // object: {"summary":"x"} becomes {"summary":"x" and each appended piece starts with a
        // comma.
        issueString = issueString.Substring(0, issueString.Length - 1); //remove last bracket so we can append more properties

        if (!string.IsNullOrEmpty(versionID))  //append version

        {

            // The same ID fills both version fields; nothing is added when versionID is null or
            // empty.
            issueString += ",\"fixVersions\": [{\"id\": \"" + versionID + "\"}]";

            issueString += ",\"versions\": [{\"id\": \"" + versionID + "\"}]";

        }

        // Appended unconditionally, so every created issue carries this field with the same fixed
        // value.
        issueString += ",\"customfield_10017\": [{\"id\": \"10010\"}]";



        issueString += "}";

        // Wraps the fields object, giving a body of the form {"fields":{...}}; the text held by jd
        // is what gets UTF-8 encoded below.
        JsonData jd = new JsonData("{\"fields\":" + issueString + "}");



        byte[] bodyRaw = Encoding.UTF8.GetBytes(jd.ToString());



        UnityWebRequest request = new UnityWebRequest(jiraIssueURL, UnityWebRequest.kHttpVerbPOST);

        request.uploadHandler = (UploadHandler)new UploadHandlerRaw(bodyRaw);

        request.downloadHandler = new DownloadHandlerBuffer();

        request.SetRequestHeader("Authorization", "Basic " + encodedCredentials);

        request.SetRequestHeader("Content-Type", "application/json");



        // Suspends the coroutine until the POST finishes; failures are reported through the
        // request flags rather than thrown.
        yield return request.Send();



        if (request.isNetworkError || request.isHttpError)

        {

            Debug.Log("[EasyJira] " + request.responseCode + " - " + request.downloadHandler.text);

            request.Dispose();

        }

        else

        {

            Debug.Log("[EasyJira] Feedback post complete!");

            JsonData data = JsonMapper.ToObject(request.downloadHandler.text);

            // The key from the create response becomes a path segment of every attachment URL:
            // jiraIssueURL + "/" + key + "/attachments".
            string issueKey = data["key"].ToString();

            request.Dispose();



            //now upload files to the issue

            if (takeScreenshot)

            {

                // The screenshot must already be saved as screenshot.png under persistentDataPath;
                // this method only reads it.
                byte[] screenshotData = File.ReadAllBytes(Application.persistentDataPath + "/screenshot.png");



                WWWForm form = new WWWForm();

                form.AddBinaryData("file", screenshotData, "screenshot.png", "image/png");

                // Post with a WWWForm sends multipart form data, and each upload uses the field
                // name file along with the extra token header and the same credentials.
                UnityWebRequest attachmentRequest = UnityWebRequest.Post(jiraIssueURL + "/" + issueKey + "/attachments", form);

                attachmentRequest.SetRequestHeader("X-Atlassian-Token", "no-check");

                attachmentRequest.SetRequestHeader("Authorization", "Basic " + encodedCredentials);

                yield return attachmentRequest.Send();



                if (attachmentRequest.isNetworkError || attachmentRequest.isHttpError)

                {

                    Debug.Log("[EasyJira] " + attachmentRequest.responseCode + " - " + attachmentRequest.downloadHandler.text);

                }

                else

                {

                    Debug.Log("[EasyJira] Screenshot Attach complete!");

                }

                attachmentRequest.Dispose();

            }



            if (unityLog != null)

            {

                byte[] attachmentData = Encoding.UTF8.GetBytes(unityLog);

                string fileName = "UnityLog.txt";



                WWWForm form = new WWWForm();

                form.AddBinaryData("file", attachmentData, fileName);

                UnityWebRequest attachmentRequest = UnityWebRequest.Post(jiraIssueURL + "/" + issueKey + "/attachments", form);

                attachmentRequest.SetRequestHeader("X-Atlassian-Token", "no-check");

                attachmentRequest.SetRequestHeader("Authorization", "Basic " + encodedCredentials);

                yield return attachmentRequest.Send();



                if (attachmentRequest.isNetworkError || attachmentRequest.isHttpError)

                {

                    Debug.Log("[EasyJira] " + attachmentRequest.responseCode + " - " + attachmentRequest.downloadHandler.text);

                }

                else

                {

                    Debug.Log("[EasyJira] LogFile Attach complete!");

                }

                attachmentRequest.Dispose();

            }



            if (remotesLog != null)

            {

                byte[] attachmentData = Encoding.UTF8.GetBytes(remotesLog);

                // Same path as the Unity log upload, differing only in source text and file name;
                // its success message is also the same.
                string fileName = "RSLog.txt";



                WWWForm form = new WWWForm();

                form.AddBinaryData("file", attachmentData, fileName);

                UnityWebRequest attachmentRequest = UnityWebRequest.Post(jiraIssueURL + "/" + issueKey + "/attachments", form);

                attachmentRequest.SetRequestHeader("X-Atlassian-Token", "no-check");

                attachmentRequest.SetRequestHeader("Authorization", "Basic " + encodedCredentials);

                yield return attachmentRequest.Send();



                if (attachmentRequest.isNetworkError || attachmentRequest.isHttpError)

                {

                    Debug.Log("[EasyJira] " + attachmentRequest.responseCode + " - " + attachmentRequest.downloadHandler.text);

                }

                else

                {

                    Debug.Log("[EasyJira] LogFile Attach complete!");

                }

                attachmentRequest.Dispose();

            }

        }

    }

}

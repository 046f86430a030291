// Stand-in for EasyJira's JiraConnect: Basic credentials and the download of a project's issue types over Jira's REST API v2 (UnityWebRequest).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnrealByte.MiniJSON;

namespace UnrealByte.EasyJira
{
    public class JiraConnect
    {
        /// <summary>The issue types of the project last downloaded.</summary>
        public List<JIssueType> jIssueTypes = new List<JIssueType>();

        public static string GenerateBasicAuth(string user, string password)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
        }

        /// <summary>Coroutine: GET project/{key} and keep its "issueTypes" in jIssueTypes, sub-task types only when includeSubtasks.
        /// A failed request is logged and leaves the list as it was.</summary>
        public IEnumerator APIDownloadProjectIssueTypesIG(JiraSettings settings, string projectKey, bool includeSubtasks)
        {
            UnityWebRequest request = UnityWebRequest.Get(settings.getJiraProjectURL() + "/" + projectKey);
            request.SetRequestHeader("Authorization", "Basic " + GenerateBasicAuth(settings.jiraUser, settings.jiraPassword));
            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                Debug.Log("[EasyJira] " + request.responseCode + " - " + request.downloadHandler.text);
                yield break;
            }
            var project = Json.Deserialize(request.downloadHandler.text) as Dictionary<string, object>;
            object types;
            jIssueTypes.Clear();
            if (project == null || !project.TryGetValue("issueTypes", out types) || !(types is List<object>)) yield break;
            foreach (var item in (List<object>)types)
            {
                var type = item as Dictionary<string, object>;
                object subtask;
                if (type == null || (!includeSubtasks && type.TryGetValue("subtask", out subtask) && true.Equals(subtask))) continue;
                jIssueTypes.Add(new JIssueType(Convert.ToInt32(type["id"])) { name = type["name"] as string });
            }
        }
    }
}

// Stand-in for EasyJira's JiraSettings: the Jira REST address, account and project key, and the REST URLs built from them.
using UnityEngine;

namespace UnrealByte.EasyJira
{
    public class JiraSettings : ScriptableObject
    {
        /// <summary>The root of Jira's REST API v2, e.g. http://127.0.0.1:8080/rest/api/2/ (the stand-in server's RestUrl).</summary>
        public string jiraBaseRestURL;
        public string jiraUser;
        public string jiraPassword;
        public string jiraProjectKey;

        public void Init(string baseRestURL, string user, string password, string projectKey)
        {
            jiraBaseRestURL = baseRestURL;
            jiraUser = user;
            jiraPassword = password;
            jiraProjectKey = projectKey;
        }

        /// <summary>The issue resource: POST creates an issue, "/{key}/attachments" below it takes files.</summary>
        public string getJiraIssueURL() { return Resource("issue"); }

        /// <summary>The project resource: "/{key}" below it answers the project with its versions and issue types.</summary>
        public string getJiraProjectURL() { return Resource("project"); }

        private string Resource(string name) { return (jiraBaseRestURL ?? "").TrimEnd('/') + "/" + name; }
    }
}

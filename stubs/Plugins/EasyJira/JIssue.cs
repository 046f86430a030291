// Stand-in for EasyJira's issue model: the fields of a Jira issue as JsonUtility writes them into a create request.
using System;

namespace UnrealByte.EasyJira
{
    [Serializable]
    public class JIssue
    {
        public JProject project;
        public string summary;
        public string description;
        public JIssueType issuetype;

        public JIssue(string summary, string description)
        {
            this.summary = summary;
            this.description = description;
        }
    }

    [Serializable]
    public class JIssueType
    {
        public int id;
        /// <summary>Shown to the caller only; Jira takes the id, so it is not written into the request.</summary>
        [NonSerialized] public string name;

        public JIssueType(int id) { this.id = id; }
    }

    [Serializable]
    public class JProject
    {
        public string key;

        public JProject(string key) { this.key = key; }
    }
}

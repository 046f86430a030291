// Stand-in for UnityEngine.WWW (legacy): a GET through the same transfer as UnityWebRequest; isDone follows the transfer itself, so waiting on it in a loop ends.
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private readonly Task<WebResponse> task;

        public WWW(string url)
        {
            task = WebTransfer.Start(UnityWebRequest.kHttpVerbGET, url, new Dictionary<string, string>(), null, null, 0, CancellationToken.None, new WebProgress());
        }

        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string text { get { return isDone ? Encoding.UTF8.GetString(task.Result.body).TrimStart('\uFEFF') : ""; } }
    }
}

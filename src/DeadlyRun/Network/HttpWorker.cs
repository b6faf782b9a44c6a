using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Utils;

namespace DeadlyRun.Network
{
    public class HttpWorker
    {
        /// <summary>
        /// The timeout is in milliseconds; the default of 1000 gives up after about one second and
        /// resolves with null, as an error does.
        /// </summary>
        public static Task<string> ExecuteGet(string url, int timeout = 1000)
        {
            var tsc = new TaskCompletionSource<string>();
            var www = new WWW(url);
            Debug.Log($"Url = {url}");
            Coroutiner.StartGlobalCoroutine(ProcessRequest(tsc, www, timeout));
            return tsc.Task;
        }

        /// <summary>
        /// With a timeout of 0 or less there is no limit, so the POST path waits until the request
        /// finishes. The task never faults: the outcome is either the response text or null on
        /// an error or timeout.
        /// </summary>
        private static IEnumerator ProcessRequest(TaskCompletionSource<string> tcs, WWW www, int timeout = 0)
        {
            // For example, a timeout of 1000 gives realtimeSinceStartup plus 1.0 seconds, which is
            // unaffected by timeScale.
            var endTime = Time.realtimeSinceStartup + (timeout / 1000.0f);

            while (true)
            {
                // The yield comes before the checks, so the result is reported on a later frame at
                // the earliest.
                yield return null;
                if (www.isDone)
                {
                    Debugger.Log($"result of request: {www.text}");
                    tcs.SetResult(string.IsNullOrEmpty(www.error) ? www.text : null);
                    www.Dispose();
                    yield break;
                }

                if (timeout > 0 && Time.realtimeSinceStartup > endTime)
                {
                    Debugger.Log("Request to server timed out");
                    tcs.SetResult(null);
                    www.Dispose();
                    yield break;
                }
            }
        }



        public static Task<string> ExecutePost(string url, string field, string data)
        {
            return ExecutePost(url, new KeyValuePair<string, string>(field, data));
        }

        /// <summary>
        /// Uses no timeout, so the task completes only when the request finishes.
        /// </summary>
        public static Task<string> ExecutePost(string url, params KeyValuePair<string, string>[] data)
        {
            var tsc = new TaskCompletionSource<string>();
            var form = new WWWForm();
            foreach (var pair in data)
            {
                form.AddField(pair.Key, pair.Value);
            }
            Coroutiner.StartGlobalCoroutine(ProcessRequest(tsc, new WWW(url, form)));
            return tsc.Task;
        }

    }
}

using DeadlyRun.Utils;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    /// <summary>
    /// Base for named cloud script calls; subclasses supply the function name, its arguments and
    /// the result keys to read back.
    /// </summary>
    public abstract class CloudCommandBase
    {
        protected abstract string functionName { get; }
        protected abstract Dictionary<string, string> parameters { get; }

        /// <summary>
        /// Keys read from the script's JSON result; null means the caller gets no result
        /// dictionary.
        /// </summary>
        protected abstract List<string> returnedValues { get; }

        /// <summary>
        /// Awaitable form: completes with the requested values, with null when no keys are asked
        /// for or the script returned nothing, and faults with the error message when the call
        /// fails.
        /// </summary>
        protected async Task<Dictionary<string, string>> ExecuteAsync(bool log = false)
        {
            // Bridges PlayFab's callback pair to a task so callers can await it.
            var tcs = new TaskCompletionSource<Dictionary<string, string>>();
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = functionName,
                FunctionParameter = parameters,
                RevisionSelection = CloudScriptRevisionOption.Latest
            };

            PlayFabClientAPI.ExecuteCloudScript(request,
            (cloudResult) =>
            {
                if (log)
                {
                    foreach (LogStatement i in cloudResult.Logs)
                    {
                        Debug.Log("Logs:" + i.Message);
                    }
                }

                // The script must return a JSON object; any other result type makes this cast
                // throw inside the callback.
                var jsonResult = (PlayFab.Json.JsonObject)cloudResult.FunctionResult;

                if (this.returnedValues != null && jsonResult != null)
                {
                    var returnValues = new Dictionary<string, string>();
                    foreach (string returnedValue in this.returnedValues)
                    {
                        // Null key entries are skipped, since a null key cannot be stored in the
                        // dictionary.
                        if(returnedValue != null)
                        {
                            object value;
                            // A missing key leaves value null, so the caller sees the key mapped
                            // to null rather than an absent key.
                            jsonResult.TryGetValue(returnedValue, out value);
                            // Each value must be a string in the JSON; numbers or booleans make
                            // this cast throw.
                            returnValues.Add(returnedValue, (string)value);

                            if (log)
                            {
                                Debug.Log("Return: " + returnedValue + " - " + (string)value);
                            }
                        }
                    }

                    tcs.SetResult(returnValues);
                }else
                {
                    tcs.SetResult(null);
                }
            }, (error) =>
            {
                Debug.LogError(error.ErrorMessage);
                tcs.SetException(new Exception(error.ErrorMessage));
            });

            return await tcs.Task;
        }

        /// <summary>
        /// Callback form: passes null both on failure and when no keys are requested, so callers
        /// cannot tell the two apart.
        /// </summary>
        protected void Execute(Action<Dictionary<string,string>> callback, bool log = false)
        {
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = functionName,
                FunctionParameter = parameters,
                RevisionSelection = CloudScriptRevisionOption.Latest
            };

            PlayFabClientAPI.ExecuteCloudScript(request,
            (cloudResult) =>
            {
                if (log)
                {
                    foreach(LogStatement i in cloudResult.Logs)
                    {
                        Debug.Log("Logs:" + i.Message);
                    }
                }

                var jsonResult = (PlayFab.Json.JsonObject)cloudResult.FunctionResult;

                // Unlike the awaitable form, a null script result is not checked here.
                if (this.returnedValues != null)
                {
                    var returnValues = new Dictionary<string, string>();
                    foreach (string returnedValue in this.returnedValues)
                    {
                        object value;
                        jsonResult.TryGetValue(returnedValue, out value);
                        returnValues.Add(returnedValue, (string)value);

                        if(log)
                        {
                            Debug.Log("Return: " + returnedValue + " - " + (string)value);
                        }
                    }

                    callback(returnValues);
                } else
                {
                    callback(null);
                }
            }, (error) =>
            {
                if (log)
                {
                    Debug.LogError(error.ErrorMessage);
                }
                callback(null);
            });
        }

        /// <summary>
        /// Fire-and-forget form: no result is read and errors are only logged.
        /// </summary>
        protected void Execute(bool log = false)
        {
            var request = new ExecuteCloudScriptRequest()
            {
                FunctionName = functionName,
                FunctionParameter = parameters,
                RevisionSelection = CloudScriptRevisionOption.Latest
            };

            PlayFabClientAPI.ExecuteCloudScript(request,
            (cloudResult) =>
            {
                if (log)
                {
                    foreach (LogStatement i in cloudResult.Logs)
                    {
                        Debug.Log("Logs:" + i.Message);
                    }
                }
            }, (error) =>
            {
                Debug.LogError(error.ErrorMessage);
            });
        }
    }
}

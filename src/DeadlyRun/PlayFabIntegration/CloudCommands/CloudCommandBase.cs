/*
 * Runs a named PlayFab CloudScript function at its latest revision, with parameters supplied by a
 * subclass. It turns the JSON object the function returns into a dictionary of text values, keyed
 * by the names the subclass lists. Three entry points build the same request: a task form that
 * completes with the dictionary or faults on a PlayFab error, a callback form that passes null on
 * any failure, and a fire-and-forget form that only logs. The abstract properties are read afresh
 * each time a request is built.
 */
using DeadlyRun.Utils;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    public abstract class CloudCommandBase
    {
        /// <summary>
        /// Name of the CloudScript function to call, sent as FunctionName.
        /// </summary>
        protected abstract string functionName { get; }
        /// <summary>
        /// Sent as FunctionParameter; it may be null, as in GetServerDateCommand.
        /// </summary>
        protected abstract Dictionary<string, string> parameters { get; }

        /// <summary>
        /// Keys to copy out of the script's JSON result; null means the result is ignored and both
        /// result-returning forms yield null.
        /// </summary>
        protected abstract List<string> returnedValues { get; }

        /// <summary>
        /// Wraps the callback-based PlayFabClientAPI call in a TaskCompletionSource so callers can
        /// await it; the task finishes when PlayFab invokes one of its two callbacks. With log set,
        /// script log lines and each returned value go to the Unity console.
        /// </summary>
        protected async Task<Dictionary<string, string>> ExecuteAsync(bool log = false)
        {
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
                    foreach (LogStatement statement in cloudResult.Logs)
                    {
                        Debug.Log("Logs:" + statement.Message);
                    }
                }

                // A result that is not a JSON object counts as no result.
                var jsonResult = cloudResult.FunctionResult as PlayFab.Json.JsonObject;

                if (this.returnedValues != null && jsonResult != null)
                {
                    var returnValues = new Dictionary<string, string>();
                    foreach (string returnedValue in this.returnedValues)
                    {
                        // Null entries in the key list are skipped, since Dictionary.Add rejects a
                        // null key.
                        if(returnedValue != null)
                        {
                            object value;
                            // A key absent from the result leaves value null, and the entry is
                            // still added with null text; a value that is not IConvertible, such
                            // as a nested object, also becomes null.
                            jsonResult.TryGetValue(returnedValue, out value);
                            // Each value is read as its text, so a number or boolean in the
                            // JSON gives the same text that the script's string would.
                            returnValues.Add(returnedValue, (value as IConvertible)?.ToString(CultureInfo.InvariantCulture));

                            if (log)
                            {
                                Debug.Log("Return: " + returnedValue + " - " + value);
                            }
                        }
                    }

                    // Completes the awaited task with one entry per non-null requested key.
                    tcs.SetResult(returnValues);
                }else
                {
                    // Reached when no keys are requested or the result is not a JSON object;
                    // callers that index the result must allow for null.
                    tcs.SetResult(null);
                }
            }, (error) =>
            {
                Debug.LogError(error.ErrorMessage);
                // The error becomes a faulted task, so awaiting rethrows an Exception carrying
                // PlayFab's message; the error is logged even when log is false.
                tcs.SetException(new Exception(error.ErrorMessage));
            });

            return await tcs.Task;
        }

        /// <summary>
        /// Callback form: passes null on failure, when no keys are requested and when the script
        /// returned nothing, so callers cannot tell these apart.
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
                    foreach(LogStatement statement in cloudResult.Logs)
                    {
                        Debug.Log("Logs:" + statement.Message);
                    }
                }

                var jsonResult = cloudResult.FunctionResult as PlayFab.Json.JsonObject;

                if (this.returnedValues != null && jsonResult != null)
                {
                    var returnValues = new Dictionary<string, string>();
                    foreach (string returnedValue in this.returnedValues)
                    {
                        object value;
                        jsonResult.TryGetValue(returnedValue, out value);
                        // Listing the same key twice makes Add throw here.
                        returnValues.Add(returnedValue, (value as IConvertible)?.ToString(CultureInfo.InvariantCulture));

                        if(log)
                        {
                            Debug.Log("Return: " + returnedValue + " - " + value);
                        }
                    }

                    callback(returnValues);
                } else
                {
                    callback(null);
                }
            }, (error) =>
            {
                // Unlike the task form, the error is logged only when log is set.
                if (log)
                {
                    Debug.LogError(error.ErrorMessage);
                }
                callback(null);
            });
        }

        /// <summary>
        /// Fire-and-forget form: no result or completion signal reaches the caller, and errors are
        /// always logged.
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
                    foreach (LogStatement statement in cloudResult.Logs)
                    {
                        Debug.Log("Logs:" + statement.Message);
                    }
                }
            }, (error) =>
            {
                Debug.LogError(error.ErrorMessage);
            });
        }
    }
}

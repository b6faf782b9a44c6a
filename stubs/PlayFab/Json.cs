// Stand-in for the PlayFab SDK's bundled JSON object type (PlayFab.Json.JsonObject): a CloudScript FunctionResult is one.
using System.Collections.Generic;

namespace PlayFab.Json
{
    public class JsonObject : Dictionary<string, object> { }
}

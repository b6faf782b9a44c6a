/*
 * Fetches a date from the GetDate CloudScript function, sending no parameters, and parses the
 * Value key of its result with DateTime.Parse under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    public sealed class GetServerDateCommand : CloudCommandBase
    {
        protected override string functionName => "GetDate";

        protected override Dictionary<string, string> parameters => null;

        protected override List<string> returnedValues
        {
            get
            {
                var returnedValues = new List<string>();
                returnedValues.Add("Value");

                return returnedValues;
            }
        }

        public async Task<DateTime> Execute()
        {
            var result = await ExecuteAsync(true);

            // A missing Value gives null text, which makes DateTime.Parse throw
            // ArgumentNullException.
            return DateTime.Parse(result["Value"]);
        }
    }
}

/*
 * Calls the TakeUid cloud function with no parameters and parses its Value result as an unsigned
 * integer.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    public sealed class TakeUidCommand: CloudCommandBase
    {
        #region Public methods

        public async Task<uint> Execute()
        {
            var result = await ExecuteAsync(true);
            // Unlike the ping command there is no fallback. "42" gives 42, but a null result, a
            // missing key, or negative or non-numeric text throws.
            return uint.Parse(result["Value"]);
        }

        #endregion

        #region CloudCommandBase implementation
        protected override string functionName
        {
            get { return "TakeUid"; }
        }

        protected override Dictionary<string, string> parameters
        {
            get { return null; }
        }

        protected override List<string> returnedValues
        {
            get
            {
                var values = new List<string>();
                values.Add("Value");
            
                return values;
            }
        }
        #endregion
    }
}

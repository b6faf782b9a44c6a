/*
 * Sends a message type to another player through the sendMessage cloud function. The constructor
 * stores the receiver's ID and the enum value as text. Execute calls the base Execute with true,
 * and the request carries those two values under the keys message and userPlayFabID. It asks for
 * no returned values.
 */
using System.Collections.Generic;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;

namespace DeadlyRun.PlayFabIntegration.CloudCommands
{
    public sealed class SendMessageCommand : CloudCommandBase
    {
        #region Variables

        private string message;
        private string playFabID;

        #endregion

        #region Constructor

        public SendMessageCommand (string reciverPlayFabID, MessageType message)
        {
            this.playFabID = reciverPlayFabID;
            // Enum ToString gives the member's name, or its number when the value matches no
            // defined member.
            this.message = message.ToString();
        }

        #endregion

        #region Public methods

        public void Execute()
        {
            Execute(true);
        }

        #endregion

        #region CommandBase implementation

        protected override string functionName
        {
            get { return "sendMessage"; }
        }

        protected override Dictionary<string, string> parameters
        {
            get
            {
                var dataToSend = new Dictionary<string, string>();
                dataToSend.Add("message", message);
                dataToSend.Add("userPlayFabID", playFabID);
                return dataToSend;
            }
        }

        /// <summary>
        /// Returning null declares that no result keys are read back from the call.
        /// </summary>
        protected override List<string> returnedValues
        {
            get { return null; }
        }

        #endregion
    }
}

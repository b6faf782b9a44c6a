using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DeadlyRun.PlayFabIntegration.PlayFabMessaging;
using PlayFab;
using PlayFab.ClientModels;
using DeadlyRun.Utils;

namespace DeadlyRun.PlayFabIntegration.PlayFabListning
{
    public class PlayFabIncomingMessagesListener
    {
        #region Events
        /// <summary>
        /// Fires on succesful loading of incoming messages
        /// </summary>
        public event System.Action OnIncomingMessagesLoaded;

        /// <summary>
        /// Fires on every new message.
        /// Param PlayFabMessage - new message
        /// </summary>
        public event System.Action<PlayFabMessage> OnIncomingMessage;

        /// <summary>
        /// Fires on MessagesReadedAction
        /// </summary>
        public event System.Action OnMessagesReaded;

        #endregion //Events

        #region Fields

        private List<PlayFabMessage> IncomingMessages;
        /// <summary>
        /// Remote incomingMessagesString value.
        /// </summary>
        private string incomingMessagesString;

        /// <summary>
        /// List of messages on playfab server
        /// </summary>
        public const string INCOMING_MESSAGES        = "incomingMessages";
        private const string IS_NEW_MESSAGES         = "isNewMessages";
        
        private int incomingMessagesUpdatingInterval = 2000;
        private bool isNewMessages;
        #endregion

        #region Properties
        public List<PlayFabMessage> MessagesToRemove { get; private set; } 

        /// <summary>
        /// Messages pending removal and non-storable ones are left out, so the result is a copy,
        /// not the live list.
        /// </summary>
        public List<PlayFabMessage> StorableIncomingMessages => IncomingMessages
            .Except(MessagesToRemove) // except messages on remove
            .Where(x => x.Storable) // only storable
            .ToList();

        /// <summary>
        /// Did loading of incoming messages complete.
        /// </summary>
        public bool IncomingMessagesLoaded { get; private set; }

        /// <summary>
        /// Does incoming list contains messages that have not been read yet.
        /// </summary>
        public bool IsNewMessages => isNewMessages;

        #endregion

        #region Constructor
        public PlayFabIncomingMessagesListener ()
        {
            IncomingMessages  = new List<PlayFabMessage>();
            MessagesToRemove = new List<PlayFabMessage>();

            UpdateIncomingMessages();
        }
        #endregion

        #region Methods
        public void Init(Dictionary<string, UserDataRecord> data)
        {
            // Defaults to false when the key is absent from the loaded data.
            isNewMessages = PlayFabDataTools.GetValue(data, IS_NEW_MESSAGES, false);
        }

        /// <summary>
        /// Incoming messages will be updated every incomingMessagesUpdatingInterval
        /// </summary>
        async void UpdateIncomingMessages()
        {
            // Listening starts once the profile has loaded; the listener is made before that.
            while (!PlayFabListeningController.Listen) await TaskEx.Delay(incomingMessagesUpdatingInterval);

            // The loop ends only when listening stops; while logged out it just waits one interval
            // and checks again.
            while (PlayFabListeningController.Listen)
            {
                if (GameGlobalMonoBehaviour<PlayFabManager>.Instance.LoggedIn)
                {
                    try
                    {
                        var messages = await CheckIncomingMessages();

                        // The first successful check only marks loading complete, so messages already
                        // stored at startup are not shown or announced as new.
                        if(IncomingMessagesLoaded)
                        {
                            if (messages.Count > 0)
                            {
                                isNewMessages = true;

                                Debug.Log("new Incoming Messages " + messages.Count);

                                foreach (PlayFabMessage x in messages)
                                {
                                    GameGlobalMonoBehaviour<PlayFabListeningController>.Instance.ShowMessage(x);
                                    OnIncomingMessage?.Invoke(x);
                                }
                            }
                        }
                        else
                        {
                            IncomingMessagesLoaded = true;
                            OnIncomingMessagesLoaded?.Invoke();
                        }
                    }
                    catch (System.Exception e)
                    {
                        // A failed check is logged, and the next interval checks again.
                        Debug.LogException(e);
                    }
                }

                // Interval in milliseconds, so 2000 polls about every two seconds, plus the
                // request time.
                await TaskEx.Delay(incomingMessagesUpdatingInterval); // Delay
            }
        }

        /// <summary>
        /// Checks incoming messages on playfab and returns new messages.
        /// New messages cannot be just added to other messages be cause you can put messages that updated with same titleData on server.
        /// And message that contains in Incoming list won't be updated because this list will contain equal messages.
        /// Titles of new messages checks to make sure there is no other messages from other types of message class.
        /// But its cannot protect you from putting wrong data in message titleData
        /// </summary>
        async Task<List<PlayFabMessage>> CheckIncomingMessages()
        {
            var tcs = new System.Threading.Tasks.TaskCompletionSource<List<PlayFabMessage>>();

            // The callback is async, so tcs completes only after every message is parsed, its
            // action awaited and the list saved; an error in that chain faults tcs.
            PlayFabClientAPI.GetUserData(new GetUserDataRequest { Keys = new List<string> { INCOMING_MESSAGES } }, async result =>
            {
                try
                {
                    var newMessages = new List<PlayFabMessage>();


                    var incomingMessagesString = PlayFabDataTools.GetValue(result.Data, INCOMING_MESSAGES, " ");

                    var incomingMessagesChanged = false;

                    // The stored string is rewritten after every change, so an unchanged value means
                    // nothing was added or removed remotely and parsing is skipped.
                    if(this.incomingMessagesString != incomingMessagesString) // to avoid unnessesary actions
                    {
                        // A single space is the stored form of an empty list, so it is treated the
                        // same as no data.
                        if (!string.IsNullOrEmpty(incomingMessagesString) && incomingMessagesString != " ")
                        {
                            // Splitting on single spaces yields empty entries for repeated spaces;
                            // those are dropped before parsing.
                            List<string> incomingMessagesArray = incomingMessagesString.Split(' ').Where(x => x != "").Where(x => x != " ").ToList();
                            var incomingMessages = new List<PlayFabMessage>();

                            foreach (var sample in incomingMessagesArray)
                            {
                                Debug.Log(sample);

                                var message = await PlayFabMessage.Parse(sample);

                                var actionMessage = message as IActionMessage;

                                // Each action is awaited before the next message is parsed, so actions
                                // run in stored order, and they run even for messages that are not
                                // kept.
                                var action = actionMessage?.Action();

                                if (action != null)
                                {
                                    await action;
                                }


                                // Only messages implementing IVerifyMessage are kept; others exist
                                // just to trigger their action.
                                var verifiedMessage = message as IVerifyMessage;

                                if (verifiedMessage != null)
                                {
                                    incomingMessages.Add(message);
                                }
                            }

                            // Messages already held are matched by Equals, so a message that reappears
                            // unchanged is not reported as new again.
                            newMessages = incomingMessages.Where(x => IncomingMessages.Find(x.Equals) == null).ToList();

                            IncomingMessages.AddRange(newMessages);
                        }

                        incomingMessagesChanged = true;
                    }

               

                    // Removals are applied even when the remote string is unchanged, so a pending
                    // removal alone forces a save.
                    if (MessagesToRemove.Count > 0)
                    {
                        foreach (var message in MessagesToRemove)
                        {
                            IncomingMessages.Remove(message);
                        }

                        MessagesToRemove.Clear();

                        incomingMessagesChanged = true;
                    }
               


                    if (incomingMessagesChanged)
                        await UpdateIncomingMessagesString();


                    tcs.SetResult(newMessages);
                }
                catch (System.Exception e)
                {
                    tcs.SetException(e);
                }
            }, error =>
            {
                tcs.SetException(new System.Exception(error.ErrorMessage));
                Debug.LogError("MessageListener Error: " + error.ErrorMessage);
            }
            );

            return await tcs.Task;
        }

        async Task UpdateIncomingMessagesString()
        {
            // update message string
            incomingMessagesString = string.Empty;

            // Each message is written through its ToString, joined by single spaces, matching the
            // split used when reading.
            IncomingMessages.ForEach(x => incomingMessagesString += x + " ");

            if (incomingMessagesString.Length > 0)
            {
                // remove last space
                incomingMessagesString = incomingMessagesString.Remove(incomingMessagesString.Length - 1);
            }
            else
            {
                // must be one space
                incomingMessagesString = " ";

            }

            await GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateDataAsync(INCOMING_MESSAGES, incomingMessagesString);
        }

        public void OnMessagesReadedAction()
        {
            // Guarded so the flag is saved and the event raised only on a true-to-false change.
            if(isNewMessages)
            {
                isNewMessages = false;

                GameGlobalMonoBehaviour<PlayFabManager>.Instance.UpdateData(IS_NEW_MESSAGES, isNewMessages);

                OnMessagesReaded?.Invoke();
            }
        }
        #endregion
    }
}

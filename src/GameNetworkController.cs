/*
 * Syncs one shared start-time value over Photon and broadcasts a race-start RPC to every client,
 * including those who join later. Each client keeps retrying its StartRace handler every frame
 * until a handler accepts the start.
 */
using System;
using JetBrains.Annotations;

using UnityEngine;

public class GameNetworkController : Photon.MonoBehaviour
{
    public float GameNetworkStartTime = 0;

    [UsedImplicitly]
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Serialize by ref works in both directions: the owner writes its value into the stream
        // and observers overwrite theirs with the received one.
        stream.Serialize(ref GameNetworkStartTime);
    }

    public event Func<bool> StartRace;

    public void MakeTheRaceStart()
    {
        Debug.Log("Preparing Completed. Sending race start event throuhg server to everyone");
        // AllBufferedViaServer sends the call through the server to every client, the sender
        // included, and buffers it so late joiners still receive RaceStart.
        photonView.RPC("RaceStart", PhotonTargets.AllBufferedViaServer);
    }

    private bool raceStartEventReceived = false;
    private bool raceStartEventProcessed = false;
    [PunRPC]
    void RaceStart()
    {
        if (raceStartEventProcessed) return;

        raceStartEventReceived = true;

        if (StartRace != null)
        {
            // If there is no subscriber, or the handler returns false, the processed flag stays
            // false and Update calls this again next frame.
            if (StartRace.Invoke())
            {
                raceStartEventProcessed = true;
            }
        }

    }

    private bool spawnEventReceived = false;
    private bool spawnEventProcessed = false;
    private int spawnPlace;
    [UsedImplicitly]
    public void Update()
    {
        // Retries a start that was received but not yet accepted, so a handler that subscribes or
        // becomes ready later still runs exactly once.
        if (raceStartEventReceived && !raceStartEventProcessed)
        {
            RaceStart();
        }
    }
}

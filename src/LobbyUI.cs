/*
 * Runs the lobby screen and the countdown before a match. Only the master client sees the start
 * and cancel buttons or can use the M key. Host broadcasts an absolute start time through
 * Launcher's buffered SetMatchStartTime RPC, which starts CountdownToStart on every client. When
 * the countdown ends without a cancel, each client shows the loading screen and calls
 * Launcher.StartMatch, which loads the level only on the master.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using TMPro;

public class LobbyUI : MonoBehaviour
{
    public GameObject hostStartButton;

    public GameObject hostCancelButton;

    public TMP_Text coutdownTimer;

    public TMP_Text playerCount;

    public Launcher launcher;

    public float countdownLength = 20f;

    public bool cancelCountdown;

    public bool countingDown;

    public LobbyPanelHandler handler;

    public GameGenerator gameGenerator;

    public GameObject StaticLoadingScreen;
    float loadingTime;
    float timeToWaitForLoading = 1f;

    public bool wasHost;
    private void Start()
    {
        loadingTime = Time.unscaledTime;
        wasHost = PhotonNetwork.IsMasterClient;
    }

    private void Update()
    {
        // wasHost records master status at Start, so this runs once on a client that becomes
        // master during a countdown. The running countdown reads the start time each frame and
        // picks up the new one.
        if (PhotonNetwork.IsMasterClient && countingDown && !wasHost)
        {
            PhotonDebugger.IncrementNumberOfMessages("match start time");
            gameGenerator.SendRandomSeed(GameGenerator.GetOldRandomSeed());
            launcher.photonView.RPC("SetMatchStartTime", RpcTarget.AllBuffered, (float)PhotonNetwork.Time + countdownLength);
            wasHost = true;
        }
        
        //Check if we have the control of this game object
        if (PhotonNetwork.IsMasterClient)
        {
            if (!countingDown) 
            {
                //Chech if we are not counting down
                if (Input.GetKeyDown(KeyCode.M))
                {
                    Host();
                }
                hostStartButton.SetActive(true);
                hostCancelButton.SetActive(false);
                // Keep hide the cancel button
            }
            else
            {
                //Check if we are counting down
                if (Input.GetKeyDown(KeyCode.M))
                {
                    Cancel();
                }
                hostStartButton.SetActive(false);
                hostCancelButton.SetActive(true);
                // Keep hide the start button
            }
        }
        else
        {
            // hide the start and cancel button
            hostStartButton.SetActive(false);
            hostCancelButton.SetActive(false);
        }

        if (PhotonNetwork.InRoom)
        {
            playerCount.SetText("Players " + PhotonNetwork.CurrentRoom.PlayerCount + "/" + launcher.maxPlayersPerRoom);
        }

        // Start sets loadingTime to the scene's start time, so a loading screen shown then is
        // hidden on the next frame; after a countdown it stays up for timeToWaitForLoading
        // seconds.
        if (StaticLoadingScreen.activeInHierarchy && Time.unscaledTime > loadingTime)
        {
            StaticLoadingScreen.SetActive(false);
        }
    }

    public void Host()
    {
        PhotonDebugger.IncrementNumberOfMessages("match start time");
        // The start time is absolute network time, e.g. 1000.5 + 20 gives 1020.5, so every client
        // ends its countdown at the same moment.
        launcher.photonView.RPC("SetMatchStartTime", RpcTarget.AllBuffered, (float)PhotonNetwork.Time + countdownLength);
        cancelCountdown = false;
    }

    public void Cancel()
    {
        cancelCountdown = true;
        launcher.ResetMatchStartTime();
        // Reopening undoes the close in CountdownToStart, so random joins can find the room again.
        PhotonNetwork.CurrentRoom.IsOpen = true;
        PhotonNetwork.CurrentRoom.IsVisible = true;
    }

    public IEnumerator CountdownToStart()
    {
        // A second call during a countdown exits at once, so a repeated RPC only changes the time
        // the running loop reads.
        if (countingDown)
        {
            yield break;
        }

        PhotonNetwork.CurrentRoom.IsOpen = false;
        PhotonNetwork.CurrentRoom.IsVisible = false;
        countingDown = true;
        coutdownTimer.gameObject.SetActive(true);
        while (!cancelCountdown && launcher.GetMatchStartTime() > -1.0f &&
               (float)PhotonNetwork.Time < launcher.GetMatchStartTime())
        {
            // F0 rounds the remaining seconds, e.g. 12.6 shows as 13.
            coutdownTimer.SetText((launcher.GetMatchStartTime() - (float)PhotonNetwork.Time).ToString("F0"));
            yield return null;
        }
        countingDown = false;
        coutdownTimer.gameObject.SetActive(false);

        // Clearing the flag here lets the next Host start a fresh countdown.
        if (cancelCountdown)
        {
            cancelCountdown = false;
            yield break;
        }
        StaticLoadingScreen.SetActive(true);
        loadingTime = Time.unscaledTime + timeToWaitForLoading;
        // Set the proper panel to in lobby
        handler.SetInLobbyPanelActive();
        launcher.StartMatch();
    }
}

using UnityEngine;
using Photon.Pun;

/// <summary>
/// Moves the camera between remote players while the local player is watching someone, and tracks
/// whether the local player is alive in the world.
/// </summary>
public class SpectatorController : MonoBehaviour
{
    private BasicCameraBehaviour basicCameraBehaviour;
    private GameObject player;
    private GameObject spectatedPlayer;

    private bool localPlayerFound;

    private GameObject[] playerObjs;
    private int currentSpectatingPlayerViewID;

    void Start() {
        Transform cameraPivot = GameObject.FindGameObjectWithTag("Camera Pivot").transform;
        basicCameraBehaviour = cameraPivot.GetChild(0).GetComponent<BasicCameraBehaviour>();
    }

    private void Update() {
        if (IsCurrentlySpectatingPlayer()) {
            // Refreshed every frame before the key checks, so SwitchSpectate works on a list that
            // includes players who spawned or left since the last frame.
            playerObjs = GameObject.FindGameObjectsWithTag("Player");
            if (Input.GetKeyDown(KeyCode.A)) {
                SwitchSpectate(true);
            }
            if (Input.GetKeyDown(KeyCode.D)) {
                SwitchSpectate(false);
            }
            if (Input.GetKeyDown(KeyCode.W)) {
                //Stay where you are
            }
            if (Input.GetKeyDown(KeyCode.S)) {

            }
        }
    }


    /// <summary>
    /// Steps one place left or right through playerObjs from the currently watched player, wrapping
    /// at both ends. If that player is not in the array, nothing changes.
    /// </summary>
    public void SwitchSpectate(bool left) {
        PlayerBase prev = null;
        for (int i = 0; i < playerObjs.Length; i++) {
            PlayerBase pb;
            if (pb = playerObjs[i].GetComponent<PlayerBase>()) {

                if (pb.photonView && pb.photonView.ViewID == currentSpectatingPlayerViewID) {
                    if (left) {
                        //If they are at the beginning of the array then just goto the last person
                        if (prev) {
                            SpectatePlayer(prev.transform);
                        } else {
                            // The watched player is first in the array, so wrap to the last entry.
                            SpectatePlayer(playerObjs[playerObjs.Length - 1].transform);
                        }
                        break; //Since we've found who we are spectating
                    }

                    else {
                        if (playerObjs.Length - 1 != i) {
                            SpectatePlayer(playerObjs[i + 1].transform);

                        } else {
                            SpectatePlayer(playerObjs[0].transform);

                        }
                        break; //Since we've found who we are spectating

                    }

                } else {
                    // Holds the last player checked before the watched one, which is the left
                    // neighbour once the match is found.
                    prev = pb;
                }


            }
        }

    }
    public void SpectateAnyPlayer() {
        SpectatePlayer(PlayerBase.GetNewCameraTargetTransform());
    }
    /// <summary>
    /// A null target is ignored. The previous player's spectating flag is cleared before the new
    /// one is set, so at most one player this controller tracks is marked as watched.
    /// </summary>
    public void SpectatePlayer(Transform t) {
        if (t) {
            if (spectatedPlayer) {
                PlayerBase pb = spectatedPlayer.GetComponent<PlayerBase>();
                pb.SetSpectating(false);
            }

            spectatedPlayer = t.gameObject;
            PlayerBase pbase = t.GetComponent<PlayerBase>();
            pbase.SetSpectating(true);
            // Kept so SwitchSpectate can find the watched player's position in playerObjs.
            currentSpectatingPlayerViewID = pbase.photonView.ViewID;
            basicCameraBehaviour.ChangeCameraTarget(t);
        }


    }

    /// <summary>
    /// Checks to see if local player is alive and spawned into the world
    /// </summary>
    /// <returns>True if local player is currently alive</returns>
    public bool IsCurrentlyPlaying() {
        // Uses the cached local player. Once its object is destroyed this test fails, and the
        // search runs again.
        if (localPlayerFound && player) {
            return true;
        }

        //Non-Pun version
        if (!PhotonNetwork.IsConnected) {
            // Offline, any Player-tagged object counts as the local player.
            player = GameObject.FindGameObjectWithTag("Player");
            return player != null;
        }

        //Pun version
        else {
            GameObject[] otherPlayers = GameObject.FindGameObjectsWithTag("Player");

            for (int i = 0; i < otherPlayers.Length; i++) {
                //Checks to see if the player in the array is ours
                PhotonView pvPhotonView = otherPlayers[i].GetPhotonView();
                if (pvPhotonView && pvPhotonView.IsMine) {
                    player = otherPlayers[i];
                    localPlayerFound = true;
                    return true;
                }
            }



            return false;
        }
    }

    /// <summary>
    /// Checks to see if local player is spectating someone else
    /// </summary>
    public bool IsCurrentlySpectatingPlayer() {
        if (!PhotonNetwork.IsConnected) {
            return false;
        }
        GameObject[] otherPlayers = GameObject.FindGameObjectsWithTag("Player");

        //Checks to see if any players are us
        for (int i = 0; i < otherPlayers.Length; i++) {
            //Checks to see if the player in the array is ours
            PhotonView pvPhotonView = otherPlayers[i].GetPhotonView();
            // Spectating means some remote player carries the spectating flag. Offline this always
            // returns false.
            if (pvPhotonView && !pvPhotonView.IsMine && otherPlayers[i].GetComponent<PlayerBase>().IsSpectating()) {
                return true;
            }
        }
        return false;
    }
}

/*
 * Shows a loading screen on Awake, then waits in a coroutine until the level is ready. Offline it
 * waits for GridHandler.initializing to clear; online it waits until the room holds more than one
 * player and none has a true "loading" custom property. It then hides the loading screen, opens
 * the map so the player can pick a drop point, and starts SpawnPlayers. That coroutine waits,
 * spawns a llama, spawns the local player at the pin or at a random point, and closes the map.
 * spawningPlayer is true for as long as SpawnPlayers runs.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StartMatch : MonoBehaviour
{
    public GameObject playerPrefab;
    public GameObject llamaPrefab;
    public GameObject[] wandPrefabs;
    public GameObject chestPrefab;
    public int minWands = 100;
    public int maxWands = 150;

    private MapScript mapScript;
    public bool spawningPlayer = false;

    public GameObject StaticLoadingScreen;

    void Awake() {
        StaticLoadingScreen.SetActive(true);
    }


    void Start() {
        StartCoroutine(FinishLoadingThenStart());
    }

    IEnumerator FinishLoadingThenStart() {
        

        if (!PhotonNetwork.IsConnected) {
            while (GridHandler.initializing) {
                yield return null;
            }
        }

        else {
            bool completed = false;
            while (!completed) {
                // If the connection drops or the room is gone, the coroutine ends here, so the
                // loading screen stays up and nothing is spawned.
                if (!PhotonNetwork.IsConnected || PhotonNetwork.CurrentRoom == null) {
                    yield break;
                }
                var players = PhotonNetwork.CurrentRoom.Players;
                // While this player is alone in the room the loop just yields each frame until
                // someone joins.
                if (players.Count > 1) {
                    completed = true;
                    foreach (var player in players) {
                        var playerTable = player.Value.CustomProperties;
                        // A player without a "loading" key counts as loaded; any true flag
                        // restarts the check of all players on the next frame.
                        if (playerTable.TryGetValue("loading", out object prop) && (bool)prop) {
                            completed = false;
                            yield return null;
                            break;
                        }

                    }
                }
                else {
                    yield return null;
                }
            }
        }



        StaticLoadingScreen.SetActive(false);
        mapScript = GameObject.FindGameObjectWithTag("Map Cam").GetComponent<MapScript>();
        mapScript.OpenMapForPlayerToChooseLocationForDrop();
        StartCoroutine(SpawnPlayers());
    }

    IEnumerator SpawnPlayers() {
        spawningPlayer = true;
        // Realtime wait is unaffected by Time.timeScale and gives the player 20 seconds to place a
        // pin on the open map.
        yield return new WaitForSecondsRealtime(20f);
        GameGenerator.SetRandomToOldSeed();

        ///Spawn Llama
        SpawnLlama();

        // Clock-based seed, e.g. 250 ms past the second plus 12.5 s unscaled gives 250 + 12500 =
        // 12750, so the local spawn point is not drawn from the seed set just before.
        Random.InitState(System.DateTime.Now.Millisecond + (int)(Time.unscaledTime * 1000));
        if (!mapScript.HasPinBeenPlaced()) {
            SpawnLocalPlayerRandomly();
        }
        else {
            SpawnLocalPlayer(mapScript.GetWorldPositionOfPin());
        }

        // Puts the seed back after the clock-seeded spawn.
        GameGenerator.SetRandomToOldSeed();

        mapScript.CloseMapForPlayerToChooseLocationForDrop();
        spawningPlayer = false;
    }
    /// <summary>
    /// Spawns the llama out of the sky and above the players randomly
    /// </summary>
    private void SpawnLlama() {
        Vector3 spawnPoint = GetRandomSpawnPoint();

        spawnPoint.y += 4;

        if (llamaPrefab) Instantiate(llamaPrefab, spawnPoint, Quaternion.identity);
    }
    private void SpawnLocalPlayer(Vector3 spawnPoint) {
        // The player is dropped 150 units above the chosen point; online it is created through
        // PhotonNetwork by the resource name "player", offline from the prefab.
        spawnPoint.y += 150;

        if (PhotonNetwork.IsConnected) {
            PhotonNetwork.Instantiate("player", spawnPoint, Quaternion.identity);
        }
        else {
            Instantiate(playerPrefab, spawnPoint, Quaternion.identity);
        }
    }

    private void SpawnLocalPlayerRandomly() {
        Vector3 spawnPoint = GetRandomSpawnPoint();
        SpawnLocalPlayer(spawnPoint);
    }

    /// <param name="mapPoint">Coordinates in world space on the map</param>
    private void SpawnLocalPlayerAtPosition(Vector2 mapPoint) {
        SpawnLocalPlayer(GetSpawnPointFromMapPoint(mapPoint));
    }


    /// <summary>
    /// Returns a valid point to spawn a player somewhere in level bounds
    /// </summary>
    Vector3 GetRandomSpawnPoint() {
        // The int overload of Random.Range excludes its max, so x and z fall in -500..499; if the
        // downward ray hits nothing, y stays at 300.
        Vector3 spawnPoint = new Vector3(
            Random.Range(-500, 500),
            300f,
            Random.Range(-500, 500)
            );

        RaycastHit hit;
        if (Physics.Raycast(new Ray(spawnPoint, Vector3.down), out hit))
            spawnPoint.y = hit.point.y;

        return spawnPoint;
    }


    /// <summary>
    /// The Vector2 converts implicitly, so map (x, y) becomes world (x, y, 0).
    /// </summary>
    Vector3 GetSpawnPointFromMapPoint(Vector2 mapPoint) => mapPoint;

}

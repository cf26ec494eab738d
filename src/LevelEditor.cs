/*
 * Holds level-editing state for the inspector, as button-style flags and hidden lists. At play
 * start it hides the dummy player.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

[ExecuteInEditMode]
public class LevelEditor : MonoBehaviour 
{
	[HideInInspector]
	public GameObject dummyPlayer;

	[HideInInspector]
	public bool holdUpdate = true, levelError = false;

	private string lastErrorMessage = string.Empty;

	private bool cleared = false;

	private string myLevelName = string.Empty;

	[BoolToButton("savePrefab")]
	public bool savePrefab;
	
	[BoolToButton("")]
	public bool emptyBool;


    [BoolToButton("exportLevel")]
    public bool exportLevel;
    [BoolToButton("")]
	public bool emptyBool2;

    private float autoSaveTimer = 0;

    private bool initialSave = false;

    private Terrain TerrainMain;
    private int terrainCount = 0;

    [HideInInspector]
    public List<Transform> objs;

    [HideInInspector]
    public List<Component> coreComponents;

    void Start()
	{
		// The component also runs in edit mode, so the isPlaying check keeps the dummy player
		// visible while editing and hides it only in play.
		if(dummyPlayer && Application.isPlaying)
		{
			dummyPlayer.SetActive(false);
		}
	}
}

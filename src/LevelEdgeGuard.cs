/*
 * Empty component with no members, marked to also run in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LevelEdgeGuard : MonoBehaviour {

}

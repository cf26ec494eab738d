/*
 * Exposes a MeshRenderer field for other components to assign and read.
 */
using UnityEngine;

public class DisplayPotion : MonoBehaviour
{
    public MeshRenderer mesh;
}

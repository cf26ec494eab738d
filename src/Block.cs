/*
 * Abstract base for placeable grid blocks. Subclasses decide placement in Validate, and
 * CreateBlock spawns blockObject at the node's center and records the instance on that node.
 */
using System.Collections; using UnityEngine;

public abstract class Block : MonoBehaviour
{
    public GameObject blockObject;
    public GameObject blockGizmo;
    public int coasts;
    [HideInInspector]
    public GameObject createdBlock;
    [HideInInspector]
    public int directions;
    public Grid grid;

    public abstract bool Validate(GridNode gridNode, Transform gizmo);

    public virtual void CreateBlock(GridNode node, Quaternion rotation) {
        createdBlock = Instantiate(blockObject, node.center, rotation);
        node.block = createdBlock;
    }
}

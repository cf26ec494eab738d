using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the nodes of a square grid around its own position: nodeCount by nodeCount nodes, each
/// nodeSize across. GridHandler fills the nodes.
/// </summary>
public class Grid : MonoBehaviour
{
    public float nodeSize = 10f;
    public int nodeCount = 10;
    [HideInInspector]
    public List<GridNode> nodes;
}

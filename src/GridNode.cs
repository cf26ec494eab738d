using UnityEngine;

/// <summary>
/// One cell of the grid: its centre in the world and the block built on it, if any.
/// </summary>
public class GridNode
{
    public Vector3 center;
    public GameObject block;
}

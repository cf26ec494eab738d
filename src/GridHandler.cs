using System.Collections;
using UnityEngine;

public class GridHandler : MonoBehaviour
{
    /// <summary>
    /// True while a grid is being filled; StartMatch waits on it offline.
    /// </summary>
    public static bool initializing;

    /// <summary>
    /// Fills the Grid beside this handler with nodes centred on its position, one row a frame.
    /// </summary>
    public IEnumerator InitializeGrid()
    {
        initializing = true;
        Grid grid = GetComponent<Grid>();
        grid.nodes.Clear();
        float offset = (grid.nodeCount - 1) * grid.nodeSize / 2;
        for (int row = 0; row < grid.nodeCount; row++)
        {
            for (int column = 0; column < grid.nodeCount; column++)
            {
                GridNode node = new GridNode();
                node.center = grid.transform.position + new Vector3(column * grid.nodeSize - offset, 0, row * grid.nodeSize - offset);
                grid.nodes.Add(node);
            }
            yield return null;
        }
        initializing = false;
    }
}

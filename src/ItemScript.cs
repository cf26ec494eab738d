using UnityEngine;

public class ItemScript : MonoBehaviour
{
    /// <summary>
    /// Pushes the item's Rigidbody along the direction with the given force.
    /// </summary>
    public void AddForceToItem(float force, Vector3 direction)
    {
        GetComponent<Rigidbody>().AddForce(direction * force);
    }
}

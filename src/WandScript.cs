using UnityEngine;

public class WandScript : MonoBehaviour
{
    /// <summary>
    /// Copied with each instance, so every cloned wand keeps its rarity.
    /// </summary>
    public Wand wand;
}

using UnityEngine;

public class MaterialDrainValue : MonoBehaviour
{
    /// <summary>
    /// Shared by every drain; GameGenerator sets it back to 0 before a level is generated.
    /// </summary>
    public static int currentMaterialIndex;

    public static void ResetCurrentMaterialIndex()
    {
        currentMaterialIndex = 0;
    }
}

/*
 * Cycles the first material's colour around the hue wheel each frame through a property block, so
 * no material copy is created.
 */
using UnityEngine;

public class Llama : MonoBehaviour
{
    float color;
    MaterialPropertyBlock propBlock;
    MeshRenderer rend;
    void Start()
    {
        propBlock = new MaterialPropertyBlock();
        rend = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        if (!rend)
            return;

        rend.GetPropertyBlock(propBlock, 0);
        propBlock.SetColor("_Color", Color.HSVToRGB(color, 1, 1));
        rend.SetPropertyBlock(propBlock, 0);

        // Hue rises 0.0025 per frame, so one full cycle takes about 400 frames before wrapping to
        // 0; its speed follows the frame rate.
        if (color >= 1f)
        {
            color = 0;
        }
        else
        {
            color += 0.0025f;
        }
    }
}

/*
 * Spins the object around Y and animates exactly three lights. It cycles their hues and rocks
 * their X angles back and forth, while Start enlarges their range by the object's scale.
 */
using System.Collections.Generic;
using UnityEngine;

[PrimaryObject]
public class DiscoBall : MonoBehaviour {

    private Vector3 discoRot;
    /// <summary>
    /// Per-light step direction for UpdateAngle. It flips at the bounds, so this array carries each
    /// light's swing state between frames.
    /// </summary>
    private int[] signs = { 1, -1, 1 };
    private Vector3 colorRot;
    private Vector3 lightRot;
    [HideInInspector]
    public List<Light> lights;

    private void Start()
    {
        // Hue starting points offset by 0.3 so the three lights show different colours.
        this.colorRot = new Vector3(0, .3f, .6f);
        this.lightRot = new Vector3(60, 45, 52.5f);

        for(int i =  0; i < lights.Count; i++) {
            // Average scale rounded, times 5, minus 5: scale 1 adds 0, scale 3 adds 10 to each
            // range.
            lights[i].range += Mathf.Round(Vector3Average(this.transform.localScale)) * 5 - 5;
        }
    }

    void Update () {
        //spin disco ball
        discoRot += new Vector3(0, 45 * Time.deltaTime, 0);
        this.transform.localEulerAngles = discoRot;

        //flash lights
        if(lights.Count == 3)
        {
            lights[0].color = Color.HSVToRGB(colorRot.x, 1, 1);
            lights[1].color = Color.HSVToRGB(colorRot.y, 1, 1);
            lights[2].color = Color.HSVToRGB(colorRot.z, 1, 1);
            lights[0].transform.localEulerAngles = new Vector3(lightRot.x, lights[0].transform.localEulerAngles.y, lights[0].transform.localEulerAngles.z);
            lights[1].transform.localEulerAngles = new Vector3(lightRot.y, lights[1].transform.localEulerAngles.y, lights[1].transform.localEulerAngles.z);
            lights[2].transform.localEulerAngles = new Vector3(lightRot.z, lights[2].transform.localEulerAngles.y, lights[2].transform.localEulerAngles.z);

            
        }

        colorRot = new Vector3(SpinColorWheel(colorRot.x), SpinColorWheel(colorRot.y), SpinColorWheel(colorRot.z));
        lightRot = new Vector3(UpdateAngle(lightRot.x, 0), UpdateAngle(lightRot.y, 1), UpdateAngle(lightRot.z, 2));
    }

    /// <summary>
    /// Adds 0.0025 per frame and resets to 0 once the value reaches 1, so a full hue cycle takes
    /// roughly 400 frames.
    /// </summary>
    float SpinColorWheel(float color)
    {
        return color >= 1 ? 0 : color + .0025f;
    }

    /// <summary>
    /// Keeps the angle swinging between 45 and 60 in 0.25 steps. With the starting values, x = 60
    /// flips to -1 and gives 59.75, and y = 45 flips to +1 and gives 45.25.
    /// </summary>
    float UpdateAngle(float angle, int spot){
        if(angle >= 60 || angle <= 45)
        {
            signs[spot] = -signs[spot];
        }
        angle += signs[spot] * .25f;
        return angle;
    }

    float Vector3Average(Vector3 myVector)
    {
        return (myVector.x + myVector.y + myVector.z) / 3;
    }

}

using UnityEngine;

/// <summary>
/// The drop map, seen through the camera on this object. While it is open, a left click puts the pin
/// at the ground point under the mouse.
/// </summary>
public class MapScript : MonoBehaviour
{
    public GameObject mapPanel;
    bool choosingDrop;
    bool pinPlaced;
    Vector3 pinPosition;

    public void OpenMapForPlayerToChooseLocationForDrop()
    {
        mapPanel.SetActive(true);
        choosingDrop = true;
        pinPlaced = false;
    }

    public void CloseMapForPlayerToChooseLocationForDrop()
    {
        mapPanel.SetActive(false);
        choosingDrop = false;
    }

    void Update()
    {
        if (choosingDrop && Input.GetMouseButtonDown(0))
        {
            pinPosition = GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
            pinPosition.y = 0;
            pinPlaced = true;
        }
    }

    public bool HasPinBeenPlaced()
    {
        return pinPlaced;
    }

    public Vector3 GetWorldPositionOfPin()
    {
        return pinPosition;
    }
}

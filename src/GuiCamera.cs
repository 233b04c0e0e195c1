using UnityEngine;

public class GuiCamera : MonoBehaviour
{
    // Use this for initialization
    void Start ()
    {
        // Reset orthographic camera
        Camera cam = GetComponent<Camera>();
        // Half the screen height, with the camera centred, maps one world unit to one pixel,
        // origin bottom-left.
        cam.orthographicSize = Screen.height / 2f;
        cam.transform.position = new Vector3 (Screen.width / 2f, Screen.height / 2f, transform.position.z);
    }
}

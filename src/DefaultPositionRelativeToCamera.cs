/*
 * Places the object at the x and y of the camera tagged StartCamera, or of the main camera if none
 * is found, plus Offset, keeping its own z, then removes this component so this happens only once.
 */
using UnityEngine;

public class DefaultPositionRelativeToCamera : MonoBehaviour
{
    [SerializeField] private Vector3 Offset = Vector3.zero;

    void Start()
    {
        var mainCam = GameObject.FindGameObjectWithTag("StartCamera")?.GetComponent<Camera>();
        if (mainCam)
        {
            transform.position = new Vector3(mainCam.transform.position.x + Offset.x, mainCam.transform.position.y + Offset.y, transform.position.z);
        }
        else
        {
            transform.position = new Vector3(Camera.main.transform.position.x + Offset.x, Camera.main.transform.position.y + Offset.y, transform.position.z);
        }

        Destroy(this);
    }
}

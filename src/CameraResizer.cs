/*
 * Fits the camera's visible width to refWidth on wake, in edit mode too.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class CameraResizer : MonoBehaviour
{
    [SerializeField] private float refWidth;
    [SerializeField] private float refHeight;

    private void Awake()
    {
        // refHeight cancels out, so a 1080 wide, 1920 high screen with refWidth 10 gives 8.89.
        var newOrthoSize = Screen.height * refHeight * 0.5f/(refHeight / refWidth) / Screen.width;
        GetComponent<Camera>().orthographicSize = newOrthoSize;
    }
}

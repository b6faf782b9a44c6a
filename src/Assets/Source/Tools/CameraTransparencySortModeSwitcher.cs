/*
 * Copies the serialized sort mode onto the attached camera's transparencySortMode in Start, which
 * also runs in edit mode.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Source.Tools
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class CameraTransparencySortModeSwitcher : MonoBehaviour
    {
        [EditorAssigned, SerializeField] private TransparencySortMode sortMode;
        public void Start ()
        {
            GetComponent<Camera>().transparencySortMode = sortMode;
        }
    }
}

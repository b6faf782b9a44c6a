/*
 * Moves a camera each frame so a tracked target stays inside a window given as fractions of the
 * screen. A one-shot coroutine snaps the camera onto the target once a Target exists. Update then
 * combines a horizontal look-ahead offset, an eased or clamped vertical offset and a floor limit,
 * and moves the camera by that sum, capped by a speed limit. When MostPriorityTarget is set it is
 * followed instead of Target, and OnPostRender can draw the window as debug lines.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

public class CameraSmoothFollow2D : MonoBehaviour
{
    /// <summary>
    /// Scales how far ahead of the target the camera aims per unit of speed above MinTargetSpeed;
    /// see the offsetX step in Update.
    /// </summary>
    [Range(-0.3f, 0.3f)] public float OffsetPerSpeedMultiplier;

    [Range(0, 30)] public float WidthPerSpeedMultiplier;

    /// <summary>
    /// Given as fractions of the screen; each use multiplies x and width by Screen.width and y and
    /// height by Screen.height, so (0.4, 0.3, 0.2, 0.4) on 1920x1080 becomes x 768, y 324, width
    /// 384, height 432.
    /// </summary>
    [EditorAssigned] public Rect CameraWindow;

    public float MinTargetSpeed;

    public float TargetHeight = 1.8f;

    /// <summary>
    /// 0 puts the snapping line on the window's bottom edge and 1 on its top edge.
    /// </summary>
    [Range(0f, 1f)] public float VerticalSnapPosition = 0.5f;

    [Range(0f, 10f)] public float VerticalPositionSnappingSpeed = 1f;

    /// <summary>
    /// Base camera speed in world units per second; Update raises the cap for large moves.
    /// </summary>
    [Range(0.1f, 100f)] [SerializeField] private float ClampSpeed = 15f;

    /// <summary>
    /// Shared by every instance and built by the first Awake that finds it missing; used only for
    /// the debug lines.
    /// </summary>
    private static Material lineMaterial;

    private Camera camera;

    private float currentOffset;

    private float currentWidthOffset;


    public DeadlyRun.Levels.LevelDescriptor LevelDescr { get; set; }

    public Base.Physics.ICameraTarget Target;

    public Base.Physics.ICameraTarget MostPriorityTarget;

    public bool VerticalPositionSnapping;

    public bool PlatformSnapping;

    public Vector3 Offset;

    [UsedImplicitly]
    private IEnumerator Start()
    {
        camera.transparencySortMode = TransparencySortMode.Orthographic;
        
        // Waits frame by frame until Target is assigned, then runs one pass and ends with yield
        // break, so the snap happens once.
        while (true)
        {
            if (Target == null)
            {
                yield return null;
                continue;
            }

            var target = MostPriorityTarget ?? Target;
            var cameraWindow = new Rect(CameraWindow.x * Screen.width, CameraWindow.y * Screen.height,
                CameraWindow.width * Screen.width, CameraWindow.height * Screen.height);

            // Unprojecting the snapping point at the target's screen depth gives its world
            // position in the target's own depth plane.
            var screenPoint = camera.WorldToScreenPoint(target.position);
            var snappingPoint = new Vector3(cameraWindow.center.x,
                Mathf.Lerp(cameraWindow.yMin, cameraWindow.yMax, VerticalSnapPosition), screenPoint.z);
            var worldSnappingPoint = camera.ScreenToWorldPoint(snappingPoint);

            var translation = target.position - worldSnappingPoint;
            // z is zeroed so the camera keeps its distance from the scene.
            translation.z = 0;

            transform.Translate(translation);

            yield break;
        }
    }

    [UsedImplicitly]
    private void Update()
    {
        // Tracking stops when Target is missing or reports ShouldTrack false, even if
        // MostPriorityTarget is set.
        if (Target == null || !Target.ShouldTrack)
            return;

        var target = MostPriorityTarget ?? Target;
        float offsetX = 0, offsetY = 0, offsetZ = 0;

        var cameraWindow = new Rect(CameraWindow.x * Screen.width, CameraWindow.y * Screen.height,
            CameraWindow.width * Screen.width, CameraWindow.height * Screen.height);

        var targetOffsetCenter = target.position + Offset;

        var screenPoint = camera.WorldToScreenPoint(targetOffsetCenter);

        var snappingPointY = Mathf.Lerp(cameraWindow.yMin, cameraWindow.yMax, VerticalSnapPosition);
        // Example: AvHorizontalSpeed 12, MinTargetSpeed 2 and multiplier 0.1 give 1 world unit.
        var targetOffset = ((target.AvHorizontalSpeed - MinTargetSpeed) * OffsetPerSpeedMultiplier);
        currentOffset = Mathf.Lerp(currentOffset, targetOffset, 0.1f);


        var snappingPoint = new Vector3(cameraWindow.center.x, snappingPointY, screenPoint.z);
        var worldSnappingPoint = camera.ScreenToWorldPoint(snappingPoint);

        // After the move the window's centre lands at target x minus targetOffset, so in that
        // example the target sits 1 unit right of centre; a negative multiplier puts it on the
        // other side.
        offsetX = targetOffsetCenter.x - targetOffset - worldSnappingPoint.x;

        var maxHeightPoint = new Vector3(cameraWindow.center.x, cameraWindow.yMax, screenPoint.z);
        var worldMaxHeightPoint = camera.ScreenToWorldPoint(maxHeightPoint);

        var minHeightPoint = new Vector3(cameraWindow.center.x, cameraWindow.yMin, screenPoint.z);
        var worldMinHeightPoint = camera.ScreenToWorldPoint(minHeightPoint);

        if (VerticalPositionSnapping)
        {
            // Eases toward the snapping line by a share of the gap per second; with
            // PlatformSnapping on, this happens only while the target is on the floor.
            if (target.OnFloor && PlatformSnapping || !PlatformSnapping)
            {
                var diffY = targetOffsetCenter.y - worldSnappingPoint.y;
                offsetY = diffY * VerticalPositionSnappingSpeed * Time.deltaTime;
            }
        }

        // These two checks replace any eased value with the full gap. The first keeps the target's
        // top, TargetHeight above its point, below the window top; the second keeps its point
        // above the window bottom, and the second wins if both hold.
        if (worldMaxHeightPoint.y < targetOffsetCenter.y + TargetHeight)
        {
            offsetY = targetOffsetCenter.y + TargetHeight - worldMaxHeightPoint.y;
        }

        if (worldMinHeightPoint.y > targetOffsetCenter.y)
        {
            offsetY = targetOffsetCenter.y - worldMinHeightPoint.y;
        }


        // Half the visible height at world z 0 for a perspective camera placed at negative z; for
        // z -10 and a 60 degree field of view it is 10 × tan 30° ≈ 5.77.
        float halfH = -transform.position.z * Mathf.Tan(camera.fieldOfView / 2 * Mathf.Deg2Rad);
        int floorOffset = -2;
        // Keeps the lower edge of the view above LevelFloor.Y plus 2, because subtracting
        // floorOffset adds 2.
        if (transform.position.y + offsetY < LevelDescr.LevelFloor.Y - floorOffset + halfH)
        {
            offsetY = LevelDescr.LevelFloor.Y - floorOffset + halfH - transform.position.y;
        }

        var delta = new Vector3(offsetX, offsetY, offsetZ);

        //смена сокрости камеры в зависимости от перемещения
        var deltaMagnitude = delta.sqrMagnitude;
        // Example: a delta of length 10 has sqrMagnitude 100, giving multiplier 2, so with
        // ClampSpeed 15 the step is capped at 30 units per second times deltaTime.
        var speedMultiplier = 1 + deltaMagnitude / 100;

        var clampedDelta = Vector3.ClampMagnitude(delta, ClampSpeed * speedMultiplier * Time.deltaTime);

        transform.Translate(clampedDelta);
    }

    [UsedImplicitly]
    private void Awake()
    {
        // Unity's bool test also treats a destroyed material as missing, so it is rebuilt in that
        // case.
        if (!lineMaterial)
        {
            var shader = Shader.Find("Hidden/Internal-Colored");
            lineMaterial = new Material(shader);
            lineMaterial.hideFlags = HideFlags.HideAndDontSave;
            // Alpha blending, no culling and no depth writes let the debug lines draw over the
            // scene from either side.
            lineMaterial.SetInt("_SrcBlend", (int) UnityEngine.Rendering.BlendMode.SrcAlpha);
            lineMaterial.SetInt("_DstBlend", (int) UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            lineMaterial.SetInt("_Cull", (int) UnityEngine.Rendering.CullMode.Off);
            lineMaterial.SetInt("_ZWrite", 0);
        }

        // Start and Update use this reference, and Awake runs before both.
        camera = GetComponent<Camera>();
    }

    #region Debug

    public bool ShowGizmos;

    public void OnPostRender()
    {
        if(!ShowGizmos)
            return;

        DrawCameraWindow();
    }

    private void DrawCameraWindow()
    {
        // Lines are drawn 10 units in front of the camera: a vertical line through the window
        // centre from bottom to top, 30-pixel caps at both ends, and, when vertical snapping is
        // on, a 120-pixel line at the snap height.
        int dist = 10;
        GL.Begin(GL.LINES);
        lineMaterial.SetPass(0);
        GL.Color(new Color(lineMaterial.color.r, lineMaterial.color.g, lineMaterial.color.b, lineMaterial.color.a));
        Rect cameraWindow = new Rect(CameraWindow.x * Screen.width, CameraWindow.y * Screen.height,
            CameraWindow.width * Screen.width, CameraWindow.height * Screen.height);
        var min = new Vector3(cameraWindow.center.x, cameraWindow.yMin, dist);
        var max = new Vector3(cameraWindow.center.x, cameraWindow.yMax, dist);
        var target = Vector3.Lerp(min, max, VerticalSnapPosition);
        if (VerticalPositionSnapping)
        {
            var snappingMax = camera.ScreenToWorldPoint(target + new Vector3(60, 0));
            var snappingMin = camera.ScreenToWorldPoint(target - new Vector3(60, 0));

            GL.Vertex3(snappingMax.x, snappingMax.y, snappingMax.z);
            GL.Vertex3(snappingMin.x, snappingMin.y, snappingMin.z);
        }

        var worldMin = camera.ScreenToWorldPoint(min);
        var worldMax = camera.ScreenToWorldPoint(max);

        GL.Vertex3(worldMin.x, worldMin.y, worldMin.z);
        GL.Vertex3(worldMax.x, worldMax.y, worldMax.z);

        var capPoint = camera.ScreenToWorldPoint(max + new Vector3(30, 0));
        GL.Vertex3(capPoint.x, capPoint.y, capPoint.z);
        capPoint = camera.ScreenToWorldPoint(max - new Vector3(30, 0));
        GL.Vertex3(capPoint.x, capPoint.y, capPoint.z);
        capPoint = camera.ScreenToWorldPoint(min + new Vector3(30, 0));
        GL.Vertex3(capPoint.x, capPoint.y, capPoint.z);
        capPoint = camera.ScreenToWorldPoint(min - new Vector3(30, 0));
        GL.Vertex3(capPoint.x, capPoint.y, capPoint.z);

        GL.End();
    }

    #endregion
}

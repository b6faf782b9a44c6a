/*
 * Places a warning marker on the edge of a canvas, in the direction from a target toward an
 * approaching weapon, until the weapon becomes visible or stops being dangerous. SetParams must be
 * called before the first Update, which reads the target, weapon and canvas it stores. Each frame
 * the canvas corners and the target are projected to screen space and a segment is cast from the
 * target toward the weapon. The first canvas edge it crosses sets the marker's local position.
 */
using DeadlyRun.Game.Items.Weapons;
using DeadlyRun.Utils;
using UnityEngine;

public class WarningSign : MonoBehaviour
{
    private Transform target;
    private ITargetedWeapon weapon;
    private RectTransform border;

    void Start()
    {
    }

    public void SetParams(Transform target, ITargetedWeapon weapon, RectTransform canvas)
    {
        this.target = target;
        this.weapon = weapon;
        border = canvas;

        // Both events share one handler, which destroys the sign.
        this.weapon.BecameVisible += WeaponOnBecameVisible;
        this.weapon.BecameNotDangerous += WeaponOnBecameVisible;
    }

    private void WeaponOnBecameVisible()
    {
        // The handler may fire after this object is gone, so Unity's null check guards the
        // Destroy.
        if (this)
            Destroy(gameObject);
    }

    void Update()
    {
        // The segment starts 0.8 units above the target's position.
        var playerPos = target.position + Vector3.up * 0.8f;
        var direction = (weapon.Position - playerPos).normalized;

        Vector3[] worldCorners = new Vector3[4];

        border.GetWorldCorners(worldCorners);

        for (var i = 0; i < 4; ++i)
        {
            worldCorners[i] = Camera.main.WorldToScreenPoint(worldCorners[i]);
        }

        var playerPosOnScreen = Camera.main.WorldToScreenPoint(playerPos);
        // The world direction's x and y are reused as a screen-space segment 2000 pixels long; for
        // direction (0.6, 0.8, 0) it reaches (1200, 1600) past the target's screen point.
        var lerpPos = direction * 2000;

        var playerWorldPos = new Vector3(playerPosOnScreen.x, playerPosOnScreen.y, 0);
        var virtualWorldPos = new Vector3(lerpPos.x, lerpPos.y, 0);

        var intersection = Vector3.zero;
        var intersected = false;

        Vector3 linePoint1;
        Vector3 lineVec1;
        for (var i = 0; i < 4; ++i)
        {
            Vector3 point0 = worldCorners[i];
            // GetWorldCorners gives bottom-left, top-left, top-right and bottom-right, so pairs
            // 0-1, 1-2, 2-3 and 3-0 are the four edges; z is dropped so all lines lie in one
            // plane.
            Vector3 point1 = worldCorners[(i + 1) % 4];

            linePoint1 = (new Vector3(point0.x, point0.y, 0));
            lineVec1 = (new Vector3((point1 - point0).x, (point1 - point0).y, 0));

            bool intersects = LineLineIntersection(out intersection, linePoint1, lineVec1, playerWorldPos, virtualWorldPos);

            if (intersects)
            {
                intersected = true;
                break;
            }
        }

        if (intersected)
        {
            Vector2 intersectionLocal;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(border, intersection, Camera.main, out intersectionLocal);

            transform.localPosition = intersectionLocal;
        }
        else
        {
            // With no edge crossed, the marker is moved far outside the canvas instead of being
            // hidden.
            transform.localPosition = new Vector3(-10000, -10000);
        }
    }

    /// <summary>
    /// Intersects the edge from linePoint1 along lineVec1 with the segment from linePoint2 along
    /// lineVec2, and returns true only if the crossing lies on both.
    /// </summary>
    private bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1,
        Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
    {
        intersection = Vector3.zero;

        Vector3 lineVec3 = linePoint2 - linePoint1;
        Vector3 crossVec1and2 = Vector3.Cross(lineVec1, lineVec2);
        Vector3 crossVec3and2 = Vector3.Cross(lineVec3, lineVec2);

        float planarFactor = Vector3.Dot(lineVec3, crossVec1and2);

        //is coplanar
        if (Mathf.Abs(planarFactor) < 0.00001f)
        {
            // Callers pass only z-0 vectors, so the coplanar test passes; s is the crossing's
            // fraction along the edge, and parallel lines give 0 divided by 0, a NaN that fails
            // the range test.
            float s = Vector3.Dot(crossVec3and2, crossVec1and2)
                      / crossVec1and2.sqrMagnitude;

            if (s >= 0.0f && s <= 1.0f)
            {
                intersection = (linePoint1 + (lineVec1 * s));

                var segment = lineVec2;
                var toIntersection = intersection - linePoint2;

                var dot = Vector3.Dot(toIntersection, segment);

                // The crossing must lie ahead of linePoint2 and no farther away than the length of
                // lineVec2.
                if (dot > 0 && toIntersection.magnitude <= segment.magnitude)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
}

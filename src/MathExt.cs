/*
 * Vector helpers for rotation around an axis or pivot and for screen-to-world conversion.
 */
using System;
using UnityEngine;
public static class MathExt
{

    /// <summary>
    /// Takes the unsigned angle between baseVec and baseDirection, then scales x by its cosine and
    /// y by its sine, each rounded to four places. For (2, 2) against (1, 0) the angle is 45°,
    /// giving (1.4142, 1.4142).
    /// </summary>
    public static Vector2 RotateVector2(Vector2 baseVec, float angle, Vector2 baseDirection)
    {
        float angleToDirection = Vector2.Angle(baseVec, baseDirection);

        if (angleToDirection > 360)
            angleToDirection = angleToDirection % 360;


        float x = ((float)System.Math.Round(Mathf.Cos(angleToDirection * Mathf.Deg2Rad), 4)) * baseVec.x;
        float y = ((float)System.Math.Round(Mathf.Sin(angleToDirection * Mathf.Deg2Rad), 4)) * baseVec.y;
        return new Vector2(x, y);
    }
    /// <summary>
    /// Rotates counterclockwise about Z by angle degrees; (1, 0) rotated by 90 gives about (0, 1,
    /// 0).
    /// </summary>
    public static Vector3 RotateVector2(this Vector2 baseVec, float angle)
    {
        return Quaternion.AngleAxis(angle, Vector3.forward) * baseVec;
    }
    public static Vector3 ScreenToWorldPos(Camera cam, Vector2 screenPos)
    {
        if (cam == null)
            return Vector3.zero;

        // Uses the camera's distance from z = 0 as the depth, so for a camera facing along Z the
        // point lands on that plane.
        float cameraDistance = Mathf.Abs(cam.transform.position.z);


        return cam.ScreenToWorldPoint(new Vector3(screenPos.x,
                                                  screenPos.y,
                                                  cameraDistance));
    }
    public static Vector3 ScreenToWorldPos(Camera cam, Vector2 screenPos, float camDistance)
    {
        if (cam == null)
            return Vector3.zero;

        return cam.ScreenToWorldPoint(new Vector3(screenPos.x,
                                                  screenPos.y,
                                                  camDistance));
    }


    /// <summary>
    /// Rotates the offset from the pivot and adds the pivot back: (2, 0, 0) about (1, 0, 0) by 90°
    /// on Z gives (1, 1, 0). The Transform forms change position only.
    /// </summary>
    public static Vector3 RotateAroundPivot(this Vector3 Point, Vector3 Pivot, Quaternion Angle) => Angle * (Point - Pivot) + Pivot;
    public static Vector3 RotateAroundPivot(this Vector3 Point, Vector3 Pivot, Vector3 Euler) => RotateAroundPivot(Point, Pivot, Quaternion.Euler(Euler));
    public static void RotateAroundPivot(this Transform Me, Vector3 Pivot, Quaternion Angle) => Me.position = RotateAroundPivot(Me.position, Pivot, Angle);
    public static void RotateAroundPivot(this Transform Me, Vector3 Pivot, Vector3 Euler) => Me.position = RotateAroundPivot(Me.position, Pivot, Quaternion.Euler(Euler));
}

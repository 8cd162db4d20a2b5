/*
 * A rectangle given by min and max corners, with inclusive containment, clamping and random
 * sampling inside it.
 */
using System;
using UnityEngine;

public class PositionMinMax {
    public Vector2 min;
    public Vector2 max;
    public bool IsPointInsideBoundaries(Vector2 point) {
        return
            point.x >= min.x &&
            point.x <= max.x &&
            point.y >= min.y &&
            point.y <= max.y;
    }
    public Vector2 KeepWithinLimits(Vector2 point) {
        // Clamps each axis, so min (0,0), max (10,5) and point (12,-3) give (10,0).
        point.x = Mathf.Max(Mathf.Min(point.x, max.x), min.x);
        point.y = Mathf.Max(Mathf.Min(point.y, max.y), min.y);
        return point;
    }
    public Vector2 GetRandomPosition() {
        return new Vector2(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y));
    }
}

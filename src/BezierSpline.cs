/*
 * A chain of cubic Bezier curves: points 0-3 make the first curve, 3-6 the next, and so on.
 * Points are kept in local space; GetPoint and friends answer in world space, like BezierCurve.
 */
using UnityEngine;

public class BezierSpline : MonoBehaviour
{
    public Vector3[] points = new Vector3[4];

    public bool loop;

    public bool Loop
    {
        get { return loop; }
        set { loop = value; }
    }

    public int CurveCount
    {
        get { return (points.Length - 1) / 3; }
    }

    /// <summary>
    /// Sets a point from a world position, as GameView passes them.
    /// </summary>
    public void SetControlPoint(int index, Vector3 point)
    {
        points[index] = transform.InverseTransformPoint(point);
    }

    /// <summary>t runs 0 to 1 over the whole spline, each curve taking an equal share.</summary>
    public Vector3 GetPoint(float t)
    {
        int i = CurveIndex(ref t);
        return transform.TransformPoint(Bezier.GetPoint(points[i], points[i + 1], points[i + 2], points[i + 3], t));
    }

    public Vector3 GetVelocity(float t)
    {
        int i = CurveIndex(ref t);
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[i], points[i + 1], points[i + 2], points[i + 3], t)) - transform.position;
    }

    public Vector3 GetDirection(float t)
    {
        return GetVelocity(t).normalized;
    }

    // Turns the spline's t into the first point index of its curve and t within that curve.
    private int CurveIndex(ref float t)
    {
        if (t >= 1f)
        {
            t = 1f;
            return points.Length - 4;
        }
        t = Mathf.Clamp01(t) * CurveCount;
        int curve = (int)t;
        t -= curve;
        return curve * 3;
    }
}

/*
 * Evaluates quadratic and cubic Bezier curves and their first derivatives at a parameter t,
 * clamping t to 0..1 everywhere except in the quadratic derivative.
 */
using UnityEngine;

public static class Bezier
{
        // 二阶贝塞尔
        public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
                t = Mathf.Clamp01 (t);
                float oneMinusT = 1f - t;
                // At t = 0.5 the weights are 0.25, 0.5 and 0.25; for any t they sum to 1.
                return oneMinusT * oneMinusT * p0 + 2f * oneMinusT * t * p1 + t * t * p2;
        }

	public static Vector3 GetFirstDerivative (Vector3 p0, Vector3 p1, Vector3 p2, float t) {
		return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
	}

        // 三阶贝塞尔曲线
        public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
                t = Mathf.Clamp01 (t);
                float oneMinusT = 1f - t;
                // At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125.
                return oneMinusT * oneMinusT * oneMinusT * p0+ 3f * oneMinusT * oneMinusT * t * p1+3f * oneMinusT * t * t * p2+t * t * t * p3;
        }

        public static Vector3 GetFirstDerivative (Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) {

                t = Mathf.Clamp01 (t);
                float oneMinusT = 1f - t;
                // At t = 0 this is 3(p1 - p0), the tangent leaving p0.
                return 3f * oneMinusT * oneMinusT * (p1 - p0) + 6f * oneMinusT * t * (p2 - p1) + 3f * t * t * (p3 - p2);
        }
}

/*
 * Stores four local-space control points and returns world-space positions, velocities and
 * directions along the cubic curve they define, using the Bezier helpers. Every method indexes
 * points 0 to 3, so the array needs at least four entries.
 */
using UnityEngine;

public class BezierCurve : MonoBehaviour
{
        // 自定义数组,保存贝塞尔曲线坐标
        public Vector3[] points;

        // 获得目前t下的 位置
        public Vector3 GetPoint(float t)
        {
                // 由于用的是本地坐标------更不用说world= transform *local

                return transform.TransformPoint (Bezier.GetPoint (points [0], points [1], points [2], points [3], t));
        }

        /// <summary>
        /// TransformPoint moves the derivative into world space, and subtracting transform.position
        /// cancels the translation, so only rotation and scale apply.
        /// </summary>
        public Vector3 GetVelocity (float t) {

                return transform.TransformPoint(Bezier.GetFirstDerivative(points[0], points[1], points[2], points[3], t)) - transform.position; 
        }

        // 获得目前t下的 方向向量
        public Vector3 GetDirection (float t) {

                return GetVelocity(t).normalized;
        }

        // 使用Reset(),相当于初始化自定义数组
        public void Reset () {

                // Defaults to four points at x = 1, 2, 3 and 4 on the local x axis, which makes a
                // straight curve.
                points = new Vector3[] {
                        new Vector3(1f, 0f, 0f),
                        new Vector3(2f, 0f, 0f),
                        new Vector3(3f, 0f, 0f),
                        new Vector3(4f, 0f, 0f)
                };
        }
}

/*
 * Each frame, advances a progress value between 0 and 1 at 1/duration per second and places this
 * object at that point of a BezierSpline, optionally facing along the curve. The mode decides what
 * happens past the end: stop there, wrap to the start, or reverse.
 */
using UnityEngine;

public class SplineWalker : MonoBehaviour
{
        public BezierSpline spline;

        public float duration;

        public bool lookForward;

        public SplineWalkerMode mode;

        private float progress;

        private bool goingForward = true;

        private void Update () {

                // progress and goingForward persist between frames. goingForward only becomes
                // false in the last branch, so the backward branch runs only for modes other than
                // Once and Loop.
                if (goingForward) {
                        progress += Time.deltaTime / duration;
                        if (progress > 1f) {
                                // 表示角色已经走到最尽头了!
                                if (mode == SplineWalkerMode.Once) 
                                {
                                        progress = 1f;
                                }
                                else if (mode == SplineWalkerMode.Loop) 
                                {
                                        // Keeps the overshoot, so 1.03 becomes 0.03 and motion
                                        // stays smooth across the wrap.
                                        progress -= 1f;
                                }
                                else 
                                {
                                        progress = 2f - progress; // 超过滞空的 那部分progress 比如1.5就是100%-----50%= 递减回去
                                        goingForward = false;
                                }
                        }
                }
                else 
                {
                        progress -= Time.deltaTime / duration;
                        if (progress < 0f) {
                                // Mirrors the undershoot the same way, so -0.02 becomes 0.02, and
                                // heads forward again.
                                progress = -progress;
                                goingForward = true;
                        }
                }

                // 拿到 角色最新的位置
                Vector3 position = spline.GetPoint(progress);
                transform.localPosition = position;

                if (lookForward) {
                        transform.LookAt(position + spline.GetDirection(progress));
                }

        }
}

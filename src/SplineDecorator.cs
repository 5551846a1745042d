/*
 * On Awake, clones each item prefab frequency times and spreads the copies at even parameter steps
 * along a BezierSpline. It can turn each copy to face along the curve, then parents every copy to
 * this object.
 */
using UnityEngine;

public class SplineDecorator : MonoBehaviour
{
        public BezierSpline spline;

        public int frequency;

        public bool lookForward; 

        // 数组用于保存拖过来的预制体
        public Transform[] items;

        private void Awake () {
                // Zero frequency or no items would make the divisor below zero, so nothing is
                // placed.
                if (frequency <= 0 || items == null || items.Length == 0) {
                        return;
                }
                float stepSize = frequency * items.Length;
                // A looped spline or a single copy divides by the count, so with 6 copies t runs
                // 0, 1/6 … 5/6. An open spline divides by count minus 1, giving 0, 0.2 … 1, so
                // both ends get a copy. The single-copy case avoids dividing by zero.
                if (spline.Loop || stepSize == 1f) {
                        stepSize = 1f / stepSize;
                }
                else {
                        stepSize = 1f / (stepSize - 1f);
                }

                int p = 0;

                for (int i = 0; i < frequency; i++) {

                        for (int j = 0; j < items.Length; j++) {

                                Transform item = Instantiate(items[j]); 

                                Vector3 position = spline.GetPoint(p * stepSize);

                                // The clone has no parent yet, so this local position is its world
                                // position. Assigning the parent below keeps that world position.
                                item.transform.localPosition = position;

                                if (lookForward) 
                                {
                                        // 这里需要注意一下Transform.LookAt()的内部逻辑
                                        item.transform.LookAt(position + spline.GetDirection(p * stepSize));
                                }

                                item.transform.parent = transform; 

                                p++;
                        }
                }
        }
}

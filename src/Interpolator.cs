/*
 * Generic delegate mapping a start value, an end value and a float progress to a result.
 */
using UnityEngine;

public delegate T Interpolator<T>(T startValue, T endValue, float progress);

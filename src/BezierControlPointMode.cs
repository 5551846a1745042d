/*
 * Three control-point modes for Bezier curves: Free, Aligned and Mirrored.
 */
using UnityEngine;

public enum BezierControlPointMode {
	Free,
	Aligned,
	Mirrored
}

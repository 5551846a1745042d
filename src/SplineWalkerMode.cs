/*
 * Spline walker progress modes: once, loop, or ping-pong.
 */
using UnityEngine;

public enum SplineWalkerMode {
	Once,
	Loop,
	PingPong
}

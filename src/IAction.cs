/*
 * Action contracts: a timed, interpolated action and one aimed at a target component.
 */
using UnityEngine;

public interface IActionFiniteTime<T>
{
    float duration { get; set; }
    Interpolator<T> interpolator { get; set; }
}

public interface IActionComponentTargeted<T>
{
    T targetComponent { get; set; }
}

/*
 * Contract for reading and writing an alpha value and exposing a Component.
 */
using UnityEngine;

public interface IAlphaPropertyAccessor
{
    float alpha { get; set; }
    Component alphaComponent { get; }
}

/*
 * Bounding box shapes and display kinds; both use minus one for None.
 */
using UnityEngine;

namespace DragonBones
{
    public enum BoundingBoxType
    {
        None = -1,
        Rectangle,
        Ellipse,
        Polygon
    }

    public enum DisplayType
    {
        None = -1,
        Image,
        Armature,
        Mesh,
        BoundingBox
    }
}

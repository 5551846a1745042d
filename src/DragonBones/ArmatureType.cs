/*
 * Armature kinds counting from zero after None, plus an internal three-state transform dirtiness
 * flag.
 */
using UnityEngine;

namespace DragonBones
{
    public enum ArmatureType
    {
        None = -1,
        Armature,
        MovieClip,
        Stage
    }

    internal enum BoneTransformDirty
    {
        None,
        Self,
        All
    }
}

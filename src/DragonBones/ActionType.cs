/*
 * DragonBones action kinds, with None at minus one and Play at zero.
 */
using UnityEngine;

namespace DragonBones
{
    public enum ActionType
    {
        None = -1,
        Play
    }
}

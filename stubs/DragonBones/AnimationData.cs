// Stand-in for the DragonBones animation runtime: one animation's data, written in the prefab
// description instead of read from a DragonBones data file.
using System;

namespace DragonBones
{
    [Serializable]
    public class AnimationData
    {
        public string name;
        /// <summary>
        /// Seconds.
        /// </summary>
        public float duration;
    }
}

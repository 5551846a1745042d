// Stand-in for the DragonBones animation runtime: plays nothing, it records which animation was
// started.
using System.Collections.Generic;

namespace DragonBones
{
    public class Animation
    {
        public Dictionary<string, AnimationData> animations { get; set; }

        /// <summary>
        /// The animation started last, null after Reset.
        /// </summary>
        public string lastAnimationName { get; private set; }

        public Animation(Dictionary<string, AnimationData> animations)
        {
            this.animations = animations;
        }

        /// <summary>
        /// Returns null, as the runtime does, for an animation the armature does not have.
        /// </summary>
        public AnimationState FadeIn(string animationName, float fadeInTime = -1f, int playTimes = -1, int layer = 0,
            string group = null, AnimationFadeOutMode fadeOutMode = AnimationFadeOutMode.SameLayerAndGroup)
        {
            if (!animations.ContainsKey(animationName))
            {
                return null;
            }
            lastAnimationName = animationName;
            return new AnimationState();
        }

        public void Reset()
        {
            lastAnimationName = null;
        }
    }

    /// <summary>
    /// A started animation; callers keep nothing of it.
    /// </summary>
    public class AnimationState
    {
    }
}

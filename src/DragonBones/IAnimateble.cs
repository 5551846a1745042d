using UnityEngine;

namespace DragonBones
{
    /// <summary>
    /// Callers must supply elapsed time themselves; nothing advances on its own.
    /// </summary>
    public interface IAnimateble
    {
        /// <summary>
        /// - Advance time.
        /// - To preform animation, you must manually call it and pass the currently elapsed time since last invoke.
        /// - Can be invoked by Unity.MonoBehaviour.Update(), or asynchronous invoked by other thread.
        /// </summary>
        /// <param name="passedTime"></param>
        void AdvanceTime(float passedTime);

        /// <summary>
        /// @private
        /// </summary>
        WorldClock clock { set; get; }
    }
}

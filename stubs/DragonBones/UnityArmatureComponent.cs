// Stand-in for the DragonBones animation runtime: the armature component; its animations come from
// the prefab description, e.g. { "UnityArmatureComponent": { "slotsRoot": "Slots",
// "animations": [ { "name": "noc", "duration": 1.2 } ] } }.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public class UnityArmatureComponent : MonoBehaviour
    {
        /// <summary>
        /// Parent of the slot objects, found by slot name.
        /// </summary>
        public GameObject slotsRoot;

        [SerializeField]
        private List<AnimationData> animations = new List<AnimationData>();

        private Armature mArmature;

        public Armature armature
        {
            get
            {
                if (mArmature == null)
                {
                    var byName = new Dictionary<string, AnimationData>();
                    foreach (AnimationData data in animations)
                    {
                        byName[data.name] = data;
                    }
                    mArmature = new Armature(new Animation(byName));
                }
                return mArmature;
            }
        }

        public Animation animation
        {
            get { return armature.animation; }
        }
    }
}

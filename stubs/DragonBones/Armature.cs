// Stand-in for the DragonBones animation runtime: an armature is only its animation player here.
namespace DragonBones
{
    public class Armature
    {
        public Animation animation { get; private set; }

        public Armature(Animation animation)
        {
            this.animation = animation;
        }
    }
}

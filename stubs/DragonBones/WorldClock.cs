// Stand-in for the DragonBones animation runtime: the clock that animations may be bound to.
namespace DragonBones
{
    public class WorldClock
    {
    }
}

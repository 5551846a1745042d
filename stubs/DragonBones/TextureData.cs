// Stand-in for the DragonBones animation runtime: the texture data base class (no atlas is read).
namespace DragonBones
{
    public abstract class TextureData
    {
    }
}

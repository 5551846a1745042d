/// <summary>
/// The deck's two columns: the face-down stock and the face-up cards drawn from it.
/// </summary>
public static class Deck
{
    public enum Col
    {
        FREE = 0,
        FACE_UP = 1
    }
}

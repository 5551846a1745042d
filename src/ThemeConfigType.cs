/// <summary>
/// Theme configuration kinds, with Undefined at minus one and real kinds from zero.
/// </summary>
public enum ThemeConfigType
{
    Undefined = -1,
    MainTheme = 0,
    Backdrop = 1,
    CardFace = 2,
    CardBack = 3
}

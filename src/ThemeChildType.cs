/// <summary>
/// Theme element kinds, numbered zero to fifteen, covering backdrop, navigation bar parts, card
/// faces and backs, fonts and deck bases.
/// </summary>
public enum ThemeChildType
{
    Backdrop = 0,
    NavigationBarGame = 1,
    NavigationBarTheme = 2,
    NavigationBarHints = 3,
    NavigationBarUndo = 4,
    TableauBase = 5,
    CardFace = 6,
    CardBack = 7,
    AutoCollectButton = 8,
    Font = 9,
    FontConfig = 10,
    StatusBarBg = 11,
    NavigationBarBg = 12,
    Foundation = 13,
    DeckBaseBanned = 14,
    DeckBaseRecycle = 15
}

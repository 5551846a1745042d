/// <summary>
/// Card container kinds, numbered zero to two: deck, foundation and tableau.
/// </summary>
public enum ContainerType
{
    DECK = 0,
    FOUNDATION = 1,
    TABLEAU = 2
}

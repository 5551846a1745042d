/// <summary>
/// Redeemable reward kinds, numbered zero to four, from coins to card backs.
/// </summary>
public enum RedeemType
{
    coins = 0,
    theme = 1,
    backdrop = 2,
    cardface = 3,
    cardback = 4
}

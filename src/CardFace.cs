/*
 * Supplies the themed front sprite for one card, extending the base asset path with a file name
 * built from the card's number and suit.
 */
using UnityEngine;
using System.IO;

[RequireComponent (typeof (CardController))]
public class CardFace : GameTheme.SpriteChild {
    
    public CardController cardController;

    public override ThemeConfigType Type { get { return ThemeConfigType.CardFace; } }

    static readonly char[] suitNames = { 'd', 'c', 'h', 's' };

    private string GetFrontSpriteName (int cardNumber, CardModel.Suit suit) {
        // cardNumber is zero-based; e.g. number 0 with a suit whose int value is 2 gives
        // "card_1h.png".
        return "card_" + (cardNumber + 1) + suitNames [(int) suit] + ".png";
    }

    protected override string GetAssetPath(ThemeChildType childType) {
        return Path.Combine (base.GetAssetPath (childType), 
            GetFrontSpriteName (cardController.data.cardNumber, cardController.data.suit));
    }

    public override void OnSpriteUpdate(Sprite sprite) {
        cardController.frontSprite = sprite;
    }
}

/*
 * Receives the themed card-back sprite and hands it to this card's CardController as its back
 * sprite.
 */
using UnityEngine;
using SimpleJSON;

[RequireComponent(typeof(CardController))]
public class CardBack : GameTheme.SpriteChild {
    
    public CardController cardController;

    public override ThemeConfigType Type { get { return ThemeConfigType.CardBack; } }

    public override void OnSpriteUpdate(Sprite sprite) {
        cardController.backSprite = sprite;
    }
}

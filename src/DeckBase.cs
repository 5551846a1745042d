/*
 * When the theme config is applied, sets the deck controller's banned and recycle sprites, loading
 * them from built-in Resources under the common theme or from the current theme's assets
 * otherwise.
 */
using UnityEngine;
using SimpleJSON;

[RequireComponent (typeof (DeckController))]
public class DeckBase : GameTheme.BaseChild {

    [SerializeField]
    DeckController deckController;
    public override ThemeConfigType Type { get { return ThemeConfigType.MainTheme; } }

    protected override void ApplyConfig() {
        // Both sprites come from the same source in each branch, so the two never mix themes.
        if (GameTheme.instance.IsUseCommonTheme ()) {
            string spriteBannedPath = ThemePathUtils.GetCommonThemeResPath (ThemeChildType.DeckBaseBanned);
            string spriteRecyclePath = ThemePathUtils.GetCommonThemeResPath (ThemeChildType.DeckBaseRecycle);
            deckController.spriteBanned = Resources.Load<Sprite> (spriteBannedPath);
            deckController.spriteRecycle = Resources.Load<Sprite> (spriteRecyclePath);
        } else {
            deckController.spriteBanned = GetAsset<Sprite> (ThemeChildType.DeckBaseBanned);
            deckController.spriteRecycle = GetAsset<Sprite> (ThemeChildType.DeckBaseRecycle);
        }
    }
}

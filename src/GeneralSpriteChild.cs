/*
 * Puts a theme sprite on whichever target is assigned, preferring the SpriteRenderer; the Image is
 * used only when no renderer is set, and with neither set nothing changes.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class GeneralSpriteChild : GameTheme.SpriteChild {
    [SerializeField]
    Image image;
    [SerializeField]
    SpriteRenderer renderer;

    public override ThemeConfigType Type { get { return ThemeConfigType.MainTheme; } }

    public override void OnSpriteUpdate(Sprite sprite) {
        if (renderer != null) {
            renderer.sprite = sprite;
        } else if (image != null) {
            image.sprite = sprite;
        }
    }
}

/*
 * Applies a backdrop sprite, scaling the renderer so the texture fills the 1080 by 1920 design
 * size; e.g. a 540-wide texture gets an x scale of 2.
 */
using UnityEngine;
using SimpleJSON;

public class Backdrop : GameTheme.SpriteChild {
    public SpriteRenderer spriteRenderer;
    public const float designed_width = 1080f;
    public const float designed_height = 1920f;
    public override ThemeConfigType Type { get { return ThemeConfigType.Backdrop; } }

    public override void OnSpriteUpdate(Sprite sprite) {
        spriteRenderer.transform.localScale = new Vector2(designed_width / sprite.textureRect.width , designed_height / sprite.textureRect.height);
        spriteRenderer.sprite = sprite;
    }
}

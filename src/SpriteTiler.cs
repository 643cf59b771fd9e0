/*
 * Stretches the sprite to the full GUI size and scales its texture to repeat at the size the
 * sprite had at Start. For example, a sprite 64 wide on a GUI 1024 wide repeats 16 times. In the
 * editor this is reapplied every frame.
 */
using UnityEngine;

public class SpriteTiler : MonoBehaviour {
    private float _width;
    private float _height;
    private SpriteRoot sprite;

    private void Start() {
        sprite = gameObject.GetComponent<SpriteRoot>();
        _width = sprite.width;
        _height = sprite.height;

        TileSprite();
    }

    private void Update() {
        if (Application.isEditor) {
            TileSprite();
        }
    }

    private void TileSprite() {
        MeshRenderer renderer = GetComponent<MeshRenderer>();

        Vector2 scale = Vector2.zero;
        scale.x = GUIUtils.GetEZWidth() / _width;
        scale.y = GUIUtils.GetEZHeight() / _height;


        renderer.material.mainTextureScale = scale;

        sprite.SetSize(GUIUtils.GetEZWidth(), GUIUtils.GetEZHeight());
    }
}

/*
 * Sets this object's sprite to the full GUI height, keeping its width, at start and on each editor
 * frame.
 */
using UnityEngine;

public class HeightFiller : MonoBehaviour {
    private void Start() {
        FillHeight();
    }

    private void Update() {
        if (Application.isEditor) {
            FillHeight();
        }
    }

    private void FillHeight() {
        SpriteRoot sprite = gameObject.GetComponent<SpriteRoot>();
        sprite.SetSize(sprite.width, GUIUtils.GetEZHeight());
    }
}

/*
 * Stretches the sprite to the GUI width plus 20 units, keeping its height, and sizes any box
 * collider to match. In the editor this is reapplied every frame.
 */
using UnityEngine;

public class WidthFiller : MonoBehaviour {
    private void Start() {
        FillWidth();
    }

    private void Update() {
        if (Application.isEditor) {
            FillWidth();
        }
    }

    private void FillWidth() {
        SpriteRoot sprite = gameObject.GetComponent<SpriteRoot>();
        sprite.SetSize(GUIUtils.GetEZWidth() + 20, sprite.height);
        BoxCollider collider = gameObject.GetComponent<BoxCollider>();
        if (collider != null)
            collider.size = new Vector3(GUIUtils.GetEZWidth() + 20, sprite.height, 0);
    }
}

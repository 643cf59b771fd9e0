/*
 * Makes a sprite whose UV area covers the whole main texture from pixel 0,0, or a 128 by 128 area
 * when no texture is set. CopyFrom takes another sprite's size, anchor and pixel settings.
 */
using UnityEngine;

public class SimpleSpriteAutoSized : SimpleSprite {
	public override void InitUVs() {
		lowerLeftPixel = Vector2.zero;
		Texture mainTexture = renderer.sharedMaterial.mainTexture;
		if (mainTexture == null) {
			pixelDimensions.x = 128;
			pixelDimensions.y = 128;
		} else {
			pixelDimensions.x = mainTexture.width;
			pixelDimensions.y = mainTexture.height;
		}
		
		base.InitUVs();
	}
	
	public void CopyFrom(SimpleSprite s) {
		width = s.width;
		height = s.height;
		bleedCompensation = s.bleedCompensation;
		anchor = s.anchor;
		lowerLeftPixel = s.lowerLeftPixel;
		pixelDimensions = s.pixelDimensions;
	}
}

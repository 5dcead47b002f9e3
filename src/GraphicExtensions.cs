using System;
using System.Collections;
using Rentetor.Tools;
using UnityEngine;
using UnityEngine.UI;

public static class GraphicExtensions {
    public const DrivenTransformProperties SetNativeSizeDriven = DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.AnchorMaxY | DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY;
    public const DrivenTransformProperties SetPivotDriven = DrivenTransformProperties.PivotX | DrivenTransformProperties.PivotY;
    
    public static void SafeSetColor(this Graphic graphic, Color color) { if ( graphic.IsNotNull() ) graphic.color = color; }
    public static void SafeSetAlpha(this Graphic graphic, float alpha) { if ( graphic.IsNotNull() ) graphic.color = graphic.color.SetAlpha(alpha); }

    public static IEnumerator LerpAlpha(this Graphic renderer, float target, float duration) {
        if ( renderer.IsNull() )
            yield break;

        // origin is captured once, so the lerp runs from the starting alpha rather than
        // compounding each frame. For example, origin 1, target 0 and duration 0.5 give an alpha
        // of about 0.5 at 0.25 s.
        for (float timer = 0f, origin = renderer.color.a; timer < duration; timer += Time.deltaTime) {
            float alpha = Mathf.Lerp(origin, target, timer / duration);
            renderer.SafeSetAlpha(alpha);
            yield return null;
        }
            
        // The final set lands the value exactly on target, and a zero or negative duration jumps
        // straight there.
        renderer.SafeSetAlpha(target);
    }

    public static void SafeSetSprite(this Image image, Sprite sprite) { if ( image != null ) image.sprite = sprite; }

	/// <summary> Sets the size of an Image's RectTransform to match its sprite. Similar to the existing SetNativeSize in Unity's Image, but null-safe and taking the canvas'
	/// reference pixels per unit into account.
	/// Also allows you to use a custom nativeSizeRatio. This is useful when combining objects that use different native size ratios into a single composite.
	/// Returns whether the image's scene is loaded (true if the image is null). </summary>
    public static bool SafeTrySetNativeSize(this Image image, float nativeSizeRatio = 1f) {
	    if ( image.IsNull() ) {
		    return true;
	    }

	    RectTransform rectTransform = image.rectTransform;
		Vector2 anchorMin = rectTransform.anchorMin;
		Vector2 desiredSize;
		Sprite sprite = image.sprite;
		if ( sprite.IsNull() ) {
			desiredSize = new Vector2(0, 0);
		}
		else {
			float spritePixelsPerUnit = sprite.pixelsPerUnit;
			// Get the ratio between the canvas and the sprite's references.
			spritePixelsPerUnit /= image.canvas.Safe()?.referencePixelsPerUnit ?? 100f;
			spritePixelsPerUnit /= nativeSizeRatio;

			// Set size to the sprite's rect in its texture
			Rect spriteRect = sprite.rect;
			desiredSize = spriteRect.size;

			float x = desiredSize.x / spritePixelsPerUnit;
			float y = desiredSize.y / spritePixelsPerUnit;
			
			desiredSize = new Vector2( x, y );
		}

		// Writing only on change avoids dirtying the graphic and rebuilding layout when nothing
		// moved.
		if ( rectTransform.anchorMax != anchorMin || rectTransform.sizeDelta != desiredSize ) {
			// Collapsing anchorMax onto anchorMin makes sizeDelta equal the absolute size.
			rectTransform.anchorMax = anchorMin;
			rectTransform.sizeDelta = desiredSize;
			image.SetAllDirty();
			// NOTE: We then have to redo layout AFTER this assignment, since we changed the sizeDelta!
			image.SafeRequestRebuildLayout();
		}

		// When the rect is written, a rebuild is requested before this value is read.
		return image.gameObject.scene.isLoaded;
    }

    public static void SafeSetMultiplier(this Image image, float pixelsPerUnitMultiplier) { if ( image != null ) { image.pixelsPerUnitMultiplier = pixelsPerUnitMultiplier; image.SetAllDirty(); } }
    public static void SafeSetFillAmount(this Image image, float fillAmount) { if ( image != null ) { image.fillAmount = fillAmount; } }

    /// <summary> Equivalent to SafeSetSprite, but makes the image transparent when the given sprite is null instead of giving it a normal white tint.
    /// When a sprite is given, the image's color is reset to white. If you want to set the color yourself, then just use SafeSetSprite instead. </summary>
	public static void SafeSetSpriteOrClear(this Image image, Sprite sprite) {
		if ( image != null ) {
			if ( sprite == null ) {
				image.SafeSetColor(Color.clear);
				image.sprite = null;
				return;
			}
			
			image.sprite = sprite;
			image.SafeSetColor(Color.white);
			return;
		}
	}

    /// <summary> "Sets the native pivot" of an Image component: sets its rectTransform's pivot to match the pivot of its sprite.
    /// This is useful whenever you are setting an existing image's sprite to a new, different one, as this scenario normally leaves the old, now wrong pivot in place. </summary>
    public static void SafeSetNativePivot(this Image image) {
        if ( image == null )
            return;

        Sprite sprite = image.sprite;

        if ( !sprite )
            return;

        Vector2 pivot = sprite.pivot;
        Rect spriteRect = sprite.rect;

        // It may happen for empty sprites in the sprite atlas: e.g. EmptyIcon = sampleAtlas.GetSprite("Empty");
        if ( spriteRect.width == 0f || spriteRect.height == 0f )
            return;

        RectTransform rectTransform = image.rectTransform;
        Vector2 oldValue = rectTransform.pivot;
        // sprite.pivot is in pixels; dividing by the rect size gives the normalized pivot, e.g.
        // (32, 16) on a 64 by 32 rect gives (0.5, 0.5).
        Vector2 newValue = new Vector2(pivot.x / spriteRect.width, pivot.y / spriteRect.height);

        if ( oldValue == newValue )
            return; // NOTE: This avoids unnecessary layout rebuilds.

        rectTransform.pivot = new Vector2(pivot.x / spriteRect.width, pivot.y / spriteRect.height);
        rectTransform.SafeRequestRebuildLayout();
    }

    public static Sprite CreateSprite(this Texture2D texture) {
		// The pivot is placed at the texture's center.
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2f);
	}

	public static Texture2D SetTexture(this Texture2D texture, Color color) {
		// Every pixel of the top mip level is set to the color, converted to the
		// texture's format.
		var buffer = new Color[texture.width * texture.height];
		int bufferLength = buffer.Length;
		for (int index = 0; index < bufferLength; ++index) {
			buffer[index] = color;
		}
		texture.SetPixels(buffer, 0);
		texture.Apply();
		return texture;
	}

    /// <summary> Sets the texture for the raw image. Safe (checks if raw image is null). </summary>
    public static void SafeSetTexture(this RawImage image, Texture texture) {
	    if ( image.IsNotNull() ) {
		    image.texture = texture;
	    }
    }
}

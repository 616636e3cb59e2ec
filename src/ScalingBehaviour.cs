/*
 * Computes how a rectangle moves and resizes when the area it was laid out in, its context,
 * changes size. An anchor point, given relative to the rectangle from (0,0) to (1,1), keeps its
 * relative place in the context. The size is scaled by the context ratio, tempered by
 * scalePercentage and the aspect settings. ConvertRectToNewContext runs the steps in order: anchor
 * offset, scale multiplier, then scaling around the anchor.
 */
using System;
using UnityEngine;

[Serializable]
public class ScalingBehaviour {
    #region members

    /// <summary>
    /// The anchor is stored relative to the rect, where (0.5, 0.5) is the centre, so it keeps its
    /// meaning when the rect is resized.
    /// </summary>
    private Vector2 anchorPoint = new Vector2(0.5f, 0.5f);
    public bool keepAspect = true;
    public KeepAspect keepType;
    public IgnoreAspect ignoreType;
    public float scalePercentage = 1.0f; // 1 = 100%
    #endregion
  
    public ScalingBehaviour() {
    }
    #region methods
  
    public void SnapPivot() {
        // Each axis is snapped to 0, 0.5 or 1, e.g. 0.3 gives round(0.6) = 1, so 0.5, and 0.8
        // gives round(1.6) = 2, so 1.
        float x = Mathf.Clamp01(Mathf.Round(anchorPoint.x * 2) / 2.0f);
        float y = Mathf.Clamp01(Mathf.Round(anchorPoint.y * 2) / 2.0f);
        anchorPoint = new Vector2(x, y);
    }
  
    /// Absolute pivot point
    public Vector2 GetPivot(Rect bbx) {
        return TransformFromRect(anchorPoint, bbx);
    }

    public void SetPivot(Vector2 v, Rect bbx) {
        anchorPoint = TransformToRect(v, bbx);
    }
    #endregion

    // Methods for transforming a rect

    public static Vector2 TransformToRect(Vector2 vec, Rect bbx) {
        // This is the inverse of TransformFromRect and returns a point as fractions of the rect,
        // e.g. (150, 100) in (100, 50, 200, 100) gives (0.25, 0.5).
        float x = (vec.x - bbx.x) / bbx.width;
        float y = (vec.y - bbx.y) / bbx.height;
        return new Vector2(x, y);
    }

    public static Vector2 TransformFromRect(Vector2 vec, Rect bbx) {
        float x = bbx.x + vec.x * bbx.width;
        float y = bbx.y + vec.y * bbx.height;
        return new Vector2(x, y);
    }

    // calculates how to anchor the object when changing context
    // How to use: newPos = oldPos + GetAnchorPointOffset(...)
    public Vector2 GetAnchorPointOffset(Rect oldPixelRect, Rect oldContext, Rect newContext) {
        // transform anchor point to pixel space
        var pixelvalue = TransformFromRect(anchorPoint, oldPixelRect);
        // transform anchor point to space of old context
        var p2 = TransformToRect(pixelvalue, oldContext);
        // transform anchor point to space of new context
        var p3 = TransformFromRect(p2, newContext);
        // difference between anchor points in pixel space
        return p3 - pixelvalue;
    }

    // Calculates how to change dimensions of an object
    // How to use: newSize = oldSize * GetScaleMultiplier(...)
    private static float GetScaling(float percentage, float newContext, float oldContext) {
        // The context ratio is raised to log2(1 + percentage). Percentage 1 gives full
        // proportional scaling (1200/600 gives 2), and 0 gives 1, so the size never changes.
        // Percentage 0.5 with a doubled context gives 1.5.
        return Mathf.Pow(1 + percentage, Mathf.Log(newContext / oldContext, 2));
    }

    private Vector2 GetScaleMultiplier(Rect oldPixelRect, Rect oldContext, Rect newContext) {
        Vector2 scale = new Vector2(1, 1);
        // With keepAspect on and the default keepType dontScale, the multiplier stays (1, 1).
        if(keepAspect) {
            float pixelAspect = oldPixelRect.width / oldPixelRect.height;
            switch(keepType) {
            case KeepAspect.dontScale: // Don't scale if keeping aspect ratio
                break;
            case KeepAspect.overflow:
            case KeepAspect.underflow:
                float newAspect = newContext.width / newContext.height;
                // Overflow follows the context height when the new context is relatively narrower
                // than the rect, and underflow follows it when the context is relatively wider. In
                // both branches the other axis gets the same factor, since height × scale × aspect
                // ÷ width reduces to scale.
                if((newAspect < pixelAspect && keepType == KeepAspect.overflow) ||
                   (newAspect > pixelAspect && keepType == KeepAspect.underflow)) {
                    scale.y = GetScaling(scalePercentage, newContext.height, oldContext.height);
                    scale.x = oldPixelRect.height * scale.y * pixelAspect / oldPixelRect.width;
                } else {
                    scale.x = GetScaling(scalePercentage, newContext.width, oldContext.width);
                    scale.y = oldPixelRect.width * scale.x / pixelAspect / oldPixelRect.height;
                }
                break;
            }
        } else {
            switch(ignoreType) {
            case IgnoreAspect.normal:
                scale.x = GetScaling(scalePercentage, newContext.width, oldContext.width);
                scale.y = GetScaling(scalePercentage, newContext.height, oldContext.height);
                break;
            // widthOnly and heightOnly leave the other axis at 1.
            case IgnoreAspect.heightOnly:
                scale.y = GetScaling(scalePercentage, newContext.height, oldContext.height);
                break;
            case IgnoreAspect.widthOnly:
                scale.x = GetScaling(scalePercentage, newContext.width, oldContext.width);
                break;
            }
        }
        return scale;
    }

    public Rect ScaleAroundAnchor(Rect r, Vector2 scale) {
        // The origin is moved so the anchor stays in place, e.g. anchor 0.5 with width 100 doubled
        // moves x left by 0.5 × 100 × 1 = 50.
        r.x -= anchorPoint.x * (r.width * (scale.x - 1));
        r.y -= anchorPoint.y * (r.height * (scale.y - 1));
        r.width *= scale.x;
        r.height *= scale.y;
        return r;
    }
    // combine the prior steps into the full pipeline and get the new rect, including aspect preservation and scaling
    public Rect ConvertRectToNewContext(Rect oldPixelRect, Rect oldContext, Rect newContext) {
        // Example with keepAspect off, IgnoreAspect.normal and scalePercentage 1: anchor (0.5,
        // 0.5), rect (0, 0, 100, 50), and a context growing from 800x600 to 1600x1200. The anchor
        // point moves from (50, 25) to (100, 50), giving (50, 25, 100, 50). Scaling by (2, 2)
        // around the anchor then gives (0, 0, 200, 100).
        var rnew = oldPixelRect;
        var pos = GetAnchorPointOffset(oldPixelRect, oldContext, newContext);
        rnew.x += pos.x;
        rnew.y += pos.y;
        var scale = GetScaleMultiplier(oldPixelRect, oldContext, newContext);
        rnew = ScaleAroundAnchor(rnew, scale);
        return rnew;
    }
    #region enumerations

    public enum KeepAspect {
        dontScale,
        overflow,
        underflow
    }

    public enum IgnoreAspect {
        normal,
        widthOnly,
        heightOnly
    }
    #endregion
}

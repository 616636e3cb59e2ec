/*
 * Moves and rescales a pixel rect when the context rect that contains it changes.
 * ConvertRectToNewContext first shifts the rect so its anchor keeps the same relative position in
 * the context. It then scales the rect around that anchor by factors chosen by the aspect type.
 * Resolution-based factors grow geometrically: each doubling of the context multiplies by 1 +
 * scalePercentage, optionally times dpiFactor.
 */
using UnityEngine;
using System;
[Serializable]
public class AnchorSettings{
public PivotType anchorType= PivotType.fixedAlign;
/// <summary>
/// The anchor point is given in the rect's own 0..1 coordinates, and defaults to its centre.
/// </summary>
public Vector2 anchorPoint= new Vector2(0.5f, 0.5f);}

[Serializable]
public class AspectSettings
{
  public AspectType aspectType;
  public float scalePercentage=1f;
  [HideInInspector]
  public float dpiFactor=1f;
}

[Serializable]
public class Aspect
{
  public bool scaleWithDPI= false;
  
  public AnchorSettings anchor= new AnchorSettings();
  public AspectSettings aspect= new AspectSettings();
  
  
  public static Vector2 TransformToRect (Vector2 vec, Rect bbx)
  {
    // This is the inverse of TransformFromRect. For example, point (150, 50) in rect (100, 0, 100,
    // 100) gives (0.5, 0.5).
    return new Vector2( (vec.x - bbx.x) / bbx.width, (vec.y - bbx.y) / bbx.height);
  }
  public static Vector2 TransformFromRect (Vector2 vec, Rect bbx)
  {
    return new Vector2( bbx.x + vec.x*bbx.width, bbx.y + vec.y*bbx.height);
  }
  
  
  /// <summary>
  /// Example: anchor (0.5, 0.5) on rect (100, 100, 50, 50) gives start (125, 125). That is (0.156,
  /// 0.208) in a 0,0,800,600 context, which lands at (250, 250) in a 0,0,1600,1200 context, so the
  /// offset is (125, 125).
  /// </summary>
  public Vector2 GetAnchorPointOffset(Rect oldPixelRect, Rect oldContext, Rect newContext)
  {
    Vector2 startPoint= TransformFromRect(anchor.anchorPoint, oldPixelRect);
    Vector2 AnchorInCtx= TransformToRect(startPoint, oldContext);
    Vector2 endPoint= TransformFromRect(AnchorInCtx, newContext);
    return endPoint- startPoint;
  }
  
  private Vector2 GetScaleMultiplier(AspectType type, Rect oldPixelRect, Rect oldContext, Rect newContext)
  {
    Vector2 scale= new Vector2(1,1);
    float rectAspect= oldPixelRect.width / oldPixelRect.height;
    switch (type)
    {
      case AspectType.scaleWithResolution:
        // With scalePercentage 1, doubling the width gives log2 = 1 and a factor of 2, while
        // halving it gives 0.5. With 0.5, a fourfold width gives 1.5² = 2.25.
        scale.x= Mathf.Pow( 1 +aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2) ) * (scaleWithDPI? aspect.dpiFactor: 1);
        scale.y= Mathf.Pow( 1 +aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2) )* (scaleWithDPI? aspect.dpiFactor: 1);
        break;
      case AspectType.keepPixelSize:
        scale.x*= scaleWithDPI? aspect.dpiFactor: 1; 
        scale.y*= scaleWithDPI? aspect.dpiFactor: 1;
        break;
      case AspectType.scaleWidth:
        scale.x= Mathf.Pow( 1 + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2) )* (scaleWithDPI? aspect.dpiFactor: 1);
        // This works out to exactly scale.x, so the rect keeps its own aspect ratio; the
        // scaleHeight case mirrors it.
        scale.y= oldPixelRect.width*scale.x / rectAspect / oldPixelRect.height;
        break;
      case AspectType.scaleHeight:
        scale.y = Mathf.Pow( 1 + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2) )* (scaleWithDPI? aspect.dpiFactor: 1);
        scale.x = oldPixelRect.height*scale.y*rectAspect / oldPixelRect.width;
        break;
      case AspectType.scaleHeightOnly:
            scale.y = Mathf.Pow( 1 + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2) )* (scaleWithDPI? aspect.dpiFactor: 1);
        break;
      case AspectType.scaleWidthOnly:
            scale.x = Mathf.Pow( 1 + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2) )* (scaleWithDPI? aspect.dpiFactor: 1);
        break;
      case AspectType.scaleSmart:
        float newContextAspect= newContext.width / newContext.height;
        // A context narrower than the rect follows the height ratio, otherwise the width ratio;
        // both branches scale uniformly.
        if (newContextAspect < rectAspect)
        {
          scale.y = Mathf.Pow( 1 + aspect.scalePercentage, Mathf.Log(newContext.height / oldContext.height, 2) )* (scaleWithDPI? aspect.dpiFactor: 1);
          scale.x = oldPixelRect.height*scale.y*rectAspect / oldPixelRect.width;
        }else{
          scale.x = Mathf.Pow( 1 + aspect.scalePercentage, Mathf.Log(newContext.width / oldContext.width, 2) )* (scaleWithDPI? aspect.dpiFactor: 1);
          scale.y= oldPixelRect.width*scale.x / rectAspect / oldPixelRect.height;
        }
        break;
    }
    return scale;
  }
  
  public Rect ScaleAroundAnchor(Rect r, Vector2 scale)
  {
    // Shifting by anchor × growth keeps the anchor fixed. For example, with anchor x 0.5, width
    // 100 and scale 2, x moves 50 left and the width becomes 200, so the centre stays put.
    r.x-= anchor.anchorPoint.x * ( r.width*(scale.x -1)) ;
    r.y-= anchor.anchorPoint.y * ( r.height*(scale.y -1)) ;
    r.width*= scale.x;
    r.height*= scale.y;
    return r;
  }
  
  public Rect ConvertRectToNewContext(Rect oldPixelRect, Rect oldContext, Rect newContext)
  {
    Rect newPixel= oldPixelRect;
    Vector2 offset= GetAnchorPointOffset(oldPixelRect, oldContext, newContext );
    
    newPixel.x+= offset.x;
    newPixel.y+= offset.y;
    
    Vector2 scale= GetScaleMultiplier( aspect.aspectType, oldPixelRect,oldContext,newContext);
    
    newPixel= ScaleAroundAnchor(newPixel, scale);
    
    return newPixel;  
  }
  
}

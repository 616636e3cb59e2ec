/*
 * Base component for anything placed by a screen rectangle: it holds the rect, a depth, a parent
 * and child tree, and a ScalingBehaviour. Rect and context are rounded to whole pixels when
 * assigned. UpdateRect maps rect from context into a new context and stores the result in
 * scaledRectangle.
 */
using System.Collections.Generic;
using UnityEngine;

public class RectangularBehaviour : MonoBehaviour, Rectangular {
    /// <summary>
    /// Each new instance takes the next lower value, so the first gets 9999 and the second 9998;
    /// objects created later get smaller depths.
    /// </summary>
    static int lastDepth = 10000;

    private Rectangular _parent;
    private Rect _rect;
    private Rect _scaled;
    private Rect _context;
    private List<Rectangular> _children = new List<Rectangular>();
    private int _depth = GetDefaultDepth();
    private ScalingBehaviour _scalingBehaviour = new ScalingBehaviour();
    protected RectOffset expand = new RectOffset(0, 0, 0, 0);

    public Rect rect {
        get { return _rect; }
        // Each component is rounded, e.g. (10.4, 3.6, 50.2, 20.7) becomes (10, 4, 50, 21).
        set { _rect = new Rect(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.width), Mathf.Round(value.height)); }
    }
    public Rect context {
        get { return _context; }
        set { _context = new Rect(Mathf.Round(value.x), Mathf.Round(value.y), Mathf.Round(value.width), Mathf.Round(value.height)); }
    }

    public Rect scaledRectangle {
        get { return _scaled; }
    }
  
    public virtual Rect interactionArea {
        // This is the rect grown by expand on each side; subclasses can override it to report a
        // different hit area.
        get { return new Rect(rect.x - expand.left, rect.y - expand.top, rect.width + expand.left + expand.right, rect.height + expand.top + expand.bottom); }
    }
  
    public Vector2 center {
        get { return new Vector2(rect.x + rect.width * 0.5f, rect.y + rect.height * 0.5f); }
    }
    public int depth {
        get { return _depth; }
        set { _depth = value; }
    }
    public GameObject attachedObject {
        get { return gameObject; }
    }
    public Rectangular parent {
        get { return _parent; }
        // Both sides are kept in step: the object leaves the old parent's children and joins the
        // new parent's. Setting the same parent again does nothing, so no duplicate entry is
        // added.
        set {
            if(value != _parent) {
                if(_parent != null) {
                    _parent.children.Remove(this);
                }
                _parent = value;
                if(_parent != null) {
                    _parent.children.Add(this);
                }
            }
        }
    }
    public List<Rectangular> children {
        get { return _children; }
    }
    public ScalingBehaviour scalingBehaviour {
        get { return _scalingBehaviour; }
    }

    public void Initialize(Rect context, Rect r) {
    }
    public static int GetDefaultDepth() {
        lastDepth--;
        return lastDepth;
    }

    public void UpdateRect(Rect newContext) {
        // rect and context stay unchanged; only scaledRectangle gets the converted result.
        _scaled = scalingBehaviour.ConvertRectToNewContext(rect, context, newContext);
    }

    /// <summary>
    /// Maps the interface property onto the component's own enabled flag.
    /// </summary>
    bool Rectangular.enabled {
        get { return enabled; }
        set { enabled = value; }
    }
}

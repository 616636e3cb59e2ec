/*
 * A rectangle in a layout editor that reacts to messages sent by MouseInteraction. Hovering picks
 * a drag mode from where the pointer lies relative to rect: inside moves the rectangle, outside it
 * on an edge or corner resizes it. A left drag applies that mode, and the release records the
 * change on the shared CommandStack as a ModifyRectangularCommand. A left press also highlights
 * the element and opens its GUIRectangularEditor panel, and a click elsewhere closes the panel. A
 * right drag places the scaling pivot. Initialize must run to subscribe to mouse messages.
 */
using UnityEngine;
using System.Collections.Generic;

public class EditorElement : Element
{
    /// <summary>
    /// A static counter shared by all elements, used to build default names.
    /// </summary>
    static int count = 0;

    enum DragMode
    {
        none,
        translate,
        scale,
        rotate
    }

    enum VerticalOrientation
    {
        up,
        center,
        down
    }
    
    enum HorizontalOrientation
    {
        left,
        center,
        right
    }
    
    enum PivotSetting
    {
        snap,
        exact
    }

    CommandStack commands;

    GUIStyle _style;
    GUIStyle style { 
        get { return _style; }
        // Assigning a style also copies its border into expand, so switching between hover and
        // highlight styles updates expand as well.
        set { _style = value; expand = _style.border; }
    }
    GUIStyle normalStyle;
    GUIStyle hoverStyle;
    GUIStyle pivotStyle;
    GUIStyle hilightStyle;
    GUIStyle parentStyle;

    Vector2 lastDrag;
    Rect startPos;

    DragMode dragMode;
    
    HorizontalOrientation horizontal;
    VerticalOrientation vertical;
          
    GUIRectangularEditor editor;

    PivotSetting pivotSetting = PivotSetting.snap;
    Rect pivotRect;

    void Awake()
    {
        normalStyle = GUIStyles.GetStyle("element");
        pivotStyle = GUIStyles.GetStyle("elementpivot");
        hoverStyle = GUIStyles.GetStyle("elementhover");
        hilightStyle = GUIStyles.GetStyle("elementhilight");
        parentStyle = GUIStyles.GetStyle("elementparent");
        // Only the size comes from the pivot texture. OnGUI recentres the rect on the pivot each
        // frame.
        pivotRect = new Rect(0, 0, pivotStyle.normal.background.width, pivotStyle.normal.background.height);
        style = normalStyle;
    }

    public override void Initialize ()
    {
        base.Initialize ();
        MouseInteraction.Subscribe(this);
    }

    void OnGUI()
    {
        GUI.depth = depth;
        if (parent is EditorElement)
        {
            GUI.Box(((EditorElement)parent).interactionArea, string.Empty, parentStyle);
        }

        GUI.Box(interactionArea, string.Empty, style);

        // The highlight style marks the selected element, so only that element shows its pivot.
        // Depth -1000 draws the pivot over the other elements.
        if (style == hilightStyle)
        {
            GUI.depth = -1000;
            Vector2 pivot = scalingBehaviour.GetPivot(rect);
            pivotRect.x = pivot.x - pivotRect.width * 0.5f;
            pivotRect.y = pivot.y - pivotRect.height * 0.5f;
            GUI.Box(pivotRect, string.Empty, pivotStyle);
        }
    }

    /// <summary>
    /// Maps a hover zone to a pointer rotation in degrees: up is 0, right 90, down 180, left 270,
    /// and the corners lie in between. The centre zone falls through to 0.
    /// </summary>
    float GetAngle(HorizontalOrientation h, VerticalOrientation v)
    {
        if (v == VerticalOrientation.up)
        {
            if (h == HorizontalOrientation.left)
                return 315;
            if (h == HorizontalOrientation.center)
                return 0;
            if (h == HorizontalOrientation.right)
                return 45;
        }
        else if (v == VerticalOrientation.center)
        {
            if (h == HorizontalOrientation.left)
                return 270;
            if (h == HorizontalOrientation.right)
                return 90;
        }
        else if (v == VerticalOrientation.down)
        {
            if (h == HorizontalOrientation.left)
                return 225;
            if (h == HorizontalOrientation.center)
                return 180;
            if (h == HorizontalOrientation.right)
                return 135;
        }
        return 0;
    }

    void OnClickOutsideContext(Vector2 pos)
    {
        // A click inside this element's own open panel keeps the selection. Any other outside
        // click resets the drag mode and closes the panel.
        if (editor == null || !editor.interactionArea.Contains(pos))
        {
            dragMode = DragMode.none;
            style = normalStyle;
            if (editor != null)
            {
                editor.Close();
                editor = null;
            }
        }
    }

    void OnStartHover(Vector2 pos)
    {
        if (style == normalStyle)
            style = hoverStyle;
    }

    void OnStopHover(Vector2 pos)
    {
        MouseInteraction.mousePointer = MouseInteraction.Pointer.normal;
        if (style == hoverStyle)
            style = normalStyle;
    }

    void OnHover(Vector2 pos)
    {
        // While the right button holds the pivot pointer, hovering leaves the mode and the pointer
        // alone.
        if (MouseInteraction.mousePointer == MouseInteraction.Pointer.pivot)
            return;
        
        if (pos.x < rect.x)
            horizontal = HorizontalOrientation.left;
        else if (pos.x > (rect.x + rect.width))
            horizontal = HorizontalOrientation.right;
        else
            horizontal = HorizontalOrientation.center;
        
        if (pos.y < rect.y)
            vertical = VerticalOrientation.up;
        else if (pos.y > (rect.y + rect.height))
            vertical = VerticalOrientation.down;
        else
            vertical = VerticalOrientation.center;
        
        // For example, a pointer left of rect and within its vertical span gives left/center. That
        // selects scale mode, with the pointer rotated to 270.
        dragMode = (vertical == VerticalOrientation.center && horizontal == HorizontalOrientation.center) ? DragMode.translate : DragMode.scale;

        MouseInteraction.mousePointer = (dragMode == DragMode.translate) ? MouseInteraction.Pointer.translate : MouseInteraction.Pointer.scale;
        MouseInteraction.rotation = GetAngle(horizontal, vertical);
    }

    void OnLeftButtonDown(Vector2 pos)
    {
        if (editor == null)
            editor = GUIRectangularEditor.Create(this);
        style = hilightStyle;
        // The rect at press time becomes the undo target of the command recorded on release.
        startPos = rect;
        lastDrag = pos;
    }

    void OnLeftButtonUp(Vector2 pos)
    {
		// dragMode was set while hovering, so a plain click inside the rectangle also records a
		// command whose start and end rects are equal.
		if (dragMode == DragMode.translate || dragMode == DragMode.scale)
        {
            commands.Execute(new ModifyRectangularCommand(this, startPos, rect));
        }
    }

    void OnLeftButtonDrag(Vector2 pos)
    {
        if (dragMode == DragMode.translate)
        {
            Rect r = rect;
            // The rectangle moves by the mouse delta since the last message. On the press frame
            // that delta is zero, because the press set lastDrag to the same position.
            r.x += (pos.x - lastDrag.x);
            r.y += (pos.y - lastDrag.y);

            lastDrag = pos;
            rect = r;
        }
        if (dragMode == DragMode.scale)
        {
            Rect r = rect;
            if (horizontal == HorizontalOrientation.left)
            {
                // The clamp stops the left edge from crossing the right edge. For example, with
                // xMin 0 and xMax 100, a move of +150 gives xMin = min(100, 150) = 100, and the
                // width becomes 0.
                r.xMin = Mathf.Min(rect.xMax, rect.xMin + pos.x - lastDrag.x);
            }
            else if (horizontal == HorizontalOrientation.right)
            {
                r.xMax = Mathf.Max(rect.xMin, rect.xMax + pos.x - lastDrag.x);
            }
            if (vertical == VerticalOrientation.up)
            {
                r.yMin = Mathf.Min(rect.yMax, rect.yMin + pos.y - lastDrag.y);
            }
            else if (vertical == VerticalOrientation.down)
            {
                r.yMax = Mathf.Max(rect.yMin, rect.yMax + pos.y - lastDrag.y);
            }

            if (scalingBehaviour.keepAspect && rect.width > 0 && rect.height > 0)
            {
                // Aspect comes from the rect before this frame's change; a rect without width or
                // height has none, so it scales freely until it has both again.
                float aspect = rect.width / rect.height;

                // A horizontal drag sets the height from the width, and a vertical drag then sets
                // the width from that height. At a corner, the width therefore wins. Setting
                // height or width keeps y or x fixed, so the bottom or right edge absorbs the
                // correction.
                if (horizontal == HorizontalOrientation.left)
                    r.height = (r.width / aspect);
                else if (horizontal == HorizontalOrientation.right)
                    r.height = (r.width / aspect);


                // Example: with a rect of 200×100, aspect is 2. Dragging the bottom edge to a
                // height of 120 gives a width of 240.
                if (vertical == VerticalOrientation.up)
                    r.width = (r.height * aspect);
                else if (vertical == VerticalOrientation.down)
                    r.width = (r.height * aspect);
            }

            lastDrag = pos;
            rect = r;
        }
    }

    void OnRightButtonDown(Vector2 pos)
    {
        MouseInteraction.mousePointer = MouseInteraction.Pointer.pivot;
    }

    void OnRightButtonUp(Vector2 pos)
    {
        MouseInteraction.mousePointer = MouseInteraction.Pointer.normal;  
    }

    void OnRightButtonDrag(Vector2 pos)
    {
        // The pivot follows the mouse and, in snap mode, is then snapped by the scaling behaviour.
        scalingBehaviour.SetPivot(pos, rect);
        if (pivotSetting == PivotSetting.snap)
            scalingBehaviour.SnapPivot();
    }

    /// <summary>
    /// A buffer of candidate parents, refilled on each click of the parent button.
    /// </summary>
    List<EditorElement> _elems = new List<EditorElement>();

    /// <summary>
    /// Walks e's chain of EditorElement parents. It returns false if this element is e or any
    /// ancestor of e, so choosing e as parent cannot form a loop.
    /// </summary>
    bool Validate(EditorElement e)
    {
        RectangularBehaviour r = e;
        while (r != null && r is EditorElement)
        {
            if (r == this)
                return false;
            r = (RectangularBehaviour)r.parent;
        }
        return true;
    }

    void DrawParentSelector()
    {
        GUILayout.Label("name:");
        if (parent is EditorElement)
        {
            // A parent that was destroyed or disabled, for example by undoing its creation, is
            // cleared.
            if (!((EditorElement)parent) || !((EditorElement)parent).enabled)
                parent = null;
        }


        string pName = ((parent != null && parent is EditorElement)) ? ((EditorElement)parent).elementName : "Unparented";

        // Each click moves to the next valid, enabled element in the order FindGameObjectsWithTag
        // returns them. When the current parent is absent from the list, IndexOf gives -1, so p+1
        // is 0.
        if (GUILayout.Button(pName))
        {
            GameObject[] g = GameObject.FindGameObjectsWithTag("EditorElement");
            _elems.Clear();
            foreach (var go in g)
            {
                EditorElement e = go.GetComponent<EditorElement>();
                if (e != null && e.enabled && Validate(e))
                    _elems.Add(e);
            }
            if (_elems.Count > 0)
            {
                int p = 0;
                if (parent != null && parent is EditorElement)
                {
                    p = _elems.IndexOf((EditorElement)parent);
                    p = Utils.Cycle(p + 1, _elems.Count);
                }
                
                parent = _elems[p];
            }
        }
        if (GUILayout.Button("X"))
            parent = null;
    }

    void RunEditor(Rect r)
    {
        GUILayout.BeginArea(r);

        GUILayout.BeginHorizontal();
        GUILayout.Label("name:");
        elementName = GUILayout.TextField(elementName);
        GUILayout.EndHorizontal();
        GUILayout.BeginHorizontal();
        scalingBehaviour.keepAspect = GUILayout.Toggle(scalingBehaviour.keepAspect, " always keep aspect");
        GUILayout.EndHorizontal();
        // Only the option set that matches the current keepAspect choice is shown.
        if (scalingBehaviour.keepAspect)
        {
            scalingBehaviour.keepType = (ScalingBehaviour.KeepAspect)Utils.PullDown("aspect:", scalingBehaviour.keepType);
        }
        else
        {
            scalingBehaviour.ignoreType = (ScalingBehaviour.IgnoreAspect)Utils.PullDown("scale:", scalingBehaviour.ignoreType);
        }
        pivotSetting = (PivotSetting)Utils.PullDown("pivot:", pivotSetting);
        GUILayout.BeginHorizontal();
        DrawParentSelector();
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    // Undoing the element's creation disables it, and its panel goes with it.
    void OnDisable()
    {
        // Without this, the panel of a disabled element would stay open.
        if (editor)
            editor.Close();
    }

    void OnSafeDestroy()
    {
        // Unsubscribing makes MouseInteraction drop any hover or active reference to this element.
        MouseInteraction.Unsubscribe(this);
        if (editor)
            editor.Close();
    }

    /// <summary>
    /// This overload sets no layer, rect or name, and does not call Initialize.
    /// </summary>
    public static EditorElement Create(CommandStack commands)
    {
        GameObject g = new GameObject("EditorElement");
        g.tag = "EditorElement";
        EditorElement result = g.AddComponent<EditorElement>();
        result.commands = commands;
        return result;
    }

    static bool NameTaken(string name)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("EditorElement"))
            if (go.GetComponent<EditorElement>().elementName == name)
                return true;
        return false;
    }

    public static EditorElement Create(Vector2 pos, CommandStack commands, Layer l)
    {
        GameObject g = new GameObject("EditorElement");
        g.tag = "EditorElement";
        EditorElement el = g.AddComponent<EditorElement>();
        el.layer = l;
        // The new rect is 100×100, with its top-left corner at pos.
        el.rect = new Rect(pos.x, pos.y, 100, 100);
        el.commands = commands;
        // A running static counter makes each new default name unique; it is not reset when
        // elements are destroyed, and it steps past names already in the layout.
        while (NameTaken(el.elementName + count))
            ++count;
        // Example: if the name with 3 is taken, count moves to 4, the element gets the suffix 4,
        // and count ends at 5.
        el.elementName += count;
        ++count;
        return el;
    }
}

/*
 * Shows a fixed 200 by 400 panel for editing the caller and lets the caller draw its controls
 * inside it. The panel sits at the top left and moves to the right screen edge while the caller's
 * rect overlaps it. interactionArea follows the same choice, so mouse hits match what is drawn.
 * Close disables the component, which ends RunImpl, unsubscribes it and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIRectangularEditor : RectangularBehaviour {
    public GUIStyle style;
    private Rectangular caller;
    private Rect currentRect {
        get {
            if(Overlap(rect, caller.rect)) {
                return altRect;
            }
            return rect;
        }
    }
    private Rect altRect;
    public override Rect interactionArea {
        get { return currentRect; }
    }
    private void Init(Rectangular c) {
        style = GUIStyles.GetStyle("recteditor");
        caller = c;
        rect = new Rect(0, 0, 200, 400);
        altRect = rect;
        // The fallback panel is flush with the right edge, e.g. a screen width of 1024 puts it at
        // x 824.
        altRect.x = Screen.width - altRect.width;
        StartCoroutine("RunImpl");
    }

    public void Close() {
        enabled = false;
    }

    IEnumerator RunImpl() {
        enabled = true;
        MouseInteraction.Subscribe(this);
        while(enabled) {
            yield return null;
        }
        MouseInteraction.Unsubscribe(this);
        Utils.SafeDestroy(gameObject);
    }

    /// <summary>
    /// The comparisons are strict, so rects that only share an edge do not count as overlapping.
    /// </summary>
    static bool Overlap(Rect a, Rect b) {
        return (a.xMin < b.xMax && a.xMax > b.xMin && a.yMin < b.yMax && a.yMax > b.yMin);
    }

    void OnGUI() {
        var r = currentRect;
        r.x -= 6;
        r.y -= 6;
        r.width += 12;
        r.height += 12;
        GUI.Box(r, string.Empty, style);
        // Each GUI event the caller gets the visible panel rect and draws its own controls into
        // it.
        caller.attachedObject.SendMessage("RunEditor", currentRect);
    }

    public static GUIRectangularEditor Create(Rectangular caller) {
        GameObject go = new GameObject("RectangularEditor");
        GUIRectangularEditor r = go.AddComponent<GUIRectangularEditor>();
        r.Init(caller);
        return r;
    }
}

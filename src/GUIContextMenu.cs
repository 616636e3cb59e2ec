/*
 * Shows a pop-up list of text options and reports the clicked option back to the object that
 * opened it. Create adds the component to a new GameObject and calls Init, which measures the
 * options, fits the box on screen and starts RunImpl. OnGUI draws the buttons and sets result.
 * RunImpl waits until a result is set or the component is disabled, then sends
 * PerformContextOption to the caller's object and destroys the menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIContextMenu : RectangularBehaviour {
    public string result;
    public GUIStyle style;
    private Rectangular caller;
    private List<GUIContextMenu.Option> options = new List<GUIContextMenu.Option>();

    internal struct Option {
        public string name;
        public Vector2 size;

        public Option(string n, Vector2 sz) {
            name = n;
            size = sz;
        }
    }

    /// <summary>
    /// The menu is as wide as the widest option and as tall as all heights added. It is pushed left
    /// or up to stay on screen, e.g. screen width 800, pos.x 750 and width 120 give pos.x 680.
    /// </summary>
    private void Init(Rectangular c, string[] opts, Vector2 pos) {
        caller = c;
        style = GUIStyles.GetStyle("contextmenu");
        // calculate size
        Vector2 size = Vector2.zero;
        foreach(var n in opts) {
            var s = style.CalcSize(new GUIContent(n));
            options.Add(new Option(n, s));
            size.x = Mathf.Max(s.x, size.x);
            size.y += s.y;
        }
        if(pos.x + size.x > Screen.width) {
            pos.x = Screen.width - size.x;
        }
        if(pos.y + size.y > Screen.height) {
            pos.y = Screen.height - size.y;
        }
        rect = new Rect(pos.x, pos.y, size.x, size.y);
        StartCoroutine("RunImpl");
    }

    void OnClickOutsideContext(Vector2 pos) {
        // Disabling without a result ends the RunImpl wait, so nothing is sent to the caller.
        enabled = false;
    }

    System.Collections.IEnumerator RunImpl() {
        enabled = true;
        MouseInteraction.Subscribe(this);
        while(result == null && enabled) {
            yield return null;
        }
        enabled = false;
        // The check on attachedObject skips the message when the caller's object has been
        // destroyed meanwhile.
        if(caller.attachedObject && result != null) {
            caller.attachedObject.SendMessage("PerformContextOption", result);
        }
        MouseInteraction.Unsubscribe(this);
        Utils.SafeDestroy(gameObject);
    }
    void OnGUI() {
        var r = rect;
        // The background box extends 6 pixels past the buttons on every side.
        r.x -= 6;
        r.y -= 6;
        r.width += 12;
        r.height += 12;
        GUI.Box(r, string.Empty);
        var p = new Vector2(rect.x, rect.y);
        foreach(var o in options) {
            if(GUI.Button(new Rect(p.x, p.y, rect.width, o.size.y), o.name, style)) {
                result = o.name;
                enabled = false;
            }
            p.y += o.size.y;
        }
    }

    public static GUIContextMenu Create(Rectangular caller, string[] options, Vector2 pos) {
        var go = new GameObject("ContextMenu");
        var cm = go.AddComponent<GUIContextMenu>();
        cm.Init(caller, options, pos);
        return cm;
    }
}

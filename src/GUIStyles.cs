using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Styles of the GUI editor by name ("element", "elementpivot", "elementhover", "elementhilight",
/// "elementparent", "contextmenu", "recteditor"): plain styles with a blank background texture and a
/// 4 pixel border (an element's grab band for resizing), made on first request and shared
/// afterwards, so a name always gives the same object.
/// </summary>
public static class GUIStyles {
    static Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

    public static GUIStyle GetStyle(string name) {
        GUIStyle style;
        if (!styles.TryGetValue(name, out style)) {
            style = new GUIStyle();
            style.name = name;
            style.normal.background = new Texture2D(8, 8);
            style.normal.background.name = name;
            style.border = new RectOffset(4, 4, 4, 4);
            styles.Add(name, style);
        }
        return style;
    }
}

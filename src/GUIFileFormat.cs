/*
 * Converts a GUI layout to and from a JSON text form: key name constants, StringBuilder writers,
 * and readers that fill Layers, Elements and RectangularBehaviours from a decoded JSON tree.
 * Writing runs GetJSON, WriteLayers, WriteElements, WriteEditorElement and
 * WriteRectangularBehaviour, all appending to one builder and sharing the static indentLevel for
 * tabs. Each value is written as a quoted string, so each reader gets the value with
 * JSONReader.SearchValueForKey, casts it to string and parses it as int, float, bool or enum.
 * Elements are read with or without a CommandStack, giving EditorElements or plain Elements.
 */
using UnityEngine;
using System.Text;
using System.Collections;
using System.Collections.Generic;

public class GUIFileFormat {
    public const string rectangle = "rectangle";
    public const string rectValue = "rect";
    public const string x = "x";
    public const string y = "y";
    public const string w = "w";
    public const string h = "h";
    public const string depth = "depth";
    public const string aspect = "aspect";
    public const string keepAspect = "keep";
    public const string keepType = "type";
    public const string ignoreType = "ignore";
    public const string scale = "scale";
    public const string screen = "screen";
    public const string elements = "elements";
    public const string name = "name";
    public const string parent = "parent";
    public const string layer = "layer";
    public const string layers = "layers";
    public const string columns = "columns";
    public const string rows = "rows";

    /// <summary>
    /// Shared by all writers: each nested block adds one and takes it off when it closes, and
    /// GetJSON resets it to zero so every document starts unindented.
    /// </summary>
    public static int indentLevel = 0;

    // ----------------------------
    // File Writing
    // ----------------------------

    public static void InsertKey(StringBuilder b, string key) {
        b.Append("\"");
        b.Append(key);
        b.Append("\": ");
    }

    public static void InsertKeyValue(StringBuilder b, string key, string value) {
        b.Append("\"");
        b.Append(key);
        b.Append("\": \"");
        b.Append(value);
        b.Append("\"");
    }

    /// <summary>
    /// Takes alternating keys and values and joins the pairs with commas, e.g. ("w", "800", "h",
    /// "600") gives "w": "800", "h": "600"; an odd count makes keyvalues[i + 1] go out of range.
    /// </summary>
    public static void InsertKeyValues(StringBuilder b, params string[] keyvalues) {
        for(int i = 0; i < keyvalues.Length; i += 2) {
            InsertKeyValue(b, keyvalues[i], keyvalues[i + 1]);
            if(i + 2 < keyvalues.Length){
                b.Append(", ");
            }
        }
    }

    public static void Indent(StringBuilder b) {
        for(int j = 0; j < indentLevel; j++) {
            b.Append("\t");
        }
    }

    /// <summary>
    /// The output has the shape { screen: {w, h}, layers: [...], elements: [...] }. Layers come
    /// from the passed list, while elements are collected from the scene.
    /// </summary>
    public static string GetJSON(List<Layer> layers) {
        indentLevel = 0;
        var b = new StringBuilder("{\n");
        indentLevel += 1;
        Indent(b);
        InsertKey(b, screen);
        b.Append("{");
        InsertKeyValues(b, "w", Screen.width.ToString(), "h", Screen.height.ToString());
        b.Append("},\n");
        WriteLayers(b, layers);
        WriteElements(b);
        b.Append("}\n");
        return b.ToString();
    }

    /// <summary>
    /// The first flag puts a comma before every entry except the first. The closing bracket carries
    /// a comma because the elements array always follows.
    /// </summary>
    public static void WriteLayers(StringBuilder b, List<Layer> layerList) {
        Indent(b);
        InsertKey(b, layers);
        b.Append("\n");
        Indent(b);
        b.Append("[\n");
        indentLevel += 1;
        bool first = true;
        foreach(Layer a in layerList) {
            if(! first){
                b.Append(",\n");
            }
            Indent(b);
            first = false;
            b.Append("{");
            InsertKeyValues(b, name, a.layerName, depth, a.depth.ToString());
            b.Append("}");
        }
        b.Append("\n");
        indentLevel -= 1;
        Indent(b);
        b.Append("],\n");
    }

    /// <summary>
    /// Only objects tagged EditorElement that have an enabled EditorElement component are written,
    /// so disabled elements are left out of the output.
    /// </summary>
    public static void WriteElements(StringBuilder b) {
        Indent(b);
        InsertKey(b, elements);
        b.Append("\n");
        Indent(b);
        b.Append("[\n");

        indentLevel += 1;
        bool first = true;
        foreach(var a in GameObject.FindGameObjectsWithTag("EditorElement")) {
            var e = a.GetComponent<EditorElement>();
            if(e && e.enabled) {
                if(! first) {
                    b.Append(",\n");
                }
                first = false;
                WriteEditorElement(b, e);
            }
        }
        indentLevel -= 1;
        b.Append("\n");
        Indent(b);
        b.Append("]\n");
    }

    public static void WriteEditorElement(StringBuilder b, EditorElement elem) {
        Indent(b);
        b.Append("{\n");
        indentLevel += 1;
        Indent(b);
        InsertKeyValue(b, name, elem.elementName);
        b.Append(",\n");
        Indent(b);
        InsertKeyValue(b, layer, elem.layer.layerName);
        b.Append(",\n");
        // The parent key is written only when the parent is an EditorElement; any other kind of
        // parent is not recorded.
        if(elem.parent != null && elem.parent is EditorElement) {
            Indent(b);
            InsertKeyValue(b, parent, ((EditorElement)(elem.parent)).elementName);
            b.Append(",\n");
        }
        Indent(b);
        InsertKeyValues(b, columns, elem.horizontalCount.ToString(), rows, elem.verticalCount.ToString());
        b.Append(",\n");
        WriteRectangularBehaviour(b, elem);
        indentLevel -= 1;
        Indent(b);
        b.Append("}");
    }

    public static void WriteRectangularBehaviour(StringBuilder b, RectangularBehaviour rb) {
        Indent(b);
        InsertKey(b, rectangle);
        b.Append("\n");
        Indent(b);
        b.Append("{\n");
        indentLevel += 1;
        Indent(b);
        InsertKey(b, rectValue);
        b.Append("{");
        InsertKeyValues(b, "x", rb.rect.x.ToString(), "y", rb.rect.y.ToString(), "w", rb.rect.width.ToString(), "h", rb.rect.height.ToString());
        b.Append("},\n");
        Indent(b);
        InsertKeyValue(b, depth, rb.depth.ToString());
        b.Append(",\n");
        Indent(b);
        InsertKey(b, aspect);
        b.Append("{");
        // The pivot is saved as an absolute position rather than the relative anchor, so the
        // reader has to convert it back against the loaded rect.
        Vector2 pivot = rb.scalingBehaviour.GetPivot(rb.rect);
        // keepAspect is written with bool.ToString and the enums by member name, matching
        // bool.Parse and Enum.Parse on read.
        InsertKeyValues(b, keepAspect, rb.scalingBehaviour.keepAspect.ToString(), keepType, rb.scalingBehaviour.keepType.ToString(), ignoreType, rb.scalingBehaviour.ignoreType.ToString(), scale, rb.scalingBehaviour.scalePercentage.ToString(), "x", pivot.x.ToString(), "y", pivot.y.ToString());
        b.Append("}\n");
        indentLevel -= 1;
        Indent(b);
        b.Append("}\n");
    }

    // ----------------------------
    // File Reading
    // ----------------------------
  
    public static Rect ParseMetaData(object json) {
        // Retrieve "screen" object
        object screen = JSONReader.SearchValueForKey(json, GUIFileFormat.screen);
        // The screen size is written from integer values, so int.Parse reads it back; a screen
        // entry that is not an object throws.
        if(screen is Hashtable) {
            var width = (string) JSONReader.SearchValueForKey(screen, "w");
            var height = (string) JSONReader.SearchValueForKey(screen, "h");
            return new Rect(0, 0, int.Parse(width), int.Parse(height));
        } else {
            throw new System.Exception("error when trying to parse meta data\n");
        }
    }

    private static ArrayList ParseLayers(object json) {
        object layers = JSONReader.SearchValueForKey(json, GUIFileFormat.layers);
        if(layers is ArrayList) {
            return (ArrayList)layers;
        } else {
            throw new System.Exception("error when trying to parse 'layers'\n");
        }
    }

    /// <summary>
    /// Layer names become the dictionary keys, so two layers with the same name make Add throw.
    /// </summary>
    public static Dictionary<string, Layer> CreateLayersFromJSON(object json) {
        Dictionary<string, Layer> list = new Dictionary<string, Layer>();
        foreach(var l in ParseLayers(json)) {
            var layer = CreateLayerFromJSON(l);
            list.Add(layer.layerName, layer);
        }
        return list;
    }

    private static Layer CreateLayerFromJSON(object json) {
        var name = (string) JSONReader.SearchValueForKey(json, GUIFileFormat.name);
        var depth = int.Parse((string) JSONReader.SearchValueForKey(json, GUIFileFormat.depth));
        return Layer.Create(name, depth);
    }

    private static ArrayList ParseElements(object json) {
        object elements = JSONReader.SearchValueForKey(json, GUIFileFormat.elements);
        if(elements is ArrayList) {
            return (ArrayList)elements;
        } else {
            throw new System.Exception("error when trying to parse 'elements'\n");
        }
    }

    public static Dictionary<string, Element> CreateElementsFromJSON(object json) {
        return CreateElementsFromJSON(json, null);
    }

    public static Dictionary<string, Element> CreateElementsFromJSON(object json, CommandStack comm) {
        Dictionary<string, Element> list = new Dictionary<string, Element>();
        foreach(var e in ParseElements(json)) {
            // A null stack gives plain Elements; a stack gives EditorElements created with it. A
            // repeated element name makes Add throw.
            var elem = comm == null ? CreateElementFromJSON(e) : CreateEditorElementFromJSON(e, comm);
            list.Add(elem.elementName, elem);
        }
        return list;
    }

    public static Element CreateElementFromJSON(object json) {
        var elem = Element.Create();
        LoadIntoElement(json, elem);
        return elem;
    }

    public static EditorElement CreateEditorElementFromJSON(object json, CommandStack comm) {
        var elem = EditorElement.Create(comm);
        LoadIntoElement(json, elem);
        return elem;
    }

    /// <summary>
    /// Parent and layer are stored only as names here; GUIFileLoader resolves them to objects once
    /// all elements exist.
    /// </summary>
    public static void LoadIntoElement(object json, Element elem) {
        LoadIntoRectangularBehaviour(json, elem);
        elem.elementName = (string) JSONReader.SearchValueForKey(json, GUIFileFormat.name);
        elem.parentName = (string) JSONReader.SearchValueForKey(json, parent);
        elem.layerName = (string) JSONReader.SearchValueForKey(json, parent);
        elem.layerName = (string) JSONReader.SearchValueForKey(json, layer);
        // An entry without columns or rows is one cell.
        elem.horizontalCount = int.Parse((string) JSONReader.SearchValueForKey(json, columns) ?? "1");
        elem.verticalCount = int.Parse((string) JSONReader.SearchValueForKey(json, rows) ?? "1");
    }
  
    /// <summary>
    /// The rect is read first, then depth and the aspect block. The rect must be set before
    /// SetPivot, because the saved pivot is absolute and is turned into a relative anchor against
    /// rb.rect.
    /// </summary>
    public static void LoadIntoRectangularBehaviour(object json, RectangularBehaviour rb) {
        var rect_values = JSONReader.SearchValueForKey(json, rectangle);
        var rect = JSONReader.SearchValueForKey(rect_values, rectValue);
        rb.rect = new Rect(
            float.Parse((string) JSONReader.SearchValueForKey(rect, "x")), 
            float.Parse((string) JSONReader.SearchValueForKey(rect, "y")), 
            float.Parse((string) JSONReader.SearchValueForKey(rect, "w")), 
            float.Parse((string) JSONReader.SearchValueForKey(rect, "h"))
            );
        rb.depth = int.Parse((string) JSONReader.SearchValueForKey(rect_values, GUIFileFormat.depth));
        var aspect_values = JSONReader.SearchValueForKey(rect_values, GUIFileFormat.aspect);
        rb.scalingBehaviour.keepAspect = bool.Parse((string) JSONReader.SearchValueForKey(aspect_values, GUIFileFormat.keepAspect));
        rb.scalingBehaviour.keepType = (ScalingBehaviour.KeepAspect) System.Enum.Parse(typeof(ScalingBehaviour.KeepAspect), (string) JSONReader.SearchValueForKey(aspect_values, GUIFileFormat.keepType));
        rb.scalingBehaviour.ignoreType = (ScalingBehaviour.IgnoreAspect) System.Enum.Parse(typeof(ScalingBehaviour.IgnoreAspect), (string) JSONReader.SearchValueForKey(aspect_values, GUIFileFormat.ignoreType));
        rb.scalingBehaviour.scalePercentage = float.Parse((string) JSONReader.SearchValueForKey(aspect_values, GUIFileFormat.scale));
        var p = new Vector2(
            float.Parse((string) JSONReader.SearchValueForKey(aspect_values, "x")), 
            float.Parse((string) JSONReader.SearchValueForKey(aspect_values, "y")));
        rb.scalingBehaviour.SetPivot(p, rb.rect);
    }
}

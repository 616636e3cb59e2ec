/*
 * Loads the GUI file in defaultGUIFile as a staged initializer that reports progress from 0 to 1.
 * Initialize decodes the text and reads the screen size and layers, then the elements, adding 0.1
 * after each stage and yielding a frame between them. InitializeElements then links each element
 * to its layer and parent and initializes one element per frame. A CommandStack passed to
 * SetEditorMode before the elements stage makes the elements load as EditorElements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIFileLoader : Initializer {
    public TextAsset defaultGUIFile;
    [HideInInspector]
    public Rect baseRect;
    public Dictionary<string, Element> elements = new Dictionary<string, Element>();
    public Dictionary<string, Layer> layers = new Dictionary<string, Layer>();
    private float _progress;
    private CommandStack commands;

    public override bool finished {
        get { return progress >= 1; }
    }
    public override float progress {
        get { return Mathf.Clamp01(_progress); }
    }

    public void SetEditorMode(CommandStack comm) {
        this.commands = comm;
    }

    private IEnumerator InitializeElements() {
        // The remaining progress is split evenly, e.g. 0.8 left and 4 elements give 0.2 per
        // element; with no elements the loop body never runs.
        float inc = (1 - progress) / elements.Count;
        foreach(var elem in elements.Values) {
            // A layer name that is not in layers makes the indexer throw, while a parent name that
            // was not loaded is skipped.
            elem.layer = layers[elem.layerName];
            if(elem.parentName != null && elements.ContainsKey(elem.parentName)) {
                elem.parent = elements[elem.parentName];
            }
            elem.Initialize();
            yield return null;
            _progress += inc;
        }
    }

    public override IEnumerator Initialize() {
        yield return null;
        object json = null;
        try {
            json = JSON.JsonDecode(defaultGUIFile.text);
            baseRect = GUIFileFormat.ParseMetaData(json);
            layers = GUIFileFormat.CreateLayersFromJSON(json);
        } catch (System.Exception e) {
            Debug.LogError("Error \"" + e + "\" while parsing:\n" + defaultGUIFile.text);
        }
        yield return null;
        _progress += 0.1f;
        try {
            elements = GUIFileFormat.CreateElementsFromJSON(json, commands);
        } catch (System.Exception e) {
            Debug.LogError("Error \"" + e + "\" while parsing:\n" + defaultGUIFile.text);
        }
        yield return null;
        _progress += 0.1f;
        yield return StartCoroutine("InitializeElements");
        // Setting 1 outright marks the loader finished, whatever the stage increments added up to.
        this._progress = 1;
    }
  
    public static GUIFileLoader Find() {
        var loader = GameObject.FindWithTag("GUIFileLoader");
        if(loader != null) {
            return loader.GetComponent<GUIFileLoader>();
        }
        return null;
    }
}

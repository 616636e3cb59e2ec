/*
 * Runs the layout editor: it sets up undo and redo, mouse cursors and the layer list, then turns
 * keyboard shortcuts and a right-click menu into commands. Start hands its CommandStack to the
 * file loader before waiting for level initialization, so loaded elements are built with that
 * stack. A right click opens a GUIContextMenu with this editor as caller. The chosen option comes
 * back through PerformContextOption, which executes a command on the same stack that the undo and
 * redo keys step through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIEditor : RectangularBehaviour {
    public CommandStack commands;
    // temporary
    public Texture2D normal;
    public Texture2D translate;
    public Texture2D scale;
    public Texture2D rotate;
    public Texture2D pivot;
    private Layer currentLayer;

    public Dictionary<string, Layer> layerDictionary = new Dictionary<string, Layer>();
    private List<Layer> layers = new List<Layer>();
    private string[] contextOptions = new string[] { "new element" };

    #region startup
  
    private IEnumerator Start() {
        // file loader should be slower on initialization and parse files without command stack
        commands = new CommandStack();
        var loader = GUIFileLoader.Find();
        if(loader != null) {
            loader.SetEditorMode(commands);
        }
        MouseInteraction.Create(normal, translate, scale, rotate, pivot);

        yield return LevelInitialization.WaitUntilReady();

        // Covering the whole screen lets this object receive right clicks anywhere once it is
        // subscribed.
        rect = new Rect(0, 0, Screen.width, Screen.height);
        MouseInteraction.Subscribe(this);
        // If the loader is missing, has not finished or loaded no layer, a single "default" layer
        // is used instead; after a file load, new elements go on the first loaded layer.
        if(loader != null && loader.finished && loader.layers.Count > 0) {
            layerDictionary = loader.layers;
            currentLayer = new List<Layer>(layerDictionary.Values)[0];
        } else {
            currentLayer = Layer.Create("default", 5);
            layerDictionary.Add(currentLayer.layerName, currentLayer);
        }
        layers.AddRange(layerDictionary.Values);
    }
    #endregion

    void Update() {
        // Ctrl or Cmd with Shift+Z redoes and Ctrl or Cmd with Z undoes; the flag stops the second
        // check from also undoing in the frame a redo ran.
        bool redone = false;
        if(Input.GetKeyDown(KeyCode.Z)) {
            if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand)) {
                if(Input.GetKey(KeyCode.LeftShift)) {
                    commands.Redo();
                    redone = true;
                }
            }
        }
        if(!redone && Input.GetKeyDown(KeyCode.Z)) {
            if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.LeftCommand)) {
                commands.Undo();
            }
        }
        // S only logs the current layout as JSON; nothing is written to disk here.
        if(Input.GetKeyDown(KeyCode.S)) {
            Debug.Log(GUIFileFormat.GetJSON(layers));
        }
    }

    void OnRightButtonUp(Vector2 pos) {
        GUIContextMenu.Create(this, contextOptions, pos);
    }
    void PerformContextOption(string option) {
        switch(option) {
        case "new element":
            // The new element is placed at the centre of this full-screen rect, on the current
            // layer.
            commands.Execute(new CreateElementCommand(center, commands, currentLayer, this));
            break;
        }
    }

}
